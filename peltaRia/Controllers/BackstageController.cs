/*
 * Runs the administrator back office of a quality-evaluation web application. It covers admin
 * login, approval rules for each distribution, distributions and their lab registrations, standard
 * and lab answers, lab records, notice and template menu entries, queued email records, and Excel,
 * PDF and report exports. Every action works through the two injected services (an account service
 * and a QC service) plus a shared static random generator. DoLogin must succeed first, because it
 * writes the login_admin cookie holding the admin user id; GetAdmin, UpdatePwdView and DoSubmitAll
 * later read that cookie. Most actions carry [AdminLogin]. Results come back as views, short JSON
 * strings such as "ok" or "nolab", JSON view models, redirects, or content written straight to the
 * response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using BatchService.Framework.Utility;
using peltaRia.Data.Domain;
using peltaRia.Data.Domain.Account;
using peltaRia.Service.Account;
using PalGain.Core;
using peltaRia.App_Start.Attribute;
using peltaRia.Data.Domain.Backstage;
using peltaRia.Service;
using peltaRia.Service.QC;
using peltaRia.Models.Backstage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Data;
using System.Security.Cryptography;
using GemBox.Spreadsheet;
using System.Diagnostics;

namespace peltaRia.Controllers
{
    /// <summary>
    /// Holds no per-request state of its own beyond the injected services. It reads the login_admin
    /// cookie and the ValidateCode session entry. Several actions return the same view model they
    /// received, with a few fields changed.
    /// </summary>
    public class BackstageController : Controller
    {
        /// <summary>
        /// Account-side service: admin users, lab records (UserRequestInfo), menu and template
        /// records, and queued email records all go through it.
        /// </summary>
        private AccountService m_AccountService;
        /// <summary>
        /// Quality-control service: distributions, their lab registrations, approvals, result
        /// percentages, mail sending and report rendering all go through it.
        /// </summary>
        private QCService _qcService;

        /// <summary>
        /// One generator shared by every controller instance and request; NextPasswordDigit is its
        /// only user.
        /// </summary>
        private static readonly RandomNumberGenerator m_PasswordGenerator = RandomNumberGenerator.Create();

        /// <summary>
        /// Both services come from the caller (dependency injection); the controller never creates
        /// them itself.
        /// </summary>
        public BackstageController(AccountService l_AccountService, QCService i_qcService)
        {
            this._qcService = i_qcService;
            this.m_AccountService = l_AccountService;
        }

        /// <summary>
        /// Produces one random digit for generated lab passwords by drawing single bytes from the
        /// shared generator and rejecting high values so the modulo stays even.
        /// </summary>
        private static int NextPasswordDigit()
        {
            byte[] buffer = new byte[1];
            // The loop repeats while the byte is 252 or more. That keeps the 252 values 0..251,
            // and 252 is exactly 28 × 9, so each remainder 0..8 comes from 28 bytes.
            do
            {
                m_PasswordGenerator.GetBytes(buffer);
            }
            while (buffer[0] >= 252);
            // Example: byte 200 gives 200 % 9 = 2. Byte 253 is rejected and redrawn. The result is
            // always in 0..8.
            return buffer[0] % 9;
        }

        #region【管理员登陆】

        /// <summary>
        /// Shows the login form. The returnurl value is passed through to the view as
        /// CurrentEnvirnoment, and the other fields start empty.
        /// </summary>
        public ActionResult Login(string returnurl)
        {
            var currentEnvirnoment = returnurl;
            // Removing the admin cookie here means opening the login page also ends any current
            // admin session kept in that cookie.
            Cookie.Remove("login_admin");
            BatchService.Framework.Utility.LogHelper.Debug("测试");
            return View(new UserInfo() { UserNo = "", Password = "", Remark = "", CurrentEnvirnoment = currentEnvirnoment });
        }

        /// <summary>
        /// 管理员登录
        /// </summary>
        /// <returns></returns>
        public ActionResult DoLogin(UserInfo userInfo)
        {

            try
            {
                BatchService.Framework.Utility.LogHelper.Debug("管理员用户请求登录");
                // Compares the posted Remark field with the captcha code kept in session. A
                // mismatch returns "yzm" without checking the password. If the session entry is
                // missing, ToString throws, and the catch below returns that exception's message.
                if (userInfo.Remark != Session["ValidateCode"].ToString())
                    return Json("yzm", JsonRequestBehavior.AllowGet);
                // Stored admin passwords are kept as MD5Encrypt3 hashes, so the posted password is
                // hashed the same way before comparison.
                var md5_password = MD5Helper.MD5Encrypt3(userInfo.Password);
                // Loads the user set from GetUsers and takes the first user whose UserNo and
                // stored hash both match; null means no match.
                var u = m_AccountService.GetUsers().FirstOrDefault(p => p.UserNo == userInfo.UserNo && p.Password == md5_password);
  
                if (u != null)
                {
                    // Stores the user's Id in the login_admin cookie, with 60 as the helper's
                    // third argument. Other actions read this id back with Cookie.GetValue.
                    Cookie.Save("login_admin", u.Id.ToString(), 60);
                    BatchService.Framework.Utility.LogHelper.Debug("管理员登录成功");
                    return Json("ok", JsonRequestBehavior.AllowGet);
                }

                // A failed match is turned into an exception so that it shares the catch path. The
                // client receives the exception message as its JSON string.
                throw new Exception("无效的用户名密码!");
            }
            catch (Exception ex)
            {
                BatchService.Framework.Utility.LogHelper.Error(ex.ToString());
                // Every failure, including a captcha lookup error, ends here and returns the
                // exception text as JSON with GET allowed.
                return Json(ex.Message, JsonRequestBehavior.AllowGet);
            }
        }

        public ActionResult UpdatePwdView()
        {
            // The cookie holds the admin id written by DoLogin. If it is empty or not positive, an
            // empty UserInfo is rendered; int.Parse throws on a non-numeric cookie.
            string id = Cookie.GetValue("login_admin");
            UserInfo info = new UserInfo();
            if (!string.IsNullOrEmpty(id) && int.Parse(id) > 0)
            {
                info = m_AccountService.Users(int.Parse(id));
                return View(info);
            }
            else
            {
                return View(info);
            }
        }

        [AdminLogin]
        public ActionResult UpdatePwd(UserInfo info)
        {
            // Hashes the posted plain password with the same MD5Encrypt3 helper used by DoLogin,
            // so the new value will match at the next login.
            info.Password = MD5Helper.MD5Encrypt3(info.Password);
            // The posted UserInfo is handed to UpdateUser as-is, so its Id and other bound fields
            // decide which user record is written.
            m_AccountService.UpdateUser(info);
            return Json("ok");
        }

        public ActionResult GetAdmin()
        {
            UserInfo info = new UserInfo();
            string id = Cookie.GetValue("login_admin");
            // Same cookie check as UpdatePwdView. With a valid positive id the user is returned as
            // JSON; otherwise an empty UserInfo is returned.
            if (!string.IsNullOrEmpty(id) && int.Parse(id) > 0)
            {
                info = m_AccountService.Users(int.Parse(id));
                return Json(info, JsonRequestBehavior.AllowGet);
            }
            else
            {
                return Json(info);
            }
        }
        #endregion

        #region 质评审批

        /// <summary>
        /// Approvals reuses StandAnswerManagePageViewModel, the same page model as
        /// StandAnswerManage and AnswerManage.
        /// </summary>
        [AdminLogin]
        public ActionResult Approvals()
        {
            return View(new StandAnswerManagePageViewModel());
        }

        /// <summary>
        /// 审批详情
        /// </summary>
        /// <param name="qcDistributionId"></param>
        /// <returns></returns>
        [AdminLogin]
        public ActionResult ApprovalDetail(int qcDistributionId)
        {
            return View(new ApprovalDetailsPageViewModel(qcDistributionId));
        }

        /// <summary>
        /// 导入以往审批
        /// </summary>
        /// <param name="qcTargetDistId"></param>
        /// <param name="qcSourceDistId"></param>
        /// <returns></returns>
        [HttpPost]
        [AdminLogin]
        public ActionResult ImportApprovals(int qcTargetDistId, int qcSourceDistId)
        {
            // Both lists are materialized with ToList before any deletion, so the source list is
            // fixed before the target rows are removed.
            List<ApprovalInfo> sourceApprovals = _qcService.GetApprovals().Where(p => p.QCDistributionID == qcSourceDistId).ToList();
            List<ApprovalInfo> targetApprovals = _qcService.GetApprovals().Where(p => p.QCDistributionID == qcTargetDistId).ToList();
            // 删除目标试图中的所有
            targetApprovals.ForEach(x =>
            {
                // Clearing the target first means the import replaces the target's approvals
                // rather than merging with them.
                _qcService.DeleteApproval(x);
            });

            // 然后复制
            sourceApprovals.ForEach(x =>
            {
                // Each source approval is copied field by field into a new object, so the source
                // rows stay unchanged.
                ApprovalInfo newOne = ClassValueCopier.Mapper<ApprovalInfo, ApprovalInfo>(x);
                // Resetting Id to 0 and pointing QCDistributionID at the target makes SaveApproval
                // store each copy as a new row of the target distribution.
                newOne.Id = 0;
                newOne.QCDistributionID = qcTargetDistId;
                _qcService.SaveApproval(newOne);
            });

            // Returns the rebuilt detail model for the target, so the page shows the imported
            // approvals.
            return Json(new ApprovalDetailsPageViewModel(qcTargetDistId));
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        [HttpPost]
        [AdminLogin]
        public ActionResult SaveApprovalDetail(ApprovalDetailsPageViewModel viewModel)
        {
            // Stamps every posted approval with the page's distribution id before saving, so rows
            // bound without that id still attach to this distribution.
            viewModel.Approvals.ForEach(x =>
            {
                x.QCDistributionID = viewModel.qcDistributionId;
                _qcService.SaveApproval(ApprovalInfoViewModel.ToEntity(x));
            });

            return Json("");
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        [HttpPost]
        [AdminLogin]
        public ActionResult DeleteApprovalDetail(ApprovalInfoViewModel viewModel)
        {
            // Looks the approval up by Id through a QCService resolved from PalGainEngine and
            // passes the match, or null, to DeleteApproval.
            _qcService.DeleteApproval(PalGainEngine.Instance.Resolve<QCService>().GetApprovals().FirstOrDefault(p => p.Id == viewModel.Id));
            return Json("");
        }
        #endregion

        #region 质评发放
        //质评发放
        [AdminLogin]
        public ActionResult QCDistribution()
        {
            return View(new QCDistributionPageViewModel());
        }

        /// <summary>
        /// 为质评发放准备数据
        /// </summary>
        /// <param name="qcDistId"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        [AdminLogin]
        public ActionResult QCDistributionLabs(int qcDistId, int pageIndex)
        {
            // The GET variant renders one page of registered labs, 20 per page.
            return View(new QCDistributionPageViewModel(qcDistId, pageIndex, 20));
        }

        [HttpPost]
        [AdminLogin]
        public ActionResult QCDistributionLabs(int qcDistId, string keyWord)
        {
            // The POST variant filters by keyword and always returns page 1, with 20 per page, as
            // JSON.
            return Json(new QCDistributionPageViewModel(qcDistId, keyWord, 1, 20));
        }

        [HttpPost]
        [AdminLogin]
        public ActionResult DosendBatchEmail(int type, int qcDistributionId, int projectId)
        {
            // Selects every lab registration of the distribution; the actual query runs only when
            // it is enumerated below.
            var query = this._qcService.GetQcDistributionRegisters()
                .Where(p => p.QCDistributionId == qcDistributionId);

            // A projectId of 0 or less leaves the project filter off, so every project in the
            // distribution is mailed.
            if (projectId > 0)
            {
                query = query.Where(p => p.ProjectId == projectId);
            }

            // Returns "nolab" when nothing matches, so the client can tell an empty selection from
            // a send.
            if (query == null || query.Count() == 0)
            {
                return Json("nolab");
            }

            // Materializes the registrations once and sends one mail per registration, passing its
            // LabInfo, the registration and the mail type code.
            query.ToList().ForEach(x =>
            {
                this._qcService.SendMail(x.LabInfo, x, type);
            });

            return Json("OK");
        }

        [HttpPost]
        [AdminLogin]
        public ActionResult SendEmail(int type, int qcDistRegInfoId)
        {
            // Looks the single registration up by Id; a missing registration or one without
            // LabInfo gives "nolab".
            var regInfo = _qcService.GetQcDistributionRegisters()
                .FirstOrDefault(p => p.Id == qcDistRegInfoId);
            if (regInfo == null || regInfo.LabInfo == null)
                return Json("nolab");
            _qcService.SendMail(regInfo.LabInfo, regInfo, type);

            return Json("OK");
        }

        [AdminLogin]
        public ActionResult ConfigrmFee(QCDistributionRegisterInfoViewModel regInfoViewModel)
        {
            // ToEntityByLabCode resolves the stored registration from the posted model. When it
            // returns null, the posted model is echoed back unchanged and nothing is saved.
            var info = regInfoViewModel.ToEntityByLabCode(regInfoViewModel);
            if (info == null) return Json(regInfoViewModel);

            info.LetterNo = regInfoViewModel.LetterNo;
            info.ChargeRemark = regInfoViewModel.ChargeRemark;
            info.IsCharged = true;
            // The charge letter number, remark, charged flag and charge time are all set before
            // the single save below.
            info.ChargeTime = DateTime.Now;

            this._qcService.SaveQcDistributionRegister(info);

            // 然后发邮件
            var labInfo = this.m_AccountService.GetUserRequestInfoQueryable()
                .FirstOrDefault(p => p.LabCode == regInfoViewModel.LabCode);
            // The mail needs the lab record, found by LabCode. If no lab matches, the save still
            // stands and only the mail is skipped.
            if (labInfo != null)
            {
                this._qcService.SendMail(labInfo, info, 14);

            }

            // Only the response model is flagged; the client uses it to refresh its row without
            // reloading.
            regInfoViewModel.IsCharged = true;
            return Json(regInfoViewModel);
        }

        [AdminLogin]
        public ActionResult ConfigrmEMS(QCDistributionRegisterInfoViewModel regInfoViewModel)
        {
            // Same lookup-or-echo rule as ConfigrmFee. The EMS number, sent flag and send time are
            // stored before any mail.
            var info = regInfoViewModel.ToEntityByLabCode(regInfoViewModel);
            if (info == null) return Json(regInfoViewModel);

            info.EMSNo = regInfoViewModel.EMSNo;
            info.IsSendEMS = true;
            info.SendEMSTime = DateTime.Now;

            this._qcService.SaveQcDistributionRegister(info);

            // 然后发邮件
            if (regInfoViewModel.IsSendEmail)
            {
                // Mail is sent only when the posted IsSendEmail flag is set and a lab with the
                // posted LabCode exists.
                var labInfo = this.m_AccountService.GetUserRequestInfoQueryable()
                    .FirstOrDefault(p => p.LabCode == regInfoViewModel.LabCode);
                if (labInfo != null)
                {
                    this._qcService.SendMail(labInfo, info, 13);
                }
            }

            return Json(regInfoViewModel);
        }

        [HttpPost]
        [AdminLogin]
        public ActionResult ImportLabs(int oriDistId, int TargetDistId)
        {
            // The target distribution must exist; otherwise the response is HTTP 404 and nothing
            // is deleted.
            var qcDistInfo = this._qcService.GetQcDistributions().FirstOrDefault(p => p.Id == TargetDistId);
            if (qcDistInfo == null)
            {
                return HttpNotFound();
            }
            // The target's current registrations are listed first and then deleted one by one, so
            // the import replaces them.
            var labs = this._qcService.GetQcDistributionRegisters().Where(p => p.QCDistributionId == TargetDistId).ToList();
            //先全部删除
            for (var i = 0; i < labs.Count; ++i)
            {
                this._qcService.DeleteQcDistributionRegister(labs[i]);
            }
            // Copies only origin registrations whose lab has State 1. Each copy carries just LabId
            // and ProjectId; answer and charge fields are not carried over.
            this._qcService.GetQcDistributionRegisters().Where(p => p.QCDistributionId == oriDistId && p.LabInfo.State == 1).ToList().ForEach(x =>
            {
                var qcDistInfoReginfo = new QCDistributionRegisterInfo();
                qcDistInfoReginfo.QCDistributionId = TargetDistId;
                // Id 0 marks each copy as new for the save of the distribution below.
                qcDistInfoReginfo.Id = 0;
                qcDistInfoReginfo.LabId = x.LabId;
                qcDistInfoReginfo.ProjectId = x.ProjectId;
                qcDistInfoReginfo.ModifyTime = DateTime.Now;
                // The new registrations are added to the target's collection rather than saved one
                // by one, so they are stored by the SaveQcDistribution call that follows.
                qcDistInfo.QCDistributionRegisters.Add(qcDistInfoReginfo);
            });
            this._qcService.SaveQcDistribution(qcDistInfo);

            // Responds with page 1 of the target's lab list, 20 per page.
            return Json(new QCDistributionPageViewModel(TargetDistId, 1, 20));
        }

        /// <summary>
        /// 切换到下一个测评表
        /// </summary>
        /// <param name="regInfoViewModel"></param>
        /// <returns></returns>
        [AdminLogin]
        public ActionResult switchNextOne(QCDistributionRegisterInfoViewModel regInfoViewModel)
        {

            // Resolves the current registration from the posted model; if that fails, the posted
            // model is returned unchanged.
            var info = regInfoViewModel.ToEntityByLabCode(regInfoViewModel);
            if (info == null)
                return Json(regInfoViewModel);

            // The QC service decides which registration comes next; its result is converted to a
            // view model for the client.
            var nextOne = this._qcService.GetNextOneQCDistRegInfo(info);
            var nextOneVm = QCDistributionRegisterInfoViewModel.FromEntity(nextOne);

            // The answer fields are cleared so the answer data is not sent back in this JSON
            // response.
            nextOneVm.AnswerInfo = null;
            nextOneVm.AnswerJSON = "";
            return Json(nextOneVm);
        }

        #endregion

        #region 标准答案管理
        [AdminLogin]
        public ActionResult StandAnswerManage()
        {
            return View(new StandAnswerManagePageViewModel());
        }

        [AdminLogin]
        public ActionResult StandAnswerInfo(int qcDistributionId)
        {
            // Builds the standard-answer page model for one distribution through
            // ShowPageViewModel.GetStandAnswerInfo.
            return View(new ShowPageViewModel().GetStandAnswerInfo(qcDistributionId));
        }

        /// <summary>
        /// 保存 测评信息
        /// </summary>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        [AdminLogin]
        public ActionResult SaveStandAnswerInfo(QCDistributionRegisterInfoViewModel viewModel)
        {
            // The standard answer is stored on the distribution itself. A distribution model
            // carrying only Id and the two answer fields is converted with ToEntityForAnswerInfo
            // and saved.
            this._qcService.SaveQcDistribution(
                     QCDistributionInfoViewModel.ToEntityForAnswerInfo(new QCDistributionInfoViewModel() { AnswerInfo = viewModel.AnswerInfo, AnswerJSON = viewModel.AnswerJSON, Id = viewModel.QCDistributionId }));

            return Json("");
        }

        [AdminLogin]
        public ActionResult AnswerList(int qcDistributionId, string pageIndex)
        {
            try
            {
                // An empty pageIndex means page 1. A non-numeric one makes Convert.ToInt32 throw,
                // and the catch returns the error text as content.
                int pageIndexInt = 1;
                if (!string.IsNullOrEmpty(pageIndex))
                {
                    pageIndexInt = Convert.ToInt32(pageIndex);
                }

                // Any result-percentage row for this distribution means statistics have been
                // computed; the lookup loads all rows with ToList before filtering.
                var Count = _qcService.GetResultSpercentages().ToList().FirstOrDefault(p => p.QCDistributionId == qcDistributionId);
                ShowPageViewModel list = new ShowPageViewModel(qcDistributionId, pageIndexInt, 20);
                // Every registration on the page gets the same IsCount flag, taken from whether
                // statistics exist for the distribution.
                list.RegList.ForEach(regInfo =>
                {
                    if (Count == null)
                    {
                        regInfo.IsCount = false;
                    }
                    else
                    {
                        regInfo.IsCount = true;
                    }
                    // Answer data is cleared from each listed registration so the list view does
                    // not carry the answers.
                    regInfo.AnswerInfo = null;
                    regInfo.AnswerJSON = "";
                });

                // Seeds the Excel column-selection model with this distribution's id;
                // Quality_Excel later reads it back as QCid.
                list.selectList = new SelectExcelCell() { QCid = qcDistributionId };
                return View(list);
            }
            catch (Exception ex)
            {
                BatchService.Framework.Utility.LogHelper.Error(ex.ToString());
                // Errors are logged and returned as plain content with the full exception text.
                return Content("出现错误:" + ex.ToString());
            }
        }

        [HttpPost]
        [AdminLogin]
        public ActionResult AnswerListSearch(int qcDistributionId, int? pageIndex, string searchField, string searchValue)
        {
            var Count = _qcService.GetResultSpercentages().ToList().FirstOrDefault(p => p.QCDistributionId == qcDistributionId);
            // A missing pageIndex becomes 0 through GetValueOrDefault, and search results use a
            // page size of 99.
            ShowPageViewModel list = new ShowPageViewModel().DoSearch(qcDistributionId, pageIndex.GetValueOrDefault(), 99, searchField, searchValue);
            list.RegList.ForEach(regInfo =>
            {
                regInfo.AnswerInfo = null;
                regInfo.AnswerJSON = "";
                if (Count == null)
                {
                    regInfo.IsCount = false;
                }
                else
                {
                    regInfo.IsCount = true;
                }
            });
            return Json(list);
        }

        [HttpPost]
        [AdminLogin]
        public ActionResult DoSubmitAll(int qcDistributionId)
        {
            // The admin id from the login cookie is recorded as SubmitUserNo on every
            // registration.
            string userId = Cookie.GetValue("login_admin");
            var qcDistributionInfo = _qcService.GetQcDistributions().FirstOrDefault(p => p.Id == qcDistributionId);
            if (qcDistributionInfo == null)
            {
                return HttpNotFound();
            }
            // Each registration is marked submitted and saved one by one; an empty collection
            // skips straight to the distribution flag.
            if (qcDistributionInfo.QCDistributionRegisters.Count > 0)
            {
                qcDistributionInfo.QCDistributionRegisters.ForEach(info =>
                {
                    info.IsSubmit = true;
                    info.SubmitTime = DateTime.Now;
                    info.SubmitUserNo = userId;
                    _qcService.SaveQcDistributionRegister(info);
                });

            }
            // The distribution is flagged as fully submitted even when it has no registrations.
            qcDistributionInfo.IsAllSubmit = true;
            qcDistributionInfo.AllSubmitTime = DateTime.Now;

            _qcService.SaveQcDistribution(qcDistributionInfo);

            // Responds with the first page of 20 answers, built by GetAnswerList.
            return GetAnswerList(qcDistributionId, 1, 20);
        }

        [AdminLogin]
        public ActionResult DoStatistics(int qcDistributionId)
        {
            try
            {
                peltaRia.Models.Backstage.CountModel countModel = new CountModel();
                // CountModel.Calculation does the statistics work for the distribution. Success
                // returns "ok", and any exception returns its message as JSON.
                countModel.Calculation(qcDistributionId);
                return Json("ok");
            }
            catch (Exception ex)
            {
                BatchService.Framework.Utility.LogHelper.Error(ex);
                return Json(ex.Message);
            }

        }

        [AdminLogin]
        public ActionResult GetAnswerList(int qcDistributionId, int pageIndex, int maxItemsInPage)
        {
            // Returns one page of registrations for the distribution as JSON, with the caller
            // choosing the page size.
            return Json(new ShowPageViewModel(qcDistributionId, pageIndex, maxItemsInPage));
        }

        #region ACL answer
        [AdminLogin]
        public ActionResult AnswerManage()
        {
            return View(new StandAnswerManagePageViewModel());
        }

        [AdminLogin]
        public ActionResult UserAnswerInfo(int qcDistributionId, int LabId)
        {
            ShowPageViewModel model = null;
            try
            {
                // If building the model throws, the error is logged and the view receives a null
                // model.
                model = new ShowPageViewModel(qcDistributionId, LabId);
                model.IsAdmin = true;
            }
            catch (Exception ex)
            {
                BatchService.Framework.Utility.LogHelper.Error(ex.ToString());
            }
            return View(model);
        }

        [AdminLogin]
        public ActionResult SwitchSubmitState(QCDistributionRegisterInfoViewModel viewModel)
        {
            try
            {
                // Converts the posted registration and then explicitly copies IsSubmit and stamps
                // "admin" and the current time before saving.
                var Info = QCDistributionRegisterInfoViewModel.ToEntity(viewModel);
                Info.ModifyUser = "admin";
                Info.ModifyTime = DateTime.Now;
                Info.IsSubmit = viewModel.IsSubmit;
                _qcService.SaveQcDistributionRegister(Info);// 执行保存
                return Json(viewModel, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                BatchService.Framework.Utility.LogHelper.Error(ex.ToString());
                return Json("");
            }
        }

        [AdminLogin]
        public ActionResult saveAnswerInfo(QCDistributionRegisterInfoViewModel viewModel)
        {
            var Info = QCDistributionRegisterInfoViewModel.ToEntity(viewModel);
            Info.ModifyUser = "admin";
            Info.ModifyTime = DateTime.Now;
            // AnswerJSON is rebuilt from the posted AnswerInfo object, so the structured answer
            // decides what is stored, not any posted JSON text.
            Info.AnswerJSON = JsonConvert.SerializeObject(viewModel.AnswerInfo);
            _qcService.SaveQcDistributionRegister(Info);// 执行保存

            return Json(viewModel, JsonRequestBehavior.AllowGet);
        }



        [AdminLogin]
        public ActionResult GetPaperContent(int qcDistributionId, int LabId)
        {
            return Json(new ShowPageViewModel(qcDistributionId, LabId));
        }




        /// <summary>
        /// 打印报告
        /// </summary>
        /// <param name="rdlcName">TestReport.rdlc</param>
        /// <param name="qcDistributionId"></param>
        /// <param name="labInfoId"></param>
        /// <returns></returns>
        [AdminLogin]
        public ActionResult PrintLabInfo(string rdlcName, int labInfoId, int qcDistributionId)
        {
            // Path.GetFileName keeps only the last segment of rdlcName, so "x/y/TestReport.rdlc"
            // resolves to "TestReport.rdlc" in the Reports folder under the parent of the base
            // directory.
            var path = Path.Combine(Directory.GetParent(AssemblyHelper.GetBaseDirectory()).FullName, "Reports", Path.GetFileName(rdlcName));
            // The temp folder is created on first use, because the copy below needs it to exist.
            var tmpPath = Path.Combine(Directory.GetParent(AssemblyHelper.GetBaseDirectory()).FullName, "Reports", "temp");
            if (!Directory.Exists(tmpPath))
            {
                Directory.CreateDirectory(tmpPath);
            }
            // The QC service renders the report for this lab and distribution and returns the path
            // of the file it produced.
            var destFileName = this._qcService.GetReportImage(path, labInfoId, qcDistributionId);

            FileInfo fileInfo = new FileInfo(destFileName);
            // The rendered file is copied into Reports/temp under its own name; true overwrites an
            // earlier copy with the same name.
            System.IO.File.Copy(destFileName, Path.Combine(tmpPath, fileInfo.Name), true);


            // Returns host and port plus the temp path, without a scheme, e.g.
            // "example.org:8080/Reports/temp/a.png".
            return Json(String.Format("{0}/Reports/temp/{1}", Request.Url.Authority, fileInfo.Name));
        }

        
        [AdminLogin]
        public ActionResult PrintEnvelope(int labInfoId, int qcDistributionId)
        {


            // Same flow as PrintLabInfo, but the template is always EnvelopeInfo.rdlc.
            var path = Path.Combine(Directory.GetParent(AssemblyHelper.GetBaseDirectory()).FullName, "Reports", "EnvelopeInfo.rdlc");
            var tmpPath = Path.Combine(Directory.GetParent(AssemblyHelper.GetBaseDirectory()).FullName, "Reports", "temp");
            if (!Directory.Exists(tmpPath))
            {
                Directory.CreateDirectory(tmpPath);
            }

            var destFileName = this._qcService.GetReportImage(path, labInfoId, qcDistributionId);

            FileInfo fileInfo = new FileInfo(destFileName);
            System.IO.File.Copy(destFileName, Path.Combine(tmpPath, fileInfo.Name), true);


            return Json(String.Format("{0}/Reports/temp/{1}", Request.Url.Authority, fileInfo.Name));
        }

        [AdminLogin]
        public ActionResult sendEMSEmail(int labInfoId, int qcDistributionId)
        {
            // 获取模板
            var tmpLetterInfo = this.m_AccountService.GetMenus().FirstOrDefault(p => p.Category == "4" && p.Name.ToLower() == "质评发放ems");
            // Loads the lab by Id and the distribution by Id. Together with the template found by
            // Category "4" and a lower-cased name match, they feed the placeholder replacement.
            var labInfo = this.m_AccountService.GetUserRequestInfoQueryable().FirstOrDefault(p => p.Id == labInfoId);
            var qcInfo = this._qcService.GetQcDistributions().FirstOrDefault(p => p.Id == qcDistributionId);

            // 替换信息
            var emailBody = tmpLetterInfo.Contents.Replace("[负责人名称]", labInfo.ManagerName).Replace("[操作人名称]", labInfo.OperatorName)
                .Replace("[质评号]", qcInfo.DistNo).Replace("[实验室编码]", labInfo.LabCode).Replace("[实验室登录名]", labInfo.LabLoginName)
                .Replace("[实验室密码]", labInfo.LabPassword)
                .Replace("[质评开始日期]", qcInfo.IssuedDate.GetValueOrDefault().ToString("yyyy-MM-dd")).Replace("[质评结束日期]", qcInfo.CloseDate.GetValueOrDefault().ToString("yyyy-MM-dd"));



            // 发信 
            var emailInfo = new EmileInfo() { Boody = emailBody, Type = int.Parse(tmpLetterInfo.Category), Explain = tmpLetterInfo.Title, EmileName = labInfo.ManagerEmail, Title = tmpLetterInfo.Title, SendOutDatetime = DateTime.Now };
            // The filled-in letter is stored as an EmileInfo record addressed to the manager's
            // email. Its Type is the template Category parsed as an int (4), and its dates come
            // out as yyyy-MM-dd, with a null date printed as 0001-01-01.
            this.m_AccountService.InsertEmileInfo(emailInfo);



            return Json("");
        }

        #endregion


        [AdminLogin]
        public ActionResult GetLabList(int qcDistNo, int pageIndex)
        {
            // Pages are 10 labs each, and lastPageIndex is the ceiling of totalCount / 10.
            var maxItemsOnEachPage = 10;
            var lastPageIndex = 0;
            var totalCount = this.m_AccountService.GetUserRequestInfoQueryable().Count();
            // Example: 25 labs leave 5 over, so the last page is 25 / 10 + 1 = 3; 20 labs give
            // exactly 2; 0 labs give 0.
            if ((totalCount % maxItemsOnEachPage) > 0)
            {
                lastPageIndex = (totalCount / maxItemsOnEachPage) + 1;
            }
            else
            {
                lastPageIndex = totalCount / maxItemsOnEachPage;
            }

            // Requests past the end are clamped to the last page. With no labs this makes
            // pageIndex 0.
            if (pageIndex > lastPageIndex)
            {
                pageIndex = lastPageIndex;
            }

            // The page of labs is built from the distribution found by qcDistNo, which is matched
            // against the distribution Id.
            var item = QCDistributionInfoViewModel.FromEntity(this._qcService.GetQcDistributions().FirstOrDefault(p => p.Id == qcDistNo), pageIndex, maxItemsOnEachPage);
            item.CurrentPageIndex = pageIndex;
            item.LastPageIndex = lastPageIndex;

            return Json(item, JsonRequestBehavior.AllowGet);
        }

        [AdminLogin]
        public ActionResult SaveLabList(QCDistributionInfoViewModel viewModel)
        {
            try
            {
                // Any save error is logged and then rethrown, so the client receives a server
                // error instead of the empty JSON string.
                this._qcService.SaveQcDistribution(QCDistributionInfoViewModel.ToEntity(viewModel));
            }
            catch (Exception ex)
            {
                BatchService.Framework.Utility.LogHelper.Error(ex.ToString());
                throw ex;
            }
            return Json("", JsonRequestBehavior.AllowGet);
        }

        [AdminLogin]
        public ActionResult addNewQcDistribution(QCDistributionPageViewModel viewModel)
        {
            // A page posted with no list gets an empty one, so the blank row below can always be
            // appended.
            if (viewModel.QCDistributions == null)
            {
                viewModel.QCDistributions = new List<QCDistributionInfoViewModel>();
            }

            // Only appends a blank distribution row to the returned model; nothing is saved here.
            viewModel.QCDistributions.Add(new QCDistributionInfoViewModel());
            return Json(viewModel, JsonRequestBehavior.AllowGet);
        }

        [AdminLogin]
        public ActionResult SaveDistribution(QCDistributionPageViewModel viewModel)
        {
            // Each posted distribution is converted and saved in order.
            viewModel.QCDistributions.ForEach(x =>
            {
                _qcService.SaveQcDistribution(QCDistributionInfoViewModel.ToEntity(x));
            });

            // The response list is reloaded from storage, so the client sees stored values,
            // including ids of new rows.
            viewModel.QCDistributions = QCDistributionInfoViewModel.ToList();
            return Json(viewModel, JsonRequestBehavior.AllowGet);
        }

        [AdminLogin]
        public ActionResult deleteDistribution(QCDistributionInfoViewModel viewModel)
        {
            // After the delete, a fresh full list of distributions is returned.
            _qcService.DeleteQcDistribution(QCDistributionInfoViewModel.ToEntity(viewModel));
            QCDistributionPageViewModel vModel = new QCDistributionPageViewModel();
            vModel.QCDistributions = QCDistributionInfoViewModel.ToList();

            return Json(vModel, JsonRequestBehavior.AllowGet);
        }

        [AdminLogin]
        public ActionResult deleteDistributionRegisterInfo(UserRequestViewModel viewModel)
        {
            // Finds the registration by the posted QCDistributionRegisterId and passes it, or
            // null, to the delete.
            var info = this._qcService.GetQcDistributionRegisters().FirstOrDefault(p => p.Id == viewModel.QCDistributionRegisterId);
            this._qcService.DeleteQcDistributionRegister(info);
            return Json("");
        }
        #endregion

        #region[查询]
        [AdminLogin]
        public ActionResult Index(string Page, string State, DateTime? date1, DateTime? date2)
        {
            // Page and State arrive as strings. When TryParse fails it writes 0, so "abc" for Page
            // becomes 0 and then 1 below.
            int pageIndex = 1;
            int state = 0;


            if (!string.IsNullOrEmpty(State))
            {
                int.TryParse(State, out state);
            }
            if (!string.IsNullOrEmpty(Page))
            {
                int.TryParse(Page, out pageIndex);
            }

            if (pageIndex == 0)
            {
                pageIndex = 1;
            }

            // When date1 is set, the state filter is ignored and the date-range query is used
            // instead.
            if (date1 != null)
            {
                UserRequestPageViewModel model1 = UserRequestPageViewModel.GetUserRequestViewModelByDate(pageIndex, date1, date2);
                model1.CurrentPageIndex = pageIndex;
                return View(model1);
            }
            else
            {
                UserRequestPageViewModel model = UserRequestPageViewModel.GetUserRequestViewModel(pageIndex, state);
                model.CurrentPageIndex = pageIndex;
                return View(model);
            }
        }

        [AdminLogin]
        public ActionResult PageIndex(string Page, string State, DateTime? date1, DateTime? date2)
        {
            // Same parsing and choice as Index, but the model is returned as JSON for in-page
            // paging.
            int pageIndex = 1;
            int state = 0;


            if (!string.IsNullOrEmpty(State))
            {
                int.TryParse(State, out state);
            }
            if (!string.IsNullOrEmpty(Page))
            {
                int.TryParse(Page, out pageIndex);
            }

            if (pageIndex == 0)
            {
                pageIndex = 1;
            }

            if (date1 != null)
            {
                UserRequestPageViewModel model1 = UserRequestPageViewModel.GetUserRequestViewModelByDate(pageIndex, date1, date2);
                model1.CurrentPageIndex = pageIndex;
                return Json(model1);
            }
            else
            {
                UserRequestPageViewModel model = UserRequestPageViewModel.GetUserRequestViewModel(pageIndex, state);
                model.CurrentPageIndex = pageIndex;
                return Json(model);
            }
        }

        [AdminLogin]
        public ActionResult IndexSou(string Page, DateTime date1, DateTime date2)
        {
            // Date-only search: both dates are required parameters, and there is no state filter.
            int pageIndex = 1;

            if (!string.IsNullOrEmpty(Page))
            {
                int.TryParse(Page, out pageIndex);
            }

            if (pageIndex == 0)
            {
                pageIndex = 1;
            }

            UserRequestPageViewModel model = UserRequestPageViewModel.GetUserRequestViewModelByDate(pageIndex, date1, date2);
            model.CurrentPageIndex = pageIndex;
            return Json(model);
        }
        #endregion

        #region ViewAdmin
        [AdminLogin]
        public ActionResult ViewAdmin()
        {
            MenusViewModel model = new MenusViewModel();
            // The admin view lists only menu entries with Category "1".
            model.MenusList = m_AccountService.GetMenus().Where(p => p.Category == "1").ToList();
            return View(model);
        }

        /// <summary>
        /// Request validation is switched off for this action by ValidateInput(false), so markup in
        /// the request is not rejected.
        /// </summary>
        [AdminLogin]
        [ValidateInput(false)]
        public ActionResult ViewDetailed(string MenuId)
        {
            peltaRia.Data.Domain.Backstage.Menus info = new peltaRia.Data.Domain.Backstage.Menus();
            if (!string.IsNullOrEmpty(MenuId))
            {
                // A non-numeric MenuId makes Convert.ToInt32 throw. An unknown id leaves the blank
                // Menus object for the view.
                var menu = m_AccountService.GetMenu(Convert.ToInt32(MenuId));
                if (menu != null)
                {
                    info = menu;
                }
            }
            return View(info);
        }

        [AdminLogin]
        public ActionResult UpdeteMenus(peltaRia.Data.Domain.Backstage.Menus info)
        {
            if (info != null)
            {
                // A positive Id updates the existing entry. Id 0 inserts; any other Id, such as a
                // negative one, changes nothing.
                if (info.Id > 0)
                {
                    m_AccountService.UpdateMenu(info);
                }
                else if (info.Id == 0 && info.Category == "4")
                {
                    // New entries with Category "4" keep that category and get the current time.
                    info.Time = DateTime.Now;
                    info.Category = "4";
                    m_AccountService.InsertMenu(info);
                }
                else if (info.Id == 0)
                {
                    // Every other new entry is forced to Category "2" whatever was posted.
                    info.Time = DateTime.Now;
                    info.Category = "2";
                    m_AccountService.InsertMenu(info);
                }

            }
            // Returns the category the entry ended up with, so the client knows which list to
            // reload.
            return Json(info.Category);
        }
        #endregion

        #region 公告
        [AdminLogin]
        public ActionResult Notices()
        {
            MenusViewModel model = new MenusViewModel();
            // Lists the entries with Category "2", the category UpdeteMenus gives to new non-"4"
            // entries.
            model.MenusList = m_AccountService.GetMenus().Where(p => p.Category == "2").ToList();
            return View(model);
        }

        /// <summary>
        /// Same Category "2" list as Notices, returned as JSON with GET allowed and without the
        /// [AdminLogin] attribute.
        /// </summary>
        public ActionResult GetNoticeinfo()
        {
            MenusViewModel model = new MenusViewModel();
            model.MenusList = m_AccountService.GetMenus().Where(p => p.Category == "2").ToList();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [AdminLogin]
        public ActionResult Noticeinfo(string MenuId)
        {
            peltaRia.Data.Domain.Backstage.Menus info = new peltaRia.Data.Domain.Backstage.Menus();
            if (!string.IsNullOrEmpty(MenuId))
            {
                var menu = m_AccountService.GetMenu(Convert.ToInt32(MenuId));
                if (menu != null)
                {
                    info = menu;
                }
            }
            return View(info);
        }

        [AdminLogin]
        public ActionResult Template(string MenuId)
        {
            peltaRia.Data.Domain.Backstage.Menus info = new peltaRia.Data.Domain.Backstage.Menus();
            if (!string.IsNullOrEmpty(MenuId))
            {
                // The Url and Category defaults apply only when a MenuId is given but no entry is
                // found; a found entry replaces them.
                info.Url = "管理员";
                info.Category = "4";
                var menu = m_AccountService.GetMenu(Convert.ToInt32(MenuId));
                if (menu != null)
                {
                    info = menu;
                }
            }
            return View(info);
        }

        [AdminLogin]
        public ActionResult DeletenNotice(string Id)
        {
            // Deletes the menu entry by id when it exists and always answers "ok", even when
            // nothing was deleted.
            if (!string.IsNullOrEmpty(Id))
            {
                var info = m_AccountService.GetMenu(Convert.ToInt32(Id));
                if (info != null)
                {
                    m_AccountService.DeleteMenu(info);
                }
            }
            return Json("ok");
        }

        #endregion

        #region 实验室管理
        [AdminLogin]
        public ActionResult AddLab(string LabId, string state)
        {
            // LabId is parsed with int.Parse, so a missing or non-numeric value throws.
            LabViewModel model = new LabViewModel().Init(int.Parse(LabId));
            // Any non-empty state string gives State 1; otherwise State is 0.
            model.State = string.IsNullOrEmpty(state) ? 0 : 1;

            return View(model);
        }

        [HttpPost]
        [AdminLogin]
        public ActionResult GetSimilarLab(string LabName)
        {
            // Returns labs whose names resemble LabName, as found by LabViewModel.Search.
            LabViewModel model = new LabViewModel().Search(LabName);
            return Json(model);
        }

        /// <param name="oriLabId">要合并另外那个实验室id</param>
        /// <param name="targetLab">当前实验室</param>
        /// <returns></returns>
        [HttpPost]
        [AdminLogin]
        public ActionResult ConfirmLabInfo(int oriLabId, UserRequestInfoModel targetLab)
        {
            // Copies the posted lab model into an entity, lets the account service combine it with
            // the lab oriLabId, and then returns that lab's refreshed view model.
            var targetLabInfo = ClassValueCopier.Mapper<UserRequestInfo, UserRequestInfoModel>(targetLab);
            this.m_AccountService.ConfirmLabInfo(oriLabId, targetLabInfo);
            LabViewModel model = new LabViewModel().Init(oriLabId);
            return Json(model);
        }

        [AdminLogin]
        public ActionResult LabAdminAddLab(string LabId, string state)
        {
            LabViewModel model = new LabViewModel();
            model.Labinfo = new UserRequestInfoModel();
            model.State = 0;
            if (!string.IsNullOrEmpty(state))
            {
                model.State = 1;
            }
            if (!string.IsNullOrEmpty(LabId))
            {
                // The lab is loaded only when LabId is given; otherwise the form starts from an
                // empty UserRequestInfoModel.
                model.Labinfo = UserRequestInfoModel.FromEntity(m_AccountService.UserRequestInfo(int.Parse(LabId)));
            }
            return View(model);
        }

        [AdminLogin]
        public ActionResult SetpLab(string LabCode, string shang)
        {
            UserRequestInfoModel info = new UserRequestInfoModel();
            // Neighbour lookup over labs with State 1, ordered by LabCode.
            var Labs = this.m_AccountService.GetAllUserRequestInfoQueryable().Where(p => p.State == 1).OrderBy(p => p.LabCode).ToList();
            for (var i = 0; i < Labs.Count; ++i)
            {
                if (Labs[i].LabCode == LabCode)
                {
                    // "shang" picks the previous lab; any other value picks the next. Example:
                    // codes A, B, C with LabCode B and "shang" give A; C with "next" has no
                    // neighbour.
                    if (shang == "shang")
                    {
                        if (i - 1 >= 0)
                        {
                            info = UserRequestInfoModel.FromEntity(Labs[i - 1]);
                            break;
                        }
                    }
                    else
                    {
                        if (i + 1 < Labs.Count)
                        {
                            info = UserRequestInfoModel.FromEntity(Labs[i + 1]);
                            break;
                        }
                    }
                }
            }

            // With no neighbour, or no lab with that code, an empty model is returned.
            return Json(info);
        }

        [AdminLogin]
        public ActionResult CheckLab(string Id, string CompanyName)
        {
            CheckLabViewMod model = new CheckLabViewMod();
            if (!string.IsNullOrEmpty(Id))
            {
                model.LabId = int.Parse(Id);
            }
            // Redirects to AddLab with Id passed as both LabId and state, so a non-empty Id opens
            // AddLab with State 1.
            return RedirectToRoute(new { controller = "Backstage", action = "AddLab", LabId = Id, state = Id });
        }

        [AdminLogin]
        public ActionResult SubmitLab(UserRequestInfo info)
        {
            // A positive Id updates an existing lab record; Id 0 or less inserts a new one.
            if (info.Id > 0)
            {
                info.UpdateTime = DateTime.Now;
                string password = "";


                int before;
                // A lab saved without a password gets a six-digit one built from
                // NextPasswordDigit, e.g. "305182", with digits 0..8.
                if (string.IsNullOrEmpty(info.LabPassword))
                {
                    while (password.Length < 6)
                    {
                        int t = NextPasswordDigit();
                        password += t.ToString();
                    }
                    info.LabPassword = password;
                }
                // The previous State is kept before forcing State to 1, so the mail below goes
                // only on the change from 0 to 1.
                before = info.State;
                info.State = 1;
                m_AccountService.UpdateUserRequestInfo(info);

                // Mail type 12 is sent only when the lab was at State 0 before this save.
                if (before == 0)
                {
                    this._qcService.SendMail(info.Id, 12);
                }

                return Json(info);
            }
            else
            {
                // New labs get both request and update times set to now, and are inserted with
                // whatever State was posted.
                info.UpdateTime = DateTime.Now;
                info.RequestTime = DateTime.Now;

                m_AccountService.InsertUserRequestInfo(info);
                return Json(info);
            }
        }

        [AdminLogin]
        public ActionResult DeleteLab(string ID)
        {
            if (!string.IsNullOrEmpty(ID))
            {
                int Id = 0;
                // Non-numeric or non-positive ids are ignored, and the reply is always "ok".
                int.TryParse(ID, out Id);
                if (Id > 0)
                {
                    this.m_AccountService.DeleteUserRequestInfo(Id);
                }
            }
            return Json("ok");
        }

        [AdminLogin]
        public ActionResult DeleteLabs(string LabIds)
        {
            if (!string.IsNullOrEmpty(LabIds))
            {
                // Splits on commas and drops empty pieces, so "3,,5" gives ["3", "5"]; each piece
                // goes through DeleteLab's own checks.
                string[] idArr = LabIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (idArr != null && idArr.Length > 0)
                {
                    for (int i = 0; i < idArr.Length; i++)
                    {
                        
                        if (!string.IsNullOrEmpty(idArr[i].ToString()))
                        {
                            DeleteLab(idArr[i].ToString());
                        }
                    }
                }
            }
            // Redirects back to the lab list instead of returning JSON.
            return RedirectToAction("LabAdmin", "Backstage");
        }

        [AdminLogin]
        public ActionResult LabAdmin(string Page, string where, string name)
        {
            int pageIndex = 1;
            // The list is fixed to labs with State 1, filtered by the optional where and name
            // values.
            int state = 1;
            if (!string.IsNullOrEmpty(Page))
            {
                int.TryParse(Page, out pageIndex);
            }
  
            if (pageIndex == 0)
            {
                pageIndex = 1;
            }
            UserRequestPageViewModel model = UserRequestPageViewModel.GetUserRequestViewModel(pageIndex, state, where, name, "admin");
            model.CurrentPageIndex = pageIndex;
            // Sorting happens after paging, so only the labs on the current page are ordered by
            // LabCode.
            model.UserRequestInfoList = model.UserRequestInfoList.OrderBy(p => p.LabCode).ToList();
            model.where = where;
            model.name = name;
            return View(model);
        }

        [AdminLogin]
        public ActionResult LabExcelDate(DateTime Date1, DateTime Date2)
        {
            // Exports labs with State 1 whose UpdateTime lies strictly between the two dates; labs
            // updated exactly at either bound are left out.
            List<UserRequestInfo> infolist = this.m_AccountService.GetUserRequestInfo().Where(p=>p.State == 1 && p.UpdateTime > Date1 && p.UpdateTime < Date2).OrderBy(p => p.LabCode).ToList();

            // ExcelUtil turns the list into a DataTable whose columns the fields array below
            // refers to by name.
            DataTable dt = ExcelUtil.ConvertToDataTable(infolist);

            // The file name starts with a yyMMddHHmmssfff timestamp, so two exports a millisecond
            // apart get different names.
            string file_result = DateTime.Now.ToString("yyMMddHHmmssfff") + "实验室.xls";
            // Captions and fields are paired by position, 19 each here. Adding a column means
            // adding to both arrays at the same index.
            string[] caption = new string[] {
                        "实验室编号",
                        "用户名",
                        "单位名称",
                        "实验室名称",
                        "地址",
                        "城市",
                        "参加项目代号",
                        "负责人",
                        "固话",
                        "传真",
                        "手机号码",
                        "邮箱",
                        "操作人",
                        "固话",
                        "传真",
                        "手机号码",
                        "邮箱",
                        "申请时间",
                        "审核时间"
                     };

            string[] fields = new string[] { 
                        "LabCode",
                        "LabLoginName",
                        "CompanyName",
                        "LabName",                        
                        "Address",
                        "Province",
                        "ProjectId",
                        "ManagerName",
                        "ManagerPhone",
                        "ManagerFax",
                        "ManagerMobile",
                        "ManagerEmail",
                        "OperatorName",
                        "OperatorPhone",
                        "OperatorFax",
                        "OperatorMobile",
                        "OperatorEmail",
                        "RequestTime",
                        "UpdateTime"
                    };

            // The table, sheet name, column captions, field names and file name go to the export
            // helper; the action then returns the LabAdmin view.
            ExcelUtil.ExportByWeb(dt, "实验室列表", caption, fields, file_result);
            return View("LabAdmin");
        }

        [AdminLogin]
        public ActionResult LabExcel()
        {
            // Exports every lab with State 1, ordered by LabCode, with no date filter.
            List<UserRequestInfo> infolist = this.m_AccountService.GetUserRequestInfo().Where(p => p.State == 1).OrderBy(p => p.LabCode).ToList();

            DataTable dt = ExcelUtil.ConvertToDataTable(infolist);

            string file_result = DateTime.Now.ToString("yyMMddHHmmssfff") + "实验室.xls";
            // Same layout as LabExcelDate plus a postcode column, giving 20 captions paired with
            // 20 fields.
            string[] caption = new string[] {
                        "实验室编号",
                        "用户名",
                        "单位名称",
                        "实验室名称",
                        "邮编",
                        "地址",
                        "城市",
                        "参加项目代号",
                        "负责人",
                        "固话",
                        "传真",
                        "手机号码",
                        "邮箱",
                        "操作人",
                        "固话",
                        "传真",
                        "手机号码",
                        "邮箱",
                        "申请时间",
                        "审核时间"
                     };

            string[] fields = new string[] { 
                        "LabCode",
                        "LabLoginName",
                        "CompanyName",
                        "LabName",                        
                        "PostCode",
                        "Address",
                        "Province",
                        "ProjectId",
                        "ManagerName",
                        "ManagerPhone",
                        "ManagerFax",
                        "ManagerMobile",
                        "ManagerEmail",
                        "OperatorName",
                        "OperatorPhone",
                        "OperatorFax",
                        "OperatorMobile",
                        "OperatorEmail",
                        "RequestTime",
                        "UpdateTime"
                    };

            ExcelUtil.ExportByWeb(dt, "实验室列表", caption, fields, file_result);
            return View("LabAdmin");
        }

        #endregion

        #region 答案结算

        #region 下载结果统计
        /// <summary>
        /// 下载结果统计
        /// </summary>
        /// <param name="qcDistributionId"></param>
        /// <returns></returns>
        [AdminLogin]
        public ActionResult downloadStat(int qcDistributionId)
        {
            try
            {
                // 统计数据
                List<StatInfo> dataSource = new List<StatInfo>();
                
                // 声明需要  
                Dictionary<string, int> statResultInfo = new Dictionary<string, int>();
                // fields1 holds the nine Part1 keys CB3_11..CB3_19. fields2 holds the 35 Part2
                // keys CB5_ij, with i from 1 to 7 and j from 1 to 5.
                List<String> fields1 = new List<String>();
                List<String> fields2 = new List<String>();

                fields1.AddRange(new string[]{"CB3_11", "CB3_12", "CB3_13", "CB3_14", "CB3_15", "CB3_16", "CB3_17","CB3_18", "CB3_19"});
                for (var i=1;i <= 7; ++i) {
                    // Example: i = 3 and j = 2 give "CB5_32", the key for the third method row and
                    // second result column.
                    for (var j = 1; j <=5; ++j) {
                        fields2.Add("CB5_"+i.ToString()+j.ToString());
                    }
                }

                // Only registrations marked submitted for this distribution are counted.
                var queryRegInfo = this._qcService.GetQcDistributionRegisters().Where(p => p.IsSubmit && p.QCDistributionId == qcDistributionId).ToList();
                queryRegInfo.ForEach(n => {
                    // Registrations with no answer JSON are skipped; return inside the ForEach
                    // lambda ends only this item.
                    if (string.IsNullOrEmpty(n.AnswerJSON))
                    {
                        return;
                    }
                    JObject answerJson = JsonConvert.DeserializeObject<JObject>(n.AnswerJSON);
                    // Both Part1 and Part2 must have content; otherwise the whole registration is
                    // left out of every count.
                    if (!answerJson["Part1"].HasValues)
                    { 
                        return; 
                    }
                    if (!answerJson["Part2"].HasValues)
                    {
                        return;
                    }
                    fields1.ForEach(p=> {

                        // Each Part1 field name is logged. A field missing from Part1 is skipped
                        // without counting, while the other fields of the same registration are
                        // still counted.
                        LogHelper.Info(p);
                        // 如果这个还是空，就错了，所以要返回
                        if (answerJson["Part1"][p] == null)
                        {
                            //  下面的代码就不执行了
                            return;
                        }
                        String key = "";
                        // A non-empty value counts toward key + "ok" and an empty one toward key +
                        // "no"; e.g. a filled CB3_12 adds 1 to "CB3_12ok".
                        if (!string.IsNullOrEmpty(answerJson["Part1"][p].Value<string>()))
                        {
                            key = p + "ok";
                        }
                        else
                        {
                            key = p + "no";
                        }
                        // 增加技术
                        int tmp;
                        // TryGetValue leaves tmp at 0 for a new key, so the first hit stores 1 and
                        // later hits add 1 each.
                        statResultInfo.TryGetValue(key, out tmp);
                        tmp += 1;
                        statResultInfo.AddOrUpdate(key, tmp);

                        LogHelper.Info("解析完成");


                    });
                    fields2.ForEach(p => {
                        String key = "";
                        // Part2 fields are counted the same way, but the "no" counts are never
                        // read below; only the "ok" totals reach the sheet.
                        if (!string.IsNullOrEmpty(answerJson["Part2"][p].Value<string>()))
                        {
                            key = p + "ok";
                        }
                        else
                        {
                            key = p + "no";
                        }
                        // 增加技术
                        int tmp;
                        statResultInfo.TryGetValue(key, out tmp);
                        tmp += 1;
                        statResultInfo.AddOrUpdate(key, tmp);

                    });
                    
                });

                // 根据 statResultInfo 进行汇总统计
                for (var i = 1; i <= 2; ++i) {

                    // Rows 0 and 1 hold the "ok" and "no" totals of the nine Part1 fields; the
                    // method rows are appended after them.
                    dataSource.Add(new StatInfo());
                }
                
                dataSource[0].item = "满意";
                dataSource[1].item = "不满意";


                // 古典血型系统
                int count;

                // Keys that were never counted leave count at 0, because TryGetValue writes the
                // default on a miss.
                statResultInfo.TryGetValue("CB3_11ok", out count);
                dataSource[0].blood_p1 = count;
                statResultInfo.TryGetValue("CB3_11no", out count);
                dataSource[1].blood_p1 = count;
                statResultInfo.TryGetValue("CB3_12ok", out count);
                dataSource[0].blood_p2 = count;
                statResultInfo.TryGetValue("CB3_12no", out count);
                dataSource[1].blood_p2 = count;
                statResultInfo.TryGetValue("CB3_13ok", out count);
                dataSource[0].blood_p3 = count;
                statResultInfo.TryGetValue("CB3_13no", out count);
                dataSource[1].blood_p3 = count;


                // 血液细胞及其他
                statResultInfo.TryGetValue("CB3_14ok", out count);
                dataSource[0].cell_p1 = count;
                statResultInfo.TryGetValue("CB3_14no", out count);
                dataSource[1].cell_p1 = count;
                statResultInfo.TryGetValue("CB3_15ok", out count);
                dataSource[0].cell_p2 = count;
                statResultInfo.TryGetValue("CB3_15no", out count);
                dataSource[1].cell_p2 = count;
                statResultInfo.TryGetValue("CB3_16ok", out count);
                dataSource[0].cell_p3 = count;
                statResultInfo.TryGetValue("CB3_16no", out count);
                dataSource[1].cell_p3 = count;

                statResultInfo.TryGetValue("CB3_17ok", out count);
                dataSource[0].cell2_p1 = count;
                statResultInfo.TryGetValue("CB3_17no", out count);
                dataSource[1].cell2_p1 = count;
                statResultInfo.TryGetValue("CB3_18ok", out count);
                dataSource[0].cell2_p2 = count;
                statResultInfo.TryGetValue("CB3_18no", out count);
                dataSource[1].cell2_p2 = count;
                statResultInfo.TryGetValue("CB3_19ok", out count);
                dataSource[0].cell2_p3 = count;
                statResultInfo.TryGetValue("CB3_19no", out count);
                dataSource[1].cell2_p3 = count;

                // 查血表
                List<String> methodTypes = new List<string> { "盐水试管", "抗人球试管", "聚凝胺", "柱凝集", "酶法", "微量板法", "其他" };
                // Adds seven method rows at indexes 2..8, one for each entry of methodTypes in
                // order.
                for (var i = 0; i < 7;++i) {
                   StatInfo info = new StatInfo();
                   info.item = methodTypes[i];
                   dataSource.Add(info);
                   int dataVar;
                   // Row i + 2 takes the "ok" count of CB5_(i+1)1..5. Example: i = 0 fills row 2
                   // from CB5_11ok..CB5_15ok.
                   statResultInfo.TryGetValue("CB5_" + (i + 1).ToString() + "1ok", out dataVar);
                   dataSource[i+2].abo = dataVar;
                   statResultInfo.TryGetValue("CB5_" + (i + 1).ToString() + "2ok", out dataVar);
                   dataSource[i+2].d = dataVar; ;
                   statResultInfo.TryGetValue("CB5_" + (i + 1).ToString() + "3ok", out dataVar);
                   dataSource[i+2].filter = dataVar; ;
                   statResultInfo.TryGetValue("CB5_" + (i + 1).ToString() + "4ok", out dataVar);
                   dataSource[i+2].filter2 = dataVar; ;
                   statResultInfo.TryGetValue("CB5_" + (i + 1).ToString() + "5ok", out dataVar);
                   dataSource[i+2].jiaochablood = dataVar; ;
                }

               // The nine StatInfo rows become the DataTable for export.
               DataTable dt = ExcelUtil.ConvertToDataTable(dataSource);
                string file_result = DateTime.Now.ToString("yyMMddHHmmssfff") + "结果统计.xls";
                // 15 captions pair by position with the 15 fields below; the first column is the
                // row label.
                string[] caption = new string[] {   "结果",
                                                        "患者血清P1",
                                                        "患者血清P2",
                                                        "患者血清P3",
                                                        "患者细胞P1",
                                                        "患者细胞P2",                        
                                                        "患者细胞P3",
                                                        "献血者细胞Dw",
                                                        "献血者细胞Dy",
                                                        "献血者细胞Dz",
                                                        "ABO定型",
                                                        "D定型",
                                                        "抗体筛选",
                                                        "抗体鉴定",
                                                        "交叉配血"
                                                     };

                string[] fields = new string[] {   
                        "item",
                        "blood_p1",
                        "blood_p2",
                        "blood_p3",
                        "cell_p1",
                        "cell_p2",                        
                        "cell_p3",
                        "cell2_p1",
                        "cell2_p2",
                        "cell2_p3",
                        "abo",
                        "d",
                        "filter",
                        "filter2",
                        "jiaochablood"
                    };
                // Writes the sheet through the export helper; the action then returns the
                // AnswerManage view unless an error occurred.
                ExcelUtil.ExportByWeb(dt, "结果统计", caption, fields, file_result);

            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
                // Any failure in counting or export is logged and returned as text content.
                return Content("出现错误:" + ex.Message);
            }
            return View("AnswerManage");
        }

        #endregion

        #region 输出实验室列表
        [AdminLogin]
        public ActionResult OutputUnderTakenLabs(int qcDistId)
        {
            var distName = "";
            // One row per registration of the distribution, ordered by the lab's LabCode, with the
            // distribution number and the lab's contact data flattened into the view model.
            var viewModels = this._qcService.GetQcDistributionRegisters().Where(p => p.QCDistributionId == qcDistId)
                .OrderBy(p => p.LabInfo.LabCode)
                .Select(p => new OutputUnderTakenLabViewModel()
                {
                    distName = p.QCDistributionInfo.DistNo,
                    companyName = p.LabInfo.CompanyName,
                    isCharged = p.IsCharged ? 1 : 0,
                    labCode = p.LabInfo.LabCode,
                    labName = p.LabInfo.LabName,
                    projectClass = p.ProjectId,
                    province = p.LabInfo.Province,
                    address = p.LabInfo.Address,
                    email = p.LabInfo.ManagerEmail,
                    manager = p.LabInfo.ManagerName,
                    postcode = p.LabInfo.PostCode,
                    managerMobile = p.LabInfo.ManagerMobile,
                    operatorEmail = p.LabInfo.OperatorEmail,
                    operatorMobile = p.LabInfo.OperatorMobile,
                    operatorName = p.LabInfo.OperatorName,
                }).ToList();

            var dt = ExcelUtil.ConvertToDataTable(viewModels);
            // The file and sheet names use the distribution number of the first row, upper-cased.
            // With no rows they are just the fixed suffixes.
            if (viewModels.Count > 0)
            {
                distName = viewModels.FirstOrDefault().distName.ToUpper();
            }



            // Example: DistNo "a1" gives "A1参与实验室.xls".
            var file_name = distName + "参与实验室.xls";
            string[] caption = new string[] {
                        "实验室编号",
                        "实验室名称",
                        "单位名称",
                        "省份",
                        "质评项目",
                        "地址",
                        "邮编",
                        "Email",
                        "管理员",
                        "手机号",
                        "操作员姓名",
                        "操作员Email",
                        "操作员手机号"
                     };

            string[] fields = new string[] { 
                        "labCode",
                        "labName",
                        "companyName",
                        "province",                        
                        "projectClass",
                        "address",
                        "postcode",
                        "email",
                        "manager",
                        "managerMobile",
                        "operatorName",
                        "operatorEmail",
                        "operatorMobile",
                    };

            // Only the 13 columns named in fields are exported, in that order.
            ExcelUtil.ExportByWeb(dt, distName + "参与实验室列表", caption, fields, file_name);

            return View("QCDistributionLabs");
        }
        #endregion       
        #region ExcelToExcel
        [AdminLogin]
        public void ToExcel(int model)
        {
            try
            {
                // Looks the registration up by Id. A missing one makes the property access below
                // throw, which the catch turns into an error text.
                var entity = this._qcService.GetQcDistributionRegisters().FirstOrDefault(p => p.Id == model);
                // The Excel template for the PDF is chosen by distribution number, e.g. DistNo
                // "Q1" maps to ~/Excel/Q1.xlsx.
                var filepath = Server.MapPath(string.Format("~/Excel/{0}.xlsx", entity.QCDistributionInfo.DistNo));

                var vm = QCDistributionRegisterInfoViewModel.FromEntity(entity);

                // The registration's Scores are serialized to JSON and passed to ExportPDF
                // together with the template path and entity.
                var answerStr = JsonConvert.SerializeObject(vm.Scores);

                var ef = this._qcService.ExportPDF(filepath, entity, answerStr);



                // Streams the generated workbook into the HTTP response as
                // Report_{DistNo}_{LabCode}.pdf; the action returns void because the response is
                // written directly.
                ef.Save(Response, string.Format("Report_{0}_{1}.pdf", entity.QCDistributionInfo.DistNo, entity.LabInfo.LabCode));
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
                // Errors are logged and written into the response as plain text.
                Response.Write("出现错误:" + ex.Message);
            }
        }
        #endregion
        #region 管理员修改密码
        [AdminLogin]
        public ActionResult UpdatePassword(UserRequestInfo info)
        {
            string password = "";
            // Always replaces the password with a new six-digit string of digits 0..8 and stamps
            // UpdateTime before the update.
            while (password.Length < 6)
            {
                int t = NextPasswordDigit();
                password += t.ToString();
            }
            info.LabPassword = password;
            info.UpdateTime = DateTime.Now;
            m_AccountService.UpdateUserRequestInfo(info);
            //发送邮件通知
            this._qcService.SendMail(info.Id, 17);

            // After saving, mail type 17 is sent for the lab id, and this fixed message is
            // returned.
            return Json("密码修改成功，更改密码已经发送至负责人邮箱");
        }
        #endregion

        #region 邮件操作
        [AdminLogin]
        public ActionResult SeveEmile(UserRequestInfo info)
        {
            if (info != null)
            {
                // The letter template is menu entry 12; its Contents are filled in by
                // StringOperation.StringContents with the posted lab's data.
                peltaRia.Data.Domain.Backstage.Menus menus = m_AccountService.GetMenu(12);
                StringOperation stringOperation = new StringOperation();
                string body = stringOperation.StringContents(info, null, menus.Contents);
                // The template's Url text picks the recipients. "管理员", "操作人" and "负责人" each add
                // one EmileInfo record, so up to three records are inserted.
                if (stringOperation.Contains(menus.Url, "管理员"))
                {
                    peltaRia.Data.Domain.Backstage.EmileInfo infos1 = new peltaRia.Data.Domain.Backstage.EmileInfo();
                    infos1.Boody = body;
                    // The "管理员" record is stored with an empty address.
                    infos1.EmileName = "";
                    infos1.Title = menus.Name;
                    infos1.Type = menus.Id;
                    infos1.Explain = menus.Title;
                    infos1.SendOutDatetime = DateTime.Now;
                    m_AccountService.InsertEmileInfo(infos1);
                }
                // The "操作人" record goes to the lab's operator email, and the "负责人" record to its
                // manager email.
                if (stringOperation.Contains(menus.Url, "操作人"))
                {
                    peltaRia.Data.Domain.Backstage.EmileInfo infos1 = new peltaRia.Data.Domain.Backstage.EmileInfo();
                    infos1.Boody = body;
                    infos1.EmileName = info.OperatorEmail;
                    infos1.Title = menus.Name;
                    infos1.Type = menus.Id;
                    infos1.Explain = menus.Title;
                    infos1.SendOutDatetime = DateTime.Now;
                    m_AccountService.InsertEmileInfo(infos1);
                }
                if (stringOperation.Contains(menus.Url, "负责人"))
                {
                    peltaRia.Data.Domain.Backstage.EmileInfo infos1 = new peltaRia.Data.Domain.Backstage.EmileInfo();
                    infos1.Boody = body;
                    infos1.EmileName = info.ManagerEmail;
                    infos1.Title = menus.Name;
                    infos1.Type = menus.Id;
                    infos1.Explain = menus.Title;
                    infos1.SendOutDatetime = DateTime.Now;
                    m_AccountService.InsertEmileInfo(infos1);
                }
            }

            // Returns the same fixed message whether zero or three records were inserted.
            return Json("邮件已发送");
        }
        #endregion

        #region  打印模板管理

        [AdminLogin]
        public ActionResult PrintTemplate()
        {
            MenusViewModel model = new MenusViewModel();
            // Lists the entries with Category "3".
            model.MenusList = this.m_AccountService.GetMenus().Where(p => p.Category == "3").ToList();
            return View(model);
        }

        [AdminLogin]
        public ActionResult FileUpload(string id)
        {
            var baseDirectory = AssemblyHelper.GetBaseDirectory();
            LogHelper.Debug("开始上传图片;" + baseDirectory);
            // Reads the upload from the form field "txt_file"; with no file, an empty path is
            // returned.
            HttpPostedFileBase file = Request.Files["txt_file"];
            string path = "";
            string newName = "";
            if (file != null)
            {
                Stream fileStream = file.InputStream;
                string fileName = Path.GetFileName(file.FileName);
                // The base name is replaced with "timp" plus id and the extension is kept, e.g.
                // "scan.png" with id "7" becomes "timp7.png".
                newName = fileName.Replace(Path.GetFileNameWithoutExtension(file.FileName), "timp" + id);
                path = "../files/" + newName;
                var filepath = Server.MapPath("~/files/" + newName);
                LogHelper.Debug("文件路径;" + filepath);
                // The menu entry with this id records the new file name in Contents before the
                // file is written, so a failing save leaves the menu already pointing at the name.
                var menu = this.m_AccountService.GetMenu(int.Parse(id));
                menu.Contents = newName;
                this.m_AccountService.UpdateMenu(menu);
                file.SaveAs(filepath);
            }
            // The returned path is relative, such as "../files/timp7.png".
            return Json(new { path }, JsonRequestBehavior.AllowGet);
        }

        [AdminLogin]
        public void DownloadFile(string fileName)
        {
            // Resolves both the files folder and the requested path to full paths, so segments
            // like ".." are collapsed before the check below.
            var baseDirectory = System.IO.Path.GetFullPath(Server.MapPath("~/files"));
            var filePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseDirectory, fileName));
            // The prefix ends with a separator, so a sibling folder such as "files2" does not
            // count as inside "files".
            var basePrefix = baseDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;

            var fileInfo = new System.IO.FileInfo(filePath);
            // The file is streamed as an attachment only when its resolved path lies under the
            // files folder and the file exists.
            if (filePath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase) && System.IO.File.Exists(filePath))
            {
                Response.Clear();
                Response.ClearHeaders();
                Response.Buffer = false;
                Response.AddHeader("content-disposition", "attachment;filename=" + fileName);
                Response.AddHeader("cintent_length", "attachment;filename=" + HttpUtility.UrlDecode(fileName));
                Response.AddHeader("cintent_length", fileInfo.Length.ToString());
                Response.ContentType = "application/octet-stream";
                Response.WriteFile(fileInfo.FullName);
                Response.Flush();
                Response.End();
            }
            else
            {
                // Otherwise the response is cleared and ended with no body.
                Response.Clear();
                Response.ClearHeaders();
                Response.Buffer = false;
                Response.Flush();
                Response.End();
            }
        }

        #endregion

        #region 邮件模板管理
        [AdminLogin]
        public ActionResult EmileTemplate()
        {
            MenusViewModel model = new MenusViewModel();
            // Lists the entries with Category "4", the same category sendEMSEmail searches for its
            // template.
            model.MenusList = this.m_AccountService.GetMenus().Where(p => p.Category == "4").ToList();
            return View(model);
        }

        #endregion

        #region 群发邮箱
        [AdminLogin]
        public ActionResult EmileMass(string Page, string QCId, string ProjectId, string LabName, string Province1)
        {
            int pageIndex = 1;
            if (!string.IsNullOrEmpty(Page))
            {
                int.TryParse(Page, out pageIndex);
            }

            if (pageIndex == 0)
            {
                pageIndex = 1;
            }
            // Builds one filtered page of labs for the mass-mail screen; a failed or zero Page
            // parse becomes page 1.
            var model = EmileMassViewModel.GetEmileMassViewModel(pageIndex, QCId, ProjectId, LabName, Province1);

            model.CurrentPageIndex = pageIndex;
            // Menu entry 12 is the single-lab template; this screen loads entry 18 as its default
            // template.
            model.Menus = m_AccountService.GetMenu(18);
            return View(model);
        }

        [AdminLogin]
        public ActionResult SeveEmileMass(EmileMassViewModel info)
        {
            // Re-runs the same filters without paging, so every matching lab is mailed, not only
            // the visible page.
            EmileMassViewModel model = EmileMassViewModel.GetEmileMassViewModel(info.QCId.ToString(), info.ProjectId.ToString(), info.LabName, info.Province1);
            // Nothing is queued when no lab matches or no template was posted.
            if (model.UserRequestInfoList.Count > 0 && info.Menus != null)
            {
                model.UserRequestInfoList.ForEach(ent =>
                {
                    // Each lab is converted back to an entity so StringContents can fill the
                    // posted template's placeholders for that lab.
                    UserRequestInfo labInfo = UserRequestInfoModel.ToEntity(ent);

                    StringOperation stringOperation = new StringOperation();
                    string body = stringOperation.StringContents(labInfo, null, info.Menus.Contents);
                    // Recipient choice follows the same Url rule as SeveEmile, inserting up to
                    // three records per lab.
                    if (stringOperation.Contains(info.Menus.Url, "管理员"))
                    {
                        EmileInfo infos1 = new EmileInfo();
                        infos1.Boody = body;
                        infos1.EmileName = "";
                        infos1.Title = info.Menus.Name;
                        infos1.Type = info.Menus.Id;
                        infos1.Explain = info.Menus.Title;
                        infos1.SendOutDatetime = DateTime.Now;
                        m_AccountService.InsertEmileInfo(infos1);
                    }
                    if (stringOperation.Contains(info.Menus.Url, "操作人"))
                    {
                        EmileInfo infos1 = new EmileInfo();
                        infos1.Boody = body;
                        infos1.EmileName = ent.OperatorEmail;
                        infos1.Title = info.Menus.Name;
                        infos1.Type = info.Menus.Id;
                        infos1.Explain = info.Menus.Title;
                        infos1.SendOutDatetime = DateTime.Now;
                        m_AccountService.InsertEmileInfo(infos1);
                    }
                    if (stringOperation.Contains(info.Menus.Url, "负责人"))
                    {
                        EmileInfo infos1 = new EmileInfo();
                        infos1.Boody = body;
                        infos1.EmileName = ent.ManagerEmail;
                        infos1.Title = info.Menus.Name;
                        infos1.Type = info.Menus.Id;
                        infos1.Explain = info.Menus.Title;
                        infos1.SendOutDatetime = DateTime.Now;
                        m_AccountService.InsertEmileInfo(infos1);
                    }
                });
            }

            // Echoes the posted model back regardless of how many records were inserted.
            return Json(info, JsonRequestBehavior.AllowGet);
        }
        #endregion
        #endregion

        #region Excel
        [AdminLogin]
        public ActionResult Quality_Excel(string selectModel)
        {
            try
            {

                // Starts from 20 fixed lab columns, appends one optional answer column for each
                // non-empty option in the posted selection, and always ends with the score column.
                string dtString = System.DateTime.Now.ToString("yyMMddHHmmssfff") + "质评实验室明细.xls";
                
                // excel 表头
                List<string> lab_labels = new List<string>() { "实验室编号", "用户名", "单位名称", "实验室名称", "邮编", "地址", "城市", "参加项目代号", 
                    "负责人", "固话", "传真", "手机号码", "邮箱", "操作人", "固话", "传真", "手机号码", "邮箱", "申请时间", "审核时间" };

                // excel 类型
                List<string> lab_fields = new List<string>() { "LabCode", "LabLoginName", "CompanyName", 
                    "LabName", "PostCode", "Address", "Province", "ProjectId", 
                    "ManagerName", "ManagerPhone", "ManagerFax", "ManagerMobile", "ManagerEmail", 
                    "OperatorName", "OperatorPhone", "OperatorFax", "OperatorMobile", "OperatorEmail",
                    "RequestTime", "UpdateTime" };

                // selectModel is the JSON of SelectExcelCell, whose QCid picks the distribution;
                // AnswerList seeds it.
                SelectExcelCell cells = JsonConvert.DeserializeObject<SelectExcelCell>(selectModel);

                // Options 1 to 12 map to Form1..Form12. Labels and fields grow together, so their
                // positions stay paired.
                if (!string.IsNullOrEmpty(cells.option1))
                {
                    lab_labels.Add("1: 收到日期");
                    lab_fields.Add("Form1");
                }
                if (!string.IsNullOrEmpty(cells.option2))
                {
                    lab_labels.Add("2: 测试日期");
                    lab_fields.Add("Form2");
                }
                if (!string.IsNullOrEmpty(cells.option3))
                {
                    lab_labels.Add("3: 样本质量");
                    lab_fields.Add("Form3");
                }
                if (!string.IsNullOrEmpty(cells.option4))
                {
                    lab_labels.Add("4: 完成日期");
                    lab_fields.Add("Form4");
                }
                if (!string.IsNullOrEmpty(cells.option5))
                {
                    lab_labels.Add("5.  实验方法");
                    lab_fields.Add("Form5");
                }
                if (!string.IsNullOrEmpty(cells.option6))
                {
                    lab_labels.Add("6.  试剂说明");
                    lab_fields.Add("Form6");
                }
                if (!string.IsNullOrEmpty(cells.option7))
                {
                    lab_labels.Add("7.  ABO和RhD定型");
                    lab_fields.Add("Form7");
                }
                if (!string.IsNullOrEmpty(cells.option8))
                {
                    lab_labels.Add("8.  交叉配型结果");
                    lab_fields.Add("Form8");
                }
                if (!string.IsNullOrEmpty(cells.option9))
                {
                    lab_labels.Add("9. 直接抗球蛋白实验（直抗）");
                    lab_fields.Add("Form9");
                }
                if (!string.IsNullOrEmpty(cells.option10))
                {
                    lab_labels.Add("10.抗体筛选实验");
                    lab_fields.Add("Form10");
                }
                if (!string.IsNullOrEmpty(cells.option11))
                {
                    lab_labels.Add("11.试剂红细胞数量");
                    lab_fields.Add("Form11");
                }
                if (!string.IsNullOrEmpty(cells.option12))
                {
                    lab_labels.Add("12.抗体筛选实验");
                    lab_fields.Add("Form12");
                }
                // The score column Form13 is added whatever was selected.
                lab_labels.Add("实验室得分");
                lab_fields.Add("Form13");


                // One exported row per result-percentage record of the chosen distribution.
                var resultSpercentages = this._qcService.GetResultSpercentages().Where(p => p.QCDistributionId == cells.QCid).ToList();
                List<ExcelModel> listmodel = new List<ExcelModel>();
                #region 数据
                resultSpercentages.ForEach(ent =>
                {
                    // Each record's registration supplies the lab contact data; a record whose
                    // registration is not found adds no row.
                    QCDistributionRegisterInfo dtModel = this._qcService.GetQcDistributionRegister(ent.QcDistributionRegisterId);
                    /* Excel 的格式 */
                    ExcelModel model = new ExcelModel();
                    if (dtModel == null) { return; }
                    model.CompanyName = dtModel.LabInfo.CompanyName;
                    model.ProjectId = dtModel.ProjectId;
                    // Remarks shows "否" when the registration is not charged and "是" when it is.
                    if (dtModel.IsCharged == false) { model.Remarks = "否"; }
                    else { model.Remarks = "是"; }
                    model.Address = dtModel.LabInfo.Address;
                    model.Province = dtModel.LabInfo.Province;
                    model.City = dtModel.LabInfo.City;
                    model.District = dtModel.LabInfo.District;
                    model.PostCode = dtModel.LabInfo.PostCode;
                    model.ManagerName = dtModel.LabInfo.ManagerName;
                    model.ManagerPhone = dtModel.LabInfo.ManagerPhone;
                    model.ManagerFax = dtModel.LabInfo.ManagerFax;
                    model.ManagerMobile = dtModel.LabInfo.ManagerMobile;
                    model.ManagerEmail = dtModel.LabInfo.ManagerEmail;
                    model.OperatorName = dtModel.LabInfo.OperatorName;
                    model.OperatorPhone = dtModel.LabInfo.OperatorPhone;
                    model.OperatorFax = dtModel.LabInfo.OperatorFax;
                    model.OperatorMobile = dtModel.LabInfo.OperatorMobile;
                    model.OperatorEmail = dtModel.LabInfo.OperatorEmail;
                    model.RequestTime = dtModel.LabInfo.RequestTime;
                    model.UpdateTime = dtModel.LabInfo.UpdateTime;


                    model.LabCode = dtModel.LabInfo.LabCode;
                    model.LabLoginName = dtModel.LabInfo.LabLoginName;
                    model.LabName = dtModel.LabInfo.LabName;

                    /* Excel 的格式 */
                    model.Form1 = ent.RevDate; //收到日期
                    model.Form2 = ent.TestDate;//测试日期
                    model.Form3 = ent.SampleQuality;// 样本质量
                    model.Form4 = ent.FinishDate; //完成日期
                    model.Form5 = ent.laboratoryMethod; //实验方法
                    model.Form6 = ent.Reagents; //试剂说明              
                    // Answer fields for the three patients are joined into one text cell per
                    // question.
                    model.Form7 = string.Format("患者1:ABO血型报告:{0},Rh血型报告{1},患者2:ABO血型报告:{2},Rh血型报告{3},患者3:ABO血型报告:{4},Rh血型报告{5}",
                        ent.Abo1, ent.RH1, ent.Abo2, ent.RH2, ent.Abo3, ent.RH3);//血型ABO和Rh报告
                    model.Form8 = string.Format("患者1献血者w:{0},患者1献血者y:{1},患者1献血者z:{2},患者2献血者w:{3},患者2献血者y:{4},患者2献血者z:{5},患者3献血者w:{6},患者3献血者y:{7},患者3献血者z:{8}",
                        ent.JiaoChaPeiXing1W, ent.JiaoChaPeiXing1Y, ent.JiaoChaPeiXing1Z,
                        ent.JiaoChaPeiXing2W, ent.JiaoChaPeiXing2Y, ent.JiaoChaPeiXing2Z,
                        ent.JiaoChaPeiXing3W, ent.JiaoChaPeiXing3Y, ent.JiaoChaPeiXing3Z);// 交叉配血结果
                    model.Form9 = string.Format("患者1:{0},患者2:{1},患者3:{2}", ent.ZhiKang1, ent.ZhiKang2, ent.ZhiKang3);//直接抗球蛋白实验结果
                    model.Form10 = string.Format("患者1:{0},患者2:{1},患者3:{2}", ent.KangTiFilter1, ent.KangTiFilter2, ent.KangTiFilter3);//抗体筛选实验结果
                    model.Form11 = ent.CellNumber; //试剂红细胞数量
                    model.Form12 = string.Format("患者1:{0},患者2:{1},患者3:{2}", ent.KangTiIdentity1, ent.KangTiIdentity2, ent.KangTiIdentity3);//抗体鉴定实验结果               
                    // The Z value is formatted with "0.##", so 1.5 shows as "1.5", 2.0 as "2" and
                    // 1.236 as "1.24".
                    model.Form13 = string.Format("ABO分:{0},RhD分:{1},抗体筛选分:{2},抗体鉴定分:{3},交叉配型分:{4},Z值:{5}",
                        ent.ABO_Score, ent.RH_Score, ent.KangtiFilter_Score, ent.KangtiIdentity_Score, ent.JiaoChaPeiXing_Score, ent.ZValueScore.ToString("0.##"));                                 
                    listmodel.Add(model);
                });
                #endregion
                // Unselected Form columns are still filled in the table but are not exported,
                // because only the names in lab_fields are written.
                var dt = ExcelUtil.ConvertToDataTable(listmodel);
                
                ExcelUtil.ExportByWeb(dt, "实验室质评明细列表", lab_labels.ToArray(), lab_fields.ToArray(), dtString);
                return View("AnswerList");
            }
            catch (Exception ex) {
                LogHelper.Error(ex);
                // Failures are logged and only the exception message is returned as content.
                return Content(ex.Message);
            }
        }

        #endregion



    }
}
