using System;
using System.Linq;
using System.ServiceModel;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;
using Stubs;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A fresh database from the schema with one inspectorate, one inspector and the region options the code reads,
    /// the SMEV service's stand-in on a free loopback port, and Current set as the desktop program sets it.
    /// </summary>
    public class SmevFixture : IDisposable
    {
        public const long InspectorId = 1;
        public string DatabasePath { get; } = SQLiteDatabase.CreateFromConfig();
        public ServiceHost Host { get; }
        public int Port { get; }

        public SmevFixture()
        {
            Port = FreePort();
            Host = SMEVServiceStub.Start(Port);
            var inspectorate = new Inspectorate { Code = 1, Name = "Инспекция", LongPrintName = "Инспекция Гостехнадзора", INN = "2460000000", KPP = "246001001", OGRN = "1022400000000", PhoneNumber = "+73912000000", Email = "gtn@example.org", TerritoryFSSPCode = "24001" };
            using (var uow = new UnitOfWork(false))
            {
                uow.DbSet<Inspectorate>().Add(inspectorate);
                uow.SaveChanges();
                uow.DbSet<Inspector>().Add(new Inspector { Inspectorate_Id = inspectorate.Id });
                uow.SaveChanges();
            }
            foreach (var option in new[] { 70L, 119, 161, 162, 163, 164, 222 }) SetOption(option, "0");
            SetOption(68, SMEVServiceStub.Address(Port));
            SetOption(221, "2");
            SetOption(223, "365");
            SetOption(385, "01.02.2010");
            Current.AddressSmevService = SMEVServiceStub.Address(Port);
            Current.Inspector_Id = InspectorId;
            Current.Inspectorate = inspectorate;
            Current.Inspectorate_Id = inspectorate.Id;
            Current.RegionCode = 77;
            Current.MachineName = Environment.MachineName;
            Current.NetNumber = "1";
            Current.ValidVersionSMEVService = 2.0m;
            Current.VersionSMEVService = 2.15m;
            Current.CertDate = DateTime.Today.AddYears(1);
        }

        /// <summary>A loopback port that nothing listens on.</summary>
        public static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Runs <paramref name="action"/> with region options set (pairs of id, value), then puts them back.</summary>
        public static void WithOptions(Action action, params object[] options)
        {
            var ids = options.Where((o, i) => i % 2 == 0).Cast<long>().ToList();
            var old = ids.Select(GetOption).ToList();
            for (var i = 0; i < ids.Count; i++) SetOption(ids[i], (string)options[2 * i + 1]);
            try { action(); }
            finally { for (var i = 0; i < ids.Count; i++) SetOption(ids[i], old[i]); }
        }

        /// <summary>Sets region option <paramref name="id"/> (null removes it).</summary>
        public static void SetOption(long id, string value)
        {
            using (var uow = new UnitOfWork(false))
            {
                var set = uow.DbSet<RegionOption>();
                var option = set.SingleOrDefault(o => o.Id == id);
                if (option == null && value != null) set.Add(new RegionOption { Id = id, ValueData = value });
                else if (option != null && value == null) set.Remove(option);
                else if (option != null) option.ValueData = value;
                uow.SaveChanges();
            }
        }

        public static string GetOption(long id)
        {
            using (var uow = new UnitOfWork(false))
                return uow.DbSet<RegionOption>().Where(o => o.Id == id).Select(o => o.ValueData).SingleOrDefault();
        }

        public void Dispose() => Host.Close();
    }

    /// <summary>All tests share the database, the stand-in and Current, so they run one after another.</summary>
    [CollectionDefinition(Name)]
    public class SmevCollection : ICollectionFixture<SmevFixture>
    {
        public const string Name = "Smev";
    }
}
