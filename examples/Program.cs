// The library's example: a fresh database, the SMEV service's stand-in on a free loopback port, one inspectorate and
// inspector, then a few jobs through SMEVAgent and the DAOs.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.SMEV;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;
using Stubs;

public static class Program
{
    public static void Main()
    {
        SQLiteDatabase.CreateFromConfig();
        // Binding to port 0 makes the system pick a free loopback port; the listener is stopped
        // right after the port is read so that SMEVServiceStub.Start can take the same port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var host = SMEVServiceStub.Start(port);

        var inspectorate = new Inspectorate { Code = 1, Name = "Инспекция", LongPrintName = "Инспекция Гостехнадзора" };
        var session = Guid.NewGuid();
        using (var uow = new UnitOfWork(false))
        {
            // The inspectorate is saved before the inspector is built from its Id, and the
            // inspector is saved before the machine record uses its Id, so each SaveChanges comes
            // before the next use of an Id.
            uow.DbSet<Inspectorate>().Add(inspectorate);
            uow.SaveChanges();
            var inspector = uow.DbSet<Inspector>().Add(new Inspector { Inspectorate_Id = inspectorate.Id });
            uow.SaveChanges();
            uow.DbSet<NetMachine>().Add(new NetMachine { MachineName = Environment.MachineName, NetNumber = "1", Inspector_Id = inspector.Id, SessionId = session });
            foreach (var id in new long[] { 70, 119, 161, 162, 163, 164, 222 })
                uow.DbSet<RegionOption>().Add(new RegionOption { Id = id, ValueData = "0" });
            // Option 68 is RegionOptionConsts.SMEVAddress and gets the address on the chosen port;
            // option 221 is RegionOptionConsts.SMEVVersion and is set to "2".
            uow.DbSet<RegionOption>().Add(new RegionOption { Id = 68, ValueData = SMEVServiceStub.Address(port) });
            uow.DbSet<RegionOption>().Add(new RegionOption { Id = 221, ValueData = "2" });
            uow.DbSet<RegionOption>().Add(new RegionOption { Id = 330, ValueData = "" });
            uow.SaveChanges();
            // The inspector's Id is copied into Current while still inside the unit of work; the
            // remaining Current values are set after it is disposed.
            Current.Inspector_Id = inspector.Id;
        }
        Current.Inspectorate = inspectorate;
        Current.Inspectorate_Id = inspectorate.Id;
        Current.MachineName = Environment.MachineName;
        Current.NetNumber = "1";
        Current.ValidVersionSMEVService = 2.0m;
        // A WebBrowser would install its message-loop synchronization context on this thread, which pumps no messages;
        // Mono's HTTP transport posts the WCF replies there, so calls would hang until their timeout.
        WindowsFormsSynchronizationContext.AutoInstall = false;
        Current.WebBrowser = new WebBrowser();

        var agent = new SMEVAgent();
        Console.WriteLine("Service version {0}, certificate valid to {1:d}", Current.VersionSMEVService, Current.CertDate);
        var egrul = agent.FNSRequest(true, Current.Inspector_Id, null, null, "2460000001", null, null);
        Console.WriteLine("FNS request: {0} ({1}) -> {2}", egrul.Id, egrul.Type, egrul.ShortResultText);
        // This call differs from the one above only by a nine-digit value; its
        // ApplicationException is caught and printed so the example goes on.
        try { agent.FNSRequest(true, Current.Inspector_Id, null, null, "246000000", null, null); }
        catch (ApplicationException e) { Console.WriteLine("FNS request with a 9-digit INN refused: {0}", e.Message); }
        // The answer is fetched with the first request's SMEVIdentifire and Id.
        Console.WriteLine("FNS answer received: {0}", agent.FNSResponseSMEV(true, Current.Inspector_Id, null, egrul.SMEVIdentifire, egrul.Id));
        using (var uow = new UnitOfWork(false))
        {
            var dao = new SMEVQuestionDAO(uow);
            // Questions are listed for the range from today to tomorrow.
            foreach (var q in dao.GetAll(null, DateTime.Today, DateTime.Today.AddDays(1), false, null))
                Console.WriteLine("Question {0} of {1:g}: answered {2}", q.Id, q.QueryDate, q.IsGotResult);
            Console.WriteLine("ASUR number: {0}", dao.GetNextAsurNumber(DateTime.Today.Year));
        }
        // The service host is closed last, after every call that uses it.
        host.Close();
    }
}
