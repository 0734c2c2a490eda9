// Stands in for the game's CDN (the version check `isoldrelease.txt` and bundles): a small static file server on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIns
{
	/// <summary>Serves the files of one folder over HTTP GET; what isn't there answers 404.</summary>
	public class CdnServer
	{
		readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		readonly string root;

		public CdnServer(string folder)
		{
			root = Path.GetFullPath(folder);
			listener.Start();
			new Thread(Serve) { IsBackground = true, Name = "cdn" }.Start();
		}

		/// <summary>host:port to put where the game writes its CDN host.</summary>
		public string Address => "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;

		void Serve()
		{
			while (true)
			{
				var client = listener.AcceptTcpClient();
				ThreadPool.QueueUserWorkItem(_ => Answer(client));
			}
		}

		void Answer(TcpClient client)
		{
			using (client)
			using (var stream = client.GetStream())
			{
				var reader = new StreamReader(stream, Encoding.ASCII);
				var request = (reader.ReadLine() ?? "").Split(' ');
				while (!string.IsNullOrEmpty(reader.ReadLine())) { }
				var path = request.Length > 1 ? Uri.UnescapeDataString(request[1].Split('?')[0]).TrimStart('/') : "";
				var file = Path.GetFullPath(Path.Combine(root, path));
				bool found = request[0] == "GET" && file.StartsWith(root + Path.DirectorySeparatorChar) && File.Exists(file);
				var body = found ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("404 Not Found");
				var head = Encoding.ASCII.GetBytes((found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found")
					+ "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
				stream.Write(head, 0, head.Length);
				stream.Write(body, 0, body.Length);
			}
		}
	}
}
