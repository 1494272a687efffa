/*
 * Exercises AccountService and QCService as resolved through Site, and checks that the services
 * hand back the same tracked instances that were stored rather than fresh copies. The second test
 * checks that a registration is reachable from its lab and from its round, and that deleting it
 * clears both sides as well as the store.
 */
using System.Linq;
using peltaRia.Data.Domain.Account;
using peltaRia.Data.Domain.Backstage;
using peltaRia.Service.Account;
using peltaRia.Service.QC;
using Xunit;

namespace peltaRia.Tests
{
    /// <summary>
    /// The services on the SQL Server stand-in.
    /// </summary>
    public class DataTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so Site.Start runs before every fact in this
        /// class.
        /// </summary>
        public DataTests()
        {
            Site.Start();
        }

        [Fact]
        public void A_lab_is_inserted_found_by_id_and_updated_from_a_detached_copy()
        {
            var accounts = Site.Resolve<AccountService>();
            var lab = new UserRequestInfo { CompanyName = "市中心医院", LabName = "输血科", State = 1 };
            accounts.InsertUserRequestInfo(lab);
            // The insert sets the key on the object that was passed in, so a positive Id shows the
            // row was stored.
            Assert.True(lab.Id > 0);
            // Assert.Same rather than Equal: the lookup must return the very instance that was
            // inserted.
            Assert.Same(lab, accounts.UserRequestInfo(lab.Id));

            // The update gets a new object that shares only the Id with the stored lab. The next
            // two asserts check that the stored lab took its values and that no second row with
            // that Id appeared.
            accounts.UpdateUserRequestInfo(new UserRequestInfo { Id = lab.Id, CompanyName = "市第二医院", LabName = "检验科", State = 1 });
            Assert.Equal("市第二医院", accounts.UserRequestInfo(lab.Id).CompanyName);
            Assert.Single(accounts.GetAllUserRequestInfoQueryable().Where(p => p.Id == lab.Id));
        }

        [Fact]
        public void A_registration_is_found_from_both_sides_and_gone_from_both_after_delete()
        {
            var accounts = Site.Resolve<AccountService>();
            var qc = Site.Resolve<QCService>();
            var lab = new UserRequestInfo { CompanyName = "市中心医院", State = 1 };
            accounts.InsertUserRequestInfo(lab);
            var round = new QCDistribution { DistNo = "2017-1" };
            // The round is saved first so that it has an Id before a registration is added to it.
            qc.SaveQcDistribution(round);

            var registration = new QCDistributionRegisterInfo { LabId = lab.Id, ProjectId = 1 };
            round.QCDistributionRegisters.Add(registration);
            // The registration is stored only by being added to the round's collection and saving
            // the round again.
            qc.SaveQcDistribution(round);

            Assert.True(registration.Id > 0);
            // LabInfo is filled in from LabId alone and must be the same lab instance inserted
            // above.
            Assert.Same(lab, registration.LabInfo);
            Assert.Same(round, qc.GetQcDistributionRegister(registration.Id).QCDistributionInfo);
            Assert.Contains(registration, qc.GetQcDistribution(round.Id).QCDistributionRegisters);
            Assert.Contains(registration, accounts.UserRequestInfo(lab.Id).QCDistributionRegisterInfos);

            // Deleting through QCService must also empty both in-memory collections, not just
            // remove the stored row.
            qc.DeleteQcDistributionRegister(registration);
            Assert.Empty(round.QCDistributionRegisters);
            Assert.Empty(lab.QCDistributionRegisterInfos);
            Assert.Null(qc.GetQcDistributionRegister(registration.Id));
        }
    }
}
