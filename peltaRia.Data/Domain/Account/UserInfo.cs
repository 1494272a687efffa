using PalGain.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace peltaRia.Data.Domain.Account
{
    /// <summary>
    /// 用户实体类
    /// </summary>
    public class UserInfo:BaseEntity
    {
        /// <summary>
        /// 用户编号
        /// </summary>
        public string UserNo { get; set; }

        /// <summary>
        /// 用户姓名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 邮件
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// 该用户是否使用
        /// </summary>
        public int IsUse { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 当前环境
        /// </summary>
        public string CurrentEnvirnoment { get; set; }

        /// <summary>
        /// 角色信息
        /// </summary>
        public virtual List<RoleInfo> Roles { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime ModifiedTime { get; set; }

        /// <summary>
        /// 唯一条码
        /// </summary>
        public string Barcode { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
}
