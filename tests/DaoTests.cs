/*
 * Tests the SMEV, GEPS, SMS and log DAOs over the shared database. Each test writes rows through
 * UnitOfWork.DbSet or a DAO, calls the DAO and checks the returned rows. Other tests leave rows
 * behind, so assertions are kept to rows this test owns. lastPerson hands out person ids,
 * NewInspector makes an inspector with no earlier rows, and Question creates a question with a
 * known identifier, age and answered flag. Options are changed through SmevFixture and restored.
 * Several tests delete the rows they added in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Core.Data.Consts.Sms;
using IS.GTNExpert.Core.Data.Consts.SMEV;
using IS.GTNExpert.Core.Data.Infrastructure.ParamQuery.Smev;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.SMEV;
using IS.GTNExpert.DAL.SMEV.GEPS.Interface;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.GTNExpert.Platform.DAL.Common;
using Xunit;

namespace Tests
{
    /// <summary>Jobs 20 (the DAO part) and 29-36: the DAOs over the database, rows written through the context and DAOs.</summary>
    [Collection(SmevCollection.Name)]
    public class DaoTests
    {
        /// <summary>
        /// Incremented before each use, so each test gets person ids that no earlier test of the
        /// class used. No PersonView row is created for these ids.
        /// </summary>
        static long lastPerson = 930000;
        static long Inspectorate => Current.Inspectorate_Id;

        public DaoTests(SmevFixture fixture) { }

        [Fact]
        public void AsurNumberIsNextOfTheYearInOption330AndRestartsInANewYear()
        {
            // Option 330 holds "year-number". It is set to "2024-41" here and restored in finally.
            var saved = SmevFixture.GetOption(330);
            SmevFixture.SetOption(330, "2024-41");
            try
            {
                using (var uow = new UnitOfWork(false))
                {
                    var dao = new SMEVQuestionDAO(uow);
                    // For the same year the number goes up by one and is written back: 41 gives 42
                    // and "2024-42". For another year it restarts at 1 and "2025-1".
                    Assert.Equal(42, dao.GetNextAsurNumber(2024));
                    Assert.Equal("2024-42", SmevFixture.GetOption(330));
                    Assert.Equal(1, dao.GetNextAsurNumber(2025));
                    Assert.Equal("2025-1", SmevFixture.GetOption(330));
                }
                // A number part that is not a number throws "Ошибка при получении номера АСУР!"
                // and leaves the option unchanged.
                SmevFixture.SetOption(330, "2025-x");
                using (var uow = new UnitOfWork(false))
                    Assert.Equal("Ошибка при получении номера АСУР!", Assert.Throws<ApplicationException>(() => new SMEVQuestionDAO(uow).GetNextAsurNumber(2025)).Message);
                Assert.Equal("2025-x", SmevFixture.GetOption(330));
                // A value without the "-" separator is not parsed.
                Assert.False(new AsurNumber().Parse("2025"));
            }
            finally
            {
                SmevFixture.SetOption(330, saved);
            }
        }

        [Fact]
        public void QuestionIsCreatedFoundCountedMarkedShownAndListed()
        {
            using (var uow = new UnitOfWork(false))
            {
                var dao = new SMEVQuestionDAO(uow);
                // A new inspector has no earlier questions, so counts by inspector see only these
                // two.
                long inspector = NewInspector(uow), person = ++lastPerson;
                // Both questions are answered. Only the first has a person.
                var id = Question(uow, "Росреестр", inspector, person, answered: true);
                Question(uow, "Росреестр", inspector, null, answered: true);
                Assert.Equal(id, dao.GetByIdentifier("msg-" + id).Id);
                Assert.Equal(id, dao.GetLastOnType(SMEVQuestionTypeEnum.Rosreestr, null, person, null, null, false, false).Id);
                // Only the question with a person is counted and returned as not shown. The one
                // without a person is not.
                Assert.Equal(1, dao.GetCountNotShowed(inspector));
                Assert.Equal(id, dao.GetNotShowedResponse(inspector).Single().Id);
                // After SetShowed the count drops to 0. GetAll below shows that both questions are
                // marked shown, including the one without a person.
                dao.SetShowed(inspector);
                Assert.Equal(0, dao.GetCountNotShowed(inspector));
                // The period runs from today to tomorrow, and each row carries inspectorate code
                // 1.
                var rows = dao.GetAll(Inspectorate, DateTime.Today, DateTime.Today.AddDays(1), true, inspector);
                Assert.Equal(2, rows.Count);
                Assert.All(rows, r => Assert.True(r.IsShowed && r.CodeInspectorate == 1));
                Assert.Empty(dao.GetAll(Inspectorate, DateTime.Today, DateTime.Today.AddDays(1), true, NewInspector(uow)));
            }
        }

        /// <summary>
        /// Each row names a question type, an optional entity flag, and an option id and value set
        /// before the lookup (0 sets none). It also gives the type name the lookup must match. For
        /// example, ЕГРЮЛ_ЕГРИП_Full with flag true and option 161 = "1" gives "ФНС/ЕГРЮЛ (СМЭВ3)",
        /// while flag false with "0" gives "ФНС/ЕГРИППолные".
        /// </summary>
        [Theory]
        [InlineData(SMEVQuestionTypeEnum.ЕГРЮЛ_ЕГРИП, true, 0, null, "ФНС/ЕГРЮЛ")]
        [InlineData(SMEVQuestionTypeEnum.ЕГРЮЛ_ЕГРИП, false, 0, null, "ФНС/ЕГРИП")]
        [InlineData(SMEVQuestionTypeEnum.ЕГРЮЛ_ЕГРИП_Full, true, 161, "1", "ФНС/ЕГРЮЛ (СМЭВ3)")]
        [InlineData(SMEVQuestionTypeEnum.ЕГРЮЛ_ЕГРИП_Full, false, 161, "0", "ФНС/ЕГРИППолные")]
        [InlineData(SMEVQuestionTypeEnum.General_Prosecutor, null, 162, "1", "МВД (СМЭВ3)")]
        [InlineData(SMEVQuestionTypeEnum.General_Prosecutor, null, 162, "0", "МВД")]
        [InlineData(SMEVQuestionTypeEnum.Certification, null, 163, "1", "РОСАККРЕДИТАЦИЯ/Сертификат (СМЭВ3)")]
        [InlineData(SMEVQuestionTypeEnum.Declaration, null, 163, "0", "РОСАККРЕДИТАЦИЯ/Декларация")]
        [InlineData(SMEVQuestionTypeEnum.Roszmk, null, 164, "1", "РОСОБРНАДЗОР (СМЭВ3)")]
        [InlineData(SMEVQuestionTypeEnum.Gismgp, null, 70, "1", "ГИС ГМП ШАФЛ")]
        [InlineData(SMEVQuestionTypeEnum.Gismgp, null, 221, "3.1", "ГИС ГМП Платежи")]
        [InlineData(SMEVQuestionTypeEnum.Gismgp, null, 221, "", "ГИС ГМП")]
        [InlineData(SMEVQuestionTypeEnum.UCIPDepartmentSMEV3, null, 0, null, "Подразделения/Снятие (СМЭВ3)")]
        public void LastQuestionOfATypeIsLookedUpUnderTheNameTheOptionsChoose(SMEVQuestionTypeEnum type, bool? isUL, long option, string value, string name)
        {
            SmevFixture.WithOptions(() =>
            {
                using (var uow = new UnitOfWork(false))
                {
                    long person = ++lastPerson;
                    // One question is dated a day back and one is dated now, both under the
                    // expected name. The lookup must return the newer one. ?.Id turns a missed
                    // lookup into a failed comparison instead of an exception.
                    Question(uow, name, SmevFixture.InspectorId, person, daysAgo: 1);
                    var latest = Question(uow, name, SmevFixture.InspectorId, person);
                    Assert.Equal(latest, new SMEVQuestionDAO(uow).GetLastOnType(type, isUL, person, null, null, false, false)?.Id);
                }
            }, option != 0 ? new object[] { option, value } : new object[0]);
        }

        [Fact]
        public void LastQuestionIsKeyedByEpguIdThenOperationThenPersonAndFailsAsResultText()
        {
            using (var uow = new UnitOfWork(false))
            {
                var dao = new SMEVQuestionDAO(uow);
                long person = ++lastPerson;
                var id = Question(uow, "Росреестр", SmevFixture.InspectorId, person);
                var question = dao.GetById(id);
                // The portal id and operation id are set after creation so the two lookups below
                // can match on them.
                question.PguId = "epgu-" + id;
                question.Operation_Id = id;
                uow.SaveChanges();
                // With the portal-id flag true, the portal id alone finds the question, even with
                // a null person and operation -1.
                Assert.Equal(id, dao.GetLastOnType(SMEVQuestionTypeEnum.Rosreestr, null, null, -1, "epgu-" + id, true, true).Id);
                // The person -1 matches nothing, yet the operation id finds the question when the
                // last flag is true. With that flag false the same lookup returns null.
                Assert.Equal(id, dao.GetLastOnType(SMEVQuestionTypeEnum.Rosreestr, null, -1, id, null, false, true).Id);
                Assert.Null(dao.GetLastOnType(SMEVQuestionTypeEnum.Rosreestr, null, -1, id, null, false, false));

                // An unknown type value returns a question carrying "Неизвестный тип запроса."
                // rather than throwing.
                var unknown = dao.GetLastOnType((SMEVQuestionTypeEnum)99, null, person, null, null, false, false);
                Assert.Equal("Неизвестный тип запроса.", unknown.ResultText);
                // For ЕГРЮЛ_ЕГРИП with a null entity flag the lookup returns an error result text
                // instead of throwing.
                Assert.StartsWith("Ошибка при получение ответа на запрос.", dao.GetLastOnType(SMEVQuestionTypeEnum.ЕГРЮЛ_ЕГРИП, null, person, null, null, false, false).ResultText);
            }
            SmevFixture.WithOptions(() =>
            {
                using (var uow = new UnitOfWork(false))
                    Assert.Contains("Не задана опция региона 70.", new SMEVQuestionDAO(uow).GetLastOnType(SMEVQuestionTypeEnum.Rosreestr, null, lastPerson, null, null, false, false).ResultText);
            }, 70L, null);
        }

        [Fact]
        public void PendingGisGmpRequestsAreCountedByTypePrefixTodayOrAllAndDeletedByType()
        {
            using (var uow = new UnitOfWork(false))
            {
                var dao = new SMEVQuestionWebDao(uow);
                // A new inspector keeps these counts free of other tests' rows.
                long inspector = NewInspector(uow);
                Question(uow, "ГИС ГМП Платежи", inspector, null);
                Question(uow, "ГИС ГМП Платежи", inspector, null, daysAgo: 2);
                Question(uow, "ГИС ГМП Платежи", inspector, null, answered: true);
                Question(uow, "ГИС ГМП Квитанции (тест)", inspector, null);
                Question(uow, "ФНС/ЕГРЮЛ", inspector, null);
                // Type names are matched by prefix and answered rows are left out. "ГИС ГМП"
                // counts 3: the two waiting Платежи rows and the Квитанции (тест) row. The ФНС row
                // is not counted.
                Assert.Equal(3, dao.GetCountQueryGisGmpRequest("ГИС ГМП", inspector));
                Assert.Equal(2, dao.GetCountQueryGisGmpRequest("ГИС ГМП Платежи", inspector));
                // With today-only set, the Платежи row dated two days back drops out, leaving 1.
                Assert.Equal(1, dao.GetCountQueryGisGmpRequest("ГИС ГМП Платежи", inspector, true));
                // A null type counts all 4 unanswered questions of the inspector, whatever their
                // name.
                Assert.Equal(4, dao.GetCountQueryGisGmpRequest(null, inspector));
                Assert.Equal("Количество запросов в обработке. Платежи: 2", dao.GISGMPPaymentQueryForInspector(inspector));
                // An inspector with no waiting payment questions gets the "none" wording instead
                // of a number.
                Assert.Equal("Количество запросов в обработке. Платежи: необработанных запросов нет", dao.GISGMPPaymentQueryForInspector(NewInspector(uow)));
                // The delete removes the Квитанции (тест) row, so the prefix count drops from 3 to
                // 2.
                dao.DeleteAutoGisGmpRequest("ГИС ГМП Квитанции (тест)", false);
                Assert.Equal(2, dao.GetCountQueryGisGmpRequest("ГИС ГМП", inspector));

                var waiting = Question(uow, "ГИС ГМП Платежи(Авто)", inspector, null);
                var answered = Question(uow, "ГИС ГМП Квитанции(Авто)", inspector, null, answered: true);
                // The unanswered list must include the waiting automatic question and leave out
                // the answered one.
                var unanswered = new SMEVQuestionDAO(uow).GetListIsNotGotResult().Select(q => q.Id).ToList();
                Assert.Contains(waiting, unanswered);
                Assert.DoesNotContain(answered, unanswered);
            }
        }

        [Fact]
        public void WebRegisterOfQuestionsIsCountedAndPaged()
        {
            using (var uow = new UnitOfWork(false))
            {
                var dao = new SMEVQuestionWebDao(uow);
                long inspector = NewInspector(uow), person = ++lastPerson;
                var ids = new[] { "ФНС/ЕГРЮЛ", "ФНС/ЕГРИП", "МВД" }.Select(t => Question(uow, t, inspector, person)).ToArray();
                // The search value is lower case "фнс" and still matches the two "ФНС/..." types.
                var search = new Dictionary<string, SearchItem> { ["Type"] = new SearchItem { Value = "фнс" } };
                // Filtered to this person and the search, 2 rows remain. With page 0 of size 1
                // sorted by Type DESC, "ФНС/ЕГРЮЛ" comes first, because Ю sorts after И.
                var byPerson = dao.GetWithPaging(person, 0, 1, "Type DESC", out int count, "Id", search, null);
                Assert.Equal(2, count);
                Assert.Equal(ids[0], byPerson.Single().Id);

                // This inspector has 3 rows. The second page of size 2 sorted by Id holds only the
                // third.
                var page = dao.GetWithPaging(Inspectorate, DateTime.Today, DateTime.Today, true, inspector, 2, 2, "Id", null, out count);
                Assert.Equal(3, count);
                Assert.Equal(ids[2], page.Single().Id);
                // The extra SQL condition is appended to the query and removes one of the three
                // rows, leaving a count of 2.
                dao.GetWithPaging(null, DateTime.Today, DateTime.Today, true, inspector, 1, 10, null, " AND Id <> " + ids[1], out count);
                Assert.Equal(2, count);
                // With no inspectorate or inspector filter and page size 0, the result still holds
                // all three of this test's questions.
                var all = dao.GetWithPaging(null, DateTime.Today, DateTime.Today, false, null, 1, 0, "QueryDate DESC", null, out count);
                Assert.Subset(new HashSet<long>(all.Select(r => r.Id)), new HashSet<long>(ids));
            }
        }

        [Fact]
        public void LogIsCountedByUrlAndTypeCleanedOfOutdatedRowsAndReadByPeriod()
        {
            using (var uow = new UnitOfWork(false))
            {
                var log = new SMEVLogDAO(uow);
                ISMEVLogDAO dao = log;
                const string url = "http://localhost/dao-log";
                // Three rows are dated now at one URL. 105 rows are about 400 days old, and one
                // row has no date.
                foreach (var type in new[] { "ФНС", "ФНС", "МВД" })
                    log.Add(new SmevLog { Url = url, Type = type, DateQuery = DateTime.Now });
                var old = DateTime.Now.AddDays(-400);
                for (var i = 0; i < 105; i++)
                    log.Add(new SmevLog { Url = "old", Type = "ФНС", DateQuery = old.AddMinutes(i) });
                log.Add(new SmevLog { Url = "old", Type = "без даты" });
                uow.SaveChanges();

                // Statistics are grouped by URL and type with their counts. Ordering by type makes
                // the comparison stable: МВД 1 and ФНС 2.
                var stat = dao.GetStatistic(DateTime.Today, DateTime.Today).Where(s => s.Url == url).OrderBy(s => s.Type).ToList();
                Assert.Equal(new[] { "МВД:1", "ФНС:2" }, stat.Select(s => s.Type + ":" + s.CountQuery));
                // A window of an hour or two around the old rows returns all 105.
                Assert.Equal(105, dao.GetByPeriod(old.AddMinutes(-1), old.AddHours(2)).Count);
                // An open period never returns a row without a date.
                Assert.DoesNotContain(dao.GetByPeriod(null, null), l => l.DateQuery == null);
                var before = dao.GetCount();
                // Deleting rows older than 365 days removes at least the 105 old rows, and
                // possibly old rows of other tests too. The returned number must match the drop in
                // GetCount.
                var deleted = dao.DeleteOutdatedEntities(365);
                Assert.True(deleted >= 105);
                Assert.Equal(before - deleted, dao.GetCount());
                Assert.Empty(dao.GetByPeriod(null, DateTime.Now.AddDays(-365)));
                Assert.Equal(3, dao.GetByPeriod(DateTime.Today, null).Count(l => l.Url == url));
            }
        }

        [Fact]
        public void GepsMessagesAreFoundTemplatesByMnemonicAndParamsByTemplate()
        {
            using (var uow = new UnitOfWork(false))
            {
                // Two templates are created. The parameters added below give "dao-template" two
                // and "dao-other" one, so GetParams must return 2.
                var template = new GEPSTemplateDAO(uow).Add(new GEPSTemplate { Mnemonic = "dao-template" });
                var other = new GEPSTemplateDAO(uow).Add(new GEPSTemplate { Mnemonic = "dao-other" });
                var sms = uow.DbSet<SmsMessage>().Add(new SmsMessage { Status = SmsStatusConsts.QUEUED, MessageDate = DateTime.Now });
                uow.SaveChanges();
                foreach (var id in new[] { template.Id, template.Id, other.Id })
                    new GEPSTemplateParamDAO(uow).Add(new GEPSTemplateParam { GEPSTemplate_Id = id });
                var questionId = Question(uow, "ГЭПС", SmevFixture.InspectorId, null);
                var messages = new GEPSMessageDAO(uow);
                // The message links a template, the question, the SMS and a key, so each lookup
                // below reaches it by a different field.
                var message = messages.Add(new GEPSMessage { GEPSTemplate_Id = template.Id, GEPSAdapterType_Id = (long)GEPSAdapterTypeEnum.GEPS, ObjectKey = "dao-key",
                    SMEVQuestion_Id = questionId, SmsMessage_Id = sms.Id, Params = "<p/>", Person_Id = ++lastPerson, MessageDate = DateTime.Now });
                uow.SaveChanges();

                Assert.Equal(template.Id, new GEPSTemplateDAO(uow).GetByMnemonic("dao-template").Id);
                Assert.Equal(2, ((IGEPSTemplateParamDAO)new GEPSTemplateParamDAO(uow)).GetParams(template.Id).Count);
                // The message is found through its question's identifier, "msg-" + question id,
                // which Question sets.
                Assert.Equal(message.Id, messages.GetByIdentifier("msg-" + questionId).Id);
                Assert.Equal(message.Id, messages.GetMessage(template.Id, GEPSAdapterTypeEnum.GEPS, "dao-key").Id);
                // The same template and key under the Sms adapter type find nothing.
                Assert.Null(messages.GetMessage(template.Id, GEPSAdapterTypeEnum.Sms, "dao-key"));
                Assert.Equal(message.Id, messages.GetBySmsId(sms.Id).Id);
                // ClearFields empties the template, question, key, parameters, date and person,
                // but keeps the SMS link.
                var cleared = messages.ClearFields(message);
                Assert.True(cleared.Params == null && cleared.ObjectKey == null && cleared.SMEVQuestion_Id == null && cleared.GEPSTemplate_Id == null
                            && cleared.MessageDate == null && cleared.Person_Id == null);
                Assert.Equal(sms.Id, cleared.SmsMessage_Id);
                messages.Delete(message.Id);
                uow.SaveChanges();
            }
        }

        [Fact]
        public void MessageLimitsHoldGloballyPerPersonAndNeedTheSmsOptions()
        {
            var saved = new[] { SmevFixture.GetOption(340), SmevFixture.GetOption(341) };
            using (var uow = new UnitOfWork(false))
            {
                long person = ++lastPerson;
                // For each day offset (0, 0, -1) one GEPS and one SMS message is added. The person
                // therefore has two of each today and one of each yesterday.
                var added = new[] { 0, 0, -1 }.SelectMany(day => new[] { GEPSAdapterTypeEnum.GEPS, GEPSAdapterTypeEnum.Sms }.Select(type => uow.DbSet<GEPSMessage>().Add(new GEPSMessage
                    { GEPSAdapterType_Id = (long)type, Person_Id = person, MessageDate = DateTime.Now.AddDays(day) }))).ToList();
                uow.SaveChanges();
                try
                {
                    var dao = new GEPSMessageDAO(uow);
                    var midnight = DateTime.Today;
                    // Today's counts cover all persons, because other rows may exist. The limits
                    // below are set relative to them.
                    int smsToday = uow.DbSet<GEPSMessage>().Count(m => m.GEPSAdapterType_Id == (long)GEPSAdapterTypeEnum.Sms && m.MessageDate >= midnight), gepsToday = uow.DbSet<GEPSMessage>()
                        .Count(m => m.GEPSAdapterType_Id == (long)GEPSAdapterTypeEnum.GEPS && m.MessageDate >= midnight);
                    // A global limit equal to today's GEPS count is already reached, so
                    // GlobalLimit is returned and the limit reported is that count.
                    Assert.Equal(GEPSLimitCheckResultEnum.GlobalLimit, dao.CheckSmevMessageLimit(person, GEPSAdapterTypeEnum.GEPS, gepsToday, 10, out int limit));
                    Assert.Equal(gepsToday, limit);
                    // With the global limit one higher, the person's two GEPS messages today reach
                    // a per-person limit of 2. With a limit of 3, NoLimit is returned and 0 is
                    // reported.
                    Assert.Equal(GEPSLimitCheckResultEnum.PersonLimit, dao.CheckSmevMessageLimit(person, GEPSAdapterTypeEnum.GEPS, gepsToday + 1, 2, out limit));
                    Assert.Equal(2, limit);
                    Assert.Equal(GEPSLimitCheckResultEnum.NoLimit, dao.CheckSmevMessageLimit(person, GEPSAdapterTypeEnum.GEPS, gepsToday + 1, 3, out limit));
                    Assert.Equal(0, limit);

                    // A fresh unit of work per check, as callers make it (a context keeps the options it has read).
                    GEPSLimitCheckResultEnum Sms(out int l) { using (var other = new UnitOfWork(false)) return new GEPSMessageDAO(other).CheckSmsMessageLimit(person, out l); }
                    // Option 340 acts as the global daily SMS limit and option 341 as the
                    // per-person limit. They are run through the same three cases as the GEPS
                    // limits above.
                    SmevFixture.SetOption(340, smsToday.ToString());
                    SmevFixture.SetOption(341, "2");
                    Assert.Equal(GEPSLimitCheckResultEnum.GlobalLimit, Sms(out limit));
                    Assert.Equal(smsToday, limit);
                    SmevFixture.SetOption(340, (smsToday + 1).ToString());
                    Assert.Equal(GEPSLimitCheckResultEnum.PersonLimit, Sms(out limit));
                    SmevFixture.SetOption(341, "3");
                    Assert.Equal(GEPSLimitCheckResultEnum.NoLimit, Sms(out limit));
                    // A per-person limit of 0 is refused with its own message.
                    SmevFixture.SetOption(341, "0");
                    Assert.Equal("Не задан лимит сообщений СМС в день по лицу!", Assert.Throws<ApplicationException>(() => Sms(out _)).Message);
                    // With 340 empty while 341 is still 0, the global message is raised, so the
                    // global option is checked first.
                    SmevFixture.SetOption(340, "");
                    Assert.Equal("Не задан лимит сообщений СМС в день!", Assert.Throws<ApplicationException>(() => Sms(out _)).Message);
                }
                finally
                {
                    // The six messages are removed before the options are restored.
                    uow.DbSet<GEPSMessage>().RemoveRange(added);
                    uow.SaveChanges();
                    SmevFixture.SetOption(340, saved[0]);
                    SmevFixture.SetOption(341, saved[1]);
                }
            }
        }

        [Fact]
        public void GepsAndSmsRegistersReadTheirViewsByPeriod()
        {
            using (var uow = new UnitOfWork(false))
            {
                var old = DateTime.Now.AddDays(-10);
                // Each register gets one row ten days old and one row from now. Both GEPS rows
                // have StatusDate now.
                var geps = new[] { old, DateTime.Now }.Select(d => uow.DbSet<GEPSMessage>().Add(new GEPSMessage { MessageDate = d, StatusDate = DateTime.Now })).ToArray();
                var sms = new[] { old, DateTime.Now }.Select(d => uow.DbSet<SmsMessage>().Add(new SmsMessage { Status = SmsStatusConsts.DELIVERED, MessageDate = d, StatusDate = d })).ToArray();
                uow.SaveChanges();

                // A period from the old time to the old time lists the old GEPS message and not
                // today's.
                var desktop = new GEPSMessageViewDAO(uow).GetRegister(old, old).Select(v => v.Id).ToList();
                Assert.Contains(geps[0].Id, desktop);
                Assert.DoesNotContain(geps[1].Id, desktop);
                // the members the register DAOs inherit read the views through the model
                Assert.Equal(old, new GEPSMessageViewDAO(uow).GetById(geps[0].Id).MessageDate);
                var web = new GEPSMessageWebDAO(uow).GetAll(new RegisterQueryParam { StartDate = DateTime.Today, EndDate = DateTime.Today }).Select(v => v.Id).ToList();
                // Both GEPS messages appear in today's web register, including the one whose
                // MessageDate is ten days back.
                Assert.Subset(new HashSet<long>(web), new HashSet<long>(geps.Select(g => g.Id)));

                var register = new SmsMessageViewDAO(uow);
                // From the old date with no end, both SMS rows come back, oldest first.
                Assert.Equal(new[] { sms[0].Id, sms[1].Id }, register.Get(old, null).Select(v => v.Id).Where(id => id == sms[0].Id || id == sms[1].Id));
                var untilYesterday = register.Get(null, DateTime.Today.AddDays(-1)).Select(v => v.Id).ToList();
                Assert.Contains(sms[0].Id, untilYesterday);
                Assert.DoesNotContain(sms[1].Id, untilYesterday);
                // The SMS register refuses Delete with NotSupportedException, but it still reads a
                // row by id.
                Assert.Throws<NotSupportedException>(() => register.Delete(sms[0].Id));
                Assert.Equal(old, register.GetById(sms[0].Id).MessageDate);
                // An end date alone (the old time) keeps the old SMS and leaves out today's.
                var webSms = new SmsMessageViewNewDAO(uow).GetAll(new RegisterQueryParam { EndDate = old }).Select(v => v.Id).ToList();
                Assert.Contains(sms[0].Id, webSms);
                Assert.DoesNotContain(sms[1].Id, webSms);
                uow.DbSet<GEPSMessage>().RemoveRange(geps);
                uow.SaveChanges();
            }
        }

        [Fact]
        public void PersonsLatestQuestionOfThePeriodIsListedPlainAndPaged()
        {
            using (var uow = new UnitOfWork(false))
            {
                long first = ++lastPerson, second = ++lastPerson;
                // The first person has a question five days old and an answered one today. The
                // second person has one question today.
                var older = Question(uow, "ФНС/ЕГРЮЛ", SmevFixture.InspectorId, first, daysAgo: 5);
                var latest = Question(uow, "МВД", SmevFixture.InspectorId, first, answered: true);
                var secondId = Question(uow, "МВД", SmevFixture.InspectorId, second);
                var dao = new PersonSmevViewDAO(uow);

                // For today each person appears once, with the latest question of the period. The
                // five-day-old one falls outside it.
                var rows = dao.Get(Inspectorate, DateTime.Today, DateTime.Today).Where(r => r.Person_Id == first || r.Person_Id == second).ToList();
                Assert.Equal(new[] { latest, secondId }, rows.Select(r => r.Id).OrderBy(id => id));
                Assert.True(rows[0].CodeInspectorate == 1 && rows[0].MaxResponseDate.HasValue);
                // A null inspectorate searches all inspectorates. The period five to four days ago
                // finds the older question.
                Assert.Equal(older, dao.Get(null, DateTime.Today.AddDays(-5), DateTime.Today.AddDays(-4)).Single(r => r.Person_Id == first).Id);
                Assert.DoesNotContain(dao.Get(Inspectorate + 1000, DateTime.Today, DateTime.Today), r => r.Person_Id == first);

                // Page 2 of size 1, sorted by Person_Id and filtered to the two persons, holds the
                // second person's row, while the count is 2.
                var page = dao.GetWithPaging(Inspectorate, DateTime.Today, DateTime.Today, 2, 1, null, out int count, "Person_Id",
                                             " AND Person_Id IN (" + first + "," + second + ")");
                Assert.Equal(2, count);
                Assert.Equal(secondId, page.Single().Id);
            }
        }

        [Fact]
        public void QueryIsReadWithItsCarsAndCarsOnlyWithTheQueryId()
        {
            long queryId;
            using (var uow = new UnitOfWork(false))
            {
                // The first query gets two cars and the second gets one, so a count of 2 proves
                // the cars of the first query are read.
                var queries = new[] { 2, 1 }.Select(n => new QueryCarByOwnerDAO(uow).Add(new QueryCarByOwner
                    { QueryCarByOwnerCar = Enumerable.Range(0, n).Select(i => new QueryCarByOwnerCar()).ToList() })).ToList();
                uow.SaveChanges();
                queryId = queries[0].Id;
            }
            // A new unit of work loads the query and its cars from the database, not from objects
            // already tracked.
            using (var uow = new UnitOfWork(false))
            {
                Assert.Equal(2, new QueryCarByOwnerDAO(uow).GetById(queryId).QueryCarByOwnerCar.Count);
                var cars = new QueryCarByOwnerCarDAO(uow);
                Assert.Equal(2, cars.GetAll(new QueryCarByOwnerCarQueryParam { QueryCarByOwner_Id = queryId }).Count);
                // Parameters of the wrong type, or without a query id, throw a plain Exception
                // with their own messages.
                Assert.Equal("Параметры не является QueryCarByOwnerCarQueryParam.", Assert.Throws<Exception>(() => cars.GetAll(new RegisterQueryParam())).Message);
                Assert.Equal("В параметрах отсутствует идентификатор запроса", Assert.Throws<Exception>(() => cars.GetAll(new QueryCarByOwnerCarQueryParam())).Message);
            }
        }

        [Fact]
        public void SmsStatusIsAskedForWaitingMessagesWithAnIdentifierOldestFirstCapped()
        {
            using (var uow = new UnitOfWork(false))
            {
                var start = DateTime.Today.AddDays(-30);
                // Rows are placed hours after a start 30 days back: "old" one hour before it, then
                // a, e, null, b, c and d.
                var rows = new[] { (-1, SmsStatusConsts.SENT, "old"), (1, SmsStatusConsts.QUEUED, "a"), (2, SmsStatusConsts.DELIVERED, "e"),
                                   (3, SmsStatusConsts.SENT, null), (4, SmsStatusConsts.DIRECTED, "b"), (5, SmsStatusConsts.SENT, "c"), (6, SmsStatusConsts.SENT, "d") }
                    .Select(r => uow.DbSet<SmsMessage>().Add(new SmsMessage { MessageDate = start.AddHours(r.Item1), Status = r.Item2, Identifier = r.Item3 == null ? null : "dao-sms-" + r.Item3 })).ToList();
                uow.SaveChanges();
                try
                {
                    // Only waiting statuses (QUEUED, DIRECTED, SENT) with an identifier inside the
                    // 30-day window are picked, oldest first, capped at 3. The "old", DELIVERED
                    // and null-identifier rows drop out, and d is cut by the cap, leaving a, b and
                    // c.
                    Assert.Equal(new[] { "dao-sms-a", "dao-sms-b", "dao-sms-c" }, new SmsMessageDAO(uow).GetMessagesForStatusRequest(30, 3).Select(m => m.Identifier));
                }
                finally
                {
                    uow.DbSet<SmsMessage>().RemoveRange(rows);
                    uow.SaveChanges();
                }
            }
        }

        /// <summary>
        /// A new inspector of the current inspectorate starts with no questions, so counts and
        /// lists by inspector see only the rows the test adds.
        /// </summary>
        static long NewInspector(UnitOfWork uow)
        {
            var inspector = uow.DbSet<Inspector>().Add(new Inspector { Inspectorate_Id = Inspectorate });
            uow.SaveChanges();
            return inspector.Id;
        }

        /// <summary>A question made by CreateSmevQuestion, with identifier "msg-" + its id.</summary>
        static long Question(UnitOfWork uow, string type, long inspector, long? person, int daysAgo = 0, bool answered = false)
        {
            var dao = new SMEVQuestionDAO(uow);
            // The question is created without an identifier. Its query XML is "<q/>" and its
            // result XML is "<r/>".
            var id = dao.CreateSmevQuestion("<q/>", null, "<r/>", type, "запрос", inspector, personId: person);
            var question = dao.GetById(id);
            // The identifier can be derived from the id only after creation, because the database
            // assigns the id.
            question.SMEVIdentifire = "msg-" + id;
            // The creation time is moved back by daysAgo days, so 1 dates the question a day
            // earlier.
            question.QueryDate = question.QueryDate.AddDays(-daysAgo);
            question.IsGotResult = answered;
            uow.SaveChanges();
            return id;
        }
    }
}
