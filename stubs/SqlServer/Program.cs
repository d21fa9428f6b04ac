// A stand-in for SQL Server that keeps the data in SQLite: SqlServerStandIn.exe <port> <sqlite-file>
using System;
using System.Threading;

namespace SqlServerStandIn
{
	public class Program
	{
		public static void Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.Error.WriteLine("usage: SqlServerStandIn.exe <port> <sqlite-file>");
				Environment.Exit(2);
			}

			Server server = new Server(args[1]);
			int port = server.Start(int.Parse(args[0]));
			Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + port + ", data in " + args[1]);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
