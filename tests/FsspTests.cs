/*
 * Tests the SMEV agent's path to the bailiffs. It builds an enforcement document from a violation
 * and three inspectorate bank options, then sends it. Sending saves a request row and an
 * SMEVQuestion of type "ФССП", and marks the decision as moved. A sent request can then be
 * recalled or have its payment reported through the cancel call. xUnit runs the constructor before
 * each test and Dispose after it. The constructor seeds the bank options and a recipient with code
 * 77001, and Dispose deletes the options again. Each test makes its own violation, sends it, and
 * reads the rows back through fresh units of work.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Core.Data.Consts.AR;
using IS.GTNExpert.Core.Data.Consts.NSI;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.SMEV;
using IS.GTNExpert.Platform.DAL.Common;
using Xunit;

namespace Tests
{
    /// <summary>Job 24: bailiffs (FSSP) — send an enforcement document, recall it or report payment.</summary>
    [Collection(SmevCollection.Name)]
    public class FsspTests : IDisposable
    {
        /// <summary>
        /// Recipient code seeded by the constructor; Send uses it by default, so the cancel path
        /// can find a recipient for the request.
        /// </summary>
        private const string Code = "77001";
        /// <summary>
        /// The two cancel kinds under test: the theory expects a recall to end in CancelProcessing
        /// and a debt change in PaingProcessing.
        /// </summary>
        private const int Refuse = FSSPRequestServiceCancelTypeConsts.I_REQ_SPI_REFUSE;
        private const int DebtChange = FSSPRequestServiceCancelTypeConsts.I_OP_CS_NOTECALL_ENDDBT;
        /// <summary>
        /// Option types set by the constructor and cleared by Dispose; the refusal theory ties 4 to
        /// the BIK, 30 to the bank name and 16 to the account.
        /// </summary>
        private static readonly long[] BankOptions = { 4, 30, 16 };

        public FsspTests(SmevFixture fixture)
        {
            // These values are the ones the document test expects under Bank.
            SetBankOption(4, "044525225");
            SetBankOption(30, "ПАО Банк");
            SetBankOption(16, "40101810000000010001");
            using (var uow = new UnitOfWork(false))
            {
                // The recipient is added only when absent, so running the constructor before every
                // test makes no duplicates; Dispose leaves it in place.
                if (!uow.DbSet<FSSPRequestServiceReciepient>().Any(r => r.Code == Code))
                    uow.DbSet<FSSPRequestServiceReciepient>().Add(new FSSPRequestServiceReciepient { Code = Code, CodeVKSP = "77" });
                uow.SaveChanges();
            }
        }

        public void Dispose()
        {
            // A null value deletes each option, so no bank data outlives the test.
            foreach (var option in BankOptions) SetBankOption(option, null);
        }

        /// <summary>Inspectorate option <paramref name="type"/> of the current inspectorate (null removes it).</summary>
        private static void SetBankOption(long type, string value)
        {
            // There are three cases: absent with a value adds it, present with null removes it,
            // and present with a value overwrites it; absent with null changes nothing. A blank
            // string such as " " is stored like any other value.
            var inspectorateId = Current.Inspectorate_Id;
            using (var uow = new UnitOfWork(false))
            {
                var set = uow.DbSet<Option>();
                var option = set.FirstOrDefault(o => o.Inspectorate_Id == inspectorateId && o.OptionType_Id == type);
                if (option == null && value != null) set.Add(new Option { Inspectorate_Id = inspectorateId, OptionType_Id = type, ValueData = value });
                else if (option != null && value == null) set.Remove(option);
                else if (option != null) option.ValueData = value;
                uow.SaveChanges();
            }
        }

        /// <summary>
        /// The decision, if wanted, is saved together with the violation in one SaveChanges, and
        /// its Id is read only after that save.
        /// </summary>
        private static long NewViolation(bool withDecision, out long decisionId)
        {
            using (var uow = new UnitOfWork(false))
            {
                var decision = withDecision ? new AdministrationViolationDecision() : null;
                var violation = uow.DbSet<AdmViolation>().Add(new AdmViolation { AdministrationViolationDecision = decision });
                uow.SaveChanges();
                // Without a decision the id is 0, the same value Send takes for a violation that
                // has none.
                decisionId = decision?.Id ?? 0;
                return violation.Id;
            }
        }

        private static FSSPRequestService Send(long violationId, long decisionId, string code = Code)
        {
            var agent = new SMEVAgent();
            // FsspRequestMain fills this model, and callers use its Id and ExternalKey afterwards.
            var model = new FSSPRequestService { CodeFssp = code, DocumentNumber = "5-" + violationId };
            // The document XML from FsspRequest is passed in; a result of 0 means the request was
            // accepted.
            Assert.Equal(0, agent.FsspRequestMain(agent.FsspRequest(violationId), model, violationId, SmevFixture.InspectorId, decisionId, "ОСП"));
            return model;
        }

        /// <summary>
        /// No prepared XML is passed; the agent's return value goes straight back, and it is 0 on
        /// success.
        /// </summary>
        private static long Cancel(long requestId, int type, FSSPRequestServiceCancel model) =>
            new SMEVAgent().FsspRequestMainCancel(null, model, requestId, SmevFixture.InspectorId, type);

        /// <summary>
        /// A fresh unit of work reads what the database holds, not the objects the agent changed in
        /// memory.
        /// </summary>
        private static T Read<T>(long id) where T : class
        {
            using (var uow = new UnitOfWork(false))
                return uow.DbSet<T>().Find(id);
        }

        /// <summary>
        /// Tests compare this count before and after a refused call to show that no message was
        /// queued.
        /// </summary>
        private static int FsspMessages()
        {
            using (var uow = new UnitOfWork(false))
                return uow.DbSet<SMEVQuestion>().Count(q => q.Type == "ФССП");
        }

        [Fact]
        public void FsspRequestBuildsTheDocumentFromTheViolationAndTheBankOptions()
        {
            var violationId = NewViolation(true, out var decisionId);
            // FsspRequest only returns the XML string; the test saves nothing here.
            var document = XElement.Parse(new SMEVAgent().FsspRequest(violationId));
            Assert.Equal("FSSPDocument", document.Name.LocalName);
            Assert.False(string.IsNullOrEmpty((string)document.Element("ExternalKey")));
            Assert.Equal(decisionId, (long)document.Element("DecisionId"));
            var bank = document.Element("Bank");
            // The expected values are in the same order as the Name, BIK and Account elements.
            Assert.Equal(new[] { "ПАО Банк", "044525225", "40101810000000010001" }, new[] { "Name", "BIK", "Account" }.Select(e => (string)bank.Element(e)));
            Assert.Equal(Current.Inspectorate.INN, (string)document.Element("Creditor").Element("INN"));
        }

        [Theory]
        [InlineData(4L, "Заполните БИК в опциях!")]
        [InlineData(30L, "Заполните наименование банка в опциях!")]
        [InlineData(16L, "Заполните номер счет в опциях!")]
        public void FsspRequestRefusesAMissingBankOption(long option, string message)
        {
            var violationId = NewViolation(true, out _);
            // A blank value counts as missing; the other two options keep their constructor
            // values, so only this one can cause the error.
            SetBankOption(option, " ");
            Assert.Equal(message, Assert.Throws<ApplicationException>(() => new SMEVAgent().FsspRequest(violationId)).Message);
        }

        [Fact]
        public void FsspRequestMainSavesTheRequestMarksTheDecisionAndRefusesASecondSend()
        {
            var violationId = NewViolation(true, out var decisionId);
            // A blank FSSP code is refused, and the successful send that follows shows that the
            // failed attempt did not block the violation.
            Assert.Contains("Не выбран код ФССП", Assert.Throws<Exception>(() => Send(violationId, decisionId, " ")).Message);

            // Lower bound for the send and transfer dates, set one second early for slack.
            var before = DateTime.Now.AddSeconds(-1);
            var sent = Send(violationId, decisionId);
            var saved = Read<FSSPRequestService>(sent.Id);
            // MessageId holds the SMEVQuestion id as a string.
            var message = Read<SMEVQuestion>(long.Parse(saved.MessageId));
            Assert.Equal((string)XElement.Parse(message.QueryXML).Element("ExternalKey"), saved.ExternalKey);
            Assert.Equal(FSSPRequestServiceConsts.SendToFssp, saved.StatusType);
            Assert.Equal(SmevFixture.InspectorId, saved.Inspector_Id);
            Assert.Equal(decisionId, saved.AdministrativeViolationDecision_Id);
            Assert.True(saved.SendDate >= before);
            var decision = Read<AdministrationViolationDecision>(decisionId);
            Assert.True(decision.IsMovedToFSSP);
            // The decision's transfer date must fall between the start of the test and the
            // request's send date.
            Assert.True(decision.FSSPTransferDate >= before && decision.FSSPTransferDate <= saved.SendDate);

            var messages = FsspMessages();
            // A violation that already has a document is refused, and the message count shows that
            // nothing new was queued.
            Assert.Contains("уже отправлено ИД", Assert.Throws<ApplicationException>(() => Send(violationId, decisionId)).Message);
            Assert.Equal(messages, FsspMessages());
        }

        [Fact]
        public void FsspRequestMainSavesTheRequestOfAViolationWithoutDecision()
        {
            var violationId = NewViolation(false, out _);
            // Decision id 0 is what NewViolation returns for a violation without a decision.
            var saved = Read<FSSPRequestService>(Send(violationId, 0).Id);
            Assert.Equal(FSSPRequestServiceConsts.SendToFssp, saved.StatusType);
            Assert.NotNull(Read<SMEVQuestion>(long.Parse(saved.MessageId)));
        }

        [Fact]
        public void FsspRequestCancelReturnsTheRecallOfTheSentDocument()
        {
            var sent = Send(NewViolation(true, out var decisionId), decisionId);
            // The recall is built from the saved request; with no text given, TextCancel comes out
            // empty.
            var recall = XElement.Parse(new SMEVAgent().FsspRequestCancel(sent.Id, Refuse));
            Assert.Equal("FSSPCancel", recall.Name.LocalName);
            Assert.Equal(sent.ExternalKey, (string)recall.Element("ExternalKey"));
            Assert.False(string.IsNullOrEmpty((string)recall.Element("DeloNum")));
            Assert.Equal("", (string)recall.Element("TextCancel"));
        }

        [Theory]
        [InlineData(Refuse, FSSPRequestServiceConsts.CancelProcessing)]
        [InlineData(DebtChange, FSSPRequestServiceConsts.PaingProcessing)]
        public void FsspRequestMainCancelSavesTheStatementAndMovesTheStatus(int type, int status)
        {
            var violationId = NewViolation(true, out var decisionId);
            var sent = Send(violationId, decisionId);
            // A recall needs both texts, and a debt change needs the new sum and the payment date.
            var model = type == Refuse
                ? new FSSPRequestServiceCancel { TextCancel = "Отзыв ИД", TextShortCancel = "Отзыв" }
                : new FSSPRequestServiceCancel { SumNew = 1234.56m, DatePay = new DateTime(2024, 5, 31) };
            Assert.Equal(0, Cancel(sent.Id, type, model));

            var saved = Read<FSSPRequestServiceCancel>(model.Id);
            Assert.Equal(sent.Id, saved.FSSPRequestService_Id);
            Assert.Equal(sent.ExternalKey, saved.ExternalKey);
            Assert.False(string.IsNullOrEmpty(saved.DeloNum));
            Assert.NotNull(Read<SMEVQuestion>(long.Parse(saved.MessageId)));
            Assert.Equal(type == Refuse ? "Отзыв ИД" : null, saved.TextCancel);
            // Fields that belong to the other kind of cancel stay null.
            Assert.Equal(type == Refuse ? (decimal?)null : 1234.56m, saved.SumNew);
            Assert.Equal(status, Read<FSSPRequestService>(sent.Id).StatusType);

            // A second cancel of the same request is refused, even with an empty model.
            Assert.Equal(ErrorMessages.IsIssueCancel, Assert.Throws<ApplicationException>(() => Cancel(sent.Id, type, new FSSPRequestServiceCancel())).Message);
            // Only a recall frees the violation for a new document.
            if (type == Refuse) Send(violationId, decisionId);
            else Assert.Throws<ApplicationException>(() => Send(violationId, decisionId));
        }

        [Fact]
        public void FsspRequestMainCancelRefusesMissingFieldsAnUnknownTypeAndNoRecipient()
        {
            var sent = Send(NewViolation(true, out var decisionId), decisionId);
            var messages = FsspMessages();
            // Each model leaves out one required field of its kind.
            Assert.Contains("обязательны", Assert.Throws<Exception>(() => Cancel(sent.Id, Refuse, new FSSPRequestServiceCancel { TextCancel = "Отзыв" })).Message);
            Assert.Contains("обязательны", Assert.Throws<Exception>(() => Cancel(sent.Id, DebtChange, new FSSPRequestServiceCancel { DatePay = DateTime.Today })).Message);
            // 99 is neither cancel kind.
            Assert.Equal("Неизвестный тип отмены ИД.", Assert.Throws<Exception>(() => Cancel(sent.Id, 99, new FSSPRequestServiceCancel())).Message);
            Assert.Equal(messages, FsspMessages());
            // The refused calls leave the request in the sent state.
            Assert.Equal(FSSPRequestServiceConsts.SendToFssp, Read<FSSPRequestService>(sent.Id).StatusType);

            // No recipient by the request's code, none by the inspectorate's territory code; then found by the latter.
            var orphan = Send(NewViolation(true, out decisionId), decisionId, "00000");
            Assert.Equal(ErrorMessages.FSSPReciept, Assert.Throws<Exception>(() => Cancel(orphan.Id, Refuse, new FSSPRequestServiceCancel { TextCancel = "a", TextShortCancel = "b" })).Message);
            var territory = new FSSPRequestServiceReciepient { Code = Current.Inspectorate.TerritoryFSSPCode, CodeVKSP = "24" };
            using (var uow = new UnitOfWork(false))
            {
                uow.DbSet<FSSPRequestServiceReciepient>().Add(territory);
                uow.SaveChanges();
            }
            // The finally block deletes the territory recipient even if the assertion fails, so it
            // cannot leak into other tests.
            try
            {
                Assert.Equal(0, Cancel(orphan.Id, Refuse, new FSSPRequestServiceCancel { TextCancel = "a", TextShortCancel = "b" }));
            }
            finally
            {
                using (var uow = new UnitOfWork(false))
                {
                    uow.DbSet<FSSPRequestServiceReciepient>().Remove(uow.DbSet<FSSPRequestServiceReciepient>().Find(territory.Id));
                    uow.SaveChanges();
                }
            }
            // The cancel that found the territory recipient moved the request to CancelProcessing.
            Assert.Equal(FSSPRequestServiceConsts.CancelProcessing, Read<FSSPRequestService>(orphan.Id).StatusType);
        }
    }
}
