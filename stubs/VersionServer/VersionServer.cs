// Stand-in for the web server that answers the game's beta version check. As the server of an
// expiry check it always refuses: the version code it answers is never the build's. The game's
// requests reach it through HTTP_PROXY=http://127.0.0.1:PORT, so they name the host they ask.
// Usage: VersionServer PORT [--fail HOST] [--silent HOST] (an error for HOST, or no answer at all).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public static class VersionServer
{
	public const string LATEST = "2.00";
	public static string failing, silent;
	public static readonly ConcurrentQueue<string> asked = new ConcurrentQueue<string>();

	public static void Main(string[] args)
	{
		for (int i = 1; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--fail")
			{
				failing = args[i + 1];
			}
			else if (args[i] == "--silent")
			{
				silent = args[i + 1];
			}
			else
			{
				Console.Error.WriteLine("Unknown option " + args[i]);
				Environment.Exit(2);
			}
		}
		Console.WriteLine("Version server on port " + Start(int.Parse(args[0])));
		Thread.Sleep(Timeout.Infinite);
	}

	/// <summary>
	/// Listens on 127.0.0.1 (port 0: any free port) and returns the port.
	/// </summary>
	public static int Start(int port)
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Task.Run(async () =>
		{
			while (true)
			{
				TcpClient client = await listener.AcceptTcpClientAsync();
				_ = Task.Run(() => Answer(client));
			}
		});
		return ((IPEndPoint)listener.LocalEndpoint).Port;
	}

	private static async Task Answer(TcpClient client)
	{
		using (client)
		{
			NetworkStream stream = client.GetStream();
			StreamReader reader = new StreamReader(stream);
			string url = (await reader.ReadLineAsync()).Split(' ')[1];
			while (!string.IsNullOrEmpty(await reader.ReadLineAsync()))
			{
			}
			asked.Enqueue(url);
			string host = new Uri(url).Host;
			string status = host == failing ? "503 Service Unavailable" : "200 OK";
			string body = host == failing ? "" : LATEST;
			Console.WriteLine(url + " -> " + (host == silent ? "no answer" : status + " " + body));
			if (host == silent)
			{
				await Task.Delay(Timeout.Infinite);
			}
			await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body));
		}
	}
}
