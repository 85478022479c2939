/*
 * Checks the agent's other sends (portal, SMEV 2.9, ERP, FNS, GASU, ODOPM, SMS, GEPS, SUDIR and
 * ESIA) by reading back the SMEVQuestion rows the stub service stores. Each row's Type equals the
 * stub method's name, and the call's arguments sit as child elements of QueryXML. Helpers pull one
 * argument out of that XML, list the questions of one type in id order, and point the service
 * address at a free local port to force connection failures. Other tests build the status-document
 * zip and parse its request XML, count GEPS messages per template, and walk one SMS through
 * repeated status requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Core.Data.Consts.Sms;
using IS.GTNExpert.Core.Data.View;
using IS.GTNExpert.Core.Model;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.SMEV;
using IS.GTNExpert.Platform.DAL.Common;
using Stubs;
using Xunit;

namespace Tests
{
    /// <summary>Jobs 16-21, 25-27: portal, SMEV 2.9, ERP, SMS, GEPS and other sends; the status document; SUDIR and ESIA.</summary>
    [Collection(SmevCollection.Name)]
    public class SendTests
    {
        public SendTests(SmevFixture fixture) { }

        /// <summary>
        /// Reads a direct child of the QueryXML root; a missing argument makes Element return null
        /// and .Value throw, which fails the test.
        /// </summary>
        private static string Arg(SMEVQuestion q, string name) => XElement.Parse(q.QueryXML).Element(name).Value;

        /// <summary>
        /// Ordered by Id, so Last() is the newest question of that type.
        /// </summary>
        private static List<SMEVQuestion> Questions(string type)
        {
            using (var uow = new UnitOfWork(false))
                return uow.DbSet<SMEVQuestion>().Where(q => q.Type == type).OrderBy(q => q.Id).ToList();
        }

        /// <summary>Runs <paramref name="send"/> with the service address pointing at a closed loopback port.</summary>
        private static T Unreachable<T>(Action send) where T : Exception
        {
            // FreePort yields a port nothing listens on, so the send cannot connect; the address
            // is restored in finally even when the assertion fails, and the exception is returned
            // for checks on its inner exception.
            var saved = Current.AddressSmevService;
            Current.AddressSmevService = SMEVServiceStub.Address(SmevFixture.FreePort());
            try { return Assert.Throws<T>(send); }
            finally { Current.AddressSmevService = saved; }
        }

        [Fact]
        public void PortalMessageStatusesAndStatementsReachTheService()
        {
            var agent = new SMEVAgent();
            // The start lies one second back so the statements registered by the status calls
            // below fall after it.
            var from = DateTime.Now.AddSeconds(-1);
            // The returned id equals the stored question's id, and Single also proves only one
            // such question exists.
            long? id = agent.SendMessageEPGUSmev3(new MessageDTO { PguId = "pgu-16", StatusCode = 3, Text = "ok" });
            var message = Questions(nameof(SMEVServiceStub.SendMessageEPGUSmev3)).Single();
            Assert.Equal(message.Id, id);
            Assert.Equal("pgu-16", message.PguId);

            // The returned text contains the status question's id, and its statusDate argument
            // keeps the date given.
            var text = agent.SetStatusEPGUSmev3("pgu-16", "Ivanov", "done", new DateTime(2001, 1, 1), 5, 1);
            var status = Questions(nameof(SMEVServiceStub.SetStatusEPGUSmev3)).Last();
            Assert.Contains(status.Id.ToString(), text);
            Assert.Equal(new DateTime(2001, 1, 1), DateTime.Parse(Arg(status, "statusDate")).Date);

            agent.SetStatusPaidSamaraRegion("pgu-16");
            Assert.Equal("pgu-16", Questions(nameof(SMEVServiceStub.StatusRefreshChargeExternal)).Last().PguId);

            // Two status calls for mq-1 and one attraction call for mq-2 give 2 statements, one
            // per PguId rather than one per call.
            agent.SmevSetStatusMQ("mq-1", DateTime.Today, 2, "work", null, "n", SmevFixture.InspectorId);
            agent.SmevSetStatusMQ("mq-1", DateTime.Today, 3, "done", 1, "n", SmevFixture.InspectorId);
            agent.SmevSetStatusAttractionMQ("mq-2", DateTime.Today, 2, "work", null, "n", null);
            Assert.Equal(SmevFixture.InspectorId, Questions(nameof(SMEVServiceStub.SetStatusMQ)).Last().Inspector_Id);
            Assert.Equal(2, agent.SmevSendStatements(from));
            Assert.Equal(new[] { "mq-1", "mq-2" }, Questions(nameof(SMEVServiceStub.SendStatements)).Select(q => q.PguId).OrderBy(p => p));
            // A start a minute in the future finds no statements and sends 0.
            Assert.Equal(0, agent.SmevSendStatements(DateTime.Now.AddMinutes(1)));

            // Each photocopy becomes its own SendAnnotation question named by its file, in list
            // order.
            agent.SendPdfAnnotations("pgu-16", new List<EPGUPhotocopy> { new EPGUPhotocopy { FileName = "a.pdf", Content = new byte[] { 1 } }, new EPGUPhotocopy { FileName = "b.pdf", Content = new byte[] { 2 } } });
            Assert.Equal(new[] { "a.pdf", "b.pdf" }, Questions(nameof(SMEVServiceStub.SendAnnotation)).Select(q => q.Question));

            Assert.True(agent.SendSMSStatusMessage(new EPGUStatementStatusForSMSDTO { PguId = "pgu-16", Phone = "+79000000016", Text = "done" }));
            var sms = Questions(nameof(SMEVServiceStub.SendSms)).Last();
            Assert.Equal(new[] { "pgu-16", "+79000000016", "done" }, new[] { sms.PguId, Arg(sms, "phone"), Arg(sms, "text") });
            // A blank phone makes the SMS status send report false.
            Assert.False(agent.SendSMSStatusMessage(new EPGUStatementStatusForSMSDTO { PguId = "pgu-16", Phone = " ", Text = "done" }));
            // a message the service does not send comes back as null
            Assert.Null(agent.SendMessageEPGUSmev3(new MessageDTO { Text = "none" }));
        }

        [Fact]
        public void PortalAndSmsFailuresAreWrappedWithTheOriginalInside()
        {
            var agent = new SMEVAgent();
            var failures = new Action[]
            {
                () => agent.SendMessageEPGUSmev3(new MessageDTO { PguId = "x" }),
                () => agent.SetStatusEPGUSmev3("x", "", "", DateTime.Now, 1, 1),
                () => agent.SetStatusPaidSamaraRegion("x"),
                () => agent.SendSms("+79000000000", "t"),
                () => agent.SmsRequestStatus(),
            };
            // Each of these calls wraps the connection failure in an ApplicationException that
            // keeps the original as InnerException.
            foreach (var send in failures)
                Assert.NotNull(Unreachable<ApplicationException>(send).InnerException);
            // a refusal by the service is wrapped the same way
            var refused = Assert.Throws<ApplicationException>(() => agent.SendSms("", "t"));
            Assert.IsAssignableFrom<System.ServiceModel.FaultException>(refused.InnerException);
            // SendGasu flattens the failure into one plain Exception
            var gasu = Unreachable<Exception>(() => agent.SendGasu(7));
            Assert.Equal(typeof(Exception), gasu.GetType());
            Assert.Null(gasu.InnerException);
            Assert.StartsWith("Ошибка при отправке в ГАСУ на SmevAgent: ", gasu.Message);
        }

        /// <summary>
        /// Builds the status document for a three-byte file; isSgn asks for a signature, and the
        /// out code names the request XML inside the zip.
        /// </summary>
        private static (byte[] zip, string code) Document(string name, byte[] annotation, bool isSgn = false)
        {
            var file = new EPGUStatementStatusFile { Name = name, Data = new byte[] { 1, 2, 3 }, Annotation = annotation };
            var zip = new SMEVAgent().GetDocumentByStatus(file, isSgn, out string code);
            return (zip, code);
        }

        private static Dictionary<string, byte[]> Unzip(byte[] zip)
        {
            // Copies every zip entry into a byte array keyed by its full name.
            using (var archive = new ZipArchive(new MemoryStream(zip)))
                return archive.Entries.ToDictionary(e => e.FullName, e => { var ms = new MemoryStream(); using (var s = e.Open()) s.CopyTo(ms); return ms.ToArray(); });
        }

        /// <summary>
        /// AppliedDocument, Type and URL are read in this namespace, while Number is read with no
        /// namespace.
        /// </summary>
        private static readonly XNamespace Rev = "http://smev.gosuslugi.ru/rev120315";

        private static List<XElement> AppliedDocuments(byte[] xml)
            => XDocument.Load(new MemoryStream(xml)).Descendants(Rev + "AppliedDocument").ToList();

        [Fact]
        public void StatusDocumentZipHoldsTheFileAndItsNumberedList()
        {
            var (zip, code) = Document("act.pdf", new byte[] { 9 });
            var entries = Unzip(zip);
            // The zip holds the file itself, the annotation as the file name plus
            // ".annotation.sig", and the request XML named "req_" plus the code.
            Assert.Equal(new[] { "act.pdf", "act.pdf.annotation.sig", "req_" + code + ".xml" }, entries.Keys.OrderBy(k => k));
            Assert.Equal(new byte[] { 1, 2, 3 }, entries["act.pdf"]);
            var list = AppliedDocuments(entries["req_" + code + ".xml"]);
            // no signature: the annotation takes number 2, none is skipped
            Assert.Equal(new[] { "1", "2" }, list.Select(d => d.Element("Number").Value));
            // The first entry's MIME type comes from its .pdf extension, and its URL is the entry
            // name in the zip.
            Assert.Equal("application/pdf", list[0].Element(Rev + "Type").Value);
            Assert.Equal("act.pdf", list[0].Element(Rev + "URL").Value);
            // The second entry's URL leads to the annotation bytes.
            Assert.Equal(new byte[] { 9 }, entries[list[1].Element(Rev + "URL").Value]);
        }

        [Fact]
        public void StatusDocumentRules()
        {
            var (zip, code) = Document("scan.xyz", null);
            Assert.False(string.IsNullOrEmpty(code));
            var entries = Unzip(zip);
            // With no annotation the zip holds just the file and the request XML, and a single
            // applied document numbered 1.
            Assert.Equal(2, entries.Count);
            var only = Assert.Single(AppliedDocuments(entries["req_" + code + ".xml"]));
            Assert.Equal("1", only.Element("Number").Value);
            // an unknown extension leaves the MIME type empty
            Assert.Equal("", only.Element(Rev + "Type").Value);
            // Each call produces a new code, so repeated documents do not share a request name.
            Assert.NotEqual(code, Document("scan.xyz", null).code);
            // a signature needs the client certificate's thumbprint; the failure comes as one message, no inner
            var ex = Assert.Throws<ApplicationException>(() => Document("act.pdf", null, isSgn: true));
            Assert.Contains("Не указан отпечаток ЭЦП", ex.Message);
            Assert.Null(ex.InnerException);
        }

        [Fact]
        public void Smev29ErpFnsGasuAndOdopmReachTheService()
        {
            var agent = new SMEVAgent();
            // The returned id is the stored question's id, and its Question text is the answer
            // address passed in.
            int id = agent.Smev29Request("http://127.0.0.1/smev29/answer");
            Assert.Equal("http://127.0.0.1/smev29/answer", Questions(nameof(SMEVServiceStub.Smev29Request)).Single(q => q.Id == id).Question);
            agent.Smev29SendStatus("http://127.0.0.1/smev29/status", "pgu-18", 0, "no passport", "Ivanov", "post", true, 1);
            var status = Questions(nameof(SMEVServiceStub.Smev29SendStatus)).Last();
            // Arguments are stored as text: statusCode 0 becomes "0" and isFinal true becomes
            // lowercase "true".
            Assert.Equal(new[] { "pgu-18", "0", "no passport", "true" }, new[] { "pguId", "statusCode", "note", "isFinal" }.Select(n => Arg(status, n)));

            var erp = agent.ERPRequest(55, SmevFixture.InspectorId, true);
            var question = Questions(nameof(SMEVServiceStub.SendRevisionToERP)).Last();
            // The returned text contains the question id; the revision id and the inspector are
            // stored with it.
            Assert.Contains(question.Id.ToString(), erp);
            Assert.Equal(SmevFixture.InspectorId, question.Inspector_Id);
            Assert.Equal("55", Arg(question, "revisionId"));
            // the plan send of the first commit sends nothing
            Assert.Equal("", agent.SendRevisionPlanToERP(55));
            // Single shows the plan call added no question of its own.
            Assert.Single(Questions(nameof(SMEVServiceStub.SendRevisionToERP)));

            agent.SendFNS("fns.xml", new byte[] { 4, 5 }, new byte[0], SmevFixture.InspectorId, true);
            var fns = Questions(nameof(SMEVServiceStub.SendFns)).Last();
            Assert.Equal("fns.xml", fns.Question);
            // The file bytes travel as Base64 in the data argument.
            Assert.Equal(Convert.ToBase64String(new byte[] { 4, 5 }), Arg(fns, "data"));

            agent.SendGasu(77);
            Assert.Equal("77", Arg(Questions(nameof(SMEVServiceStub.PublishGasu)).Last(), "epguServiceGroupId"));

            int inspectorates;
            using (var uow = new UnitOfWork(false)) inspectorates = uow.DbSet<Inspectorate>().Count();
            // One ODOPM send per inspectorate: both the returned count and the number of stored
            // questions equal the table's row count.
            Assert.Equal(inspectorates, agent.SendOdopmData());
            Assert.Equal(inspectorates, Questions(nameof(SMEVServiceStub.SendOdopmData)).Count);
        }

        private static SmsMessage Sms(string identifier)
        {
            using (var uow = new UnitOfWork(false)) return uow.DbSet<SmsMessage>().Single(m => m.Identifier == identifier);
        }

        [Fact]
        public void SmsIsSentThenItsStatusMovesOn()
        {
            var agent = new SMEVAgent();
            // SendSms returns the identifier of the stored SmsMessage, which starts out queued.
            var identifier = agent.SendSms("+79000000020", "code");
            var sent = Questions(nameof(SMEVServiceStub.SendSms)).Last();
            Assert.Equal(new[] { "+79000000020", "code" }, new[] { Arg(sent, "phone"), Arg(sent, "text") });
            Assert.Equal(SmsStatusConsts.QUEUED, Sms(identifier).Status);
            int waiting;
            using (var uow = new UnitOfWork(false))
                waiting = new SmsMessageDAO(uow).GetMessagesForStatusRequest(SMEVServiceStub.SmsStatusDays, SMEVServiceStub.SmsStatusMax).Count;
            Assert.Equal(waiting, agent.SmsRequestStatus());
            // One status request moves the message to sent with today's StatusDate; two more move
            // it to delivered.
            Assert.Equal(SmsStatusConsts.SENT, Sms(identifier).Status);
            Assert.Equal(DateTime.Today, Sms(identifier).StatusDate?.Date);
            agent.SmsRequestStatus();
            agent.SmsRequestStatus();
            Assert.Equal(SmsStatusConsts.DELIVERED, Sms(identifier).Status);
            // a delivered message is no longer asked about
            using (var uow = new UnitOfWork(false))
                Assert.DoesNotContain(new SmsMessageDAO(uow).GetMessagesForStatusRequest(30, 100), m => m.Identifier == identifier);
        }

        /// <summary>
        /// Each builder gives two items for persons 1 and 2, keyed by the prefix plus the index, so
        /// a prefix separates the items of one test.
        /// </summary>
        private static List<CarView> Cars(string k) => new[] { 1, 2 }.Select(i => new CarView { Person_Id = i, RegNumber = k + i, CheckupDate = DateTime.Today }).ToList();
        private static List<RegisterCertificateView> Certificates(string k) => new[] { 1, 2 }.Select(i => new RegisterCertificateView { Person_Id = i, Number = k + i, EndDate = DateTime.Today }).ToList();
        private static List<AdministrativeViolationViewForGeps> Penalties(string k) => new[] { 1, 2 }.Select(i => new AdministrativeViolationViewForGeps { Person_Id = i, Number = k + i, Sum = 500 }).ToList();

        /// <summary>
        /// Finds the template by mnemonic or creates it and returns its id; the tests use each GEPS
        /// send method's name as its template mnemonic.
        /// </summary>
        private static long Template(string mnemonic)
        {
            using (var uow = new UnitOfWork(false))
            {
                var template = new GEPSTemplateDAO(uow).GetByMnemonic(mnemonic) ?? uow.DbSet<GEPSTemplate>().Add(new GEPSTemplate { Mnemonic = mnemonic });
                uow.SaveChanges();
                return template.Id;
            }
        }

        [Fact]
        public void GepsSendsOneMessagePerItemWithItsTemplate()
        {
            var agent = new SMEVAgent();
            // Reflection finds the public GEPSSend methods; the count of 10 pins the set, so a
            // further method fails here until its list type is handled.
            var sends = typeof(SMEVAgent).GetMethods().Where(m => m.Name.StartsWith("GEPSSend")).ToList();
            Assert.Equal(10, sends.Count);
            foreach (var send in sends)
            {
                long templateId = Template(send.Name);
                var type = send.GetParameters()[0].ParameterType;
                // The list is chosen by the first parameter type, and any type other than cars or
                // certificates gets penalties.
                var list = type == typeof(List<CarView>) ? Cars("job21-") : type == typeof(List<RegisterCertificateView>) ? Certificates("job21-") : (object)Penalties("job21-");
                // Each send returns 2 for the two items, one GEPSMessage per person with a linked
                // question.
                Assert.Equal(2, send.Invoke(agent, new[] { list }));
                using (var uow = new UnitOfWork(false))
                {
                    var messages = uow.DbSet<GEPSMessage>().Where(m => m.GEPSTemplate_Id == templateId && m.ObjectKey.StartsWith("job21-")).OrderBy(m => m.Id).ToList();
                    Assert.Equal(new long?[] { 1, 2 }, messages.Select(m => m.Person_Id));
                    Assert.All(messages, m => Assert.NotNull(uow.DbSet<SMEVQuestion>().Find(m.SMEVQuestion_Id)));
                }
            }
        }

        [Fact]
        public void GepsSkipsItemsAlreadySentAndNeedsATemplate()
        {
            var agent = new SMEVAgent();
            Template("GEPSSendCheckupMessage");
            Assert.Equal(2, agent.GEPSSendCheckupMessage(Cars("again-")));
            // The same list sent again yields 0, so an item already sent is skipped.
            Assert.Equal(0, agent.GEPSSendCheckupMessage(Cars("again-")));
            // the same car with another checkup date is a new message
            Assert.Equal(1, agent.GEPSSendCheckupMessage(new List<CarView> { new CarView { Person_Id = 1, RegNumber = "again-1", CheckupDate = DateTime.Today.AddYears(1) } }));

            using (var uow = new UnitOfWork(false))
            {
                // Removing the template makes the send throw an ApplicationException whose inner
                // message names the missing mnemonic; the finally block recreates it for later
                // tests.
                foreach (var t in uow.DbSet<GEPSTemplate>().Where(t => t.Mnemonic == "GEPSSendPenaltyPaidMessage").ToList()) uow.DbSet<GEPSTemplate>().Remove(t);
                uow.SaveChanges();
            }
            try
            {
                var ex = Assert.Throws<ApplicationException>(() => agent.GEPSSendPenaltyPaidMessage(Penalties("none-")));
                Assert.Contains("GEPSSendPenaltyPaidMessage", ex.InnerException.Message);
            }
            finally { Template("GEPSSendPenaltyPaidMessage"); }
        }

        [Fact]
        public void SudirSignInAndEsiaSigning()
        {
            var agent = new SMEVAgent();
            // The authorization URL ends with the return address escaped as its redirect_uri.
            var url = agent.SudirGetAuthorizationUrl("http://127.0.0.1/back?x=1");
            Assert.StartsWith("http://127.0.0.1/", url);
            Assert.EndsWith("redirect_uri=" + Uri.EscapeDataString("http://127.0.0.1/back?x=1"), url);

            // The inspector code is passed as a string; a known id returns that inspector with the
            // current inspectorate, while an unknown or non-numeric code returns null.
            var inspector = agent.SudirAuthorizeInspector(SmevFixture.InspectorId.ToString(), "http://127.0.0.1/back");
            Assert.Equal(SmevFixture.InspectorId, inspector.Id);
            Assert.Equal(Current.Inspectorate_Id, inspector.Inspectorate_Id);
            Assert.Null(agent.SudirAuthorizeInspector("999999", "http://127.0.0.1/back"));
            Assert.Null(agent.SudirAuthorizeInspector("not-a-code", "http://127.0.0.1/back"));

            var message = new byte[] { 1, 2, 3 };
            // The signature is the same for the same bytes and differs for other bytes.
            var signature = agent.SignEsiaMessage(message);
            Assert.NotEmpty(signature);
            Assert.Equal(signature, agent.SignEsiaMessage(message));
            Assert.NotEqual(signature, agent.SignEsiaMessage(new byte[] { 3, 2, 1 }));
        }
    }
}
