using PalGain.Core;
using System.ComponentModel.DataAnnotations;

namespace peltaRia.Data.Domain.Backstage
{
    /// <summary>
    /// 专家评分实体对象
    /// </summary>
    public class ApprovalInfo : BaseEntity
    {
        /// <summary>
        /// 字段名称
        /// </summary>
        public string FieldName { get; set; }
        /// <summary>
        /// 字段患者
        /// </summary>
        public string FieldPatient { get; set; }
        /// <summary>
        /// 字段值
        /// </summary>
        public string FieldValue { get; set; }
        /// <summary>
        /// 字段说明
        /// </summary>
        public string FieldDescription { get; set; }
        /// <summary>
        /// 分数
        /// </summary>
        public double Score { get; set; }
        /// <summary>
        /// QC分发方案Id
        /// </summary>
        public int QCDistributionID { get; set; }
        /// <summary>
        /// 是否复杂批注（关于血小板抗体检测结果的批注）
        /// </summary>
        public bool IsComplex { get; set; }
        /// <summary>
        /// 在Html中对应元素Name
        /// </summary>
        public string ElementNameInHtml { get; set; }
    }
}
