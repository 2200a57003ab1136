// Stand-in for the studio's web server (www.game-studio.example), which CommController posts the
// played and failed levels and the demo feedback to: written for this project. It listens on
// 127.0.0.1 (port 8087, or the port given as the argument), prints each post it receives with its
// host, path and form fields, and answers 200 with an empty body.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public static class StudioServer
{
	public static int Main(string[] args)
	{
		TcpListener listener = Start(args.Length > 0 ? int.Parse(args[0]) : 8087, Console.WriteLine);
		Console.WriteLine("Studio server stand-in listening on http://" + listener.LocalEndpoint + "/ (Ctrl+C ends it)");
		System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
		return 0;
	}

	// Listens on 127.0.0.1 at the port (0: a free one) and prints each post through print.
	public static TcpListener Start(int port, Action<string> print)
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Task.Run(() =>
		{
			while (true)
			{
				TcpClient client;
				try { client = listener.AcceptTcpClient(); }
				catch (Exception) { return; }
				Task.Run(() => Answer(client, print));
			}
		});
		return listener;
	}

	// Reads one HTTP request (request line, headers, a body of Content-Length bytes) and prints it.
	static void Answer(TcpClient client, Action<string> print)
	{
		using (client)
		using (NetworkStream stream = client.GetStream())
		{
			string[] request = ReadLine(stream).Split(' ');
			Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			for (string line = ReadLine(stream); line != ""; line = ReadLine(stream))
				headers[line.Substring(0, line.IndexOf(':'))] = line.Substring(line.IndexOf(':') + 1).Trim();
			string length;
			byte[] body = new byte[headers.TryGetValue("Content-Length", out length) ? int.Parse(length) : 0];
			for (int read = 0; read < body.Length; ) read += Math.Max(1, stream.Read(body, read, body.Length - read));
			List<string> fields = new List<string>();
			foreach (string pair in Encoding.UTF8.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] kv = pair.Split('=');
				fields.Add(WebUtility.UrlDecode(kv[0]) + "=\"" + (kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "") + "\"");
			}
			string host;
			print(request[0] + " " + (headers.TryGetValue("Host", out host) ? host : "") + (request.Length > 1 ? request[1] : "") + ": " + string.Join(", ", fields));
			byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
			stream.Write(answer, 0, answer.Length);
		}
	}

	static string ReadLine(Stream stream)
	{
		StringBuilder line = new StringBuilder();
		for (int c = stream.ReadByte(); c != -1 && c != '\n'; c = stream.ReadByte())
			if (c != '\r') line.Append((char)c);
		return line.ToString();
	}
}
