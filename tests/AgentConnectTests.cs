/*
 * Checks the handshake SMEVAgent makes when it is built, which copies the service version,
 * certificate date and FSSP version into static Current, and the cases where building is refused.
 * NewLogin adds a NetMachine row for this machine with the given session id and clears the cached
 * version and certificate date, so the next agent handshakes again. Tests change the static values
 * of SMEVServiceStub and Current and call Restore in finally, because every test of the collection
 * reads them.
 */
using System;
using System.IO;
using System.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.SMEV;
using IS.GTNExpert.Platform.DAL.Common;
using Stubs;
using Xunit;

namespace Tests
{
    /// <summary>Job 1: connecting an agent to the SMEV service.</summary>
    [Collection(SmevCollection.Name)]
    public class AgentConnectTests
    {
        private readonly SmevFixture fixture;

        public AgentConnectTests(SmevFixture fixture) => this.fixture = fixture;

        /// <summary>Stores the login attempt of this machine with <paramref name="sessionId"/> and forgets the cached handshake.</summary>
        private static void NewLogin(Guid? sessionId)
        {
            using (var uow = new UnitOfWork(false))
            {
                uow.DbSet<NetMachine>().Add(new NetMachine { MachineName = Current.MachineName, NetNumber = Current.NetNumber, Inspector_Id = SmevFixture.InspectorId, SessionId = sessionId });
                uow.SaveChanges();
            }
            // With these two values null, the next agent built must handshake again. Otherwise it
            // would keep the values of an earlier test.
            Current.CertDate = null;
            Current.VersionSMEVService = null;
        }

        private static void Restore()
        {
            SMEVServiceStub.ServiceVersion = "2.15";
            Current.IsSupport = false;
            Current.VersionSMEVService = 2.15m;
            Current.CertDate = DateTime.Today.AddYears(1);
        }

        [Fact]
        public void HandshakeCachesVersionAndCertificateDateThenIsSkipped()
        {
            try
            {
                // The service returns strings: "2.17" becomes 2.17m, and "05.03.2030" is read as
                // day.month.year, giving 5 March 2030.
                NewLogin(Guid.NewGuid());
                SMEVServiceStub.ServiceVersion = "2.17";
                SMEVServiceStub.CertDate = "05.03.2030";
                new SMEVAgent();
                Assert.Equal(2.17m, Current.VersionSMEVService);
                Assert.Equal(new DateTime(2030, 3, 5), Current.CertDate);
                Assert.Equal(SMEVServiceStub.FSSPServiceVersion, Current.VersionFSSPService);

                SMEVServiceStub.ServiceVersion = "3.5";
                // The version is cached now, so this agent skips the handshake and the changed
                // "3.5" does not reach Current.
                new SMEVAgent(true);
                Assert.Equal(2.17m, Current.VersionSMEVService);

                // GetGisGmpInfo calls the service directly and sees "3.5". It passes no machine
                // id, so the service returns no session id.
                var info = new SMEVAgent().GetGisGmpInfo();
                Assert.Equal("3.5", info.ServiceVersion);
                Assert.Null(info.NetMachineSessionId);
            }
            finally { Restore(); }
        }

        [Fact]
        public void SessionOfAnotherDatabaseIsRefusedExceptForSupport()
        {
            try
            {
                // A login row with a null session makes an agent built with true and an inspector
                // id refuse. Built with false it is accepted and handshakes, which fills the
                // version 2.15.
                NewLogin(null);
                var error = Assert.Throws<ApplicationException>(() => new SMEVAgent(true, SmevFixture.InspectorId));
                Assert.Equal("SMEVService настроен на другую базу.", error.Message);
                new SMEVAgent(false, SmevFixture.InspectorId);
                Assert.Equal(2.15m, Current.VersionSMEVService);

                NewLogin(null);
                // The same null session is accepted for support when the agent is built from an
                // endpoint name and address.
                Current.IsSupport = true;
                new SMEVAgent("BasicHttpBinding_ISMEVService", Current.AddressSmevService);
                Assert.Equal(2.15m, Current.VersionSMEVService);
            }
            finally { Restore(); }
        }

        [Fact]
        public void MissingInspectorIsRefusedUnlessForTheLoginForm()
        {
            try
            {
                NewLogin(Guid.NewGuid());
                // A null inspector id throws a plain Exception, not an ApplicationException.
                Assert.Equal("Отстутствует идентификатор инспектора.", Assert.Throws<Exception>(() => new SMEVAgent(true, null)).Message);
                // For the login form the agent is built without an inspector and without a
                // handshake, so the version stays null until GetInfo fills it.
                new SMEVAgent(true, null, forLoginForm: true);
                Assert.Null(Current.VersionSMEVService);
                new SMEVAgent(true, null, true).GetInfo();
                Assert.Equal(2.15m, Current.VersionSMEVService);
            }
            finally { Restore(); }
        }

        [Fact]
        public void ServiceVersionBelowTheValidOneFailsTheCheck()
        {
            var agent = new SMEVAgent();
            try
            {
                // 1.9 is below the required version, so CheckServiceVersion fails. It returns an
                // error question whose text names 1.9. The comma is replaced because the number
                // may be formatted with a comma decimal separator.
                Current.VersionSMEVService = 1.9m;
                Assert.False(agent.CheckServiceVersion(out var question));
                Assert.Equal("Ошибка", question.ShortResultText);
                Assert.Contains("1.9", question.ResultText.Replace(',', '.'));
                // The agent's own GetGisGmpInfo applies the same check and throws, whereas the raw
                // client below calls the service unchecked.
                Assert.Throws<ApplicationException>(() => agent.GetGisGmpInfo());
                Current.VersionSMEVService = Current.ValidVersionSMEVService;
                Assert.True(agent.CheckServiceVersion(out question));
                Assert.NotNull(agent.GetSMEVServiceClient().GetGisGmpInfo().ServiceVersion);
            }
            finally { Restore(); }
        }

        [Fact]
        public void ThumbprintIsReadFromAppConfigXml()
        {
            // The thumbprint comes from the ClientThumbprint element of appConfig.xml in the
            // application data folder. When the file is missing it is null. The finally deletes
            // the file even if an assert fails.
            var file = AdministrationDAO.GetAppDataFolder() + "\\appConfig.xml";
            try
            {
                File.WriteAllText(file, "<Settings><ClientThumbprint>AB12CD</ClientThumbprint></Settings>");
                Assert.Equal("AB12CD", new SMEVAgent().Thumbprint);
                File.Delete(file);
                Assert.Null(new SMEVAgent().Thumbprint);
            }
            finally { File.Delete(file); }
        }
    }
}
