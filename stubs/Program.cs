// Stand-in host for what the library needs from outside (SQL Server, the SMEV service).
using System;
using System.Configuration;
using System.Threading;

namespace Stubs
{
    /// <summary>Entry point of the stand-ins: creates a database, or hosts the SMEV service's stand-in until stopped.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "createdb")
            {
                SQLiteDatabase.Create(args[1]);
                Console.WriteLine("Created " + args[1]);
                return 0;
            }
            if (args.Length > 1 || (args.Length == 1 && !int.TryParse(args[0], out _)))
            {
                Console.Error.WriteLine("Usage: Stubs.exe createdb <path> | Stubs.exe [port]  (port defaults to the SmevStubPort setting)");
                return 1;
            }
            var port = int.Parse(args.Length == 1 ? args[0] : ConfigurationManager.AppSettings["SmevStubPort"]);
            using (var stopped = new ManualResetEvent(false))
            {
                var host = SMEVServiceStub.Start(port);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stopped.Set(); };
                Console.WriteLine("SMEV service stand-in at " + SMEVServiceStub.Address(port) + "; Ctrl+C stops it.");
                stopped.WaitOne();
                host.Close();
            }
            return 0;
        }
    }
}
