using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.Tests
{
	/// <summary>
	/// Points the program at the service stand-in (scripts/rpcserver.sh) and the news server
	/// (scripts/newsserver.sh) on 127.0.0.1 through the settings, with their ports from the
	/// environment (RPC_PORT, NNTP_PORT, NNTP_GROUP), and posts test articles to the news server.
	/// </summary>
	static class BackendServers
	{
		public static readonly string Host = "127.0.0.1";

		private static bool started = false;
		private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

		public static int RpcPort {
			get { return int.Parse(Environment.GetEnvironmentVariable("RPC_PORT") ?? "11190"); }
		}

		public static int NntpPort {
			get { return int.Parse(Environment.GetEnvironmentVariable("NNTP_PORT") ?? "11119"); }
		}

		public static string Group {
			get { return Environment.GetEnvironmentVariable("NNTP_GROUP") ?? "alt.binaries.test.zalrador"; }
		}

		/// <summary>
		/// Loads the settings from a fresh folder, maps every server of the service to the
		/// stand-in (as the server mappings of the settings do, the program's own
		/// GetRpcServerForType reading them) and signs in with its account tester/secret.
		/// </summary>
		public static void Init()
		{
			lock (typeof(BackendServers)) {
				if (!started) {
					Environment.SetEnvironmentVariable(Program.CfgPathVariable,
						Path.Combine(Path.GetTempPath(), "nntpapp-backend-" + Guid.NewGuid().ToString("N")));
					Directory.CreateDirectory(Program.CfgPath);
					AppConfig.Instance.Init();
					ZalraDorSettings.Initialize();
					AppEvents.GetRpcServerForType = UrlMapping.GetRpcServerForType;
					foreach (string key in new List<string>(UrlMapping.Instance.ServerDefaults.Keys)) {
						UrlMapping.Instance.OverrideServerAddress(key, Host + ":" + RpcPort);
					}
					started = true;
				}
			}
			SignIn("tester", "secret");
		}

		public static void SignIn(string login, string password)
		{
			AppConfig.Instance.SetLogin(login, password);
		}

		/// <summary>
		/// Posts a text article to the test group; returns its message id. A poster given is its
		/// sender and uploader (the X-Uploader header); references given make it a reply.
		/// </summary>
		public static string Post(string subject, string body, string poster = null, string references = null)
		{
			string messageID = "<" + Guid.NewGuid().ToString("N") + "@backend.test>";
			using (TcpClient tcp = new TcpClient(Host, NntpPort))
			using (NetworkStream stream = tcp.GetStream())
			using (StreamReader reader = new StreamReader(stream, Latin1))
			using (StreamWriter writer = new StreamWriter(stream, Latin1)) {
				writer.NewLine = "\r\n";
				Expect(reader, "20");
				writer.WriteLine("MODE READER");
				writer.Flush();
				Expect(reader, "20");
				writer.WriteLine("POST");
				writer.Flush();
				Expect(reader, "340");
				writer.WriteLine("From: " + (poster ?? "tester <tester@backend.test>"));
				if (poster != null)
					writer.WriteLine("X-Uploader: " + poster);
				writer.WriteLine("Newsgroups: " + Group);
				writer.WriteLine("Subject: " + subject);
				writer.WriteLine("Message-ID: " + messageID);
				if (references != null)
					writer.WriteLine("References: " + references);
				writer.WriteLine();
				writer.WriteLine(body);
				writer.WriteLine(".");
				writer.Flush();
				Expect(reader, "240");
				writer.WriteLine("QUIT");
				writer.Flush();
			}
			return messageID;
		}

		/// <summary>
		/// Posts a file as one yEnc part (no CRC).
		/// </summary>
		public static string PostYenc(string subject, string name, byte[] data)
		{
			StringBuilder body = new StringBuilder("=ybegin line=128 size=" + data.Length + " name=" + name + "\r\n");
			int column = 0;
			foreach (byte b in data) {
				int c = (b + 42) % 256;
				if (c == 0 || c == 10 || c == 13 || c == '=' || c == '.') {
					body.Append('=');
					c = (c + 64) % 256;
				}
				body.Append((char)c);
				if (++column == 128) {
					body.Append("\r\n");
					column = 0;
				}
			}
			body.Append("\r\n=yend size=" + data.Length);
			return Post(subject, body.ToString());
		}

		private static void Expect(StreamReader reader, string code)
		{
			string line = reader.ReadLine();
			if (line == null || !line.StartsWith(code)) {
				throw new IOException("news server answered: " + line);
			}
		}
	}
}
