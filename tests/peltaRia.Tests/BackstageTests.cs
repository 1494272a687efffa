/*
 * xUnit tests that drive the back office, home, account and lab controllers as a browser would,
 * then check the stored records, the queued mails and the redirects. Each test starts from
 * Site.Start. It builds labs and rounds with Site.Lab and Site.Round, reads the current request's
 * session, cookies and response through HttpContext.Current, and resolves services with
 * Site.Resolve to inspect what the actions saved. Site.Request replaces the current request, so a
 * cookie issued on one response is only read back after it has been added to the next request.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using BatchService.Framework.Utility;
using peltaRia.Controllers;
using peltaRia.Data.Domain.Account;
using peltaRia.Data.Domain.Backstage;
using peltaRia.Models;
using peltaRia.Models.Backstage;
using peltaRia.Service.Account;
using peltaRia.Service.QC;
using Xunit;

namespace peltaRia.Tests
{
    public class BackstageTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so Site.Start runs before each one. The
        /// seed administrator "admin"/"admin123" with id 1 and mail template 18 used below are
        /// expected to exist after it.
        /// </summary>
        public BackstageTests()
        {
            Site.Start();
        }

        /// <summary>
        /// Runs the account controller's code action and returns what it left in
        /// Session["ValidateCode"], the key the login actions compare the posted code against.
        /// </summary>
        private static string ValidateCode()
        {
            Site.Controller<AccountController>().GetValidateCode();
            return HttpContext.Current.Session["ValidateCode"].ToString();
        }

        [Fact]
        public void The_seed_administrator_logs_in_with_the_code_and_is_refused_a_wrong_code()
        {
            var code = ValidateCode();
            var backstage = Site.Controller<BackstageController>();
            // DoLogin takes the code in Remark. "????" can never be generated, because '?' is not
            // in ValidateCode's alphabet, so this call always fails the code check and answers
            // "yzm".
            Assert.Equal("yzm", Site.Json(backstage.DoLogin(new UserInfo { UserNo = "admin", Password = "admin123", Remark = "????" })));
            Assert.Equal("无效的用户名密码!", Site.Json(backstage.DoLogin(new UserInfo { UserNo = "admin", Password = "wrong", Remark = code })));
            // The MD5 of the right password is refused as well, so DoLogin must be sent the plain
            // password. The same code is used again on the next line, so a check does not use it
            // up.
            Assert.Equal("无效的用户名密码!", Site.Json(backstage.DoLogin(new UserInfo { UserNo = "admin", Password = MD5Helper.MD5Encrypt3("admin123"), Remark = code })));
            Assert.Equal("ok", Site.Json(backstage.DoLogin(new UserInfo { UserNo = "admin", Password = "admin123", Remark = code })));
            // The cookie set on the login response is copied onto a fresh request, so
            // Cookie.GetValue reads it back as a browser would send it. The seed administrator's
            // id is 1.
            var issued = HttpContext.Current.Response.Cookies["login_admin"];
            Site.Request().Request.Cookies.Add(issued);
            Assert.Equal("1", Cookie.GetValue("login_admin"));
        }

        [Fact]
        public void A_request_without_a_valid_login_is_sent_to_the_login_page()
        {
            // Each of the five actions redirects to the back office login both with no
            // administrator and with id "2".
            foreach (var admin in new[] { null, "2" })
            {
                foreach (var action in new[] { "UpdatePwd", "FileUpload", "PrintLabInfo", "ImportLabs", "SetpLab" })
                {
                    Assert.Contains("/Backstage/Login", Invoke<BackstageController>(action, adminId: admin));
                }
            }
            // With id "1" no redirect happens, so RedirectLocation stays null.
            Assert.Null(Invoke<BackstageController>("SetpLab", adminId: "1"));
            // A cookie set directly to the plain value "1" is still refused, so the filter accepts
            // only the form that Cookie.Save writes.
            Assert.Contains("/Backstage/Login", Invoke<BackstageController>("SetpLab", selfSet: new HttpCookie("login_admin", "1")));
            Assert.Equal("/Home/Login", Invoke<UserUIController>("PdfPrint"));
            // The lab side behaves the same way: PdfPrint sends a request with no login, or with a
            // self-set login_user cookie, to /Home/Login.
            Assert.Equal("/Home/Login", Invoke<UserUIController>("PdfPrint", selfSet: new HttpCookie("login_user", Site.Lab("QC1").Id.ToString())));
        }

        /// <summary>
        /// Posts an empty form to the action through MVC's invoker, with its filters; gives where
        /// the answer redirects to. A self-set cookie is sent as it is, not as the login saves it.
        /// </summary>
        private static string Invoke<T>(string action, string adminId = null, HttpCookie selfSet = null) where T : Controller
        {
            // The empty url-encoded body gives model binding no values, so every action parameter
            // binds to its default.
            Site.Request(adminId: adminId, contentType: "application/x-www-form-urlencoded", body: new byte[0]);
            if (selfSet != null)
            {
                HttpContext.Current.Request.Cookies.Add(selfSet);
            }
            var controller = Site.Controller<T>();
            // InvokeAction returns true when the action was found and run, filters included. A
            // filter's redirect therefore shows up in RedirectLocation.
            Assert.True(new ControllerActionInvoker().InvokeAction(controller.ControllerContext, action));
            return HttpContext.Current.Response.RedirectLocation;
        }

        [Fact]
        public void An_approved_lab_logs_in_and_an_unapproved_one_does_not()
        {
            var lab = Site.Lab("QC7");
            Site.Lab("QC8", state: 0);
            var code = ValidateCode();
            var home = Site.Controller<HomeController>();
            Assert.IsType<ViewResult>(home.Login(new HomePageViewModel { RequestInfo = new UserRequestInfo { LabLoginName = "QC8", LabPassword = "123456" } }, code));
            Assert.IsType<ViewResult>(home.Login(new HomePageViewModel { RequestInfo = new UserRequestInfo { LabLoginName = "QC7", LabPassword = "123456" } }, "????"));
            var result = home.Login(new HomePageViewModel { RequestInfo = new UserRequestInfo { LabLoginName = "QC7", LabPassword = "123456" } }, code);
            Assert.Equal("~/UserUI/Index", ((RedirectResult)result).Url);
            var issued = HttpContext.Current.Response.Cookies["login_user"];
            Site.Request().Request.Cookies.Add(issued);
            // Cookie.Save stores the lab's Id, so the cookie read back is that Id as text.
            Assert.Equal(lab.Id.ToString(), Cookie.GetValue("login_user"));
        }

        [Fact]
        public void An_application_shows_in_the_new_applications_and_approval_mails_the_lab_its_password()
        {
            // A new application is posted with ProjectId 1. Index with "0" lists the state 0
            // applications, where it must appear with State 0.
            Site.Controller<AccountController>().UserRequest(new UserRequestInfo { CompanyName = "市中心医院", LabName = "输血科", ManagerEmail = "m@lab.test", ProjectId = 1 });
            var backstage = Site.Controller<BackstageController>();
            var list = (UserRequestPageViewModel)((ViewResult)backstage.Index(null, "0", null, null)).Model;
            var application = list.UserRequestInfoList.Single(p => p.CompanyName == "市中心医院");
            Assert.Equal(0, application.State);

            // The review form's model is turned back into an entity and submitted. Approval sets
            // State 1, gives "QC1" when no other lab holds a code, and sets a six-character
            // password of digits 0 to 8.
            var form = (LabViewModel)((ViewResult)backstage.AddLab(application.Id.ToString(), null)).Model;
            var entity = UserRequestInfoModel.ToEntity(form.Labinfo);
            var approved = (UserRequestInfo)Site.Json(backstage.SubmitLab(entity));

            var stored = Site.Resolve<AccountService>().UserRequestInfo(application.Id);
            Assert.Equal(1, stored.State);
            Assert.Equal("QC1", stored.LabCode);
            Assert.Matches("^[0-8]{6}$", stored.LabPassword);
            // Approval queues exactly one mail, of type 12, to the manager's address, with the new
            // password in its body.
            var mail = Site.Queued().Single();
            Assert.Equal(12, mail.Type);
            Assert.Equal("m@lab.test", mail.EmileName);
            Assert.Contains(stored.LabPassword, mail.Boody);
            // Once approved, the application has left the state 0 list.
            Assert.Empty(((UserRequestPageViewModel)((ViewResult)backstage.Index(null, "0", null, null)).Model).UserRequestInfoList);
        }

        [Fact]
        public void A_round_with_two_registrations_is_deleted_with_them()
        {
            // deleteDistribution removes the round together with both registrations, so neither
            // the rounds nor the registrations are left.
            var round = Site.Round("2017-1", Site.Lab("QC1"), Site.Lab("QC2"));
            var result = (QCDistributionPageViewModel)Site.Json(Site.Controller<BackstageController>().deleteDistribution(new QCDistributionInfoViewModel { Id = round.Id, DistNo = round.DistNo }));
            Assert.Empty(result.QCDistributions);
            Assert.Empty(Site.Resolve<QCService>().GetQcDistributionRegisters());
        }

        [Fact]
        public void Rounds_are_saved_and_labs_registered_from_the_lab_list()
        {
            var lab = Site.Lab("QC1");
            var backstage = Site.Controller<BackstageController>();
            // Saving a page that holds one new round answers with the saved rounds, from which the
            // test takes the round and its Id.
            var page = (QCDistributionPageViewModel)Site.Json(backstage.SaveDistribution(new QCDistributionPageViewModel
            {
                QCDistributions = new[] { new QCDistributionInfoViewModel { DistNo = "2017-1", IssuedDate = new DateTime(2017, 3, 1) } }.ToList()
            }));
            var round = page.QCDistributions.Single();

            // A lab that is not registered comes back unselected. Ticking it and saving the list
            // with the round's DistNo creates one registration that links the lab and the round.
            var labs = (QCDistributionInfoViewModel)Site.Json(backstage.GetLabList(round.Id, 1));
            var row = labs.LabList.Single();
            Assert.False(row.IsSelected);
            row.IsSelected = true;
            labs.DistNo = round.DistNo;
            backstage.SaveLabList(labs);

            var registration = Site.Resolve<QCService>().GetQcDistributionRegisters().Single();
            Assert.Equal(lab.Id, registration.LabId);
            Assert.Equal(round.Id, registration.QCDistributionId);
            Assert.True(((QCDistributionInfoViewModel)Site.Json(backstage.GetLabList(round.Id, 1))).LabList.Single().IsSelected);

            // Deleting the registration by its Id unticks the lab in the next list.
            backstage.deleteDistributionRegisterInfo(new UserRequestViewModel { QCDistributionRegisterId = registration.Id });
            Assert.False(((QCDistributionInfoViewModel)Site.Json(backstage.GetLabList(round.Id, 1))).LabList.Single().IsSelected);
        }

        [Fact]
        public void The_fee_and_the_parcel_are_confirmed_and_mailed_to_the_lab()
        {
            var lab = Site.Lab("QC1");
            var round = Site.Round("2017-1", lab);
            var backstage = Site.Controller<BackstageController>();
            // Fee and parcel are confirmed by LabCode and round, not by a registration Id. Both
            // flags and LetterNo end up on the one registration.
            backstage.ConfigrmFee(new QCDistributionRegisterInfoViewModel { LabCode = "QC1", QCDistributionId = round.Id, LetterNo = "L001", ChargeRemark = "paid" });
            backstage.ConfigrmEMS(new QCDistributionRegisterInfoViewModel { LabCode = "QC1", QCDistributionId = round.Id, EMSNo = "EMS123", IsSendEmail = true });

            var registration = Site.Resolve<QCService>().GetQcDistributionRegisters().Single();
            Assert.True(registration.IsCharged && registration.IsSendEMS);
            Assert.Equal("L001", registration.LetterNo);
            // The fee mail (type 14) is queued before the parcel mail (type 13), in call order,
            // and the parcel mail carries the EMS number.
            Assert.Equal(new[] { 14, 13 }, Site.Queued().Select(p => p.Type));
            Assert.Contains("EMS123", Site.Queued().Last().Boody);
        }

        [Fact]
        public void Labs_of_an_earlier_round_are_imported_into_another()
        {
            var round1 = Site.Round("2017-1", Site.Lab("QC1"), Site.Lab("QC2"));
            var round2 = Site.Round("2017-2", Site.Lab("QC3"));
            // Importing copies round1's labs QC1 and QC2 into round2. Round2 then lists only those
            // two codes, because QC3 was registered through Site.Round rather than through the
            // import.
            Site.Controller<BackstageController>().ImportLabs(round1.Id, round2.Id);
            var labs = Site.Resolve<QCService>().GetQcDistribution(round2.Id).QCDistributionRegisters.Select(p => p.LabInfo.LabCode).OrderBy(p => p);
            Assert.Equal(new[] { "QC1", "QC2" }, labs);
            // An Id 100 above the last round names no round, and the import answers 404.
            Assert.IsType<HttpNotFoundResult>(Site.Controller<BackstageController>().ImportLabs(round1.Id, round2.Id + 100));
        }

        [Fact]
        public void Approvals_are_saved_and_imported_from_another_round()
        {
            var round1 = Site.Round("2017-1");
            var round2 = Site.Round("2017-2");
            var backstage = Site.Controller<BackstageController>();
            // One approval is saved for round1. Importing into round2 copies it with its Score 2,
            // so two approvals exist in all.
            backstage.SaveApprovalDetail(new ApprovalDetailsPageViewModel
            {
                qcDistributionId = round1.Id,
                Approvals = new[] { new ApprovalInfoViewModel { FieldName = "11", FieldPatient = "1", Score = 2 } }.ToList()
            });
            var imported = (ApprovalDetailsPageViewModel)Site.Json(backstage.ImportApprovals(round2.Id, round1.Id));
            Assert.Equal(2, imported.Approvals.Single().Score);
            Assert.Equal(2, Site.Resolve<QCService>().GetApprovals().Count());

            // Deleting the copy leaves only round1's original.
            backstage.DeleteApprovalDetail(imported.Approvals.Single());
            Assert.Equal(round1.Id, Site.Resolve<QCService>().GetApprovals().Single().QCDistributionID);
        }

        [Fact]
        public void A_notice_is_created_and_listed_for_the_home_page()
        {
            var backstage = Site.Controller<BackstageController>();
            // Saving a notice with no Id answers "2", and the notice is then the single entry of
            // the notice list.
            Assert.Equal("2", Site.Json(backstage.UpdeteMenus(new Menus { Name = "通知", Title = "2017年第一次质评", Contents = "三月发放" })));
            var notices = (MenusViewModel)Site.Json(backstage.GetNoticeinfo());
            Assert.Equal("2017年第一次质评", notices.MenusList.Single().Title);

            // The notice is deleted by its Id as text, after which the list is empty.
            backstage.DeletenNotice(notices.MenusList.Single().Id.ToString());
            Assert.Empty(((MenusViewModel)Site.Json(backstage.GetNoticeinfo())).MenusList);
        }

        [Fact]
        public void A_mass_mail_is_queued_for_each_lab_of_the_round()
        {
            // QC3 is in no round, so the mass mail for the round reaches only QC1 and QC2.
            var round = Site.Round("2017-1", Site.Lab("QC1"), Site.Lab("QC2"));
            Site.Lab("QC3");
            var template = Site.Resolve<AccountService>().GetMenu(18);
            Site.Controller<BackstageController>().SeveEmileMass(new EmileMassViewModel { QCId = round.Id, Menus = template });
            Assert.Equal(new[] { "QC1@lab.test", "QC2@lab.test" }, Site.Queued().Select(p => p.EmileName).OrderBy(p => p));

            // The same template with Url "操作人" sends to the operators' addresses instead, and
            // these two mails follow the first two in the queue.
            var toOperators = new Menus { Id = template.Id, Name = template.Name, Url = "操作人", Contents = template.Contents };
            Site.Controller<BackstageController>().SeveEmileMass(new EmileMassViewModel { QCId = round.Id, Menus = toOperators });
            Assert.Equal(new[] { "QC1.op@lab.test", "QC2.op@lab.test" }, Site.Queued().Skip(2).Select(p => p.EmileName).OrderBy(p => p));
        }

        [Fact]
        public void A_lab_application_is_merged_into_an_existing_lab()
        {
            // The application has no code and state 0. Confirming it against the existing lab
            // keeps the existing Id, copies the edited email, city and district onto that lab, and
            // deletes the application.
            var existing = Site.Lab("QC1");
            var application = Site.Lab(null, state: 0);
            var model = UserRequestInfoModel.FromEntity(application);
            model.CompanyName = "市第一人民医院";
            model.ManagerEmail = "new@lab.test";
            model.City = "南京市";
            model.District = "鼓楼区";
            var answer = (LabViewModel)Site.Json(Site.Controller<BackstageController>().ConfirmLabInfo(existing.Id, model));
            Assert.Equal(existing.Id, answer.Labinfo.Id);
            var accounts = Site.Resolve<AccountService>();
            var kept = accounts.UserRequestInfo(existing.Id);
            Assert.Equal("new@lab.test", kept.ManagerEmail);
            Assert.Equal("南京市鼓楼区", kept.City + kept.District);
            Assert.Null(accounts.UserRequestInfo(application.Id));
        }

        [Fact]
        public void Checking_a_lab_opens_its_review_page()
        {
            var lab = Site.Lab(null, state: 0);
            var backstage = Site.Controller<BackstageController>();
            // CheckLab redirects with the route values LabId and state. Passing them to AddLab
            // opens the review page of the same lab.
            var redirect = (RedirectToRouteResult)backstage.CheckLab(lab.Id.ToString(), lab.CompanyName);
            var page = (ViewResult)backstage.AddLab((string)redirect.RouteValues["LabId"], (string)redirect.RouteValues["state"]);
            Assert.Equal(lab.Id, ((LabViewModel)page.Model).Labinfo.Id);
        }

        [Fact]
        public void All_answers_of_a_round_are_submitted_and_one_is_sent_back()
        {
            var round = Site.Round("2017-1", Site.Lab("QC1"), Site.Lab("QC2"));
            var backstage = Site.Controller<BackstageController>();
            // DoSubmitAll marks every registration of the round as submitted and sets the round's
            // IsAllSubmit.
            var page = (ShowPageViewModel)Site.Json(backstage.DoSubmitAll(round.Id));
            Assert.All(page.RegList, p => Assert.True(p.IsSubmit));
            Assert.True(Site.Resolve<QCService>().GetQcDistribution(round.Id).IsAllSubmit);

            // The first lab's answer sheet is switched back to not submitted. A search by LabCode
            // "QC1" finds one row, and the test expects it unsubmitted, so that first row is taken
            // to be QC1.
            var sheet = ((ShowPageViewModel)Site.Json(backstage.GetPaperContent(round.Id, page.RegList[0].LabId))).RegInfo;
            sheet.IsSubmit = false;
            backstage.SwitchSubmitState(sheet);
            var found = (ShowPageViewModel)Site.Json(backstage.AnswerListSearch(round.Id, 1, "LabCode", "QC1"));
            Assert.False(found.RegList.Single().IsSubmit);
        }

        [Fact]
        public void A_lab_password_is_reset_and_mailed()
        {
            var lab = Site.Lab("QC1");
            // "123456" is the password Site.Lab gives a lab, as the logins above use. The reset
            // stores a different password and mails it in one type 17 mail.
            Site.Controller<BackstageController>().UpdatePassword(UserRequestInfoModel.ToEntity(UserRequestInfoModel.FromEntity(lab)));
            var password = Site.Resolve<AccountService>().UserRequestInfo(lab.Id).LabPassword;
            Assert.NotEqual("123456", password);
            var mail = Site.Queued().Single();
            Assert.Equal(17, mail.Type);
            Assert.Contains(password, mail.Boody);
        }

        [Fact]
        public void Selected_labs_are_deleted()
        {
            var lab1 = Site.Lab("QC1");
            var lab2 = Site.Lab("QC2");
            var lab3 = Site.Lab("QC3");
            // The ids are passed as one comma-separated string. Only the lab between them stays.
            Site.Controller<BackstageController>().DeleteLabs(lab1.Id + "," + lab3.Id);
            Assert.Equal(new[] { lab2.Id }, Site.Resolve<AccountService>().GetAllUserRequestInfoQueryable().Select(p => p.Id));
        }

        [Fact]
        public void An_edited_site_page_is_listed_with_its_new_title()
        {
            // A site page of Category "1" is inserted directly. It is then loaded through
            // ViewDetailed and saved with its Id and a new title, and the admin list shows that
            // title.
            var page = new Menus { Name = "联系我们", Title = "联系方式", Category = "1", Time = DateTime.Today };
            Site.Resolve<AccountService>().InsertMenu(page);
            var backstage = Site.Controller<BackstageController>();
            var form = (Menus)((ViewResult)backstage.ViewDetailed(page.Id.ToString())).Model;
            backstage.UpdeteMenus(new Menus { Id = form.Id, Category = form.Category, Name = form.Name, Title = "联系方式（新）", Contents = "电话" });
            var list = (MenusViewModel)((ViewResult)backstage.ViewAdmin()).Model;
            Assert.Equal("联系方式（新）", list.MenusList.Single(p => p.Id == page.Id).Title);
        }

        [Fact]
        public void A_print_template_file_is_uploaded_and_downloaded()
        {
            var template = new Menus { Name = "信封", Category = "3" };
            Site.Resolve<AccountService>().InsertMenu(template);
            // A multipart body with boundary X holds one file field, txt_file, named envelope.doc.
            // The files folder is created first, so the upload has somewhere to be written.
            var body = "--X\r\nContent-Disposition: form-data; name=\"txt_file\"; filename=\"envelope.doc\"\r\nContent-Type: application/msword\r\n\r\nENVELOPE\r\n--X--\r\n";
            Site.Request(contentType: "multipart/form-data; boundary=X", body: System.Text.Encoding.ASCII.GetBytes(body));
            System.IO.Directory.CreateDirectory(HttpContext.Current.Server.MapPath("~/files"));
            Site.Controller<BackstageController>().FileUpload(template.Id.ToString());
            // The stored Contents is "timp", the template Id and the uploaded file's extension,
            // and DownloadFile is later given this name.
            Assert.Equal("timp" + template.Id + ".doc", Site.Resolve<AccountService>().GetMenu(template.Id).Contents);

            Site.Request();
            // If DownloadFile ends the response with ThreadAbortException, as Response.End does,
            // ResetAbort lets the test go on to read the written body.
            try { Site.Controller<BackstageController>().DownloadFile(template.Contents); } catch (System.Threading.ThreadAbortException) { System.Threading.Thread.ResetAbort(); }
            Assert.Equal("ENVELOPE", System.Text.Encoding.ASCII.GetString(Site.Body()));
        }

        [Fact]
        public void The_administrator_password_is_changed_and_only_the_new_one_logs_in()
        {
            var backstage = Site.Controller<BackstageController>();
            // Administrator 1's password is changed. With the same code, the old password is then
            // refused and the new one accepted.
            Assert.Equal("ok", Site.Json(backstage.UpdatePwd(new UserInfo { Id = 1, Password = "new456" })));
            var code = ValidateCode();
            Assert.Equal("无效的用户名密码!", Site.Json(backstage.DoLogin(new UserInfo { UserNo = "admin", Password = "admin123", Remark = code })));
            Assert.Equal("ok", Site.Json(backstage.DoLogin(new UserInfo { UserNo = "admin", Password = "new456", Remark = code })));
        }

        [Fact]
        public void The_review_page_finds_labs_by_part_of_the_company_name_and_steps_through_the_approved_labs()
        {
            Site.Lab("QC1");
            Site.Lab("QC2");
            Site.Lab("QC3");
            var backstage = Site.Controller<BackstageController>();
            // The lowercase "qc2" finds the lab coded "QC2", so this search does not depend on
            // letter case.
            var found = (LabViewModel)Site.Json(backstage.GetSimilarLab("qc2"));
            Assert.Equal("QC2", found.SimliarLabList.Single().LabCode);

            // "shang" steps to the lab with the previous LabCode and "xia" to the next. Stepping
            // past QC3 gives a model whose LabCode is null.
            Assert.Equal("QC1", ((UserRequestInfoModel)Site.Json(backstage.SetpLab("QC2", "shang"))).LabCode);
            Assert.Equal("QC3", ((UserRequestInfoModel)Site.Json(backstage.SetpLab("QC2", "xia"))).LabCode);
            Assert.Null(((UserRequestInfoModel)Site.Json(backstage.SetpLab("QC3", "xia"))).LabCode);
        }

        [Fact]
        public void A_round_s_lab_list_is_searched_by_code()
        {
            var round = Site.Round("2017-1", Site.Lab("QC1"));
            Site.Lab("QC2");
            // QC2 is not in the round, yet the search "qc2" finds it, unticked, with a page item
            // count of 1.
            var page = (QCDistributionPageViewModel)Site.Json(Site.Controller<BackstageController>().QCDistributionLabs(round.Id, "qc2"));
            var row = page.CurrentQCDistribution.LabList.Single();
            Assert.Equal("QC2", row.LabCode);
            Assert.Equal(1, page.PageNavInfo.PageItemCount);
            Assert.False(row.IsSelected);
        }

        [Fact]
        public void A_template_mail_is_queued_for_the_labs_of_a_round_and_project_or_for_one_registration()
        {
            var lab2 = Site.Lab("QC2");
            var round = Site.Round("2017-1", Site.Lab("QC1"), lab2);
            var qc = Site.Resolve<QCService>();
            var registration = qc.GetQcDistributionRegisters().Single(p => p.LabId == lab2.Id);
            // Only QC2's registration is moved to project 2. Mailing template 18 to the round's
            // project 2 labs therefore reaches QC2 alone.
            registration.ProjectId = 2;
            qc.SaveQcDistributionRegister(registration);
            var backstage = Site.Controller<BackstageController>();
            Assert.Equal("OK", Site.Json(backstage.DosendBatchEmail(18, round.Id, 2)));
            Assert.Equal(new[] { "QC2@lab.test" }, Site.Queued().Select(p => p.EmileName));
            // A round with no registrations answers "nolab".
            Assert.Equal("nolab", Site.Json(backstage.DosendBatchEmail(18, Site.Round("2017-2").Id, 0)));

            // SendEmail takes a registration Id and mails that registration's lab, here QC1, with
            // template 13.
            Assert.Equal("OK", Site.Json(backstage.SendEmail(13, qc.GetQcDistributionRegisters().Single(p => p.LabId != lab2.Id).Id)));
            var mail = Site.Queued().Last();
            Assert.Equal(13, mail.Type);
            Assert.Equal("QC1@lab.test", mail.EmileName);
        }

        [Fact]
        public void Lab_information_and_EMS_mails_are_filled_from_the_lab_and_the_round()
        {
            var lab = Site.Lab("QC1");
            var round = Site.Round("2017-1", lab);
            var backstage = Site.Controller<BackstageController>();
            // The lab information mail is queued before the EMS mail. The greeting 张三 and the
            // company QC1医院 come from the data Site.Lab gives QC1.
            backstage.SeveEmile(lab);
            backstage.sendEMSEmail(lab.Id, round.Id);
            var mails = Site.Queued();
            Assert.All(mails, p => Assert.Equal("QC1@lab.test", p.EmileName));
            Assert.Contains("QC1医院", mails[0].Boody);
            Assert.StartsWith("张三您好", mails[0].Boody);
            // The EMS mail names the round's DistNo and the lab's login name.
            Assert.Contains("质评2017-1已发放", mails[1].Boody);
            Assert.Contains("登录名QC1", mails[1].Boody);
        }
    }
}
