using PalGain.Core;
using System.ComponentModel.DataAnnotations;

namespace peltaRia.Data.Domain.Backstage
{
    /// <summary>
    /// 关于SMTP服务器信息的实体类
    /// </summary>
    public class EmailSmtpInfo : BaseEntity
    {
        /// <summary>
        /// SMTP服务器域名
        /// </summary>
        public string Host { get; set; }

        /// <summary>
        /// SMTP服务器用户登录名称
        /// </summary>
        public string UserEmail { get; set; }

        /// <summary>
        /// SMTP服务器用户登录密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 是否启用SSL
        /// </summary>
        public bool IsEnableSSL { get; set; }

        /// <summary>
        /// SSL加密端口
        /// </summary>
        public int SSLPort { get; set; }

        /// <summary>
        /// 配置名称
        /// </summary>
        public string ConfigureName { get; set; }

        /// <summary>
        /// 默认
        /// </summary>
        public bool IsDefault { get; set; }
    }
}
