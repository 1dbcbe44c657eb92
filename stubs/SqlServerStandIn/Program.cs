// Console start of the stand-in for Microsoft SQL Server (see StandInServer.cs):
//   SqlServerStandIn --data DIR [--port N] [--log FILE]
using System;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = null, log = null;
            int port = 1433;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--data": data = args[i + 1]; break;
                    case "--log": log = args[i + 1]; break;
                    case "--port": port = int.Parse(args[i + 1]); break;
                    default: data = null; i = args.Length; break;
                }
            }
            if (data == null || args.Length % 2 != 0)
            {
                Console.Error.WriteLine("Usage: SqlServerStandIn --data DIR [--port N (default 1433, 0 = any)] [--log FILE]");
                return 1;
            }
            StandInServer server = new StandInServer(data, log, port, Console.Out);
            Console.WriteLine("SQL Server stand-in listening on {0} ({1} responses, login {2}, version {3})", server.DataSource, server.Data.Responses.Count, server.Data.Server.User, server.Data.Server.Version);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
