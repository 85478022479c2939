using System;
using System.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.SMEV;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery;
using Xunit;

namespace Tests
{
    /// <summary>The SQLite replacement: EF writes and reads, raw T-SQL through the DAOs, the adapter's rewrites.</summary>
    [Collection(SmevCollection.Name)]
    public class DatabaseTests
    {
        [Fact]
        public void SmevQuestionIsWrittenAndReadThroughTheDao()
        {
            using (var uow = new UnitOfWork(false))
            {
                var dao = new SMEVQuestionDAO(uow);
                var id = dao.CreateSmevQuestion("<q/>", "db-msg-1", "<r/>", "ФНС", "ЕГРЮЛ", null, billSupplierBillID: "bill-1");
                Assert.True(id > 0);
                using (var other = new UnitOfWork(false))
                {
                    var read = new SMEVQuestionDAO(other).GetById(id);
                    Assert.Equal("db-msg-1", read.SMEVIdentifire);
                    Assert.Equal("bill-1", read.GisGmpID);
                    Assert.False(read.IsGotResult);
                    Assert.Equal(DateTime.Today, read.QueryDate.Date);
                    Assert.Equal(id, new SMEVQuestionDAO(other).GetByIdentifier("db-msg-1").Id);
                }
            }
        }

        [Fact]
        public void RawSqlReadsTheViewAndCountsWithLikeAndBetween()
        {
            using (var uow = new UnitOfWork(false))
            {
                var dao = new SMEVQuestionDAO(uow);
                var id = dao.CreateSmevQuestion("<q/>", "db-msg-2", "<r/>", "ГИС ГМП Платежи", "поиск", null);
                var rows = dao.GetAll(null, DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1), false, null);
                Assert.Contains(rows, r => r.Id == id);
                Assert.DoesNotContain(dao.GetAll(null, DateTime.Today.AddDays(-3), DateTime.Today.AddDays(-2), false, null), r => r.Id == id);
                Assert.Equal(id, dao.GetByIdView(id).Id);
                Assert.Contains("db-msg-2", dao.GetAllGisGmpListIsNotGotResult());
            }
        }

        [Fact]
        public void LogStatisticsGroupByUrlAndType()
        {
            using (var uow = new UnitOfWork(false))
            {
                var dao = new SMEVLogDAO(uow);
                foreach (var day in new[] { -10, 0, 0 })
                    dao.Add(new SmevLog { Url = "http://localhost/stat", Type = "ФНС", DateQuery = DateTime.Now.AddDays(day) });
                uow.SaveChanges();
                var stat = dao.GetStatistic(DateTime.Today, DateTime.Today).Single(s => s.Url == "http://localhost/stat");
                Assert.Equal(2, stat.CountQuery);
                Assert.Equal("ФНС", stat.Type);
            }
        }

        [Fact]
        public void TSqlOfTheDaosRunsOnSqlite()
        {
            using (var uow = new UnitOfWork(false))
            {
                var dao = new SMEVQuestionDAO(uow);
                var id = dao.CreateSmevQuestion("<q/>", "db-msg-3", "<r/>", "ГИС ГМП Квитанции", "", SmevFixture.InspectorId);
                Assert.True(dao.GetCountQueryGisGmpRequest("ГИС ГМП Кв", SmevFixture.InspectorId, true) >= 1);
                Assert.Contains(dao.GetItemsWithInspectorate(null, DateTime.Today, null), r => r.Id == id);
                Assert.DoesNotContain(dao.GetItemsWithInspectorate(null, null, DateTime.Today.AddDays(-1)), r => r.Id == id);
                var page = new SMEVQuestionWebDao(uow).GetWithPaging(null, DateTime.Today, DateTime.Today, false, null, 1, 1, "Id DESC", " AND Id >= " + id, out var count);
                Assert.Equal(1, count);
                Assert.Equal(id, page.Single().Id);

                var sms = uow.DbSet<SmsMessage>().Add(new SmsMessage { Identifier = "sms-1", MessageDate = DateTime.Now, StatusDate = DateTime.Now });
                uow.SaveChanges();
                Assert.Contains(new SmsMessageViewDAO(uow).Get(null, null), r => r.Id == sms.Id);
                Assert.DoesNotContain(new SmsMessageViewDAO(uow).Get(DateTime.Today.AddDays(1), null), r => r.Id == sms.Id);
                var register = new SmsMessageViewNewDAO(uow);
                Assert.Contains(register.GetAll(new RegisterQueryParam { StartDate = DateTime.Today, EndDate = DateTime.Today }), r => r.Id == sms.Id);
                Assert.DoesNotContain(register.GetAll(new RegisterQueryParam { StartDate = DateTime.Today.AddDays(-2), EndDate = DateTime.Today.AddDays(-1) }), r => r.Id == sms.Id);
            }
        }

        [Fact]
        public void LatestQuestionPerPersonInThePeriod()
        {
            using (var uow = new UnitOfWork(false))
            {
                var dao = new SMEVQuestionDAO(uow);
                dao.CreateSmevQuestion("<q/>", "person-1", "<r/>", "ФНС", "", null, personId: 501);
                var last = dao.CreateSmevQuestion("<q/>", "person-2", "<r/>", "МВД", "", null, personId: 501);
                var persons = new PersonSmevViewDAO(uow);
                Assert.Equal(last, Assert.Single(persons.Get(null, DateTime.Today, DateTime.Today), r => r.Person_Id == 501).Id);
                Assert.DoesNotContain(persons.Get(null, DateTime.Today.AddDays(1), DateTime.Today.AddDays(2)), r => r.Person_Id == 501);
                var page = persons.GetWithPaging(null, DateTime.Today, DateTime.Today.AddDays(1), 1, 10, null, out var count, "Id DESC", " AND Person_Id = 501");
                Assert.Equal(1, count);
                Assert.Equal("МВД", page.Single().Type);
            }
        }

        [Theory]
        [InlineData("SELECT a WHERE b = ISNULL(@p0, b)", "SELECT a WHERE b = IFNULL(@p0, b)")]
        [InlineData("WHERE Type like @p0 + '%'", "WHERE Type like @p0 || '%'")]
        [InlineData("WHERE x IS NULL AND y + 1 > 2", "WHERE x IS NULL AND y + 1 > 2")]
        public void AdapterRewritesOnlyWhatSqliteReadsDifferently(string sql, string expected)
        {
            Assert.Equal(expected, Stubs.TSqlInterceptor.Rewrite(sql));
        }
    }
}
