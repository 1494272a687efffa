/*
 * Requests the configured home page URL with a WebClient and logs how many characters came back.
 * Any exception is logged and not rethrown, so a failed request only shows up in the log.
 */
using System;
using System.Threading.Tasks;
using PalGain.Core.Tasks;
using BatchService.Framework.Utility;
using System.Net;
using peltaRia.Service.Common;
using PalGain.Core;

namespace peltaRia.Service.Task
{
    public class KeepAliveTask : ITask
    {
        public void Execute()
        {
            try
            {
                LogHelper.Debug(LogHelper.LoggerType.Other, "自动访问首页");
                var url = Consts.Instance.HomePageUrl();
                using (WebClient client = new WebClient())
                {
                    // DownloadString blocks until the whole response has been read, and only its
                    // length is logged.
                    LogHelper.Debug(LogHelper.LoggerType.Other, $"获取字节数:{client.DownloadString(url).Length}");
                }
                LogHelper.Debug(LogHelper.LoggerType.Other, "访问完成");
            }
            catch (Exception ex)
            {
                LogHelper.Error(LogHelper.LoggerType.Other, ex.ToString());
            }
        }
    }
}
