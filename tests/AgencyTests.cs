/*
 * Exercises the agency requests of SMEVAgent against the running service and checks the
 * SMEVQuestion rows they leave in the shared database. Each test calls an agent method, then reads
 * rows back through its own UnitOfWork and SMEVQuestionDAO to check the stored type, query XML and
 * lookups. Refusal tests compare Count() before and after, which pins that a refused request
 * writes no row. Tests that change static Current settings or an option restore them in finally,
 * because every class of the collection reads those statics.
 */
using System;
using System.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Core.Data.Consts.SMEV;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.SMEV;
using IS.GTNExpert.DAL.SMEV.QueryType;
using IS.GTNExpert.Platform.DAL.Common;
using Stubs;
using Xunit;

namespace Tests
{
    /// <summary>Agency requests through the agent: FNS, licence, accreditation, GIBDD, FNS divisions, RSA, Rosreestr.</summary>
    [Collection(SmevCollection.Name)]
    public class AgencyTests
    {
        /// <summary>
        /// Kept only for its Port, which FailingCallComesBackAsErrorOrThrows uses to build an
        /// address the service does not answer.
        /// </summary>
        private readonly SmevFixture _fixture;
        /// <summary>
        /// xunit makes a new instance of the class for each test, so each test gets its own agent.
        /// </summary>
        private readonly SMEVAgent agent = new SMEVAgent();

        public AgencyTests(SmevFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// A fresh unit of work returns the row as the database holds it, so the check sees what
        /// the agent's answer handling saved, not the object the agent returned.
        /// </summary>
        private static SMEVQuestion Read(long id)
        {
            using (var uow = new UnitOfWork(false))
                return new SMEVQuestionDAO(uow).GetById(id);
        }

        /// <summary>
        /// Counts every question in the table, rows of other tests included, so callers use it only
        /// as a before/after difference.
        /// </summary>
        private static int Count()
        {
            using (var uow = new UnitOfWork(false))
                return uow.DbSet<SMEVQuestion>().Count();
        }

        /// <summary>
        /// The id is read through the selector after SaveChanges, because the database assigns it
        /// on insert.
        /// </summary>
        private static long Add<T>(T entity, Func<T, long> id) where T : class
        {
            using (var uow = new UnitOfWork(false))
            {
                uow.DbSet<T>().Add(entity);
                uow.SaveChanges();
                return id(entity);
            }
        }

        /// <summary>
        /// Each call inserts a new PersonView. RefreshResultAnswersRecentWaitingFnsQuestions later
        /// finds its name in the list of answered names.
        /// </summary>
        private static long Person(string name) => Add(new PersonView { Name = name, PersonType = 1 }, p => p.Id);

        /// <summary>
        /// The fourth argument is null, so no operation id is matched. The pguId flag is true only
        /// when a portal id is given, so Rosreestr checks look up by portal id and the others look
        /// up by type and person.
        /// </summary>
        private static SMEVQuestion Last(SMEVQuestionTypeEnum type, bool? isUL, long? personId, string pguId = null)
        {
            using (var uow = new UnitOfWork(false))
                return new SMEVQuestionDAO(uow).GetLastOnType(type, isUL, personId, null, pguId, pguId != null, false);
        }

        /// <summary>
        /// Each row gives the entity kind (true = ЕГРЮЛ), the identifiers and the base type name.
        /// The full and СМЭВ3 variants are derived from that name.
        /// </summary>
        [Theory]
        [InlineData(true, "7701234567", "1027700132195", null, "ФНС/ЕГРЮЛ")]
        [InlineData(false, "500100732259", "1", "304500116000157", "ФНС/ЕГРИП")]
        public void FnsRequestsStoreTheQuestionOfTheirType(bool isUL, string inn, string ogrn, string ogrnip, string type)
        {
            // INN; then OGRN alone, or OGRNIP with an unchecked OGRN.
            var person = Person("Лицо " + inn);
            // A plain request with only an INN must store the base type name and put the INN into
            // the query XML. It must also be what GetLastOnType returns for this person.
            var question = agent.FNSRequest(isUL, 1, person, null, inn, null, null);
            Assert.Equal(type, question.Type);
            Assert.Contains(inn, question.QueryXML);
            Assert.Equal(question.Id, Last(SMEVQuestionTypeEnum.ЕГРЮЛ_ЕГРИП, isUL, person).Id);
            // The full variant keeps the portal id. For the individual row it gets the OGRNIP
            // together with an OGRN of "1", which must not stop it.
            var full = agent.FNSRequestFull(isUL, 1, person, "pgu-fns-" + inn, null, ogrn, ogrnip);
            Assert.Equal(type + "Полные", full.Type);
            Assert.Equal("pgu-fns-" + inn, full.PguId);
            // For the legal-entity row ogrnip is null, so the OGRN must appear in the XML. For the
            // individual row the OGRNIP must appear.
            Assert.Contains(ogrnip ?? ogrn, full.QueryXML);
            Assert.Equal(full.Id, Last(SMEVQuestionTypeEnum.ЕГРЮЛ_ЕГРИП_Full, isUL, person).Id);
            // With smev3 set, the full request is named base + " (СМЭВ3)", without the "Полные"
            // suffix. For example, "ФНС/ЕГРЮЛ (СМЭВ3)".
            Assert.Equal(type + " (СМЭВ3)", agent.FNSRequestFull(isUL, 1, person, null, inn, null, null, smev3: true).Type);
        }

        /// <summary>
        /// Each row must produce exactly one message. A whitespace INN (" ") counts as missing like
        /// null. INN length is 10 for a legal entity and 12 for an individual; OGRN is 13 and
        /// OGRNIP is 15.
        /// </summary>
        [Theory]
        [InlineData(true, null, null, null, "Необходимо заполнить один из реквизитов ИНН или ОГРН")]
        [InlineData(true, "123456789012", null, null, "Длина ИНН должна быть равна 10")]
        [InlineData(true, null, "123456789012345", null, "Длина ОГРН должна быть равна 13")]
        [InlineData(false, " ", null, null, "Необходимо заполнить один из реквизитов ИНН или ОГРНИП")]
        [InlineData(false, "1234567890", null, null, "Длина ИНН должна быть равна 12")]
        [InlineData(false, null, null, "1234567890123", "Длина ОГРНИП должна быть равна 15")]
        public void FnsAndLicenceIdentifierRules(bool isUL, string inn, string ogrn, string ogrnip, string message)
        {
            var before = Count();
            // Plain and full requests must refuse with the same ApplicationException text before
            // any call.
            Assert.Equal(message, Assert.Throws<ApplicationException>(() => agent.FNSRequest(isUL, 1, null, null, inn, ogrn, ogrnip)).Message);
            Assert.Equal(message, Assert.Throws<ApplicationException>(() => agent.FNSRequestFull(isUL, 1, null, null, inn, ogrn, ogrnip)).Message);
            // FederalLicenseRequest takes no entity-kind flag, so only the legal-entity rows apply
            // to it.
            if (isUL) // the licence takes the same legal-entity rules
                Assert.Equal(message, Assert.Throws<ApplicationException>(() => agent.FederalLicenseRequest(inn, ogrn, 1, null, null)).Message);
            // An equal count shows that validation fails before a question is recorded.
            Assert.Equal(before, Count());
        }

        [Fact]
        public void FailedVersionCheckAnswersErrorWithoutCall()
        {
            // Setting the required version to 99 puts the cached service version below it. The
            // saved value goes back in finally so other tests see the usual requirement.
            var valid = Current.ValidVersionSMEVService;
            Current.ValidVersionSMEVService = 99m;
            try
            {
                var before = Count();
                // One request of each agency kind. Arguments that would fail validation, such as
                // null INN/OGRN, still yield the version error, so the version check runs first.
                var results = new[]
                {
                    agent.FNSRequest(true, 1, null, null, null, null, null),
                    agent.FederalLicenseRequest(null, null, 1, null, null),
                    agent.AccreditationeRequest("1", 1, null, true, null),
                    agent.AdmViolationRequest(false, 1, null, null, null, null, "1", "И", "И", "И", "1", "1", null),
                    agent.FnsDivisionSendMessage(FnsDivisionRequestTypeEnum.Постановка, null, 1, 1),
                    agent.RsaSendMessage(1, null, null, "VIN", null),
                };
                // Joining ShortResultText and ResultText with ";" checks in one assert that the
                // short text is "Ошибка" and the long text starts with the version message.
                Assert.All(results, r => Assert.StartsWith("Ошибка;Для работы запросов СМЭВ необходима версия 99", r.ShortResultText + ";" + r.ResultText));
                // A failed version check returns an unsaved question object and writes no row.
                Assert.Equal(before, Count());
            }
            finally
            {
                Current.ValidVersionSMEVService = valid;
            }
        }

        [Fact]
        public void FailingCallComesBackAsErrorOrThrows()
        {
            var address = Current.AddressSmevService;
            // Appending "/none" gives an address on the same host and port where no endpoint
            // listens, so each call fails in transport.
            Current.AddressSmevService = SMEVServiceStub.Address(_fixture.Port) + "/none";
            try
            {
                // Divisions and RSA get a portal id here. Without one they throw, as the asserts
                // below show.
                var results = new[]
                {
                    agent.FNSRequest(true, 1, null, null, "1234567890", null, null),
                    agent.FNSRequestFull(false, 1, null, null, "123456789012", null, null, true),
                    agent.FederalLicenseRequest("1234567890", null, 1, null, null),
                    agent.AccreditationeRequest("1", 1, null, false, null),
                    agent.AdmViolationRequest(false, 1, null, null, null, null, null, "И", "И", "И", null, "1", null),
                    agent.FnsDivisionSendMessage(FnsDivisionRequestTypeEnum.Постановка, null, 1, 1, "pgu-1"),
                    agent.RsaSendMessage(1, null, "pgu-1", "VIN", null),
                };
                // A failed call comes back as a question whose short text is "Ошибка" and whose
                // ResultText is "Запрос не выполнен." followed by the stored ResultXml.
                Assert.All(results, r => Assert.Equal("Ошибка;Запрос не выполнен." + r.ResultXml, r.ShortResultText + ";" + r.ResultText));
                Assert.All(results, r => Assert.NotEmpty(r.ResultXml));
                // Divisions and RSA without a portal id throw.
                Assert.Equal("Ошибка на SMEVAgent при вызове запроса о подразделениях.",
                    Assert.Throws<ApplicationException>(() => agent.FnsDivisionSendMessage(FnsDivisionRequestTypeEnum.Постановка, null, 1, 1)).Message);
                // The RSA request has the same no-portal-id rule as the division request above,
                // with its own message.
                Assert.Equal("Ошибка на SMEVAgent при вызове запроса в РСА.", Assert.Throws<ApplicationException>(() => agent.RsaSendMessage(1, null, null, "VIN", null)).Message);
            }
            finally
            {
                Current.AddressSmevService = address;
            }
        }

        [Fact]
        public void FnsResponseAnswersOnlyAWaitingQuestionOfItsKind()
        {
            // Both requests use the same INN, so only the answer kind and the entity flag tell
            // them apart.
            var plain = agent.FNSRequest(true, 1, null, null, "7701234567", null, null);
            var full = agent.FNSRequestFull(true, 1, null, null, "7701234567", null, null);
            // The plain-answer method must not answer a full question, even with that question's
            // own identifier and id.
            Assert.False(agent.FNSResponseSMEV(true, 1, null, full.SMEVIdentifire, full.Id));
            // A mismatched entity flag (false for a legal-entity question) must also leave the
            // question unanswered.
            Assert.False(agent.FNSResponseSMEV(false, 1, null, plain.SMEVIdentifire, plain.Id));
            Assert.True(agent.FNSResponseSMEV(true, 1, null, plain.SMEVIdentifire, plain.Id));
            // The answer text is built from the request, so the INN must be found in the saved
            // ResultText.
            Assert.Contains("7701234567", Read(plain.Id).ResultText);
            // An already answered question is no longer waiting, so a second answer returns false.
            Assert.False(agent.FNSResponseSMEV(true, 1, null, plain.SMEVIdentifire, plain.Id));
            // A null question id still succeeds: the full answer is found by its SMEV identifier
            // alone.
            Assert.True(agent.FNSFullResponseSMEV(true, 1, null, full.SMEVIdentifire, null));
            Assert.False(agent.FNSFullResponseSMEV(true, 1, null, "unknown", -1));
        }

        [Fact]
        public void RefreshResultAnswersRecentWaitingFnsQuestions()
        {
            agent.FNSRequest(false, 1, Person("Иванов"), null, "500100732259", null, null);
            var roza = Person("ООО Роза");
            agent.FNSRequestFull(true, 1, roza, null, "7701234567", null, null);
            var old = agent.FNSRequest(true, 1, roza, null, "7701234567", null, null);
            int waiting;
            using (var uow = new UnitOfWork(false))
            {
                // Backdating one question by 30 hours puts it outside the 24-hour window that
                // RefreshResult is given below.
                uow.DbSet<SMEVQuestion>().Single(q => q.Id == old.Id).QueryDate = DateTime.Now.AddHours(-30);
                uow.SaveChanges();
                var since = DateTime.Now.AddHours(-24);
                var types = new[] { "ФНС/ЕГРИП", "ФНС/ЕГРЮЛ", "ФНС/ЕГРИППолные", "ФНС/ЕГРЮЛПолные" };
                // The expected count is computed with the same filter: unanswered, queried within
                // 24 hours, inspector 1, and one of the four FNS type names. Rows left by other
                // tests are included, so a fixed number would not hold.
                waiting = uow.DbSet<SMEVQuestion>().Count(q => !q.IsGotResult && q.QueryDate >= since && q.Inspector_Id == 1 && types.Contains(q.Type));
            }
            // RefreshResult returns true when it answered something. It reports how many questions
            // it answered and the names of their persons.
            Assert.True(SMEVQuestionDAO.RefreshResult(out var names, 24, false, out int count));
            Assert.Equal(waiting, count);
            Assert.Contains("Иванов", names);
            Assert.Contains("ООО Роза", names);
            // The backdated question stays unanswered, which shows that the hour window is
            // applied.
            Assert.False(Read(old.Id).IsGotResult);
            // Nothing is left to answer, so a second run returns false with a count of 0.
            Assert.False(SMEVQuestionDAO.RefreshResult(out names, 24, false, out count));
            Assert.Equal(0, count);
        }

        [Fact]
        public void LicenceAndAccreditationRequestsStoreTheirQuestion()
        {
            var person = Person("ООО Лиц");
            var licence = agent.FederalLicenseRequest("7701234567", "1027700132195", 1, person, "pgu-lic");
            // The licence type has no entity split. The portal id is stored, and the OGRN goes
            // into the XML.
            Assert.Equal("ЛИЦЕНЗИЯ", licence.Type);
            Assert.Equal("pgu-lic", licence.PguId);
            Assert.Contains("1027700132195", licence.QueryXML);
            // The СМЭВ3 flag is the sixth argument here and appends " (СМЭВ3)" to "ЛИЦЕНЗИЯ".
            Assert.Equal("ЛИЦЕНЗИЯ (СМЭВ3)", agent.FederalLicenseRequest("7701234567", null, 1, person, null, true).Type);
            // The fourth argument chooses the document kind: true gives "Декларация" and false
            // gives "Сертификат", as the line after next shows.
            var declaration = agent.AccreditationeRequest("RU Д-RU.АБ01", 1, person, true, null);
            Assert.Equal("РОСАККРЕДИТАЦИЯ/Декларация", declaration.Type);
            Assert.Contains("RU Д-RU.АБ01", declaration.QueryXML);
            Assert.Equal(declaration.Id, Last(SMEVQuestionTypeEnum.Declaration, null, person).Id);
            Assert.Equal("РОСАККРЕДИТАЦИЯ/Сертификат (СМЭВ3)", agent.AccreditationeRequest("РОСС RU.0001", 1, person, false, null, true).Type);
        }

        [Fact]
        public void GibddRequestStripsSpacesAndIsAnswered()
        {
            var person = Person("Петров Пётр");
            // 4402 is passed as the operation id. The lookup below finds it by that id alone: the
            // person is null, and the last flag is true, which DaoTests shows is needed to match
            // Operation_Id.
            var question = agent.AdmViolationRequest(false, 1, person, 4402, null, new DateTime(1980, 1, 2), "77 АА 123456", "Петров", "Пётр", "Петрович", "45 01 123456", "А123АА77", null);
            Assert.Equal("МВД", question.Type);
            using (var uow = new UnitOfWork(false))
                Assert.Equal(question.Id, new SMEVQuestionDAO(uow).GetLastOnType(SMEVQuestionTypeEnum.General_Prosecutor, false, null, 4402, null, false, true).Id);
            // Spaces are stripped from document numbers before they go into the XML. For example,
            // "77 АА 123456" becomes "77АА123456" and "45 01 123456" becomes "4501123456".
            Assert.Contains("77АА123456", question.QueryXML);
            Assert.Contains("4501123456", question.QueryXML);
            // The СМЭВ3 variant accepts a call without document numbers and is named "МВД
            // (СМЭВ3)".
            var smev3 = agent.AdmViolationRequest(false, 1, person, null, null, null, null, "Петров", "Пётр", null, null, "А123АА77", null, true);
            Assert.Equal("МВД (СМЭВ3)", smev3.Type);
            // Both variants are answered by the same method, given each question's identifier and
            // id.
            Assert.True(agent.AdministrateViolationResponse(false, 1, person, question.SMEVIdentifire, question.Id));
            Assert.True(agent.AdministrateViolationResponse(false, 1, person, smev3.SMEVIdentifire, smev3.Id));
            Assert.Contains("Петров", Read(smev3.Id).ResultText);
            // After an answer the first question is no longer waiting, so answering it again
            // fails.
            Assert.False(agent.AdministrateViolationResponse(false, 1, person, question.SMEVIdentifire, question.Id));
        }

        [Fact]
        public void DivisionAndRsaQuestionsCarryTheCurrentInspector()
        {
            // A second inspector of the current inspectorate is passed as the inspector argument.
            // The checks below show the stored Inspector_Id is still 1.
            var other = Add(new Inspector { Inspectorate_Id = Current.Inspectorate_Id }, i => i.Id);
            var person = Person("ООО Отдел");
            var division = agent.FnsDivisionSendMessage(FnsDivisionRequestTypeEnum.Снятие, person, other, Current.Inspectorate_Id);
            // The request kind Снятие gives the type "Подразделения/Снятие (СМЭВ3)". Division
            // requests take no СМЭВ3 flag.
            Assert.Equal("Подразделения/Снятие (СМЭВ3)", division.Type);
            Assert.Equal(1L, Read(division.Id).Inspector_Id);
            Assert.Equal(division.Id, Last(SMEVQuestionTypeEnum.UCIPDepartmentSMEV3, null, person).Id);
            // The RSA question ignores the passed inspector the same way, and its type always
            // carries " (СМЭВ3)".
            var rsa = agent.RsaSendMessage(other, person, "pgu-rsa", "XTA21099012345678", "А123АА77");
            Assert.Equal("РСА (СМЭВ3)", rsa.Type);
            Assert.Equal(1L, Read(rsa.Id).Inspector_Id);
        }

        /// <summary>
        /// Each call gets a new Guid-based portal id, so Last(..., query.Pgu_Id) finds only the
        /// question of that call. Both a surname pair and an organisation name are filled, so the
        /// XML check shows which one the owner type selects.
        /// </summary>
        private static RogregisterTypeQuery Rosreestr(string action, byte owner, string reason = "Р") => new RogregisterTypeQuery
        {
            ActionType = action, SubtypeQueryCode = "ExtractSubject", TypePerson = owner, ReasonQuery = reason, RegionCode = 77,
            Pgu_Id = "pgu-egrn-" + Guid.NewGuid(), Surname = "Сидоров", Firstname = "Сидор", Name = "ООО Земля", Inn = "7701234567",
        };

        /// <summary>
        /// Action "23" with owner type 3 must put the surname in the XML. Action "24" with owner
        /// type 2 must put the organisation name there.
        /// </summary>
        [Theory]
        [InlineData("23", 3, "Сидоров")]
        [InlineData("24", 2, "ООО Земля")]
        public void RosreestrRequestReachesTheService(string action, byte owner, string ownerName)
        {
            var query = Rosreestr(action, owner);
            // RosreqisterRequest returns only a bool, so the question is found by its portal id.
            Assert.True(agent.RosreqisterRequest(query));
            var question = Last(SMEVQuestionTypeEnum.Rosreestr, null, null, query.Pgu_Id);
            Assert.Equal(1L, question.Inspector_Id);
            Assert.Contains(ownerName, question.QueryXML);
            // The query XML must also carry the INN of the current inspectorate.
            Assert.Contains(Current.Inspectorate.INN, question.QueryXML);
        }

        /// <summary>
        /// The rows cover an unknown action "25", an unknown owner type 5, a blank reason, and, in
        /// the last row, option 385 cleared.
        /// </summary>
        [Theory]
        [InlineData("25", 3, "Р", "Неизвестный вид запроса.")]
        [InlineData("23", 5, "Р", "Неизвестный тип владельца.")]
        [InlineData("23", 3, " ", "Не указано основание запроса.")]
        [InlineData("24", 2, "Р", "Заполните дату регистрации ГТН в опциях!")]
        public void RosreestrRefusals(string action, byte owner, string reason, string message)
        {
            // Option 385 is cleared only for the row whose message asks for the registration date.
            // It is restored in finally for all rows.
            var registration = SmevFixture.GetOption(385);
            if (message.StartsWith("Заполните")) SmevFixture.SetOption(385, null);
            try
            {
                var before = Count();
                // ThrowsAny is used because the test fixes only the message, not the exception
                // type.
                Assert.Equal(message, Assert.ThrowsAny<Exception>(() => agent.RosreqisterRequest(Rosreestr(action, owner, reason))).Message);
                // Every refusal happens before a question is recorded.
                Assert.Equal(before, Count());
            }
            finally
            {
                SmevFixture.SetOption(385, registration);
            }
        }
    }
}
