using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using PalGain.Core;
using peltaRia.Data.Domain.Account;

namespace BatchService.Framework.Utility
{
    /// <summary>
    /// The login cookies of the current HTTP request. Save protects the value with the machine
    /// key for the cookie's name; GetValue gives null for a value that the site did not save.
    /// </summary>
    public static class Cookie
    {
        public static string GetValue(string name)
        {
            var cookie = HttpContext.Current.Request.Cookies[name];
            try
            {
                return cookie == null ? null : Encoding.UTF8.GetString(MachineKey.Unprotect(HttpServerUtility.UrlTokenDecode(cookie.Value), name));
            }
            catch (Exception)
            {
                // Not a value that Save wrote: malformed, altered, or for another name.
                return null;
            }
        }

        public static void Save(string name, string value, int minutes)
        {
            var data = HttpServerUtility.UrlTokenEncode(MachineKey.Protect(Encoding.UTF8.GetBytes(value), name));
            HttpContext.Current.Response.Cookies.Add(new HttpCookie(name, data) { Expires = DateTime.Now.AddMinutes(minutes), HttpOnly = true });
        }

        public static void Remove(string name)
        {
            HttpContext.Current.Request.Cookies.Remove(name);
            HttpContext.Current.Response.Cookies.Add(new HttpCookie(name, "") { Expires = DateTime.Now.AddDays(-1) });
        }

        /// <summary>
        /// True when the id names a back-office user (isAdmin) or an approved lab (State 1).
        /// </summary>
        public static bool isValidUser(string id, bool isAdmin)
        {
            int userId;
            if (!int.TryParse(id, out userId))
            {
                return false;
            }
            if (isAdmin)
            {
                return PalGainEngine.Instance.Resolve<IRespository<UserInfo>>().GetById(userId) != null;
            }
            return PalGainEngine.Instance.Resolve<IRespository<UserRequestInfo>>().Table.Any(p => p.Id == userId && p.State == 1);
        }
    }
}
