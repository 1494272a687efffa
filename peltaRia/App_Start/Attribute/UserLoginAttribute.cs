/*
 * Action filter for user pages: the action runs only when the login_user cookie is non-empty and
 * Cookie.isValidUser accepts it with the admin flag false; any other request is redirected to
 * ~/Home/Login.
 */
using BatchService.Framework.Utility;
using System;
using System.Web;
using System.Web.Mvc;

namespace peltaRia.App_Start.Attribute
{
    public class UserLoginAttribute:ActionFilterAttribute
    {
        /// <summary>
        /// 验证登录的状态
        /// </summary>
        /// <param name="filterContext"></param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var useID = Cookie.GetValue("login_user");
            if (useID != null && useID != "" && Cookie.isValidUser(useID, false))
            {
               
                base.OnActionExecuting(filterContext);
            }
            else
            {
                // Unlike the admin filter, this redirect passes no return URL, so the user lands
                // on the plain login page.
                filterContext.Result = new RedirectResult("~/Home/Login");
            }
        }
    }
}
