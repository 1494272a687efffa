/*
 * Builds one page of lab applications, ten per page, for the back office, together with the page
 * numbers to show in a pager. GetUserRequestViewModel counts the records that match a state and an
 * optional single-field substring search, turns that count into PageCount, and calls Tolist with
 * the same state and search to fetch the page. GetUserRequestViewModelByDate does the same for
 * State 1 records whose UpdateTime lies strictly between two dates, sorted by LabCode. Both
 * methods fill Pages the same way, so a view can render either result.
 */
using PalGain.Core;
using peltaRia.Data.Domain.Account;
using peltaRia.Service.Account;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace peltaRia.Models.Backstage
{
    public class UserRequestPageViewModel
    {
        /// <summary>
        /// 搜索条件
        /// </summary>
        public string where = "";
        /// <summary>
        /// 状态
        /// </summary>
        public int StateId = 0;
        /// <summary>
        /// 搜索的属性
        /// </summary>
        public string name = "";

        /// <summary>
        /// 实验室列表
        /// </summary>
        public List<UserRequestInfoModel> UserRequestInfoList { get; set; }
        /// <summary>
        /// 当前页码
        /// </summary>
        public int CurrentPageIndex = 1;

        /// <summary>
        /// 页码集
        /// </summary>
        public List<int> Pages = new List<int>();
        /// <summary>
        /// 总页数
        /// </summary>
        public int PageCount { get; set; }

        public UserRequestInfoModel CurrentUserRequestInfo { get; set; }

        /// <summary>
        /// PageIndex is 1-based. The count and the list use the same state and search filter, so
        /// PageCount matches the rows Tolist can return.
        /// </summary>
        public static UserRequestPageViewModel GetUserRequestViewModel(int PageIndex, int SId,string where = null,string name = null,string admin = null)
        {          
            var model = new UserRequestPageViewModel();
            //先得到所有数
            int totalRecordCount = PalGainEngine.Instance.Resolve<AccountService>().GetUserRequestInfo().Where(p => p.State == SId).Count();
            //判断搜索条件是否为空，不为空就做搜索处理
            if(!String.IsNullOrEmpty(where)&&!String.IsNullOrEmpty(name))
            {

                model.name = name;

                // Each branch keeps records whose chosen field is non-empty and contains the
                // search text, so records with that field empty never match.
                if (name == "LabCode")
                {
                    totalRecordCount = PalGainEngine.Instance.Resolve<AccountService>().GetUserRequestInfo().Where(p => p.State == SId && !string.IsNullOrEmpty(p.LabCode) && (p.LabCode.Contains(where))).Count();
                }
                if (name == "LabLoginName")
                {
                    totalRecordCount = PalGainEngine.Instance.Resolve<AccountService>().GetUserRequestInfo().Where(p => p.State == SId && !string.IsNullOrEmpty(p.LabLoginName) && (p.LabLoginName.Contains(where))).Count();
                }
                if (name == "CompanyName")
                {
                    totalRecordCount = PalGainEngine.Instance.Resolve<AccountService>().GetUserRequestInfo().Where(p => p.State == SId && !string.IsNullOrEmpty(p.CompanyName) && (p.CompanyName.Contains(where))).Count();
                }
                if (name == "LabName")
                {
                    totalRecordCount = PalGainEngine.Instance.Resolve<AccountService>().GetUserRequestInfo().Where(p => p.State == SId && !string.IsNullOrEmpty(p.LabName) && (p.LabName.Contains(where))).Count();
                }
                if (name == "Address")
                {
                    totalRecordCount = PalGainEngine.Instance.Resolve<AccountService>().GetUserRequestInfo().Where(p => p.State == SId && !string.IsNullOrEmpty(p.Address) && (p.Address.Contains(where))).Count();
                }
                if (name == "Province")
                {
                    totalRecordCount = PalGainEngine.Instance.Resolve<AccountService>().GetUserRequestInfo().Where(p => p.State == SId && !string.IsNullOrEmpty(p.Province) && (p.Province.Contains(where))).Count();
                }
            }

            // The offset is in pages, not rows. Tolist multiplies it by capacity, so PageIndex 3
            // skips 20 rows and takes 10.
            int offset = PageIndex - 1;
            int capacity = 10;

            // Integer division plus the remainder check rounds up. For example, 25 records give
            // 25/10 = 2 and a remainder of 5, so PageCount is 3. Zero records give 0.
            model.PageCount = totalRecordCount / capacity;

            if (totalRecordCount % capacity > 0)
            {
                model.PageCount++;
            }

            model.StateId = SId;
            model.UserRequestInfoList = Tolist(offset, capacity, SId, where, name,admin);

            // Pages starts with 0 and ends with PageCount, with up to two pages before PageIndex
            // and up to three from PageIndex onward in between.
            model.Pages.Add(0);

            // Adds up to two earlier pages and skips values of 0 or less. For PageIndex 1 both
            // candidates, -1 and 0, are skipped.
            for (int i = PageIndex - 2; i < PageIndex; i++)
            {
                if (i <= 0)
                    continue;
                else
                    model.Pages.Add(i);
            }

            // Stops at the first page not below PageCount, which the final Add appends anyway. For
            // example, PageIndex 5 with PageCount 12 gives 0,3,4,5,6,7,12, and PageIndex 1 with
            // PageCount 3 gives 0,1,2,3.
            for (int i = PageIndex; i <= PageIndex + 2; i++)
            {
                if (i < model.PageCount)
                    model.Pages.Add(i);
                else
                    break;
            }

            model.Pages.Add(model.PageCount);

            return model;
        }

        /// <summary>
        /// Takes no search or admin arguments. The state is fixed at 1 and the order is always
        /// LabCode ascending.
        /// </summary>
        public static UserRequestPageViewModel GetUserRequestViewModelByDate(int PageIndex, DateTime? date1, DateTime? date2)
        {
            var model = new UserRequestPageViewModel();

            // Both date bounds are exclusive, so a record updated exactly at date1 or date2 is not
            // counted.
            int totalRecordCount = PalGainEngine.Instance.Resolve<AccountService>().GetUserRequestInfo().Where(p => p.State == 1 && p.UpdateTime > date1 && p.UpdateTime < date2).Count();

            int offset = PageIndex - 1;
            int capacity = 10;

            model.PageCount = totalRecordCount / capacity;

            if (totalRecordCount % capacity > 0)
            {
                model.PageCount++;
            }

            model.StateId = 1;
            // The filter repeats the count's filter so the page and PageCount agree. ToList runs
            // before Skip and Take, so all matching records are fetched and then paged in memory.
            model.UserRequestInfoList = PalGainEngine.Instance.Resolve<AccountService>().GetUserRequestInfo().Where(p => p.State == 1 && p.UpdateTime > date1 && p.UpdateTime < date2).OrderBy(p => p.LabCode).ToList().Skip(offset * capacity).Take(capacity).Select(p => UserRequestInfoModel.FromEntity(p)).ToList();

            model.Pages.Add(0);

            for (int i = PageIndex - 2; i < PageIndex; i++)
            {
                if (i <= 0)
                    continue;
                else
                    model.Pages.Add(i);
            }

            for (int i = PageIndex; i <= PageIndex + 2; i++)
            {
                if (i < model.PageCount)
                    model.Pages.Add(i);
                else
                    break;
            }

            model.Pages.Add(model.PageCount);

            return model;
        }


        /// <summary>
        /// Returns at most capacity rows, starting at offset * capacity within the records of state
        /// SId.
        /// </summary>
        public static List<UserRequestInfoModel> Tolist(int offset, int capacity, int SId, string where, string name, string admin)
        {
            //获取申请列表
            List<UserRequestInfoModel> list = new List<UserRequestInfoModel>();
            //先获取所有数据
            //判断是否为管理员，是按实验室编号排序，不是按时间排序
            var alllist= PalGainEngine.Instance.Resolve<AccountService>().GetUserRequestInfo().OrderByDescending(p => p.RequestTime).Where(p => p.State == SId);

            // Only the exact string admin switches to LabCode ascending. The ToList here
            // materializes the sorted sequence, and the later filters and paging run on that
            // in-memory list.
            if (admin == "admin")
            {
                alllist = alllist.OrderBy(p => p.LabCode).ToList();
            }
            //获取对应数据
            list = alllist.Skip(offset * capacity).Take(capacity).Select(p => UserRequestInfoModel.FromEntity(p)).ToList();

            ////是否有根据搜索的属性进行搜索
            if (!String.IsNullOrEmpty(where) && !String.IsNullOrEmpty(name))
            {
                if (name == "LabCode")
                {
                    list = alllist.Where(p => p.State == SId && !string.IsNullOrEmpty(p.LabCode) && (p.LabCode.Contains(where))).Skip(offset * capacity).Take(capacity).Select(p => UserRequestInfoModel.FromEntity(p)).ToList();
                }
                if (name == "LabLoginName")
                {
                    list = alllist.Where(p => p.State == SId && !string.IsNullOrEmpty(p.LabLoginName) && (p.LabLoginName.Contains(where))).Skip(offset * capacity).Take(capacity).Select(p => UserRequestInfoModel.FromEntity(p)).ToList();
                }
                if (name == "CompanyName")
                {
                    list = alllist.Where(p => p.State == SId && !string.IsNullOrEmpty(p.CompanyName) && (p.CompanyName.Contains(where))).Skip(offset * capacity).Take(capacity).Select(p => UserRequestInfoModel.FromEntity(p)).ToList();
                }
                if (name == "LabName")
                {
                    list = alllist.Where(p => p.State == SId && !string.IsNullOrEmpty(p.LabName) && (p.LabName.Contains(where))).Skip(offset * capacity).Take(capacity).Select(p => UserRequestInfoModel.FromEntity(p)).ToList();
                }
                if (name == "Address")
                {
                    list = alllist.Where(p => p.State == SId && !string.IsNullOrEmpty(p.Address) && (p.Address.Contains(where))).Skip(offset * capacity).Take(capacity).Select(p => UserRequestInfoModel.FromEntity(p)).ToList();
                }
                if (name == "Province")
                {
                    list = alllist.Where(p => p.State == SId && !string.IsNullOrEmpty(p.Province) && (p.Province.Contains(where))).Skip(offset * capacity).Take(capacity).Select(p => UserRequestInfoModel.FromEntity(p)).ToList();
                }
            }

            return list.ToList();
        }
    }
}
