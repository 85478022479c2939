/*
 * Drives the agent's GIS GMP send paths against a service stub whose processing delay each test
 * sets, and checks what lands on the stored charge, refund and question rows. A charge sent while
 * the stub is still processing keeps a package id and date and the call returns false; a later
 * call polls that package and, on acceptance, marks the charge sent, clears the package and
 * invokes the callback. A rejected package is cleared and its registry text is thrown. Option
 * overrides switch service versions and client-side signing, and the version field is raised to
 * make the agent's version check fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.SMEV;
using IS.GTNExpert.Platform.DAL.Common;
using Stubs;
using Xunit;

namespace Tests
{
    /// <summary>GIS GMP sending through the agent: charges, externally signed charges, refunds, quittances (jobs 11-14).</summary>
    [Collection(SmevCollection.Name)]
    public class GisGmpSendTests
    {
        /// <summary>
        /// The message thrown while a same-day package is still being processed; tests compare it
        /// whole, not by substring.
        /// </summary>
        const string Pending = "Дождитесь окончания обработки начисления";

        public GisGmpSendTests(SmevFixture fixture) { }

        /// <summary>
        /// Saves a charge with a unique PguId so questions linked to it can be found by that id;
        /// the package arguments let a test start from an existing package.
        /// </summary>
        static GISGMPCharge NewCharge(DateTime? changeDate, string packageId = null, DateTime? packageDate = null)
        {
            var charge = new GISGMPCharge { PguId = "pgu-" + Guid.NewGuid().ToString("N"), ChangeDate = changeDate, PackageId = packageId, PackageDate = packageDate };
            using (var uow = new UnitOfWork(false))
            {
                uow.DbSet<GISGMPCharge>().Add(charge);
                uow.SaveChanges();
            }
            return charge;
        }

        /// <summary>
        /// The table is loaded into memory and filtered there, since match is a delegate and not an
        /// expression; Single also fails the test unless exactly one row matches.
        /// </summary>
        static T Load<T>(Func<T, bool> match) where T : class
        {
            using (var uow = new UnitOfWork(false))
                return uow.DbSet<T>().AsEnumerable().Single(match);
        }

        /// <summary>
        /// Reads the row as stored, independent of the in-memory instance the test handed to the
        /// agent.
        /// </summary>
        static GISGMPCharge Reload(GISGMPCharge c) => Load<GISGMPCharge>(x => x.Id == c.Id);

        /// <summary>
        /// The delay is a static on the stub: 3600 seconds keeps a package in processing for the
        /// whole test, and the finally block resets it to 0 so later calls get an immediate answer.
        /// </summary>
        static void Processing(int seconds, Action action)
        {
            SMEVServiceStub.GisGmpProcessingSeconds = seconds;
            try { action(); }
            finally { SMEVServiceStub.GisGmpProcessingSeconds = 0; }
        }

        /// <summary>
        /// Inserts an empty XML-DSig Signature element before the closing ChargeMessage tag, enough
        /// for the XML to be accepted where the unsigned form is refused below.
        /// </summary>
        static string Signed(string xml) => xml.Replace("</ChargeMessage>", "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\" /></ChargeMessage>");

        [Fact]
        public void ChargeIsSentThenPolledToAcceptanceWithTheCallbackOnce()
        {
            var charge = NewCharge(DateTime.Today);
            var called = new List<string>();
            // SMEV 2: a package still in processing is kept and polled on the next call
            Processing(3600, () => Assert.False(new SMEVAgent().AddCharge(charge, called.Add)));
            var sent = Reload(charge);
            Assert.False(sent.IsSended);
            // The charge is not yet sent but already holds today's package date.
            Assert.Equal(DateTime.Today, sent.PackageDate.Value.Date);
            // The package id links to a stored charge question that carries the charge's PguId.
            var package = Load<SMEVQuestion>(q => q.SMEVIdentifire == sent.PackageId);
            Assert.Equal("ГИС ГМП Начисление", package.Type);
            Assert.Equal(charge.PguId, package.PguId);

            // The delay is back to 0, so this call polls the kept package and gets acceptance:
            // true, IsSended set, package fields cleared, the callback invoked once with the
            // PguId, and the package question marked as having its result.
            Assert.True(new SMEVAgent().AddCharge(charge, called.Add));
            var accepted = Reload(charge);
            Assert.True(accepted.IsSended);
            Assert.Null(accepted.PackageId);
            Assert.Null(accepted.PackageDate);
            Assert.Equal(new[] { charge.PguId }, called);
            Assert.True(Load<SMEVQuestion>(q => q.Id == package.Id).IsGotResult);
        }

        [Fact]
        public void RejectedChargeClearsItsPackageAndThrowsTheRegistryText()
        {
            var charge = NewCharge(null);
            // The charge has no ChangeDate; the first call leaves a package, and the second polls
            // it, gets the rejection with the registry text about the missing date, and clears the
            // package so a later call would send anew.
            Processing(3600, () => Assert.False(new SMEVAgent().AddChargeAndSend(charge)));
            Assert.NotNull(Reload(charge).PackageId);
            var error = Assert.Throws<ApplicationException>(() => new SMEVAgent().AddChargeAndSend(charge));
            Assert.Contains("не указана дата начисления", error.Message);
            Assert.Null(Reload(charge).PackageId);
            Assert.False(Reload(charge).IsSended);
        }

        [Fact]
        public void WhileTheRegistryProcessesTheChargeStaysPendingAndTheRefundIsRefused()
        {
            Processing(3600, () =>
            {
                var charge = NewCharge(DateTime.Today);
                var agent = new SMEVAgent();
                Assert.False(agent.AddChargeAndSend(charge));
                var packageId = Reload(charge).PackageId;
                // A repeated call while processing returns false again and keeps the same package
                // id rather than opening a new one.
                Assert.False(agent.AddChargeAndSend(charge));
                Assert.Equal(packageId, Reload(charge).PackageId);

                var refund = new GISGMPRefund();
                using (var uow = new UnitOfWork(false)) { uow.DbSet<GISGMPRefund>().Add(refund); uow.SaveChanges(); }
                // The first refund call stores a refund-type package question and returns false;
                // unlike a charge, the second call throws instead of polling.
                Assert.False(agent.AddRefund(refund));
                var pending = Load<GISGMPRefund>(r => r.Id == refund.Id);
                Assert.False(pending.IsSended);
                Assert.Equal("ГИС ГМП Возврат", Load<SMEVQuestion>(q => q.SMEVIdentifire == pending.PackageId).Type);
                Assert.Equal("Дождитесь окончания обработки!", Assert.Throws<ApplicationException>(() => agent.AddRefund(refund)).Message);
            });
        }

        [Fact]
        public void RefundIsAcceptedAtOnce()
        {
            // The refund starts with leftover ErrorText; immediate acceptance sets IsSended and
            // clears both the package id and the error text.
            var refund = new GISGMPRefund { PackageId = null, ErrorText = "old" };
            using (var uow = new UnitOfWork(false)) { uow.DbSet<GISGMPRefund>().Add(refund); uow.SaveChanges(); }
            Assert.True(new SMEVAgent().AddRefund(refund));
            var sent = Load<GISGMPRefund>(r => r.Id == refund.Id);
            Assert.True(sent.IsSended);
            Assert.Null(sent.PackageId);
            Assert.Null(sent.ErrorText);
        }

        [Fact]
        public void SmevThreeRoleVersionHonoursAPackageOnlyOnItsDay()
        {
            SmevFixture.WithOptions(() =>
            {
                // a package of another day is dropped: the charge is sent anew and decided on arrival
                var stale = NewCharge(DateTime.Today, "stale", DateTime.Today.AddDays(-1));
                var called = new List<string>();
                Assert.True(new SMEVAgent().AddChargeAndSend(stale, called.Add));
                Assert.True(Reload(stale).IsSended);
                Assert.Null(Reload(stale).PackageId);
                Assert.Equal(new[] { stale.PguId }, called);
                // Under this version a charge with no date surfaces the service's FaultException
                // itself, and the charge stays unsent.
                var rejected = NewCharge(null);
                Assert.Contains("не указана дата начисления", Assert.ThrowsAny<FaultException>(() => new SMEVAgent().AddChargeAndSend(rejected)).Message);
                Assert.False(Reload(rejected).IsSended);

                // A package of today on a charge without ChangeDate: the call throws, yet sets
                // ChangeDate to today on the passed instance, and the progress overload then
                // throws the pending message.
                var undated = NewCharge(null, "today", DateTime.Now);
                Assert.Throws<ApplicationException>(() => new SMEVAgent().AddChargeAndSend(undated));
                Assert.Equal(DateTime.Today, undated.ChangeDate.Value.Date);
                string id;
                Assert.Equal(Pending, Assert.Throws<ApplicationException>(() => new SMEVAgent().AddCharge(undated, (p, m) => { }, out id)).Message);

                // with option 119 the package is kept with its day, so the same-day call waits instead of sending again
                var signed = NewCharge(DateTime.Today);
                SmevFixture.WithOptions(() => Processing(3600, () =>
                {
                    // The first call leaves the package in processing; the same-day second call
                    // throws the pending message instead of sending again.
                    Assert.False(new SMEVAgent().AddChargeAndSend(signed));
                    Assert.Equal(Pending, Assert.Throws<ApplicationException>(() => new SMEVAgent().AddChargeAndSend(signed)).Message);
                }), 119L, "1");
            }, 221L, "3");
        }

        [Fact]
        public void ProgressOverloadReportsFromZeroToHundredAndReturnsAsTheOtherDoes()
        {
            var charge = NewCharge(DateTime.Today);
            var progress = new List<int>();
            string packageId = null;
            // Even when the result is false, the progress callback sees 0 first and 100 last, and
            // the out package id equals the one stored on the charge.
            Processing(3600, () => Assert.False(new SMEVAgent().AddCharge(charge, (p, m) => progress.Add(p), out packageId)));
            Assert.Equal(new[] { 0, 100 }, new[] { progress.First(), progress.Last() });
            Assert.Equal(Reload(charge).PackageId, packageId);
            progress.Clear();
            // The follow-up call polls to acceptance and also ends its progress at 100.
            Assert.True(new SMEVAgent().AddCharge(charge, (p, m) => progress.Add(p), out packageId));
            Assert.Equal(100, progress.Last());
            Assert.True(Reload(charge).IsSended);
        }

        [Fact]
        public void FailedVersionCheckGivesFalseOrThrows()
        {
            var charge = NewCharge(DateTime.Today);
            // The earlier required version is saved and restored here, rather than a fixed value.
            var valid = Current.ValidVersionSMEVService;
            Current.ValidVersionSMEVService = 99m;
            try
            {
                string packageId;
                // The progress overload answers false under the failed check, while the plain
                // overload throws with the required version in its text; neither writes a package.
                Assert.False(new SMEVAgent().AddCharge(charge, (p, m) => { }, out packageId));
                Assert.Contains("необходима версия 99", Assert.Throws<ApplicationException>(() => new SMEVAgent().AddCharge(charge)).Message);
                Assert.Null(Reload(charge).PackageId);
            }
            finally { Current.ValidVersionSMEVService = valid; }
        }

        [Fact]
        public void KrasnoyarskChargeSetsTheRegionAndSends()
        {
            // AddChargeKrasn sets Current.RegionCode to 24 as a side effect, so the region is
            // saved before and restored in the finally block.
            var region = Current.RegionCode;
            try
            {
                var charge = NewCharge(DateTime.Today);
                Processing(3600, () => Assert.False(new SMEVAgent().AddChargeKrasn(charge)));
                Assert.Equal(24, Current.RegionCode);
                Assert.True(new SMEVAgent().AddChargeKrasn(charge));
                Assert.True(Reload(charge).IsSended);
            }
            finally { Current.RegionCode = region; }
        }

        [Fact]
        public void ChargeSignedInAnotherClientIsSentWithItsPackage()
        {
            var charge = NewCharge(DateTime.Today);
            var agent = new SMEVAgent();
            string packageId;
            // Without options the XML carries the charge Id as its Id attribute and no package id
            // is issued.
            var xml = agent.GetXMLChargeQueryForSign(charge, out packageId);
            Assert.Null(packageId);
            Assert.Contains("Id=\"" + charge.Id + "\"", xml);
            SmevFixture.WithOptions(() =>
            {
                // With option 119 = "1" the unsigned XML is refused with a fault saying it is not
                // signed, and the signed copy is accepted and marks the charge sent.
                Assert.Contains("не подписано", Assert.ThrowsAny<FaultException>(() => new SMEVAgent().AddCharge(charge, (p, m) => { }, out packageId, xml)).Message);
                Assert.True(new SMEVAgent().AddCharge(charge, (p, m) => { }, out packageId, Signed(xml)));
                Assert.True(Reload(charge).IsSended);
                // The client-side signer needs CryptoPro and a thumbprint: the path reaches it and fails there.
                var other = NewCharge(DateTime.Today);
                // This path throws a plain Exception about the thumbprint and leaves no package on
                // the charge.
                Assert.Contains("отпечаток", Assert.Throws<Exception>(() => new SMEVAgent().AddChargeAndSend(other)).Message);
                Assert.Null(Reload(other).PackageId);
            }, 119L, "1");

            SmevFixture.WithOptions(() =>
            {
                // Under option 221 = "3" a package id is issued up front and embedded in the XML;
                // the signed XML is stored under that id, and the same XML offered with another
                // charge is refused with a fault.
                var smev3 = agent.GetXMLChargeQueryForSign(charge, out packageId);
                Assert.Contains(packageId, smev3);
                Assert.True(agent.AddClientSignedChargeSmev3(Signed(smev3), charge));
                Assert.Equal("ГИС ГМП Начисление", Load<SMEVQuestion>(q => q.SMEVIdentifire == packageId).Type);
                Assert.Contains("не относится", Assert.ThrowsAny<FaultException>(() => agent.AddClientSignedChargeSmev3(Signed(smev3), NewCharge(DateTime.Today))).Message);
            }, 221L, "3");
        }

        [Fact]
        public void QuittancesAreRecordedUnlessOptionSeventyTurnsThemOff()
        {
            var agent = new SMEVAgent();
            long? id;
            // The question stores the uin as GisGmpID, lists each payment id in its query XML,
            // takes the fixture's inspector and is returned through the out id.
            agent.SendQuittance("uin-q1", new[] { "pay-1", "pay-2" }, out id);
            var quittance = Load<SMEVQuestion>(q => q.Id == id);
            Assert.Equal("uin-q1", quittance.GisGmpID);
            Assert.Contains("pay-2", quittance.QueryXML);
            Assert.Equal(SmevFixture.InspectorId, quittance.Inspector_Id);

            agent.SendQuittanceWithoutPayments("uin-q2");
            // Without payments the query XML holds no PaymentId element.
            Assert.DoesNotContain("PaymentId", Load<SMEVQuestion>(q => q.GisGmpID == "uin-q2").QueryXML);

            SmevFixture.WithOptions(() =>
            {
                // With option 70 = "1" the out id is null and none of the three quittance sends
                // stores a question for the uin, so the count is 0.
                agent.SendQuittance("uin-q3", new[] { "pay-3" }, out id);
                Assert.Null(id);
                agent.SendAnnulmentQuittance("uin-q3", new string[0]);
                agent.SendQuittanceWithoutPayments("uin-q3");
                Assert.Equal(0, Count("uin-q3"));
            }, 70L, "1");
        }

        [Theory]
        [InlineData("pay-4", true)]
        [InlineData(null, false)]
        public void AnnulmentCarriesItsPaymentsOrNone(string payment, bool withPayment)
        {
            // The uin differs per case, "uin-a-True" and "uin-a-False", so the two cases'
            // questions stay apart.
            var uin = "uin-a-" + withPayment;
            new SMEVAgent().SendAnnulmentQuittance(uin, new[] { payment });
            var annulment = Load<SMEVQuestion>(q => q.GisGmpID == uin);
            Assert.Equal("ГИС ГМП Аннулирование квитанции", annulment.Type);
            // An array holding only null yields no PaymentId element, so a null entry is not sent
            // as an empty id.
            Assert.Equal(withPayment, annulment.QueryXML.Contains("PaymentId"));
        }

        /// <summary>
        /// Counts stored questions by GisGmpID, used where a send is expected to store nothing.
        /// </summary>
        static int Count(string uin)
        {
            using (var uow = new UnitOfWork(false))
                return uow.DbSet<SMEVQuestion>().Count(q => q.GisGmpID == uin);
        }
    }
}
