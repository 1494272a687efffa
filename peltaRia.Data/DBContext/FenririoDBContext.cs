/*
 * Entity Framework context that exposes the account and backstage entity sets and fixes how
 * distributions, their registrations, labs and standard answers relate. It implements IDbContext
 * through a generic set accessor limited to BaseEntity types and two helpers that pass raw SQL
 * straight to Database.
 */
using PalGain.Core.Tasks;
using peltaRia.Data.Domain.Account;
using System.Collections.Generic;
using System.Data.Entity;
using PalGain.Core;
using peltaRia.Data.Domain.Backstage;

namespace peltaRia.Data.DBContext
{
    public class FenririoDBContext : DbContext, IDbContext
    {
        //Account
        public IDbSet<UserInfo> UserInfos { get; set; }

        public IDbSet<RoleInfo> RoleInfos { get; set; }

        public IDbSet<ResourceInfo> ResourceInfos { get; set; }

        public IDbSet<UserRequestInfo> UserRequestInfos { get; set; }

        //backStage

        public IDbSet<Menus> MenusInfo { get; set; }

        public IDbSet<EmileInfo> EmileInfo { get; set; }

        public IDbSet<QCDistribution> QCDistribution { get; set; }

        public IDbSet<QCDistributionRegisterInfo> QCDistributionRegister { get; set; }

        public IDbSet<ScheduleTask> ScheduleTaskes { get; set; }

        public IDbSet<EmailSmtpInfo> EmailSmtpInfos { get; set; }

        public IDbSet<StandAnswerInfo> StandAnswerInfos { get; set; }

        public IDbSet<ApprovalInfo> ApprovalInfos { get; set; }

        public IDbSet<Resultspercentage> Resultspercentage { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Each registration needs a distribution via QCDistributionId, but deleting a
            // distribution does not cascade, so its registrations must be removed first.
            modelBuilder.Entity<QCDistribution>()
                        .HasMany(p => p.QCDistributionRegisters)
                        .WithRequired(p => p.QCDistributionInfo)
                        .HasForeignKey(p => p.QCDistributionId)
                        .WillCascadeOnDelete(false);
            // A registration must point to a lab through LabId, and deleting a lab is not cascaded
            // to its registrations.
            modelBuilder.Entity<QCDistributionRegisterInfo>()
                        .HasRequired(p => p.LabInfo)
                        .WithMany(p => p.QCDistributionRegisterInfos)
                        .HasForeignKey(p => p.LabId)
                        .WillCascadeOnDelete(false);
            // One-to-zero-or-one: the standard answer table carries the QCDistInfoId key column,
            // and deleting a distribution deletes its standard answer too.
            modelBuilder.Entity<QCDistribution>()
                        .HasOptional(p => p.StandAnswer)
                        .WithRequired(p => p.QCDistInfo)
                        .Map(p => p.MapKey("QCDistInfoId"))
                        .WillCascadeOnDelete(true);
            base.OnModelCreating(modelBuilder);
        }

        /// <summary>
        /// Hides DbContext.Set so callers get an IDbSet and only for BaseEntity types.
        /// </summary>
        public new IDbSet<TEntity> Set<TEntity>() where TEntity : BaseEntity
        {
            return base.Set<TEntity>();
        }

        public IEnumerable<TElement> SqlQuery<TElement>(string sql, params object[] parameters)
        {
            return Database.SqlQuery<TElement>(sql, parameters);
        }

        /// <summary>
        /// By default the command runs in a transaction; doNotEnsureTransaction skips that.
        /// </summary>
        public int ExecuteSqlCommand(string sql, bool doNotEnsureTransaction = false, int? timeout = null, params object[] parameters)
        {
            var transactionalBehavior = doNotEnsureTransaction
                ? TransactionalBehavior.DoNotEnsureTransaction
                : TransactionalBehavior.EnsureTransaction;

            // The timeout applies to this command only: with timeout 300, CommandTimeout becomes
            // 300 and the saved value is restored afterwards.
            var previousTimeout = this.Database.CommandTimeout;
            if (timeout.HasValue)
            {
                this.Database.CommandTimeout = timeout;
            }
            var result = this.Database.ExecuteSqlCommand(transactionalBehavior, sql, parameters);
            this.Database.CommandTimeout = previousTimeout;

            return result;
        }

    }
}
