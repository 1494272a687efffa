using System;
using PalGain.Core;

namespace peltaRia.Data.Domain.Config
{
    /// <summary>
    /// 关于地区模块的配置信息表-->的实体类
    /// </summary>
    public class LocationInfo:BaseEntity
    {
        /// <summary>
        /// 地域类型 1：为省级 2：为市级 3：为区级
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 省市区级区域Id
        /// </summary>
        public int LocationId { get; set; }

        /// <summary>
        /// 省市区级区域名称
        /// </summary>
        public string LocationName { get; set; }

        /// <summary>
        /// 父级区域Id
        /// </summary>
        public int ParentId { get; set; }

        /// <summary>
        /// 地点备注
        /// </summary>
        public string Remark { get; set; }
    }
}
