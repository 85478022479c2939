// Stand-in host for what the library needs from outside (SQL Server, the SMEV service).
using System;

namespace Stubs
{
    /// <summary>Entry point of the stand-ins.</summary>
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
            Console.Error.WriteLine("Usage: Stubs.exe createdb <path>");
            return 1;
        }
    }
}
