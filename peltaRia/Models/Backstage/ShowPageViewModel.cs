/*
 * Builds data for back-office pages about QC distribution registrations: one lab's registration
 * history, a searchable paged list of labs in one distribution, one lab's entry in one
 * distribution, or a distribution's standard answers. Each entry point resolves QCService or
 * AccountService from PalGainEngine and fills only the properties its page uses. DoSearch and
 * GetStandAnswerInfo return this, so they can follow the parameterless constructor in one
 * expression. Register lists keep only rows with ProjectId 4 or lower.
 */
using BatchService.Framework.Utility;
using peltaRia.Data.Domain.Backstage;
using peltaRia.Service.QC;
using System.Collections.Generic;
using System.Linq;
using PalGain.Core;
using System;
using peltaRia.Service.Account;
using peltaRia.Data.Domain.Account;
using GemBox.Spreadsheet;
using System.Web;

namespace peltaRia.Models.Backstage
{
    public class ShowPageViewModel
    {
        /// <summary>
        /// A missing lab makes FirstOrDefault return null, which UserRequestInfoModel.FromEntity
        /// turns into an empty model, so LabInfo is never null here. RegList holds the lab's
        /// registrations with the highest DistNo first.
        /// </summary>
        public ShowPageViewModel(int LabId)
        {
            LabInfo = UserRequestInfoModel.FromEntity(PalGainEngine.Instance.Resolve<AccountService>().GetUserRequestInfoQueryable().FirstOrDefault(p => p.Id == LabId));
            RegList = PalGainEngine.Instance.Resolve<QCService>().GetQcDistributionRegisters().Where(p => p.LabId == LabId&&p.ProjectId<= 4).OrderByDescending(p => p.QCDistributionInfo.DistNo).ToList()
                .Select(p => QCDistributionRegisterInfoViewModel.FromEntity(p)).ToList();
        }
        /// <summary>
        /// Returns entities, not view models: every register of the distribution, unpaged, sorted
        /// by lab code.
        /// </summary>
        public static List<QCDistributionRegisterInfo> GetQCdistrLabs(int qcDistributionId)
        {
            var regQuery = PalGainEngine.Instance.Resolve<QCService>().GetQcDistributionRegisters().Where(p => p.QCDistributionId == qcDistributionId&&p.ProjectId<=4);
            return regQuery
                        .OrderBy(p => p.LabInfo.LabCode).ToList();
        }
        /// <summary>
        /// An empty search field and value apply no filter, so this loads one page of all the
        /// distribution's labs.
        /// </summary>
        public ShowPageViewModel(int qcDistributionId, int pageIndex, int pageItemCount)
        {
            DoSearch(qcDistributionId, pageIndex, pageItemCount, "", "");
        }
        public ShowPageViewModel DoSearch(int qcDistributionId, int pageIndex, int pageItemCount, string searchField, string searchValue)
        {
            QCDistInfo = QCDistributionInfoViewModel.FromEntity(PalGainEngine.Instance.Resolve<QCService>().GetQcDistributions().FirstOrDefault(p => p.Id == qcDistributionId));
            var regQuery = PalGainEngine.Instance.Resolve<QCService>().GetQcDistributionRegisters().Where(p => p.QCDistributionId == qcDistributionId&&p.ProjectId<=4);
            // Only LabCode and LabName filter, and only with a non-empty value; any other field
            // leaves the query as is. LabCode must match exactly, while LabName is matched as a
            // substring of CompanyName.
            if (searchField == "LabCode" && !string.IsNullOrEmpty(searchValue))
            {
                regQuery = regQuery.Where(p => p.LabInfo.LabCode == searchValue);
            }
            if (searchField == "LabName" && !string.IsNullOrEmpty(searchValue))
            {
                regQuery = regQuery.Where(p => p.LabInfo.CompanyName.Contains(searchValue));
            }

            // Counted after filtering but before paging, so PageNavInfo gets the total across
            // pages. pageIndex starts at 1: page 3 with pageItemCount 20 skips 40 rows and takes
            // rows 41 to 60.
            var regCount = regQuery.Count();
            // ToList runs the query before FromEntity maps each entity to a view model.
            RegList = regQuery
                        .OrderBy(p => p.LabInfo.LabCode)
                        .Skip((pageIndex - 1) * pageItemCount)
                        .Take(pageItemCount)
                        .ToList()
                        .Select(p => QCDistributionRegisterInfoViewModel.FromEntity(p)).ToList();
            PageNavInfo = new PageNavigationViewModel(pageIndex, regCount, pageItemCount);
            return this;
        }

        /// <summary>
        /// Unlike the list queries, this register lookup has no ProjectId limit; ProjectId is
        /// copied from the register found.
        /// </summary>
        public ShowPageViewModel(int qcDistributionId, int LabId)
        {
            QCDistInfo = QCDistributionInfoViewModel.FromEntity(PalGainEngine.Instance.Resolve<QCService>().GetQcDistributions().FirstOrDefault(p => p.Id == qcDistributionId));
            LabInfo = UserRequestInfoModel.FromEntity(PalGainEngine.Instance.Resolve<AccountService>().GetUserRequestInfoQueryable().FirstOrDefault(p => p.Id == LabId));
            RegInfo = QCDistributionRegisterInfoViewModel.FromEntity(PalGainEngine.Instance.Resolve<QCService>().GetQcDistributionRegisters().FirstOrDefault(p=>p.QCDistributionId==qcDistributionId && p.LabId==LabId));
            ProjectId = RegInfo.ProjectId;
        }
        public ShowPageViewModel()
        {
        }
        /// <summary>
        /// Builds a register that is not read from storage and holds the distribution's AnswerJSON,
        /// so code reading RegInfo sees the standard answers; ProjectId is fixed at 1 on both.
        /// </summary>
        public ShowPageViewModel GetStandAnswerInfo(int qcDistributionId)
        {
            QCDistInfo = QCDistributionInfoViewModel.FromEntity(PalGainEngine.Instance.Resolve<QCService>().GetQcDistributions().FirstOrDefault(p => p.Id == qcDistributionId));
            IsStandAnswerPage = true;
            RegInfo = QCDistributionRegisterInfoViewModel.FromEntity(new QCDistributionRegisterInfo { AnswerJSON = QCDistInfo.AnswerJSON, QCDistributionId = QCDistInfo.Id, ProjectId=1 });
            ProjectId = 1;
            return this;
        }
        public List<QCDistributionRegisterInfoViewModel> RegList { get; set; }
        public QCDistributionInfoViewModel QCDistInfo { get; set; }
        public UserRequestInfoModel LabInfo { get; set; }
        public QCDistributionRegisterInfoViewModel RegInfo { get; set; }
        /// <summary>
        /// No constructor or method in this class sets AnswerInfo, IsAdmin or selectList.
        /// </summary>
        public StandAnswerInfoViewModel AnswerInfo { get; set; }
       
        public int ProjectId { get; set; }
        public PageNavigationViewModel PageNavInfo { get; set; }
        public bool IsStandAnswerPage { get; set; }
        public bool IsAdmin { get; set; }
        
        public SelectExcelCell selectList { get; set; }

    }
    /// <summary>
    /// Holds a QCid and twelve string values, option1 to option12, with no logic.
    /// </summary>
    public class SelectExcelCell
    {
        public int QCid { get; set; }
        public string option1 { get; set; }

        public string option2 { get; set; }

        public string option3 { get; set; }
        public string option4 { get; set; }

        public string option5 { get; set; }

        public string option6 { get; set; }

        public string option7 { get; set; }
        public string option8 { get; set; }

        public string option9 { get; set; }

        public string option10 { get; set; }
        public string option11 { get; set; }

        public string option12 { get; set; }

    }
}
