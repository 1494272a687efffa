/*
 * Loads one lab request for review and, if it has no lab code, fills one in from
 * GetCurrentMaxLabCode. It then gathers approved requests whose company name shares its first two
 * characters. Search finds requests by case-insensitive company-name substring.
 */
using System.Collections.Generic;
using System.Linq;
using PalGain.Core;
using peltaRia.Data.Domain.Account;
using peltaRia.Service.Account;

namespace peltaRia.Models.Backstage
{
    public class LabViewModel
    {
        public UserRequestInfoModel Labinfo { get; set; }

        public int State
        { get; set; }

        public List<UserRequestInfoModel> SimliarLabList { get; set; }

        public LabViewModel Init(int LabId)
        {
            Labinfo = UserRequestInfoModel.FromEntity(PalGainEngine.Instance.Resolve<AccountService>().GetAllUserRequestInfoQueryable().FirstOrDefault(p => p.Id == LabId));

            // A lab without a code gets the service's current max code, which also becomes its
            // login name.
            if (string.IsNullOrEmpty(Labinfo.LabCode))
            {
                Labinfo.LabCode = PalGainEngine.Instance.Resolve<AccountService>().GetCurrentMaxLabCode();
                Labinfo.LabLoginName = Labinfo.LabCode;
            }

            // Labinfo.CompanyName needs at least two characters for Substring(0, 2); a match needs
            // State 1 and a name longer than two characters.
            SimliarLabList = PalGainEngine.Instance.Resolve<AccountService>().GetAllUserRequestInfoQueryable().Where(p => p.State == 1 && p.CompanyName.Length > 2 && p.CompanyName.Substring(0, 2) == Labinfo.CompanyName.Substring(0, 2)).ToList().Select(p => UserRequestInfoModel.FromEntity(p)).ToList();
            return this;
        }

        public LabViewModel Search(string CompanyName)
        {
            Labinfo = new UserRequestInfoModel();
            Labinfo.CompanyName = CompanyName;

            // Lowercasing both sides makes the match case-insensitive; Labinfo only carries the
            // search text.
            SimliarLabList = PalGainEngine.Instance.Resolve<AccountService>().GetAllUserRequestInfoQueryable().Where(p => !string.IsNullOrEmpty(p.CompanyName) && p.CompanyName.ToLower().Contains(CompanyName.ToLower())).ToList().Select(p => UserRequestInfoModel.FromEntity(p)).ToList();

            return this;
        }
    }
}
