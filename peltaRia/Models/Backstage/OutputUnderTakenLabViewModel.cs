using System.Web;

namespace peltaRia.Models.Backstage
{
    /// <summary>
    /// Flat row for a lab taking part in a round: its round and lab codes, address, and manager and
    /// operator contacts. isCharged and projectClass are plain ints with no mapping here.
    /// </summary>
    public class OutputUnderTakenLabViewModel
    {
        /// <summary>
        /// 线上编号
        /// </summary>
        public string distName { get; set; }

        /// <summary>
        /// Lab编号
        /// </summary>
        public string labCode { get; set; }

        /// <summary>
        /// 实验室
        /// </summary>
        public string labName { get; set; }
        /// <summary>
        /// 所属单位名
        /// </summary>
        public string companyName { get; set; }

        /// <summary>
        /// 是否收费
        /// </summary>
        public int isCharged { get; set; }

        /// <summary>
        /// 省
        /// </summary>
        public string province { get; set; }

        /// <summary>
        /// 定性定量
        /// </summary>
        public int projectClass { get; set; }

        /// <summary>
        /// 详细地址
        /// </summary>
        public string address { get; set; }

        /// <summary>
        /// 邮政编码
        /// </summary>
        public string postcode { get; set; }

        /// <summary>
        /// 负责人
        /// </summary>
        public string manager { get; set; }

        /// <summary>
        /// 邮箱
        /// </summary>
        public string email { get; set; }

        /// <summary>
        /// 手机    
        /// </summary>
        public string managerMobile { get; set; }

        /// <summary>
        /// 操作人员
        /// </summary>
        public string operatorName { get; set; }

        /// <summary>
        /// 邮箱
        /// </summary>
        public string operatorEmail { get; set; }

        /// <summary>
        /// 手机
        /// </summary>
        public string operatorMobile { get; set; }
    }
}
