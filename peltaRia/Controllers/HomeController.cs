using System.Linq;
using System.Web.Mvc;
using BatchService.Framework.Utility;
using peltaRia.Data.Domain.Account;
using peltaRia.Models;
using peltaRia.Service.Account;

namespace peltaRia.Controllers
{
    public class HomeController : Controller
    {
        private readonly AccountService m_AccountService;

        public HomeController(AccountService _AccountService)
        {
            this.m_AccountService = _AccountService;
        }

        /// <summary>
        /// The site's first page: links to the lab login, the application form and the back
        /// office, and the notices.
        /// </summary>
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult Login()
        {
            Cookie.Remove("login_user");
            return View(new HomePageViewModel { RequestInfo = new UserRequestInfo() });
        }

        /// <summary>
        /// An approved lab logs in with its login name, password and the validation code.
        /// </summary>
        [HttpPost]
        public ActionResult Login(HomePageViewModel model, string validateCode)
        {
            if (Session["ValidateCode"] == null || validateCode != Session["ValidateCode"].ToString())
            {
                ViewBag.Message = "验证码错误";
                return View(model);
            }
            var lab = m_AccountService.GetUserRequestInfoQueryable().FirstOrDefault(p => p.LabLoginName == model.RequestInfo.LabLoginName && p.LabPassword == model.RequestInfo.LabPassword);
            if (lab == null)
            {
                ViewBag.Message = "无效的用户名密码!";
                return View(model);
            }
            Cookie.Save("login_user", lab.Id.ToString(), 60);
            LogHelper.Debug(lab.LabCode + "实验室登录成功");
            return Redirect("~/UserUI/Index");
        }
    }
}
