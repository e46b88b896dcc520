// Part of the SQL Server stand-in for GARNOLIA (stubs/SqlServer), which replaces Microsoft SQL Server
// on machines where none can be had: a TDS server on 127.0.0.1 that keeps its data in one SQLite file.
// It covers only the statements the project sends, not T-SQL in general.
// Usage: dotnet SqlServer.dll [port (14330)] [sqlite file (sqlserver.db)]
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length > 2 || (args.Length > 0 && !int.TryParse(args[0], out _)))
        {
            Console.Error.WriteLine("usage: SqlServer [port (default 14330)] [sqlite file (default sqlserver.db)]");
            return 2;
        }
        int port = args.Length > 0 ? int.Parse(args[0]) : 14330;
        string file = Path.GetFullPath(args.Length > 1 ? args[1] : "sqlserver.db");
        var store = new Database(file);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}, data in {file}");
        for (int spid = 51; ; spid = spid >= 30000 ? 51 : spid + 1)
        {
            var client = listener.AcceptTcpClient();
            client.NoDelay = true;
            var connection = new TdsConnection(client, store, spid);
            new Thread(connection.Run) { IsBackground = true, Name = "tds-" + spid }.Start();
        }
    }
}
