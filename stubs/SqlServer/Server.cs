// A stand-in for SQL Server that keeps the data in SQLite: it listens on 127.0.0.1 and speaks
// TDS 7.4 to SqlClient as far as Dali's and DaliStudio's own calls need it (see Session).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
	/// <summary>
	/// Accepts SqlClient connections on a loopback port; each one is served by a Session on a
	/// background thread, with its own SQLite connection to the same file.
	/// </summary>
	public class Server : IDisposable
	{
		private string sqliteFile;
		private TcpListener listener;
		private List<TcpClient> clients = new List<TcpClient>();

		public Server(string sqliteFile)
		{
			this.sqliteFile = sqliteFile;
		}

		/// <summary>
		/// Starts listening; port 0 picks a free port. Returns the port listened on.
		/// </summary>
		public int Start(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Thread thread = new Thread(Accept);
			thread.IsBackground = true;
			thread.Start();
			return ((IPEndPoint) listener.LocalEndpoint).Port;
		}

		private void Accept()
		{
			try
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					lock (clients)
						clients.Add(client);
					Thread thread = new Thread(new Session(client, sqliteFile).Run);
					thread.IsBackground = true;
					thread.Start();
				}
			}
			catch (Exception)
			{
				// Dispose stopped the listener.
			}
		}

		/// <summary>
		/// Stops listening and closes the connections still open.
		/// </summary>
		public void Dispose()
		{
			listener.Stop();
			lock (clients)
				foreach (TcpClient client in clients)
					client.Close();
		}
	}
}
