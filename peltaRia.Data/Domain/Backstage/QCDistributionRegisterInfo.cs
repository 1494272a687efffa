using System;
using System.ComponentModel.DataAnnotations;
using peltaRia.Data.Domain.Account;
using PalGain.Core;

namespace peltaRia.Data.Domain.Backstage
{
    /// <summary>
    /// 质量分发登记信息表
    /// </summary>
    public class QCDistributionRegisterInfo : BaseEntity
    {
        /// <summary>
        /// 是否收费
        /// </summary>
        public bool IsCharged { get; set; }

        /// <summary>
        /// 发货单号
        /// </summary>
        public string LetterNo { get; set; }

        /// <summary>
        /// 收费说明
        /// </summary>
        public string ChargeRemark { get; set; }

        /// <summary>
        /// 收费时间
        /// </summary>
        public DateTime? ChargeTime { get; set; }

        /// <summary>
        /// 质控分发方案信息
        /// </summary>
        public virtual QCDistribution QCDistributionInfo { get; set; }

        /// <summary>
        /// 质控分发方案Id
        /// </summary>
        public int QCDistributionId { get; set; }

        /// <summary>
        /// 实验室Id
        /// </summary>
        public int LabId { get; set; }
        /// <summary>
        /// 实验室用户信息
        /// </summary>
        public virtual UserRequestInfo LabInfo { get; set; }

        /// <summary>
        /// 项目Id
        /// </summary>
        public int ProjectId { get; set; }

        /// <summary>
        /// 样本编号，由2位年+6位序列号组成
        /// </summary>
        public string SampleNo { get; set; }

        /// <summary>
        /// 是否发送EMS
        /// </summary>
        public bool IsSendEMS { get; set; }

        /// <summary>
        /// EMS号
        /// </summary>
        public string EMSNo { get; set; }

        /// <summary>
        /// EMS发送时间
        /// </summary>
        public DateTime? SendEMSTime { get; set; }

        /// <summary>
        /// 包裹内容
        /// </summary>
        public string PacketContent { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 修改人名称
        /// </summary>
        public string ModifyUser { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime ModifyTime { get; set; }

        /// <summary>
        /// 是否被修改
        /// </summary>
        public bool IsModified { get; set; }

        /// <summary>
        /// 是否已提交
        /// </summary>
        public bool IsSubmit { get; set; }

        /// <summary>
        /// 是否经标准是否终结 
        /// </summary>
        public bool IsEnding { get; set; }

        /// <summary>
        /// Json格式的答案
        /// </summary>
        public string AnswerJSON { get; set; }

        /// <summary>
        /// 提交到分发中心时间
        /// </summary>
        public DateTime? SubmitTime { get; set; }

        /// <summary>
        /// 提交答案用户编号
        /// </summary>
        public string SubmitUserNo { get; set; }

        /// <summary>
        /// 第一次提交时间
        /// </summary>
        public DateTime? FirstTimeSubmitTime { get; set; }

        /// <summary>
        /// 第一页最近修改时间
        /// </summary>
        public DateTime? LastPageModifyTime { get; set; }

        /// <summary>
        /// 用于存储各个部分的考核结果
        /// </summary>
        public string Score_Detail { get; set; }
    }
}
