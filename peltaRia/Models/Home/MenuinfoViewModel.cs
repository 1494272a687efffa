/*
 * Pairs one Menus record with a list of charge details for a view; the charge time and remark stay
 * plain strings, with no parsing or conversion here.
 */
using PalGain.Core;
using peltaRia.Data.Domain.Backstage;
using System.Collections.Generic;
using System.Web;

namespace peltaRia.Models.Home
{
    public class MenuinfoViewModel
    {
        public List<ChargedDetile> ChargeData { get; set; }
        public Menus Menuinfo { get; set; }
    }

    public class ChargedDetile
    {

        public bool isCharged { get; set; }
        public string ChargedRemark { get; set; }
        public string ChargedTime { get; set; }
        public string QCDistributionDistNo { get; set; }
    }

}
