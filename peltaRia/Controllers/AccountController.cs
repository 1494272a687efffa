/*
 * Serves the account pages: a blank lab application form, a post handler that saves the
 * application through AccountService as a new record, and an endpoint that returns a captcha image
 * while keeping its text in the session.
 */
using PalGain.Core;
using peltaRia.Data.Domain.Account;
using peltaRia.Models;
using peltaRia.Service.Account;
using System;
using System.Web;
using System.Web.Mvc;
using BatchService.Framework.Utility;


using peltaRia.Models.Backstage;

namespace peltaRia.Controllers
{
    public class AccountController : Controller
    {
        // GET: /Account/

        // 用户修改账号资料
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult UserRequest()
        {
            return View(new UserRequestInfo());
        }

        /// <summary>
        /// Stores a lab's application as new (State 0) for the back office to review.
        /// </summary>
        [HttpPost]
        public ActionResult UserRequest(UserRequestInfo info)
        {
            // Whatever Id and State were posted are replaced, so each stored application starts as
            // new at State 0, and both timestamps share one clock reading.
            info.Id = 0;
            info.State = 0;
            info.RequestTime = DateTime.Now;
            info.UpdateTime = info.RequestTime;
            PalGainEngine.Instance.Resolve<AccountService>().InsertUserRequestInfo(info);
            ViewBag.Message = "申请已提交，审核通过后将以邮件通知。";
            // An empty model is passed back rather than the saved one.
            return View(new UserRequestInfo());
        }



        //验证码
        [AllowAnonymous]
        public ActionResult GetValidateCode()
        {
            Common.ValidateCode vc = new Common.ValidateCode();
            string code = vc.CreateValidateCode(4);
            // The four-character code is kept in session under ValidateCode so a later request can
            // compare it with user input.
            Session["ValidateCode"] = code;
            byte[] bytes = vc.CreateValidateGraphic(code);
            return File(bytes, @"image/jpeg");
        }
    }
}
