/*
 * Holds the settings for one outgoing email and sends it synchronously over SMTP with
 * System.Net.Mail. Callers set the public properties first. Send then builds a MailMessage from
 * the recipients, subject, body and attachment paths, and configures an SmtpClient that uses the
 * sender address and password as credentials. It sends the message and disposes both objects. Send
 * either returns true or throws, so its bool result never reports a failure on its own.
 */
using System;

using System.Net;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;
using BatchService.Framework.Utility;
using Newtonsoft.Json;

namespace peltaRia.Service.Task
{
    public class Email
    {
        #region 属性
        public string mailFrom { get; set; }     //发送方
        public string[] mailToArray { get; set; }    //收件人
        public string[] mailCcArray { get; set; }    //抄送收件人
        public string mailSubject { get; set; }   //邮件标题
        public string mailBody { get; set; }     //邮件正文
        /// <summary>
        /// JsonIgnore keeps the password out of JSON serialization, so a serialized Email written
        /// to a log does not contain it.
        /// </summary>
        [JsonIgnore]
        public string mailPwd { get; set; }  //邮箱密码
        public string host { get; set; } //发送电子邮件的邮箱服务器
        public int SSLPort { get; set; } //端口
        public bool IsEnableSSL { get; set; }//是否启用SSL加密
        public bool isbodyHtml { get; set; }//指定邮件是否为HTML格式
        public string[] attachmentsPath { get; set; }//邮件附件附件路径，有多个时例如：@"E:\1234.txt",@"E:\4567.txt"
        #endregion

        #region 发送简单邮件
        public bool Send()
        {
            MailAddress fromMailAddress = new MailAddress(mailFrom);

            MailMessage message = new MailMessage();
            // Null recipient arrays are skipped, and MailAddressCollection.Add parses each entry
            // and throws for an invalid address.
            if(this.mailToArray!=null)
            {
                for (int i = 0; i < this.mailToArray.Length; i++) 
                {
                    message.To.Add(this.mailToArray[i].ToString());
                }     
            }
            if (this.mailCcArray != null)
            {
                for (int i = 0; i < this.mailCcArray.Length; i++)
                {
                    message.CC.Add(this.mailCcArray[i].ToString());
                }
            }

            message.From = fromMailAddress;
            message.Subject = mailSubject;       //邮件标题
            message.SubjectEncoding = Encoding.UTF8;  //邮件标题编码
            message.Body = mailBody;        //邮件内容
            // The subject is UTF-8, but the body uses Encoding.Default, which depends on the
            // runtime platform.
            message.BodyEncoding = Encoding.Default; //邮件内容编码
            message.Priority = MailPriority.High;    //邮件优先级
            message.IsBodyHtml = isbodyHtml;
            try
            {
                if (attachmentsPath != null && attachmentsPath.Length > 0)
                {
                    //添加附件
                    Attachment attachment = null;
                    foreach (string attachmentsPathItem in attachmentsPath)
                    {
                        attachment = new Attachment(attachmentsPathItem);    //创建附件对象
                        message.Attachments.Add(attachment);  //添加附件
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure while opening an attachment file is rethrown as a plain Exception
                // that carries the original exception's text.
                throw new Exception("在添加附件时有错误:" + exc);
            }

            SmtpClient smtpClient = new SmtpClient();
            smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;//指定电子邮件发送方式
            smtpClient.Credentials = new NetworkCredential(mailFrom, mailPwd);
            smtpClient.Host = host;//指定SMTP服务器
            smtpClient.EnableSsl = IsEnableSSL;
            // The port is set only when SSL is enabled; without SSL the SmtpClient keeps its
            // default port.
            if (smtpClient.EnableSsl)
            {
                smtpClient.Port = SSLPort;
            }
            bool mailSent = false;
            try
            {
                LogHelper.Debug($"发送参数:{this.mailFrom}:******:{this.host}:{this.IsEnableSSL}:{this.SSLPort}");
                smtpClient.Send(message);//发送邮件
                mailSent = true;
            }
            catch (SmtpException ex)
            {
                BatchService.Framework.Utility.LogHelper.Error(ex.ToString());
                // SmtpException is logged and rethrown, while other exceptions from Send pass up
                // unlogged; in both cases the finally block still disposes the message, including
                // its attachments, and the client.
                throw ex;
            }
            finally
            {
                message.Dispose();
                smtpClient.Dispose();
            }
            // Reached only after a successful send, so this is always true.
            return mailSent;
        }
        #endregion
    }
}
