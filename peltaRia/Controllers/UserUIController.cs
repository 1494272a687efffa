/*
 * Serves the logged-in lab's own pages: contact messages, password change, registration details,
 * progress and result views, PDF export, answer saving and logout. Every action carries UserLogin,
 * so it runs only after that filter has accepted the login_user cookie. The actions then read the
 * same cookie again and use it as the lab id. That id keys the lookups through AccountService for
 * lab records and messages, and through QCService for distribution registrations and mail. Write
 * actions reply with short JSON strings such as "ok", "no" or "1" instead of views.
 */
using GemBox.Spreadsheet;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using peltaRia.App_Start.Attribute;
using peltaRia.Data;
using peltaRia.Data.Domain.Account;
using peltaRia.Data.Domain.Backstage;
using peltaRia.Models;
using peltaRia.Models.Backstage;
using peltaRia.Models.Home;
using peltaRia.Service.Account;
using peltaRia.Service.QC;
using BatchService.Framework.Utility;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace peltaRia.Controllers
{
    public class UserUIController : BaseController
    {
        private readonly Service.Account.AccountService m_AccountService;

        private readonly Service.QC.QCService _qcService;
        /// <summary>
        /// Both services are passed in by the caller and kept for the controller's lifetime; no
        /// action creates its own.
        /// </summary>
        public UserUIController(AccountService _AccountService,
         QCService i_qcService
            )
        {
            _qcService = i_qcService;
            this.m_AccountService = _AccountService;
        }

        // GET: /UserUI/

        [UserLogin]
        public ActionResult Index()
        {
            return View();
        }
        /// <summary>
        /// 填写联系方式
        /// </summary>
        /// <returns></returns>
        [UserLogin]
        public ActionResult ContactUs()
        {
            UserRequestInfo request = new UserRequestInfo();
            var lab_id = Cookie.GetValue("login_user");
            // The empty request object lets the form still render, with no email filled in, when
            // the cookie is missing or not positive; a non-numeric cookie makes int.Parse throw.
            if (!string.IsNullOrEmpty(lab_id) && int.Parse(lab_id) > 0)
            {
                request = m_AccountService.UserRequestInfo(int.Parse(lab_id));
            }
            EmeilInfoModel info = new EmeilInfoModel();

            // The service can return null for a lab id it does not know, and EmileName then stays
            // unset.
            if (request != null)
            {
                info.EmileName = request.ManagerEmail;
            }
            return View(info);
        }

        /// <summary>
        /// Queues the lab's message.
        /// </summary>
        [UserLogin]
        [HttpPost]
        public ActionResult ContactUs(EmeilInfoModel info)
        {
            // The send time is stamped on the server, not taken from the post, before
            // InsertEmileInfo stores the message; "ok" is returned once the insert call returns.
            var entity = EmeilInfoModel.ToEntity(info);
            entity.SendOutDatetime = DateTime.Now;
            m_AccountService.InsertEmileInfo(entity);
            return Json("ok");
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <returns></returns>
        [UserLogin]
        public ActionResult ModifyUserPwd()
        {
            // Both fields start empty, so the form shows no stored values. On submit, LabPassword
            // carries the current password and LabName carries the new one, as SeveModifyUserPwd
            // expects.
            var model = new UserRequestInfoModel()
            {
                LabPassword = "",
                LabName = ""
            };
            return View(model);
        }

        [UserLogin]
        public ActionResult SeveModifyUserPwd(UserRequestInfoModel info)
        {
            // Replies "ok" after the new password is stored and "1" when the posted current
            // password does not match the stored one. It replies "no" when the posted password is
            // empty or the cookie holds no positive id.
            if (info != null && !string.IsNullOrEmpty(info.LabPassword))
            {
                var lab_id = Cookie.GetValue("login_user");
                if (!string.IsNullOrEmpty(lab_id) && int.Parse(lab_id) > 0)
                {
                    UserRequestInfo entity = m_AccountService.UserRequestInfo(int.Parse(lab_id));
                    if (entity.LabPassword == info.LabPassword)
                    {
                        // The new password is read from LabName; the stored record's own LabName
                        // is left unchanged.
                        entity.LabPassword = info.LabName;
                        m_AccountService.UpdateUserRequestInfo(entity);
                        BatchService.Framework.Utility.LogHelper.Debug(entity.LabCode + "用户请求修改密码成功");
                        return Json("ok");
                    }
                    else
                    {
                        return Json("1");//原始密码错误
                    }


                }
            }

            return Json("no");
        }
        #region 简介 & 联系我们
        [UserLogin]
        public ActionResult introduce()
        {
            // Falls back to an empty model when no positive lab id is found; in both cases the
            // password is blanked before the model reaches the view.
            var model = new UserRequestInfoModel();
            var lab_id = Cookie.GetValue("login_user");
            if (!string.IsNullOrEmpty(lab_id) && int.Parse(lab_id) > 0)
            {
                model = UserRequestInfoModel.FromEntity(m_AccountService.UserRequestInfo(int.Parse(lab_id)));
            }
            model.LabPassword = "";
            return View(model);
        }

        #endregion

        /// <summary>
        /// 再次注册数据界面
        /// </summary>
        /// <returns></returns>
        [UserLogin]
        public ActionResult AgainRegister()
        {
            var model = new UserRequestInfoModel();
            var lab_id = Cookie.GetValue("login_user");
            if (!string.IsNullOrEmpty(lab_id) && int.Parse(lab_id) > 0)
            {
                model = UserRequestInfoModel.FromEntity(m_AccountService.UserRequestInfo(int.Parse(lab_id)));
            }
            model.LabPassword = "";
            // ProjectId is reset to 0, so the form starts with no project, unlike the stored
            // record.
            model.ProjectId = 0;
            return View(model);
        }

        [UserLogin]
        public ActionResult SeveAgainRegister(UserRequestInfo info)
        {
            var lab_id = Cookie.GetValue("login_user");
            int labId;
            // TryParse makes a missing or non-numeric cookie reply "no" instead of throwing, and a
            // zero or negative id does the same.
            if (info == null || !int.TryParse(lab_id, out labId) || labId <= 0)
            {
                return Json("no");
            }
            UserRequestInfo current = m_AccountService.UserRequestInfo(labId);
            if (current == null)
            {
                return Json("no");
            }
            // Id and LabPassword come from the stored row rather than the post, and UpdateTime is
            // set on the server; all other fields come from the posted record.
            info.Id = current.Id;
            info.LabPassword = current.LabPassword;
            info.UpdateTime = DateTime.Now;
            m_AccountService.UpdateUserRequestInfo(info);
            ///保存修改信息
            _qcService.SendMail(info.Id, 11);

            return Json("ok");
        }

        [UserLogin]
        public ActionResult Process()
        {
            string lab_id = Cookie.GetValue("login_user");
            // The lab's page model is built from the cookie id. AnswerInfo and AnswerJSON are
            // cleared on every registration in the list, so the view gets the list without the
            // answers.
            var model = new ShowPageViewModel(int.Parse(lab_id));
            model.RegList.ForEach(x =>
            {
                x.AnswerInfo = null;
                x.AnswerJSON = "";
            });

            return View(model);
        }
        [UserLogin]
        public ActionResult PdfPrint(int qcDistId, int LabId)
        {
            try
            {
                // The cookie id takes priority; the LabId argument is used only when the cookie is
                // empty or parses to 0. Any exception is logged and returned as plain text with an
                // error prefix.
                int lab_id = 0;
                if (!string.IsNullOrEmpty(Cookie.GetValue("login_user")))
                {
                    lab_id = int.Parse(Cookie.GetValue("login_user"));
                }
                if (lab_id == 0)
                {
                    lab_id = LabId;
                }
                var model = new ShowPageViewModel(qcDistId, lab_id);
                return View(model);
            }
            catch (Exception ex)
            {
                BatchService.Framework.Utility.LogHelper.Error(ex.ToString());
                return Content("出现错误:" + ex.Message);
            }
        }



        /// <summary>
        /// 导出文件
        /// </summary>
        /// <param name="qcDistId"></param>
        /// <param name="html"></param>
        /// <returns></returns>
        [UserLogin]
        [ValidateInput(false)]
        public ActionResult PdfPrint2(int qcDistId, string html, int? LabId)
        {
            // The html argument is itself a JSON document whose "html" property holds the markup.
            // If it does not parse to a JSON object, the as-cast gives null and the indexer on the
            // next line throws.
            JObject json = JsonConvert.DeserializeObject(html) as JObject;
            var htmlstr = json["html"].Value<string>();
            // A missing or zero LabId falls back to the cookie id; for example LabId null with
            // cookie "42" gives 42.
            if (LabId.GetValueOrDefault() == 0)
            {
                LabId = int.Parse(Cookie.GetValue("login_user"));
            }
            var model = new ShowPageViewModel(qcDistId, LabId.Value);

            // The markup and the mapped path of the SIMFANG.TTF font are handed to RenderToPDF,
            // and the reply is an empty JSON string.
            RenderToPDF(htmlstr, Server.MapPath(@"/fonts/SIMFANG.TTF"));
            return Json("");
        }


        /// <summary>
        /// 结果展示界面
        /// </summary>
        /// <returns></returns>
        [UserLogin]
        public ActionResult ShowPage(int qcDistId)
        {
            // Loads this lab's registration for the distribution. Each of the eighteen Result_xx_y
            // fields below that is null or empty then gets a fixed default code, so stored values
            // are never overwritten. AnswerInfo must not be null, or the first check throws.
            var model = new ShowPageViewModel(qcDistId, int.Parse(Cookie.GetValue("login_user")));
            if (string.IsNullOrEmpty(model.RegInfo.AnswerInfo.Result_11_1))
            {
                model.RegInfo.AnswerInfo.Result_11_1 = "cb7_Right116";
            }
            if (string.IsNullOrEmpty(model.RegInfo.AnswerInfo.Result_11_2))
            {
                model.RegInfo.AnswerInfo.Result_11_2 = "cb7_Right216";
            }
            if (string.IsNullOrEmpty(model.RegInfo.AnswerInfo.Result_11_3))
            {
                model.RegInfo.AnswerInfo.Result_11_3 = "cb7_Right316";

            }
            if (string.IsNullOrEmpty(model.RegInfo.AnswerInfo.Result_12_1))
            {
                model.RegInfo.AnswerInfo.Result_12_1 = "cb7_Right124";
            }
            if (string.IsNullOrEmpty(model.RegInfo.AnswerInfo.Result_12_2))
            {
                model.RegInfo.AnswerInfo.Result_12_2 = "cb7_Right224";
            }
            if (string.IsNullOrEmpty(model.RegInfo.AnswerInfo.Result_12_3))
            {
                model.RegInfo.AnswerInfo.Result_12_3 = "cb7_Right324";

            }

            if (string.IsNullOrEmpty(model.RegInfo.AnswerInfo.Result_31_1))
            {
                model.RegInfo.AnswerInfo.Result_31_1 = "cb8_161";
            }
            if (string.IsNullOrEmpty(model.RegInfo.AnswerInfo.Result_31_2))
            {
                model.RegInfo.AnswerInfo.Result_31_2 = "cb8_261";
            }
            if (string.IsNullOrEmpty(model.RegInfo.AnswerInfo.Result_31_3))
            {
                model.RegInfo.AnswerInfo.Result_31_3 = "cb8_361";
            }
            if (string.IsNullOrEmpty(model.RegInfo.AnswerInfo.Result_32_1))
            {
                model.RegInfo.AnswerInfo.Result_32_1 = "cb8_162";
            }
            if (string.IsNullOrEmpty(model.RegInfo.AnswerInfo.Result_32_2))
            {
                model.RegInfo.AnswerInfo.Result_32_2 = "cb8_262";
            }
            if (string.IsNullOrEmpty(model.RegInfo.AnswerInfo.Result_32_3))
            {
                model.RegInfo.AnswerInfo.Result_32_3 = "cb8_362";
            }
            if (string.IsNullOrEmpty(model.RegInfo.AnswerInfo.Result_33_1))
            {
                model.RegInfo.AnswerInfo.Result_33_1 = "cb8_163";
            }
            if (string.IsNullOrEmpty(model.RegInfo.AnswerInfo.Result_33_2))
            {
                model.RegInfo.AnswerInfo.Result_33_2 = "cb8_263";
            }
            if (string.IsNullOrEmpty(model.RegInfo.AnswerInfo.Result_33_3))
            {
                model.RegInfo.AnswerInfo.Result_33_3 = "cb8_363";
            }

            // The Result_21 group is filled last, but order has no effect because each field is
            // checked on its own.
            if (string.IsNullOrEmpty(model.RegInfo.AnswerInfo.Result_21_1))
            {

                model.RegInfo.AnswerInfo.Result_21_1 = "cb10_135";
            }
            if (string.IsNullOrEmpty(model.RegInfo.AnswerInfo.Result_21_2))
            {

                model.RegInfo.AnswerInfo.Result_21_2 = "cb10_235";
            }
            if (string.IsNullOrEmpty(model.RegInfo.AnswerInfo.Result_21_3))
            {

                model.RegInfo.AnswerInfo.Result_21_3 = "cb10_335";
            }
            return View(model);
        }

        /// <summary>
        /// 保存答案
        /// </summary>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        [UserLogin]
        public ActionResult saveAnswerInfo(QCDistributionRegisterInfoViewModel viewModel)
        {
            try
            {
                QCDistributionRegisterInfo entity;
                var stored = _qcService.GetQcDistributionRegister(viewModel.Id);
                // The lab id of the stored registration must equal the cookie string exactly; when
                // no record exists yet for viewModel.Id, the posted LabId is checked instead. On a
                // mismatch nothing is saved and "no" is returned. For example, stored LabId 7
                // passes with cookie "7" but fails with "07".
                if ((stored == null ? viewModel.LabId : stored.LabId).ToString() != Cookie.GetValue("login_user"))
                {
                    return Json("no");
                }
                entity = QCDistributionRegisterInfoViewModel.ToEntity(viewModel);
                // ModifyUser is always recorded as "admin" and ModifyTime uses server time. The
                // reply echoes the posted view model, not the saved entity.
                entity.ModifyUser = "admin";
                entity.ModifyTime = DateTime.Now;
                _qcService.SaveQcDistributionRegister(entity);
                return Json(viewModel, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // The full exception goes to the log, and only its message is returned as JSON.
                BatchService.Framework.Utility.LogHelper.Error(ex.ToString());
                return Json(ex.Message, JsonRequestBehavior.AllowGet);
            }
        }

        [UserLogin]
        public ActionResult LogOut()
        {
            // Once login_user is removed, the next UserLogin check fails and redirects to
            // ~/Home/Login.
            Cookie.Remove("login_user");
            return Json("ok");
        }
    }
}
