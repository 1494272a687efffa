using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using peltaRia.Data.Domain.Backstage;
using peltaRia.Service.Account;
using peltaRia.Service.Task;
using Xunit;

namespace peltaRia.Tests
{
    /// <summary>
    /// SendEmailTaskService against the SMTP stand-in on 127.0.0.1:25, whose log test.sh names
    /// in SMTP_LOG.
    /// </summary>
    public class MailTests
    {
        public MailTests()
        {
            Site.Start();
        }

        private static EmileInfo SendOne()
        {
            var mail = new EmileInfo { EmileName = "QC1@lab.test", Title = "审核通过 QC1", Boody = "密码 578047", Type = 12, SendOutDatetime = DateTime.Now };
            Site.Resolve<AccountService>().InsertEmileInfo(mail);
            Site.Resolve<SendEmailTaskService>().Execute();
            // Polls up to 100 times at 100 ms, about ten seconds. It stops once the mail is marked
            // sent (state not 0) or an error is recorded in Column1.
            for (int i = 0; i < 100 && mail.EmileState == 0 && mail.Column1 == null; i++)
            {
                Thread.Sleep(100);
            }
            return mail;
        }

        [Fact]
        public void A_queued_message_is_delivered_and_marked_sent()
        {
            var log = Environment.GetEnvironmentVariable("SMTP_LOG");
            // Only log text written after this offset belongs to this test; the offset is 0 if the
            // log does not exist yet.
            var start = File.Exists(log) ? new FileInfo(log).Length : 0;
            var mail = SendOne();
            Assert.Equal(1, mail.EmileState);

            string received = "";
            for (int i = 0; i < 50 && !received.Contains("END MESSAGE"); i++)
            {
                Thread.Sleep(100);
                // FileShare.ReadWrite allows reading while the listener may still hold the file
                // open for writing.
                using (var stream = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    stream.Seek(start, SeekOrigin.Begin);
                    received = new StreamReader(stream).ReadToEnd();
                }
            }
            Assert.Contains("To: QC1@lab.test", received);
            // The subject is expected in Q encoding, with each UTF-8 byte of the text written as
            // "=" and two upper-case hex digits.
            Assert.Contains("Subject: =?utf-8?Q?" + string.Concat(Encoding.UTF8.GetBytes("审核通过").Select(b => "=" + b.ToString("X2"))), received);
            // The body starts after the first blank line following the Subject header and ends at
            // the listener's END marker. It is base64 of the UTF-8 text, so line breaks are
            // removed before decoding.
            var body = received.Substring(received.IndexOf("\n\n", received.IndexOf("Subject:")) + 2);
            body = body.Substring(0, body.IndexOf("------------ END"));
            Assert.Equal("密码 578047", Encoding.UTF8.GetString(Convert.FromBase64String(body.Replace("\n", "").Replace("\r", ""))));
        }

        [Fact]
        public void A_message_to_an_unreachable_server_stays_unsent_with_the_error()
        {
            var smtp = Site.Resolve<AccountService>().GetDefaultSmtpInfo();
            // The settings object returned by the service is changed in place, and the send that
            // follows is expected to fail with it.
            smtp.IsEnableSSL = true;
            smtp.SSLPort = 9;
            var mail = SendOne();
            Assert.Equal(0, mail.EmileState);
            Assert.False(string.IsNullOrEmpty(mail.Column1));
        }
    }
}
