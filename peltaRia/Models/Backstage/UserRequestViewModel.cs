/*
 * Builds the paged list of user requests for a backstage view and converts single records between
 * the view model and the UserRequestInfo entity. GetUserRequestViewModel counts the records in one
 * state, optionally narrowed by a substring match on a chosen field. It then derives the page
 * count and the page-number strip, and calls Tolist with the same state and filter to fetch one
 * ten-record page. Both paths resolve AccountService through PalGainEngine and apply identical
 * filters, so the count and the page contents agree.
 */
using Newtonsoft.Json;
using PalGain.Core;
using peltaRia.Data.Domain.Account;
using peltaRia.Service.Account;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace peltaRia.Models.Backstage
{
    public class UserRequestViewModel
    {
        public List<UserRequestInfo> UserRequestInfoList { get; set; }
        public int PageCount { get; set; }
        public UserRequestInfo CurrentUserRequestInfo { get; set; }

        public int Id { get; set; }
        public bool IsSelected { get; set; }
        public string CompanyName { get; set; }
        public string LabName { get; set; }
        public string LabCode { get; set; }
        public string Province { get; set; }
        public int ProjectId { get; set; }
        public bool IsCharged { get; set; }
        public string SampleNo { get; set; }
        public bool IsSendEMS { get; set; }
        public string EMSNo { get; set; }
        public string PacketContent { get; set; }
        public string Remark { get; set; }
        public int QCDistributionRegisterId { get; set; }

        /// <summary>
        /// Copies only the identity, company, lab, province and project fields, and always starts
        /// the row unselected.
        /// </summary>
        public static UserRequestViewModel FromEntity(UserRequestInfo entity)
        {
            UserRequestViewModel model = new UserRequestViewModel { IsSelected = false, CompanyName = entity.CompanyName, LabName = entity.LabName, LabCode = entity.LabCode, Province = entity.Province, ProjectId = entity.ProjectId, Id = entity.Id };
            return model;
        }
        /// <summary>
        /// With Id 0 or less, or no stored match, a new entity is returned built from the five
        /// copied fields and without an Id. When a stored record with that Id exists, that record
        /// is returned instead, and only its ProjectId is taken from the view model.
        /// </summary>
        public static UserRequestInfo ToEntity(UserRequestViewModel viewModel)
        {
            UserRequestInfo userRequestInfo = new UserRequestInfo { CompanyName = viewModel.CompanyName, LabName = viewModel.LabName, LabCode = viewModel.LabCode, Province = viewModel.Province, ProjectId = viewModel.ProjectId };
            if (viewModel.Id > 0)
            {
                AccountService accountService = PalGainEngine.Instance.Resolve<AccountService>();
                UserRequestInfo stored = accountService.GetUserRequestInfo().Where(p => p.Id == viewModel.Id).FirstOrDefault();
                if (stored != null)
                {
                    userRequestInfo = stored;
                    userRequestInfo.ProjectId = viewModel.ProjectId;
                }
            }
            return userRequestInfo;
        }
        /// <summary>
        /// Filter text, state and filter field name kept on the model for the view; StateId is set
        /// on each load, and name only when a filter applies.
        /// </summary>
        public string @where = "";
        public int StateId = 0;
        public string name = "";

        /// <summary>
        /// PageIndex is one-based. A filter applies only when both where and name are non-empty; a
        /// name other than the five handled field names leaves the unfiltered state count in place.
        /// </summary>
        public static UserRequestViewModel GetUserRequestViewModel(int PageIndex, int SId, string where, string name)
        {
            UserRequestViewModel viewModel = new UserRequestViewModel();
            AccountService accountService = PalGainEngine.Instance.Resolve<AccountService>();
            var totalCount = accountService.GetUserRequestInfo().Where(p => p.State == SId).Count();
            if (!string.IsNullOrEmpty(where) && !string.IsNullOrEmpty(name))
            {
                viewModel.name = name;
                if (name == "LabCode")
                {
                    totalCount = accountService.GetUserRequestInfo().Where(p => p.State == SId && p.LabCode.Contains(where)).Count();
                }
                if (name == "LabLoginName")
                {
                    totalCount = accountService.GetUserRequestInfo().Where(p => p.State == SId && p.LabLoginName.Contains(where)).Count();
                }
                if (name == "CompanyName")
                {
                    totalCount = accountService.GetUserRequestInfo().Where(p => p.State == SId && p.CompanyName.Contains(where)).Count();
                }
                if (name == "LabName")
                {
                    totalCount = accountService.GetUserRequestInfo().Where(p => p.State == SId && p.LabName.Contains(where)).Count();
                }
                if (name == "Address")
                {
                    totalCount = accountService.GetUserRequestInfo().Where(p => p.State == SId && p.Address.Contains(where)).Count();
                }
            }
            // Converts the one-based page index into the zero-based page offset that Tolist
            // multiplies by the page size.
            int OffsetIndex = PageIndex - 1;
            int count = 10;
            // Rounds up, so 23 records give 23 / 10 = 2, and the remainder 3 raises it to 3 pages.
            viewModel.PageCount = totalCount / count;
            if (totalCount % count > 0)
            {
                viewModel.PageCount++;
            }
            viewModel.StateId = SId;
            viewModel.UserRequestInfoList = Tolist(OffsetIndex, count, SId, where, name);
            // The strip opens with 0 and ends with PageCount, wrapped around up to two pages
            // before and two from PageIndex. For PageIndex 3 of 5 it gives 0, 1, 2, 3, 4, 5; with
            // no records it gives 0, 0.
            viewModel.Pages.Add(0);
            for (int i = PageIndex - 2; i < PageIndex; i++)
            {
                if (i > 0)
                {
                    viewModel.Pages.Add(i);
                }
            }
            // Stops before PageCount so the last page is not listed twice when the final Add
            // appends it.
            for (int i = PageIndex; i <= PageIndex + 2; i++)
            {
                if (i >= viewModel.PageCount)
                {
                    break;
                }
                viewModel.Pages.Add(i);
            }
            viewModel.Pages.Add(viewModel.PageCount);
            return viewModel;
        }

        public int CurrentPageIndex = 1;
        public List<int> Pages = new List<int>();
        /// <summary>
        /// Returns capacity records after skipping offset * capacity, so offset 2 with capacity 10
        /// yields records 21 to 30 of the matching set. The unfiltered page is fetched first and is
        /// replaced when a recognised field filter applies.
        /// </summary>
        public static List<UserRequestInfo> Tolist(int offset, int capacity, int SId, string where, string name)
        {
            List<UserRequestInfo> list = new List<UserRequestInfo>();
            AccountService accountService = PalGainEngine.Instance.Resolve<AccountService>();
            list = accountService.GetUserRequestInfo().Where(p => p.State == SId).Skip(offset * capacity).Take(capacity).ToList();
            if (!string.IsNullOrEmpty(where) && !string.IsNullOrEmpty(name))
            {
                if (name == "LabCode")
                {
                    list = accountService.GetUserRequestInfo().Where(p => p.State == SId && p.LabCode.Contains(where)).Skip(offset * capacity).Take(capacity).ToList();
                }
                if (name == "LabLoginName")
                {
                    list = accountService.GetUserRequestInfo().Where(p => p.State == SId && p.LabLoginName.Contains(where)).Skip(offset * capacity).Take(capacity).ToList();
                }
                if (name == "CompanyName")
                {
                    list = accountService.GetUserRequestInfo().Where(p => p.State == SId && p.CompanyName.Contains(where)).Skip(offset * capacity).Take(capacity).ToList();
                }
                if (name == "LabName")
                {
                    list = accountService.GetUserRequestInfo().Where(p => p.State == SId && p.LabName.Contains(where)).Skip(offset * capacity).Take(capacity).ToList();
                }
                if (name == "Address")
                {
                    list = accountService.GetUserRequestInfo().Where(p => p.State == SId && p.Address.Contains(where)).Skip(offset * capacity).Take(capacity).ToList();
                }
            }
            return list.ToList();
        }

    }
}
