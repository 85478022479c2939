/*
 * Exercises the SMEVAgent read calls for GIS GMP payments, quittances, the service catalogue,
 * charge statuses and identifiers. Each test inserts its own rows and compares the ids the agent
 * returns with those rows. Helpers save rows through a fresh UnitOfWork per call, read stored
 * questions back by id, and raise the required service version so the agent's version check fails.
 * SmevFixture.WithOptions takes the action first, then an option id and its value, and runs the
 * action under that setting. Random 20-character identifiers keep rows left by other tests or
 * earlier runs out of each query, since the collection shares one database and service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.SMEV;
using IS.GTNExpert.Platform.Core.Data.Param;
using IS.GTNExpert.Platform.DAL.Common;
using Xunit;

namespace Tests
{
    /// <summary>GIS GMP reading through the agent: payments, quittances, catalogue, charge statuses, identifiers (jobs 6-10).</summary>
    [Collection(SmevCollection.Name)]
    public class GisGmpReadTests
    {
        /// <summary>
        /// The fixture is taken only so xUnit builds the shared collection fixture before these
        /// tests run; nothing is stored.
        /// </summary>
        public GisGmpReadTests(SmevFixture fixture) { }

        /// <summary>
        /// Saves all rows with one SaveChanges and returns the same array, so callers index it in
        /// argument order (p[0], p[1], …) and read each instance's Id after the save.
        /// </summary>
        static T[] Add<T>(params T[] rows) where T : class
        {
            using (var uow = new UnitOfWork(false))
            {
                uow.DbSet<T>().AddRange(rows);
                uow.SaveChanges();
            }
            return rows;
        }

        /// <summary>
        /// Loads a stored question by the id an agent call returned, so tests can check its Type,
        /// ResultText and ResultXml.
        /// </summary>
        static SMEVQuestion Question(long id)
        {
            using (var uow = new UnitOfWork(false))
                return new SMEVQuestionDAO(uow).GetById(id);
        }

        /// <summary>Runs <paramref name="action"/> with region options set to the values given (id, value, id, value…), then restores them.</summary>
        static void WithFailedVersionCheck(Action action)
        {
            // A required version of 99 makes the agent's version check fail, which is why asserted
            // error texts mention version 99; the finally block sets 2.0 back even when the action
            // throws, so later tests start from 2.0.
            Current.ValidVersionSMEVService = 99m;
            try { action(); }
            finally { Current.ValidVersionSMEVService = 2.0m; }
        }

        /// <summary>
        /// The first 20 of the 32 hex digits of a new GUID, so a payer or bill id matches only the
        /// rows of the current test.
        /// </summary>
        static string Id() => Guid.NewGuid().ToString("N").Substring(0, 20);
        static List<string> L(params string[] items) => items.ToList();
        /// <summary>
        /// Ids are sorted ascending so a check does not depend on the order the agent returns rows;
        /// the expected arrays list rows in the order they were added, which lines up when ids grow
        /// in insertion order.
        /// </summary>
        static long[] Ids(IEnumerable<GISGMPPayment> rows) => rows.Select(r => r.Id).OrderBy(i => i).ToArray();
        static long[] Ids(IEnumerable<GISGMPQuittance> rows) => rows.Select(r => r.Id).OrderBy(i => i).ToArray();

        [Fact]
        public void PaymentsEachOverloadReturnsTheMatchingPayments()
        {
            string payer = Id(), bill = Id(), other = Id();
            var p = Add(new GISGMPPayment { PayerIdentifier = payer, SupplierBillID = bill, PaymentDate = DateTime.Today.AddDays(-10), Amount = 500 },
                new GISGMPPayment { PayerIdentifier = payer, SupplierBillID = Id(), PaymentDate = new DateTime(2001, 2, 20), Amount = 100 },
                new GISGMPPayment { PayerIdentifier = other, SupplierBillID = bill, PaymentDate = DateTime.Today.AddDays(-10) },
                new GISGMPPayment { PayerIdentifier = payer, SupplierBillID = Id(), PaymentDate = DateTime.Today.AddDays(-100) });
            var agent = new SMEVAgent();

            // Payer list and bill list filter together: p[2] has the bill under another payer and
            // p[1], p[3] have the payer with other bills, so only p[0] matches both.
            Assert.Equal(new[] { p[0].Id }, Ids(agent.RequestPayments(L(payer), L(bill), null, null, 0, out _)));
            // Only p[1] has a fixed date inside the window; the other payments are dated relative
            // to today.
            Assert.Equal(new[] { p[1].Id }, Ids(agent.RequestPayments(new DateTime(2001, 2, 15), new DateTime(2001, 2, 28), 1, out _)));
            // By charge, the payer is ignored, so both payments on the bill, p[0] and p[2], come
            // back.
            Assert.Equal(new[] { p[0].Id, p[2].Id }, Ids(agent.RequestPaymentsByCharge(bill, null, 1)));

            // The look-back: periodInSMEV days, or 365 when it is not a number.
            Assert.Equal(new[] { p[0].Id, p[3].Id }, Ids(agent.RequestPayments(L(payer), null, null, false, null, out var shafl)));
            // With no option set, 365 days apply: p[3], 100 days back, is inside and p[1], years
            // back, is not, so the short text reports a count of 2.
            Assert.Equal("Платежи найдены. Количество платежей 2", shafl.ShortResultText);
            // Option 223 set to "30" narrows the window: p[0] at 10 days stays and p[3] at 100
            // days drops out.
            SmevFixture.WithOptions(() => Assert.Equal(new[] { p[0].Id }, Ids(agent.RequestPayments(L(payer), null, null, false, null, out _))), 223L, "30");
            // A value that does not parse as a number falls back to 365 days, so p[0] and p[3]
            // both return again.
            SmevFixture.WithOptions(() => Assert.Equal(2, agent.RequestPayments(L(payer), null, null, false, null, out _).Count), 223L, "нет");
        }

        [Fact]
        public void PaymentsByPayersReportThroughResultShafl()
        {
            var payer = Id();
            Add(new GISGMPPayment { PayerIdentifier = payer, SupplierBillID = Id(), PaymentDate = DateTime.Today });
            var agent = new SMEVAgent();

            // An unknown payer gives an empty list and the no-payments short text through the out
            // parameter rather than an exception.
            Assert.Empty(agent.RequestPayments(L(Id()), null, null, false, null, out var none));
            Assert.Equal("Платежи отсутствую", none.ShortResultText);

            // SMEV 3 role version: the question the service stored is returned.
            SmevFixture.WithOptions(() =>
            {
                // Arguments 5 and 7 end up as Inspector_Id and Person_Id of the stored question,
                // and the "pgu-1" argument as its PguId, which the tuple on the next lines checks
                // in that order.
                Assert.Single(agent.RequestPayments(L(payer), 5, 7, false, "pgu-1", out var stored));
                Assert.True(stored.Id > 0 && stored.IsGotResult);
                Assert.Equal(("ГИС ГМП Платежи", 7L, "pgu-1", 5L), (stored.Type, stored.Person_Id.Value, stored.PguId, stored.Inspector_Id.Value));
                Assert.Equal("ГИС ГМП Платежи: найдено 1", stored.ResultText);
            }, 221L, "3");

            // The address points at an endpoint nothing listens on, so the call cannot connect;
            // this overload then returns an empty list with the error short text instead of
            // throwing, and the finally block restores the address for the rest of the collection.
            var address = Current.AddressSmevService;
            Current.AddressSmevService = "http://127.0.0.1:1/SMEVService";
            try
            {
                Assert.Empty(agent.RequestPayments(L(payer), null, null, false, null, out var failed));
                Assert.Equal("Ошибка", failed.ShortResultText);
            }
            finally { Current.AddressSmevService = address; }

            // A failed version check takes the same route for this overload: empty list and the
            // error short text, no exception.
            WithFailedVersionCheck(() =>
            {
                Assert.Empty(agent.RequestPayments(L(payer), null, null, false, null, out var refused));
                Assert.Equal("Ошибка", refused.ShortResultText);
            });
        }

        [Fact]
        public void QuittancesEachOverloadReturnsTheMatchingQuittances()
        {
            string payer = Id(), bill = Id();
            var q = Add(new GISGMPQuittance { PayerIdentifier = payer, SupplierBillID = bill, CreationDate = DateTime.Today.AddDays(-5), Balance = 0 },
                new GISGMPQuittance { PayerIdentifier = payer, SupplierBillID = Id(), CreationDate = new DateTime(2002, 3, 3) },
                new GISGMPQuittance { PayerIdentifier = Id(), SupplierBillID = bill, CreationDate = DateTime.Today.AddDays(-5) });
            var agent = new SMEVAgent();

            // Payer and bill together give q[0] only; q[2] shares the bill under another payer.
            Assert.Equal(new[] { q[0].Id }, Ids(agent.RequestQuittances(L(payer), L(bill), null, null, 0)));
            // By charge the payer is ignored, so q[0] and q[2] both return.
            Assert.Equal(new[] { q[0].Id, q[2].Id }, Ids(agent.RequestQuittancesByCharge(bill, null)));
            // Only q[1] is created inside this fixed window.
            Assert.Equal(new[] { q[1].Id }, Ids(agent.RequestQuittances(new DateTime(2002, 3, 1), new DateTime(2002, 3, 31))));
            // Only q[0] comes back here, although q[1] has the same payer.
            Assert.Equal(new[] { q[0].Id }, Ids(agent.RequestQuittances(L(payer), 0)));

            // A blocked region answers empty.
            SmevFixture.WithOptions(() =>
            {
                // The same payer and window that returned rows above now give nothing, so the
                // empty answers come from option 222 and not from the data.
                Assert.Empty(agent.RequestQuittances(L(payer), 0));
                Assert.Empty(agent.RequestQuittances(new DateTime(2002, 3, 1), new DateTime(2002, 3, 31)));
            }, 222L, "1");
        }

        [Fact]
        public void FailedVersionCheckThrowsOrAnswersEmptyAsEachOverloadKeeps()
        {
            var agent = new SMEVAgent();
            // Overloads differ under a failed check: the payer-list payment call, the by-charge
            // payment call and the payer quittance call throw ApplicationException; the
            // date-window payment call returns empty with the required version in ResultText; the
            // other two quittance overloads return empty with no message.
            WithFailedVersionCheck(() =>
            {
                Assert.Throws<ApplicationException>(() => agent.RequestPayments(L(Id()), null, null, null, 0, out _));
                Assert.Throws<ApplicationException>(() => agent.RequestPaymentsByCharge(Id(), null, 1));
                Assert.Throws<ApplicationException>(() => agent.RequestQuittances(L(Id()), 0));
                Assert.Empty(agent.RequestPayments(DateTime.Today, DateTime.Today, 1, out var shafl));
                Assert.Contains("необходима версия 99", shafl.ResultText);
                Assert.Empty(agent.RequestQuittances(L(Id()), null, null, null, 0));
                Assert.Empty(agent.RequestQuittances(DateTime.Today, DateTime.Today));
            });
        }

        [Fact]
        public void ModeOneAnswersEmptyAndRefusesTheCatalogue()
        {
            var payer = Id();
            Add(new GISGMPPayment { PayerIdentifier = payer, PaymentDate = DateTime.Today });
            var agent = new SMEVAgent();
            SmevFixture.WithOptions(() =>
            {
                // With option 70 set to "1" the payment request answers empty although a matching
                // payment row exists, and the catalogue request throws with a message naming
                // ShaflService.
                Assert.Empty(agent.RequestPayments(L(payer), null, null, null, 0, out _));
                Assert.Contains("ShaflService", Assert.Throws<ApplicationException>(() => agent.RequestCatalog()).Message);
            }, 70L, "1");
        }

        [Fact]
        public void CatalogueIsStoredAndRequestedByRegion()
        {
            var agent = new SMEVAgent();
            string code = Id();
            // AddServiceCatalog reports success and the row is readable afterwards with the name
            // given.
            Assert.True(agent.AddServiceCatalog(new List<GISGMPServiceCatalog> { new GISGMPServiceCatalog { Code = code, Name = "Регистрация машины" } }));
            using (var uow = new UnitOfWork(false))
                Assert.Equal("Регистрация машины", uow.DbSet<GISGMPServiceCatalog>().Single(c => c.Code == code).Name);

            // RequestGISGMPServiceCatalog returns the stored question id as a string, so it is
            // parsed before loading; for region 77 the result XML contains the code just added.
            var question = Question(long.Parse(agent.RequestGISGMPServiceCatalog(77)));
            Assert.Equal("ГИС ГМП Каталог", question.Type);
            Assert.Contains(code, question.ResultXml);

            // Region 50 takes RequestCatalog, which has only the locally signed form.
            Assert.Contains("LocalMessageSigning", Assert.Throws<ApplicationException>(() => agent.RequestGISGMPServiceCatalog(50)).Message);

            SmevFixture.WithOptions(() =>
            {
                // Under option 222 = "1" AddServiceCatalog still returns true but writes no row,
                // and RequestServiceCatalog returns -1 in place of an id.
                var blocked = Id();
                Assert.True(agent.AddServiceCatalog(new List<GISGMPServiceCatalog> { new GISGMPServiceCatalog { Code = blocked } }));
                using (var uow = new UnitOfWork(false))
                    Assert.False(uow.DbSet<GISGMPServiceCatalog>().Any(c => c.Code == blocked));
                Assert.Equal(-1, agent.RequestServiceCatalog());
            }, 222L, "1");
        }

        [Fact]
        public void ClientSigningOptionReachesTheClientSigner()
        {
            // With no thumbprint and option 119 = "1", both the catalogue and payment requests
            // fail with a message about the thumbprint; ThrowsAny accepts any exception type, and
            // only the message is checked.
            var agent = new SMEVAgent { Thumbprint = null };
            SmevFixture.WithOptions(() =>
            {
                Assert.Contains("отпечаток", Assert.ThrowsAny<Exception>(() => agent.RequestCatalog()).Message);
                Assert.Contains("отпечаток", Assert.ThrowsAny<Exception>(() => agent.RequestPayments(L(Id()), null, null, null, 0, out _)).Message);
            }, 119L, "1");
        }

        [Fact]
        public void ChargeStatusesAreRequested()
        {
            // Three charges cover three status outcomes: one flagged sent, one holding a package
            // id and one with neither; the quittance with balance 0 ties the payer to the sent
            // bill.
            string payer = Id(), sent = Id(), pending = Id(), unsent = Id();
            var charges = Add(new GISGMPCharge { SupplierBillID = sent, IsSended = true },
                new GISGMPCharge { SupplierBillID = pending, PackageId = "pkg-" + Id() },
                new GISGMPCharge { SupplierBillID = unsent });
            Add(new GISGMPQuittance { PayerIdentifier = payer, SupplierBillID = sent, Balance = 0 });
            var agent = new SMEVAgent();

            var byList = agent.RequestCharges(L(payer));
            var bySingle = agent.RequestCharges(payer);
            // The list and single-payer overloads each store their own question, so the two
            // returned ids differ.
            Assert.NotEqual(byList, bySingle);
            // The single-payer question reports one charge found, while the list question carries
            // the sent bill in its XML.
            Assert.Equal("Начислений найдено: 1", Question(bySingle).ResultText);
            Assert.Contains(sent, Question(byList).ResultXml);

            var status = Question(agent.RequestChargeStatus(L(sent, pending, unsent, "нет")));
            // Each bill is listed in request order with its state: IsSended gives accepted, a
            // PackageId gives in processing, neither gives not sent, and an id with no charge
            // gives not found.
            Assert.Equal($"{sent}: принято; {pending}: в обработке; {unsent}: не отправлено; нет: не найдено", status.ResultText);

            // The sent charge yields one entry marked as quittanced by its balance-0 quittance;
            // the unsent charge throws instead of returning an entry.
            Assert.Equal(new[] { sent + ": сквитировано" }, agent.RequestChargeQuittanceStatus(charges[0]));
            Assert.Contains("не отправлено", Assert.Throws<ApplicationException>(() => agent.RequestChargeQuittanceStatus(charges[2])).Message);

            SmevFixture.WithOptions(() =>
            {
                // Under option 222 = "1" every charge request returns -1 and the quittance status
                // returns an empty array.
                Assert.Equal(new[] { -1, -1, -1 }, new[] { agent.RequestCharges(payer), agent.RequestCharges(L(payer)), agent.RequestChargeStatus(L(sent)) });
                Assert.Empty(agent.RequestChargeQuittanceStatus(charges[0]));
            }, 222L, "1");
        }

        [Fact]
        public void BillIdIsUniqueUntilAChargeHoldsItAndRefundIdComesFromTheRefund()
        {
            var charge = Add(new GISGMPCharge())[0];
            var agent = new SMEVAgent();
            // The bill id is the charge Id zero-padded to 19 digits plus one more digit: Id 42
            // gives 17 zeros, then 42, then one digit, 20 characters in all.
            var bill = agent.GetChargeBillId(charge.Id);
            Assert.Matches("^" + charge.Id.ToString("D19") + @"\d$", bill);
            Assert.Equal(bill, agent.GetChargeBillIdWithoutChecking(charge.Id));
            // The id counts as unique while no charge row holds it as SupplierBillID.
            Assert.True(agent.IsChargeBillIdUnique(new ParamSmevAgent { BillId = bill }).IsValid);

            Add(new GISGMPCharge { SupplierBillID = bill });
            var taken = agent.IsChargeBillIdUnique(new ParamSmevAgent { BillId = bill });
            // Once a charge stores the id, the check fails and its message names the bill.
            Assert.False(taken.IsValid);
            Assert.Contains(bill, taken.Message);

            var refund = Add(new GISGMPRefund())[0];
            // The refund id is the given date as two-digit year, month and day, then the refund Id
            // padded to 13 digits, then one digit: 6 + 13 + 1 = 20 characters.
            Assert.Matches("^240315" + refund.Id.ToString("D13") + @"\d$", agent.GetRefundId(refund.Id, new DateTime(2024, 3, 15)));

            WithFailedVersionCheck(() =>
            {
                // Under a failed version check both id generators return empty strings, while the
                // uniqueness check throws; Assert.Throws requires exactly System.Exception, not a
                // subclass.
                Assert.Equal("", agent.GetChargeBillId(charge.Id));
                Assert.Equal("", agent.GetRefundId(refund.Id, DateTime.Today));
                Assert.Throws<Exception>(() => agent.IsChargeBillIdUnique(new ParamSmevAgent { BillId = bill }));
            });
        }
    }
}
