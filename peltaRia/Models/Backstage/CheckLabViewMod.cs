/*
 * Pairs a lab user number with a list of user request records for identifying a lab.
 */
using System.Collections.Generic;

namespace peltaRia.Models.Backstage
{
    /// <summary>
    /// 实验室信息识别
    /// </summary>
    public class CheckLabViewMod
    {
        /// <summary>
        /// 实验室用户编号
        /// </summary>
        public int LabId { get; set; }

        public List<UserRequestInfoModel> ListLabinfo { get; set; }
    }
}
