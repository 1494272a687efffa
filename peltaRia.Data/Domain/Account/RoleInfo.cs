using PalGain.Core;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace peltaRia.Data.Domain.Account
{
    /// <summary>
    /// 角色实体类
    /// </summary>
    public class RoleInfo : BaseEntity
    {
        /// <summary>
        /// 角色名称
        /// </summary>
        public string RoleName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string RoleDescription { get; set; }

        /// <summary>
        /// 权限
        /// </summary>
        public string Privilege { get; set; }

        /// <summary>
        /// 资源
        /// </summary>
        public virtual List<ResourceInfo> Resources { get; set; }

        /// <summary>
        /// 用户
        /// </summary>
        public virtual List<UserInfo> Users { get; set; }
    }
}
