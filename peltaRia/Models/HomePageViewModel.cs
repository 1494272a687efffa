/*
 * Carries a single UserRequestInfo value to the home page view.
 */
using peltaRia.Data.Domain.Account;
using System.Web;


namespace peltaRia.Models
{
    public class HomePageViewModel
    {

        public UserRequestInfo RequestInfo { get; set; }
    }
}
