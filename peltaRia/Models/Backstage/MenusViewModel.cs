/*
 * Carries either the backstage menu list with a login flag, or a single menu, for a view.
 */
using peltaRia.Data.Domain.Backstage;
using System.Collections.Generic;
using System.Web;

namespace peltaRia.Models.Backstage
{
    public class MenusViewModel
    {
        public List<Data.Domain.Backstage.Menus> MenusList
        { get; set; }

        public bool IsLogin
        { get; set; }
    }

    public class MenuViewModel
    {
        public Menus MenuInfo { get; set; }
    }
}
