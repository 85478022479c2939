/*
 * EF6 context for the application database. The static constructor switches off database
 * initialization, so the schema must already exist. OnModelCreating maps every entity type to a
 * table named after its class plus "Set". It then declares optional foreign-key relations and
 * registers the remaining entities and two views under explicit names.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Platform.Core.Data;

namespace IS.GTNExpert.DAL.Common
{
    /// <summary>
    /// Контекст EF (code-first без миграций; схема — Schema.sql). Таблица сущности X — XSet.
    /// </summary>
    public class GTNExpertContext : DbContext
    {
        static GTNExpertContext()
        {
            // A null initializer means EF neither creates nor checks the schema on first use.
            Database.SetInitializer<GTNExpertContext>(null);
        }

        /// <summary>
        /// The connection string comes from the configuration entry named GTNExpertContext.
        /// </summary>
        public GTNExpertContext() : base("name=GTNExpertContext") { }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Applies to all entity types, e.g. SmsMessage maps to SmsMessageSet and SMEVQuestion
            // to SMEVQuestionSet.
            modelBuilder.Types().Configure(c => c.ToTable(c.ClrType.Name + "Set"));

            // Each optional relation names its nullable *_Id property as the key, so a null id
            // loads no related object.
            modelBuilder.Entity<SMEVQuestion>().HasOptional(x => x.Inspector).WithMany().HasForeignKey(x => x.Inspector_Id);
            modelBuilder.Entity<Inspector>().HasOptional(x => x.Inspectorate).WithMany().HasForeignKey(x => x.Inspectorate_Id);
            modelBuilder.Entity<GEPSMessage>().HasOptional(x => x.SMEVQuestion).WithMany().HasForeignKey(x => x.SMEVQuestion_Id);
            // Here the key lives on the child: each QueryCarByOwnerCar row points back through its
            // own QueryCarByOwner_Id.
            modelBuilder.Entity<QueryCarByOwner>().HasMany(x => x.QueryCarByOwnerCar).WithOptional().HasForeignKey(x => x.QueryCarByOwner_Id);
            modelBuilder.Entity<FSSPRequestService>().HasOptional(x => x.Inspector).WithMany().HasForeignKey(x => x.Inspector_Id);
            modelBuilder.Entity<FSSPRequestServiceCancel>().HasOptional(x => x.FSSPRequestService).WithMany().HasForeignKey(x => x.FSSPRequestService_Id);
            modelBuilder.Entity<FSSPRequestServiceCancel>().HasOptional(x => x.Inspector).WithMany().HasForeignKey(x => x.Inspector_Id);
            modelBuilder.Entity<AdmViolation>().HasOptional(x => x.AdministrationViolationDecision).WithMany().HasForeignKey(x => x.AdministrationViolationDecision_Id);
            // RegionOption ids are written by code, not generated by the database, so rows keep
            // the option numbers that RegionOptionDAO.Get looks up.
            modelBuilder.Entity<RegionOption>().Property(x => x.Id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);

            // Entities without relations to configure are registered here so that they join the
            // model and get the "Set" table name.
            modelBuilder.Entity<GISGMPCharge>();
            modelBuilder.Entity<GISGMPRefund>();
            modelBuilder.Entity<GISGMPPayment>();
            modelBuilder.Entity<GISGMPQuittance>();
            modelBuilder.Entity<GISGMPServiceCatalog>();
            modelBuilder.Entity<GEPSTemplate>();
            modelBuilder.Entity<GEPSTemplateParam>();
            modelBuilder.Entity<SmsMessage>();
            modelBuilder.Entity<OKATO>();
            modelBuilder.Entity<FSSPRequestServiceReciepient>();
            modelBuilder.Entity<EPGUStatementStatusFile>();
            modelBuilder.Entity<PunishmentType>();
            modelBuilder.Entity<PersonView>();
            modelBuilder.Entity<Option>();
            modelBuilder.Entity<NetMachine>();
            modelBuilder.Entity<SmevLog>();
            // Views get explicit names instead of the "Set" convention.
            modelBuilder.Entity<GEPSMessageView>().ToTable("vwGEPSMessage");
            modelBuilder.Entity<SmsMessageView>().ToTable("vwSmsMessage");
        }
    }
}
