using PalGain.Core;
using peltaRia.Data.Domain.Backstage;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace peltaRia.Data.Domain.Account
{
    /// <summary>
    /// 用户申请信息（web端）
    /// </summary>
    public class UserRequestInfo : BaseEntity
    {
        /// <summary>
        /// 公司名称
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// 实验室名称
        /// </summary>
        public string LabName { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 省
        /// </summary>
        public string Province { get; set; }

        /// <summary>
        /// 市
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// 区
        /// </summary>
        public string District { get; set; }

        /// <summary>
        /// 邮编
        /// </summary>
        public string PostCode { get; set; }

        /// <summary>
        /// 管理员姓名
        /// </summary>
        public string ManagerName { get; set; }

        /// <summary>
        /// 管理员电话
        /// </summary>
        public string ManagerPhone { get; set; }

        /// <summary>
        /// 管理员传真
        /// </summary>
        public string ManagerFax { get; set; }

        /// <summary>
        /// 管理员手机
        /// </summary>
        public string ManagerMobile { get; set; }

        /// <summary>
        /// 管理员邮箱
        /// </summary>
        public string ManagerEmail { get; set; }

        /// <summary>
        /// 操作员姓名
        /// </summary>
        public string OperatorName { get; set; }

        /// <summary>
        /// 操作员电话
        /// </summary>
        public string OperatorPhone { get; set; }

        /// <summary>
        /// 操作员传真
        /// </summary>
        public string OperatorFax { get; set; }

        /// <summary>
        /// 操作员手机
        /// </summary>
        public string OperatorMobile { get; set; }

        /// <summary>
        /// 操作员邮箱
        /// </summary>
        public string OperatorEmail { get; set; }

        /// <summary>
        /// 项目编号
        /// </summary>
        public int ProjectId { get; set; }

        /// <summary>
        /// 申请时间
        /// </summary>
        public DateTime RequestTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// 用户申请状态 0:新申请用户 1:审核中 2:审核失败 3:审核成功
        /// </summary>
        public int State { get; set; }

        /// <summary>
        /// 6位标识码，通过后产生。保证唯一。
        /// </summary>
        public string LabCode { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string LabLoginName { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string LabPassword { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 纳税人识别号
        /// </summary>
        public string taxNo { get; set; }

        /// <summary>
        /// 质量分发登记信息
        /// </summary>
        public virtual List<QCDistributionRegisterInfo> QCDistributionRegisterInfos { get; set; }
    }

}
