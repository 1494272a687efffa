using PalGain.Core;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace peltaRia.Data.Domain.Account
{
    /// <summary>
    /// 资源实体类
    /// </summary>
    public class ResourceInfo : BaseEntity
    {
        /// <summary>
        /// 资源编号
        /// </summary>
        public string ResourceNo { get; set; }

        /// <summary>
        /// 资源名称
        /// </summary>
        public string ResourceName { get; set; }

        /// <summary>
        /// 相关的角色信息
        /// </summary>
        public virtual List<RoleInfo> Roles { get; set; }

        /// <summary>
        /// 父级资源种类
        /// </summary>
        public string ParentResourceNo { get; set; }

        /// <summary>
        /// 跳转Url
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// 用于排序时的Key
        /// </summary>
        public int Order { get; set; }
    }

}
