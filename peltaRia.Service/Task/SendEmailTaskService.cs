/*
 * Scheduled task that sends every email the account service reports as unsent, using the default
 * SMTP settings. Execute starts SentProcess for each mail through an asynchronous delegate call
 * and waits ten seconds before starting the next one, so sends may overlap. SentProcess copies the
 * stored mail and SMTP values into an Email and sends it. It then records either the sent status
 * or the error message through the account service.
 */
using BatchService.Framework.Utility;
using Newtonsoft.Json;
using PalGain.Core.Tasks;
using peltaRia.Data.Domain.Backstage;
using peltaRia.Service.Account;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace peltaRia.Service.Task
{
    public class SendEmailTaskService : ITask
    {
        private QC.QCService _qcService;
        private Account.AccountService _accountService;
        public SendEmailTaskService(QC.QCService i_qcService,Account.AccountService i_accountService)
        {
            _qcService = i_qcService;
            _accountService = i_accountService;
        }
        /// <summary>
        /// This delegate type exists so that SentProcess can be started with BeginInvoke.
        /// </summary>
        private delegate void SentMailProcess(EmileInfo mailInfo,EmailSmtpInfo smtpInfo);
        public void Execute()
        {
            try
            {
                LogHelper.Debug(LogHelper.LoggerType.Other, "准备发送邮件");
               EmailSmtpInfo smtpInfo = _accountService.GetDefaultSmtpInfo();
                var mailinfos = _accountService.GetUnSentEmails().ToList();
                mailinfos.ForEach(x =>
                {
                    SentMailProcess process = new SentMailProcess(SentProcess);
                    process.BeginInvoke(x, smtpInfo, null, null);
                // Pauses ten seconds after each start; for example, six pending mails keep Execute
                // busy for about sixty seconds.
                System.Threading.Thread.Sleep(10 * 1000);
                });
                // Queries the unsent list again, so the logged figure is the number still unsent
                // at this moment, which can include mails whose background sends have not
                // finished.
                LogHelper.Debug(LogHelper.LoggerType.Other, $"共计发送邮件:{_accountService.GetUnSentEmails().Count()}");
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }
        private void SentProcess(EmileInfo mailInfo,EmailSmtpInfo smtpInfo)
        {
            Email email = new Email();
            email.isbodyHtml = true;
            email.host = smtpInfo.Host;
            email.IsEnableSSL = smtpInfo.IsEnableSSL;
            email.SSLPort = smtpInfo.SSLPort;
            email.mailBody = mailInfo.Boody;
            email.mailFrom = smtpInfo.UserEmail;
            email.mailPwd = smtpInfo.Password;
            email.mailToArray = new string[] { mailInfo.EmileName };
            email.mailSubject = mailInfo.Title;
            LogHelper.Debug(LogHelper.LoggerType.Other, $"发送邮件给:{email.mailToArray[0]},发件人:{email.mailFrom},主题:{email.mailSubject},内容:{email.mailBody},序列化为:{JsonConvert.SerializeObject(email)}");
            bool sendFlag = false;
            try
            {
                sendFlag = email.Send();
            }
            catch(Exception ex)
            {
                LogHelper.Error(ex.ToString());
                // The exception message is stored in Column1 before the error is recorded. Because
                // Email.Send returns true or throws, exactly one of the error update or the sent
                // update runs.
                mailInfo.Column1 = ex.Message;
                _accountService.SetErrorMessageToEmailSentBox(mailInfo);
            }
            LogHelper.Debug(LogHelper.LoggerType.Other, $"发送状态:{sendFlag.ToString()},收件人:{email.mailToArray[0]}");
            if (sendFlag)
            {
                _accountService.SetSentStatusToEmailSentBox(mailInfo);
            }
        }
    }
}
