/*
 * Builds the backstage list of lab requests. It loads every request, may swap the list for the
 * labs registered in one quality-control distribution, then narrows it by project id, lab-name
 * substring and province substring, in that order. Both GetEmileMassViewModel overloads run the
 * same filter chain and copy each applied filter back into the model. The paged overload also
 * loads all distributions, cuts a five-item page and builds page numbers; the other returns the
 * whole filtered list. ExcelModel is a flat row of lab, contact, request and form-answer fields,
 * and subject3 holds fixed label strings.
 */
using peltaRia.Service.QC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using PalGain.Core;
using peltaRia.Data.Domain.Backstage;
using peltaRia.Service.Account;
using peltaRia.Data.Domain.Account;


namespace peltaRia.Models.Backstage
{
    public class EmileMassViewModel
    {

        public EmileMassViewModel()
        {

        }

        /// <summary>
        /// Starts at 1; neither factory method assigns it, so it stays 1 unless a caller sets it.
        /// </summary>
        public int CurrentPageIndex = 1;

        public List<UserRequestInfoModel> UserRequestInfoList { get; set; }

        public Menus Menus { get; set; }

        public int PageCount { get; set; }

        /// <summary>
        /// Page numbers for the pager, filled only by the paged overload: it begins with 0, ends
        /// with PageCount, and holds up to two pages either side of the current page in between.
        /// </summary>
        public List<int> Pages = new List<int> { };

        /// <summary>
        /// LabName and Province1 hold the lab-name and province filter text as given, and stay null
        /// when that filter is skipped.
        /// </summary>
        public string LabName { get; set; }

        public string Province1 { get; set; }

        /// <summary>
        /// QCId and ProjectId stay 0 unless the matching filter was applied with a positive id.
        /// </summary>
        public int QCId { get; set; }

        public int ProjectId { get; set; }

        public List<QCDistributionInfoViewModel> QCDistributionList { get; set; }

        /// <summary>
        /// PageIndex is 1-based. QCId and ProjectId arrive as text and go through int.Parse, so
        /// non-numeric text throws FormatException. The literal "undefined" for QCId and "null" for
        /// LabNames and Provinces count as empty and skip that filter.
        /// </summary>
        public static EmileMassViewModel GetEmileMassViewModel(int PageIndex, string QCId, string ProjectId, string LabNames, string Provinces)
        {
            EmileMassViewModel emileMassViewModel = new EmileMassViewModel();
            // Every distribution is mapped here, whatever the filters below select.
            emileMassViewModel.QCDistributionList = PalGainEngine.Instance.Resolve<QCService>().GetQcDistributions().ToList().Select(p => QCDistributionInfoViewModel.FromEntity(p)).ToList();
            int count = 0;
            // curpage is the 0-based page and countpage the fixed page size of 5; PageIndex 3
            // skips 10 items and takes the next 5.
            int curpage = PageIndex - 1;
            int countpage = 5;
            List<UserRequestInfoModel> UserRequestInfoList = new List<UserRequestInfoModel>();
            // The full request list is the starting set; each later filter replaces or narrows it,
            // in a fixed order.
            UserRequestInfoList = PalGainEngine.Instance.Resolve<AccountService>().GetUserRequestInfo().Select(p => UserRequestInfoModel.FromEntity(p)).ToList();
            if (!string.IsNullOrEmpty(QCId) && QCId != "undefined")
            {
                // A QC id of 0 or less leaves the full request list in place.
                if (int.Parse(QCId) > 0)
                {
                    emileMassViewModel.QCId = int.Parse(QCId);
                    var userList = new List<UserRequestInfoModel>();
                    // This step replaces the list rather than filtering it: the result is the labs
                    // registered for that distribution, built from each register's LabInfo, so it
                    // has to run before the narrowing filters below. The result of
                    // GetQcDistribution is dereferenced directly, so the id must exist.
                    var registers = PalGainEngine.Instance.Resolve<QCService>().GetQcDistribution(int.Parse(QCId)).QCDistributionRegisters;
                    registers.ForEach(info =>
                    {
                        userList.Add(UserRequestInfoModel.FromEntity(info.LabInfo));
                    });
                    UserRequestInfoList = userList;


                }
            }
            if (!string.IsNullOrEmpty(ProjectId))
            {
                if (int.Parse(ProjectId) > 0)
                {
                    emileMassViewModel.ProjectId = int.Parse(ProjectId);
                    var userList = new List<UserRequestInfoModel>();
                    UserRequestInfoList.ForEach(info =>
                    {
                       
                        // Compares against the parsed ProjectId; a request with any other
                        // ProjectId is dropped.
                        if (info.ProjectId == int.Parse(ProjectId))
                        {
                            userList.Add(info);
                        }
                    });
                    UserRequestInfoList = userList;
                }
            }

            if (!string.IsNullOrEmpty(LabNames) && LabNames != "null")
            {
                emileMassViewModel.LabName = LabNames;
                var userList = new List<UserRequestInfoModel>();
                UserRequestInfoList.ForEach(info =>
                {
                    if (!string.IsNullOrEmpty(info.LabName))
                    {
                        // string.Contains is an ordinal, case-sensitive substring test; requests
                        // with a null or empty LabName never match.
                        if (info.LabName.Contains(LabNames))
                        {
                            userList.Add(info);
                        }
                    }

                });
                UserRequestInfoList = userList;
            }
            if (!string.IsNullOrEmpty(Provinces) && Provinces != "null")
            {
                emileMassViewModel.Province1 = Provinces;
                var userList = new List<UserRequestInfoModel>();
                UserRequestInfoList.ForEach(info =>
                {
                    if (!string.IsNullOrEmpty(info.Province))
                    {
                        // Same substring rule for Province; entries without a province are
                        // dropped.
                        if (info.Province.Contains(Provinces))
                        {
                            userList.Add(info);
                        }
                    }
                });
                UserRequestInfoList = userList;
            }
            // count is taken after all filters and before paging, so PageCount reflects the
            // filtered total.
            count = UserRequestInfoList.Count;
            emileMassViewModel.UserRequestInfoList = UserRequestInfoList.Skip(curpage * countpage).Take(countpage).ToList();
            // Ceiling division: 12 items give 12 / 5 = 2 with remainder 2, so PageCount becomes 3;
            // 0 items give 0.
            emileMassViewModel.PageCount = count / countpage;
            if (count % countpage > 0)
            {
                emileMassViewModel.PageCount++;
            }

            // Trace for PageIndex 3 and PageCount 6: first 0, then 1 and 2 from the first loop,
            // then 3, 4 and 5 from the second loop, then 6. The result is [0, 1, 2, 3, 4, 5, 6].
            emileMassViewModel.Pages.Add(0);
            // Adds at most the two pages before the current one and skips values of 0 or below.
            for (var i = PageIndex - 2; i < PageIndex; i++)
            {
                if (i <= 0)
                    continue;
                emileMassViewModel.Pages.Add(i);
            }
            // Adds the current page and up to two after it, stopping before PageCount, which is
            // appended separately. When PageIndex is at or past PageCount, this loop adds nothing.
            for (var i = PageIndex; i <= PageIndex + 2; i++)
            {
                if (i >= emileMassViewModel.PageCount)
                    break;
                emileMassViewModel.Pages.Add(i);
            }
            emileMassViewModel.Pages.Add(emileMassViewModel.PageCount);
            return emileMassViewModel;
        }

        /// <summary>
        /// Runs the same filter chain as the paged overload but returns the whole filtered list.
        /// QCDistributionList stays null, PageCount stays 0 and Pages stays empty.
        /// </summary>
        public static EmileMassViewModel GetEmileMassViewModel(string QCId, string ProjectId, string LabNames, string Provinces)
        {
            EmileMassViewModel emileMassViewModel = new EmileMassViewModel();
            List<UserRequestInfoModel> UserRequestInfoList = new List<UserRequestInfoModel>();
            UserRequestInfoList = PalGainEngine.Instance.Resolve<AccountService>().GetUserRequestInfo().Select(p => UserRequestInfoModel.FromEntity(p)).ToList();
            if (!string.IsNullOrEmpty(QCId) && QCId != "undefined")
            {
                if (int.Parse(QCId) > 0)
                {
                    emileMassViewModel.QCId = int.Parse(QCId);
                    var userList = new List<UserRequestInfoModel>();
                    // Same replacement step as above: the list becomes the distribution's
                    // registered labs before the project, name and province filters narrow it.
                    var registers = PalGainEngine.Instance.Resolve<QCService>().GetQcDistribution(int.Parse(QCId)).QCDistributionRegisters;
                    registers.ForEach(info =>
                    {
                        userList.Add(UserRequestInfoModel.FromEntity(info.LabInfo));
                    });
                    UserRequestInfoList = userList;


                }
            }
            if (!string.IsNullOrEmpty(ProjectId))
            {
                if (int.Parse(ProjectId) > 0)
                {
                    emileMassViewModel.ProjectId = int.Parse(ProjectId);
                    var userList = new List<UserRequestInfoModel>();
                    UserRequestInfoList.ForEach(info =>
                    {

                        if (info.ProjectId == int.Parse(ProjectId))
                        {
                            userList.Add(info);
                        }
                    });
                    UserRequestInfoList = userList;
                }
            }

            if (!string.IsNullOrEmpty(LabNames) && LabNames != "null")
            {
                emileMassViewModel.LabName = LabNames;
                var userList = new List<UserRequestInfoModel>();
                UserRequestInfoList.ForEach(info =>
                {
                    if (!string.IsNullOrEmpty(info.LabName))
                    {
                        if (info.LabName.Contains(LabNames))
                        {
                            userList.Add(info);
                        }
                    }

                });
                UserRequestInfoList = userList;
            }
            if (!string.IsNullOrEmpty(Provinces) && Provinces != "null")
            {
                emileMassViewModel.Province1 = Provinces;
                var userList = new List<UserRequestInfoModel>();
                UserRequestInfoList.ForEach(info =>
                {
                    if (!string.IsNullOrEmpty(info.Province))
                    {
                        if (info.Province.Contains(Provinces))
                        {
                            userList.Add(info);
                        }
                    }
                });
                UserRequestInfoList = userList;
            }
            // No paging here, so every matching request is returned.
            emileMassViewModel.UserRequestInfoList = UserRequestInfoList;

            return emileMassViewModel;
        }

    }

    /// <summary>
    /// Property bag with no behaviour; ProjectId and State are integers, while each form answer
    /// from Form1 to Form13 is kept as a string.
    /// </summary>
    public class ExcelModel
    {
        public string CompanyName { get; set; }

        public string LabName { get; set; }

        public string Address { get; set; }

        public string Province { get; set; }

        public string City { get; set; }

        public string District { get; set; }

        public string PostCode { get; set; }

        public string ManagerName { get; set; }

        public string ManagerPhone { get; set; }

        public string ManagerFax { get; set; }

        public string ManagerMobile { get; set; }

        public string ManagerEmail { get; set; }

        public string OperatorName { get; set; }

        public string OperatorPhone { get; set; }

        public string OperatorFax { get; set; }

        public string OperatorMobile { get; set; }

        public string OperatorEmail { get; set; }

        public int ProjectId { get; set; }

        public DateTime RequestTime { get; set; }

        public DateTime UpdateTime { get; set; }

        public int State { get; set; }

        public string LabCode { get; set; }

        public string LabLoginName { get; set; }

        public string LabPassword { get; set; }

        public string Remarks { get; set; }

        /// <summary>
        /// 本PT是否已经规范进行
        /// </summary>
        public string Form1 { get; set; }
        /// <summary>
        /// 血型参考试剂盒名称
        /// </summary>
        public string Form2 { get; set; }
        /// <summary>
        /// 红细胞ABO血型判读的方法
        /// </summary>
        public string Form3 { get; set; }
        /// <summary>
        /// 红细胞ABO血型正反定型不一致时，是否同时报告结果
        /// </summary>
        public string Form4 { get; set; }
        /// <summary>
        /// Rh(D)血型的报告
        /// </summary>
        public string Form5 { get; set; }
        /// <summary>
        /// 血滴与参考抗血清的比例
        /// </summary>
        public string Form6 { get; set; }
        /// <summary>
        /// 离心时间
        /// </summary>
        public string Form7 { get; set; }
        /// <summary>
        /// 不规则抗体筛查方法
        /// </summary>
        public string Form8 { get; set; }
        /// <summary>
        /// Se3-3参考结果
        /// </summary>
        public string Form9 { get; set; }
        /// <summary>
        /// Se11-2参考结果
        /// </summary>
        public string Form10 { get; set; }
        /// <summary>
        /// PCA3-1
        /// </summary>
        public string Form11 { get; set; }
        /// <summary>
        /// PCA3-2
        /// </summary>
        public string Form12 { get; set; }
        /// <summary>
        /// PCA3-3
        /// </summary>
        public string Form13 { get; set; }
    }

    /// <summary>
    /// Each field is set to a fixed label string by its initializer, and nothing in this class
    /// changes them.
    /// </summary>
    public class subject3
    {
        public string CB3_11 = "患者血浆P1";
        public string CB3_12 =  "患者血浆P2";
        public string CB3_13 =  "患者血浆P3";
        public string CB3_14 = "患者细胞P1";
        public string CB3_15 = "患者细胞P2";
        public string cb3_16 = "患者细胞P3";
        public string CB3_17 =  "献血者细胞Dw";
        public string CB3_18 = "献血者细胞Dy";
        public string CB3_19 = "献血者细胞Dz";

    }
}
