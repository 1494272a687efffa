/*
 * Drives UserUIController and UserLoginAttribute as a signed-in lab. The constructor starts the
 * site, creates lab QC1 through Site.Lab and sets up a request carrying that lab's Id through
 * Site.Request, so controllers resolved later act for that lab. Tests then read back through
 * AccountService, QCService, Site.Queued or Site.Json to check what the pages stored, returned or
 * queued.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using peltaRia.App_Start.Attribute;
using peltaRia.Controllers;
using peltaRia.Data.Domain.Account;
using peltaRia.Models.Backstage;
using peltaRia.Models.Home;
using peltaRia.Service.Account;
using peltaRia.Service.QC;
using Xunit;

namespace peltaRia.Tests
{
    /// <summary>
    /// The lab's pages, with the login cookie of the lab.
    /// </summary>
    public class LabTests
    {
        /// <summary>
        /// The lab whose Id the current request carries; it is set in the constructor.
        /// </summary>
        private readonly UserRequestInfo lab;

        public LabTests()
        {
            Site.Start();
            lab = Site.Lab("QC1");
            // This must come after Site.Lab, because the request needs the new lab's Id.
            Site.Request(labId: lab.Id.ToString());
        }

        [Fact]
        public void Only_an_approved_lab_passes_the_login_check()
        {
            // The context wraps HttpContext.Current, which the constructor's Site.Request set up
            // for QC1. A null Result means the action may proceed.
            var context = new ActionExecutingContext { HttpContext = new System.Web.HttpContextWrapper(System.Web.HttpContext.Current) };
            new UserLoginAttribute().OnActionExecuting(context);
            Assert.Null(context.Result);

            // The request is switched to a lab stored with state 0. That lab gets a redirect to
            // the login page, while the state-1 lab above got no result.
            Site.Request(labId: Site.Lab("QC2", state: 0).Id.ToString());
            new UserLoginAttribute().OnActionExecuting(context);
            Assert.Equal("~/Home/Login", ((RedirectResult)context.Result).Url);
        }

        [Fact]
        public void Saved_answers_come_back_on_the_answer_sheet()
        {
            // The round is registered for both labs. The second lab's registration is used at the
            // end of the test as a sheet the signed-in lab does not own.
            var round = Site.Round("2017-1", lab, Site.Lab("QC2"));
            var ui = Site.Controller<UserUIController>();
            var sheet = (ShowPageViewModel)((ViewResult)ui.ShowPage(round.Id)).Model;
            sheet.RegInfo.AnswerInfo.Result_11_1 = "A";
            sheet.RegInfo.AnswerInfo.Part1.RevDate = "2017-03-02";
            sheet.RegInfo.IsSubmit = true;
            // The answers, including IsSubmit, are saved and then read back through a fresh
            // ShowPage call.
            ui.saveAnswerInfo(sheet.RegInfo);

            var again = (ShowPageViewModel)((ViewResult)ui.ShowPage(round.Id)).Model;
            Assert.Equal("A", again.RegInfo.AnswerInfo.Result_11_1);
            Assert.Equal("2017-03-02", again.RegInfo.AnswerInfo.Part1.RevDate);
            Assert.True(again.RegInfo.IsSubmit);
            // Process lists the lab's rounds. Only one round was set up, so Single holds.
            Assert.Equal("2017-1", ((ShowPageViewModel)((ViewResult)ui.Process()).Model).RegList.Single().QCDistributionNo);

            var qc = Site.Resolve<QCService>();
            // This is the other lab's registration, turned into the view model that saveAnswerInfo
            // takes.
            var other = QCDistributionRegisterInfoViewModel.FromEntity(qc.GetQcDistributionRegisters().Single(p => p.LabId != lab.Id));
            other.AnswerInfo.Result_11_1 = "B";
            // Saving another lab's sheet answers "no" and leaves that registration's stored
            // AnswerJSON null.
            Assert.Equal("no", Site.Json(ui.saveAnswerInfo(other)));
            Assert.Null(qc.GetQcDistributionRegister(other.Id).AnswerJSON);
        }

        [Fact]
        public void The_password_changes_only_with_the_right_old_password()
        {
            var ui = Site.Controller<UserUIController>();
            // In this model, LabPassword carries the old password and LabName carries the new one.
            // A wrong old password returns "1" and leaves the stored password unchanged.
            Assert.Equal("1", Site.Json(ui.SeveModifyUserPwd(new UserRequestInfoModel { LabPassword = "wrong", LabName = "654321" })));
            Assert.Equal("123456", Site.Resolve<AccountService>().UserRequestInfo(lab.Id).LabPassword);
            Assert.Equal("ok", Site.Json(ui.SeveModifyUserPwd(new UserRequestInfoModel { LabPassword = "123456", LabName = "654321" })));
            Assert.Equal("654321", Site.Resolve<AccountService>().UserRequestInfo(lab.Id).LabPassword);
        }

        [Fact]
        public void Registering_again_updates_the_lab_and_queues_template_11()
        {
            // The lab is matched by LabCode QC1. No password is sent, yet the stored one must stay
            // as it was.
            Site.Controller<UserUIController>().SeveAgainRegister(new UserRequestInfo { CompanyName = "市第二医院", LabCode = "QC1", State = 1, ManagerName = "王五", ManagerEmail = "w@lab.test", ProjectId = 2 });
            var stored = Site.Resolve<AccountService>().UserRequestInfo(lab.Id);
            Assert.Equal("市第二医院", stored.CompanyName);
            Assert.Equal("123456", stored.LabPassword);
            // Re-registering queues exactly one mail: type 11, sent to the manager's address, with
            // the manager's name in the body.
            var mail = Site.Queued().Single();
            Assert.Equal(11, mail.Type);
            Assert.Equal("w@lab.test", mail.EmileName);
            Assert.Contains("王五", mail.Boody);
        }

        [Fact]
        public void A_message_to_the_centre_is_queued()
        {
            Site.Controller<UserUIController>().ContactUs(new EmeilInfoModel { EmileName = lab.ManagerEmail, Title = "样本破损", Boody = "请补发" });
            var mail = Site.Queued().Single();
            Assert.Equal("样本破损", mail.Title);
            // The message is queued with a send time within the last minute.
            Assert.True(mail.SendOutDatetime > DateTime.Now.AddMinutes(-1));
        }
    }
}
