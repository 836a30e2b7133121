// Stand-in for SQL Server: the console program that listens on 127.0.0.1 and serves the
// in-memory database of its data file to System.Data.SqlClient.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Quatalia.Stubs.SqlServer
{
	static class Program
	{
		/// <summary>SqlServerStub.exe [port] [data file]: port 14333 and SqlServerStub.xml beside the program unless given.</summary>
		static int Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 14333;
			string data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlServerStub.xml");
			Database db = Database.Load(data);
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("SQL Server stand-in: database " + db.Name + " on 127.0.0.1," + port);
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				client.NoDelay = true;
				new Thread(new Session(client, db).Run) { IsBackground = true }.Start();
			}
		}
	}
}
