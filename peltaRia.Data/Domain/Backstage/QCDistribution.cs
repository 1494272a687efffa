using System;
using System.Collections.Generic;
using PalGain.Core;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace peltaRia.Data.Domain.Backstage
{
    /// <summary>
    /// 质控分发表
    /// </summary>
    public class QCDistribution : BaseEntity
    {
        /// <summary>
        /// 分发单号
        /// </summary>
        public string DistNo { get; set; }
        /// <summary>
        /// 发货日期实体描述
        /// </summary>
        public DateTime? IssuedDate { get; set; }
        /// <summary>
        /// 关闭日期
        /// </summary>
        public DateTime? CloseDate { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// 质控分发登记信息
        /// </summary>
        [JsonIgnore]
        public virtual List<QCDistributionRegisterInfo> QCDistributionRegisters { get; set; }

        /// <summary>
        /// 标准答案
        /// </summary>
        public StandAnswerInfo StandAnswer { get; set; }

        /// <summary>
        /// Json格式的答案
        /// </summary>
        public string AnswerJSON { get; set; }

        /// <summary>
        /// 是否所有实验室都提交了答案
        /// </summary>
        public bool IsAllSubmit { get; set; }

        /// <summary>
        /// 所有实验室提交时间
        /// </summary>
        public DateTime? AllSubmitTime { get; set; }
    }
}
