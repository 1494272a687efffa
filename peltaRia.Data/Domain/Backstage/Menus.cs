using System;
using PalGain.Core;

namespace peltaRia.Data.Domain.Backstage
{
    /// <summary>
    /// 菜单信息表--->对应的实体类
    /// </summary>
    public class Menus:BaseEntity
    {
        /// <summary>
        /// 菜单名
        /// </summary>
        public string Name { get; set;}

        /// <summary>
        /// 路径
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 分类
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string Contents { get; set; }

        /// <summary>
        /// 父级ID
        /// </summary>
        public string ParnetId { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 时间
        /// </summary>
        public DateTime Time { get; set; }
    }
}
