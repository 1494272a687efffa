/*
 * Builds the model for a page that manages one QC distribution and the labs registered to it. The
 * parameterless constructor only fills the distribution list and an empty current distribution.
 * The main constructor resolves services from PalGainEngine, lists the other distributions, and,
 * for a nonzero id, loads that distribution. It then pages through user request records,
 * optionally filtered by keyword, and pairs each one with its existing registration or with a new
 * entry copied from the user record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using PalGain.Core;
using peltaRia.Data.Domain.Account;
using peltaRia.Data.Domain.Backstage;
using peltaRia.Service.Account;
using peltaRia.Service.Common;
using peltaRia.Service.QC;

namespace peltaRia.Models.Backstage
{
    public class QCDistributionPageViewModel
    {
        #region Constructor
        public QCDistributionPageViewModel()
        {
            QCDistributions = QCDistributionInfoViewModel.ToList();
            CurrentQCDistribution = new QCDistributionInfoViewModel();
            CurrentPageIndex = 1;          
        }
        /// <summary>
        /// Delegates with an empty keyword, so no filter is applied and paging uses the unfiltered
        /// count.
        /// </summary>
        public QCDistributionPageViewModel(int qcDistId, int pageIndex, int maxItemInOnePage)
            : this(qcDistId, "", pageIndex, maxItemInOnePage)
        {
        }
        public QCDistributionPageViewModel(int qcDistId, string keyWord, int pageIndex, int maxItemInOnePage)
        {
            // The count covers all user request records and is computed even when qcDistId is 0;
            // it is replaced further down only when a keyword narrows the list.
            var totalCount = PalGainEngine.Instance.Resolve<AccountService>().GetUserRequestInfoQueryable().Count();
            PageNavInfo = new PageNavigationViewModel(pageIndex, totalCount, maxItemInOnePage);
            // Stays 1 whatever pageIndex is passed; the page actually shown follows pageIndex
            // through PageNavInfo and the Skip below.
            CurrentPageIndex = 1;

            // Lists every distribution except the one being edited, as Id and DistNo pairs.
            QCDistributionSampleList = PalGainEngine.Instance.Resolve<QCService>().GetQcDistributions().Where(p => p.Id != qcDistId)
               .Select(p => new NameValue { 
                   Id = p.Id,
                  DistNo = p.DistNo
               }).ToList();

            CurrentQCDistRegisterInfo = new QCDistributionRegisterInfoViewModel();
            if (qcDistId == 0)
            {
                CurrentQCDistribution = new QCDistributionInfoViewModel();
            }
            else
            {
                CurrentQCDistribution = QCDistributionInfoViewModel.FromEntity(PalGainEngine.Instance.Resolve<QCService>().GetQcDistributions().FirstOrDefault(p => p.Id == qcDistId));
                CurrentQCDistribution.AnswerInfo = null;
                CurrentQCDistribution.AnswerJSON = "";
                var users = PalGainEngine.Instance.Resolve<AccountService>().GetUserRequestInfoQueryable();
                if (!string.IsNullOrEmpty(keyWord))
                {
                    // Matching ignores case because both sides are lowered, and a record matches
                    // on either lab code or company name.
                    users = users.Where(p => p.LabCode.ToLower().Contains(keyWord.ToLower()) || p.CompanyName.ToLower().Contains(keyWord.ToLower()));
                    PageNavInfo = new PageNavigationViewModel(pageIndex, users.Count(), maxItemInOnePage);
                }
                // Ordering by LabCode keeps the pages stable, and pageIndex is 1-based: with
                // pageIndex 3 and 20 per page, 40 records are skipped and 20 are taken.
                var userList = users.OrderBy(p => p.LabCode).Skip((pageIndex - 1) * maxItemInOnePage).Take(maxItemInOnePage).ToList();

                CurrentQCDistribution.LabList = new List<QCDistributionRegisterInfoViewModel>();
                userList.ForEach(x =>
                {
                    // Runs one registration lookup per lab on the page, matching both the lab id
                    // and this distribution; if there are duplicates, the first one wins.
                    QCDistributionRegisterInfo result = PalGainEngine.Instance.Resolve<QCService>().GetQcDistributionRegisters().FirstOrDefault(p => p.LabId == x.Id && p.QCDistributionId == qcDistId);
                    
                    if (result != null)
                    {
                        var reg = QCDistributionRegisterInfoViewModel.FromEntity(result);
                        // A lab that already has a registration is shown as selected, with its
                        // name and province taken from the registration's LabInfo.
                        reg.IsSelected = true;

                        reg.LabId = result.LabId;
                        reg.LabName = result.LabInfo.LabName;
                        reg.Province = result.LabInfo.Province;
                        CurrentQCDistribution.LabList.Add(reg);
                    }
                    else
                    {
                     
                        // A lab without a registration gets a new entry built from the user
                        // record, and IsSelected is left at its default.
                        CurrentQCDistribution.LabList.Add(new QCDistributionRegisterInfoViewModel().CopyFromLabInfo(x));
                    }
                });             
            }
        }

        public List<NameValue> QCDistributionSampleList { get; set; }

        #endregion
        /// <summary>
        /// QCDistributions
        /// </summary>
        public List<QCDistributionInfoViewModel> QCDistributions { get; set; }
        /// <summary>
        /// CurrentQCDistribution
        /// </summary>
        public QCDistributionInfoViewModel CurrentQCDistribution { get; set; }
        public QCDistributionRegisterInfoViewModel CurrentQCDistRegisterInfo { get; set; }
        /// <summary>
        /// CurrentPageIndex
        /// </summary>
        public int CurrentPageIndex { get; set; }
        /// <summary>
        /// LastPageIndex
        /// </summary>
        public int LastPageIndex { get; set; }
        public int ImportQCDistId { get; set; }
        /// <summary>
        /// keyword
        /// </summary>
        public string KeyWord { get; set; }
        public PageNavigationViewModel PageNavInfo { get; set; }

        /// <summary>
        /// Holds one entry of QCDistributionSampleList.
        /// </summary>
        public class NameValue
        {
            public int Id { get; set; }
            public string DistNo { get; set; }
        }
    }

    
}
