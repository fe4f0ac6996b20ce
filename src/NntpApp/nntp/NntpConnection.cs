/*
 * Holds one NNTP session with a news server. Open connects directly or through connectProxy's
 * SOCKS4, SOCKS5 or HTTP CONNECT handshake on the raw stream, wraps the stream in TLS when the
 * address asks for it, checks the greeting and sends MODE READER. Command writes a line and reads
 * the status; when the server answers 480 it logs in with AUTHINFO and repeats the command once.
 * All reads go through one 64 KiB buffer that ReadLine and readExact share and fill refills.
 * ReadBlock collects multi-line answers and adds their byte count to the server list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using NntpApp.nntp.proxy;
using NntpApp.util;

namespace NntpApp.nntp
{
	/// <summary>
	/// One connection to a news server speaking NNTP (RFC 3977; RFC 4643 AUTHINFO USER/PASS when
	/// the server asks for the login),
	/// opened directly or through the proxy of the settings (SOCKS4, SOCKS5, HTTP CONNECT).
	/// Lines are read as bytes; text is Latin-1 so every byte keeps its value.
	/// </summary>
	internal class NntpConnection : IDisposable
	{
		/// <summary>
		/// Latin-1 maps each byte 0 to 255 to the character of the same code and back, so byte
		/// lines pass through strings unchanged; MessageBuilder relies on this to send UTF-8.
		/// </summary>
		internal static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

		public readonly NewsServer Server;
		/// <summary>
		/// Set only by SelectGroup after a 211 answer; NntpClient compares it to skip a GROUP
		/// command and clears it when selecting fails.
		/// </summary>
		public string CurrentGroup;
		public bool Busy;

		private TcpClient tcp;
		private Stream stream;
		private readonly byte[] buffer = new byte[65536];
		/// <summary>
		/// The bytes buffer[bufPos..bufLen) have been read from the stream but not yet consumed;
		/// when bufPos equals bufLen the next read calls fill.
		/// </summary>
		private int bufPos, bufLen;

		public NntpConnection(NewsServer server)
		{
			Server = server;
		}

		public bool IsOpen
		{
			// Dispose sets tcp to null, so a disposed connection reads as closed.
			get { return tcp != null && tcp.Connected; }
		}

		#region Connect
		public void Open()
		{
			// Only the first address of the server is used.
			NewsServerAddress address = Server.Addresses[0];
			ProxyConfig proxy = AppConfig.Instance.ProxyConfig;
			tcp = new TcpClient();
			// With these timeouts, a stalled server ends a read or write with an exception after
			// 60 seconds instead of blocking the caller.
			tcp.ReceiveTimeout = 60000;
			tcp.SendTimeout = 60000;
			if (proxy != null && proxy.ProxyType != ProxyType.NoProxy && StringUtil.IsNotEmpty(proxy.ProxyServer))
			{
				// TCP goes to the proxy and the handshake then asks it for host:port; TLS is set
				// up afterwards, so it runs through the tunnel to the news server itself.
				tcp.Connect(proxy.ProxyServer, proxy.ProxyPort);
				stream = tcp.GetStream();
				connectProxy(proxy, address.Host, address.Port);
			}
			else
			{
				tcp.Connect(address.Host, address.Port);
				stream = tcp.GetStream();
			}
			if (address.SSL)
			{
				SslStream ssl = new SslStream(stream, false, checkCertificate);
				ssl.AuthenticateAsClient(address.Host);
				stream = ssl;
			}
			// The greeting must be 200 (posting allowed) or 201 (no posting); any other code
			// throws NntpException.
			int code = ReadStatus().Code;
			if (code != 200 && code != 201) throw new NntpException(code, "server refused the connection");
			// MODE READER switches a server that serves peers and readers to the reader part;
			// servers that only serve readers answer it as well.
			Command("MODE READER");
		}

		private bool checkCertificate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors)
		{
			// Any policy error, such as a name mismatch or an untrusted chain, is logged and fails
			// the TLS handshake.
			if (errors == SslPolicyErrors.None) return true;
			AppLog.Log("NntpConnection: certificate of " + Server.Name + ": " + errors);
			return false;
		}

		private void authenticate()
		{
			Status s = Command("AUTHINFO USER " + Server.Login);
			// 381 asks for the password; a 281 to USER alone skips PASS.
			if (s.Code == 381) s = Command("AUTHINFO PASS " + (Server.Password ?? ""));
			if (s.Code != 281 && s.Code != 250) throw new NntpException(s.Code, "login refused: " + s.Text);
		}

		/// <summary>
		/// Connects tcp to host:port as Open does, through the proxy of the settings when one is
		/// set; for the service client (RpcClient), whose server waits for the client to speak.
		/// </summary>
		internal static void Connect(TcpClient tcp, string host, int port)
		{
			ProxyConfig proxy = AppConfig.Instance.ProxyConfig;
			if (proxy == null || proxy.ProxyType == ProxyType.NoProxy || StringUtil.IsEmpty(proxy.ProxyServer))
			{
				tcp.Connect(host, port);
				return;
			}
			tcp.Connect(proxy.ProxyServer, proxy.ProxyPort);
			// A connection with no server serves only for its buffer and the proxy handshake on
			// tcp's stream; the caller goes on using tcp itself.
			NntpConnection connection = new NntpConnection(null);
			connection.stream = tcp.GetStream();
			connection.connectProxy(proxy, host, port);
		}

		private void connectProxy(ProxyConfig proxy, string host, int port)
		{
			switch (proxy.ProxyType)
			{
				case ProxyType.Http:
				{
					string req = "CONNECT " + host + ":" + port + " HTTP/1.0\r\nHost: " + host + ":" + port + "\r\n";
					if (StringUtil.IsNotEmpty(proxy.ProxyLogin))
						req += "Proxy-Authorization: Basic " + Convert.ToBase64String(Latin1.GetBytes(proxy.ProxyLogin + ":" + proxy.ProxyPassword)) + "\r\n";
					write(Latin1.GetBytes(req + "\r\n"));
					string status = ReadLineText();
					// The status line, such as "HTTP/1.0 200 Connection established", must have
					// 200 as its second field.
					if (status == null || status.Split(' ').Length < 2 || status.Split(' ')[1] != "200")
						throw new IOException("proxy refused: " + status);
					// The remaining response headers up to the empty line are read and dropped, so
					// the tunnel starts with the server's first byte.
					while (!string.IsNullOrEmpty(ReadLineText())) {}
					break;
				}
				case ProxyType.Socks4:
				{
					// SOCKS4 carries an IPv4 address, so the host is resolved here and its first
					// address used.
					System.Net.IPAddress ip = System.Net.Dns.GetHostAddresses(host)[0];
					List<byte> req = new List<byte>();
					// Version 4, command 1 (connect), then the port big-endian: port 563 gives the
					// bytes 2 and 51; the user id follows, ended by a zero byte.
					req.Add(4); req.Add(1); req.Add((byte)(port >> 8)); req.Add((byte)port);
					req.AddRange(ip.GetAddressBytes());
					req.AddRange(Latin1.GetBytes(proxy.ProxyLogin ?? ""));
					req.Add(0);
					write(req.ToArray());
					byte[] rep = readExact(8);
					// The reply has 8 bytes; 90 in the second one means the request was granted.
					if (rep[1] != 90) throw new IOException("SOCKS4 proxy refused: " + rep[1]);
					break;
				}
				case ProxyType.Socks5:
				case ProxyType.Socks5Auth:
				{
					bool auth = StringUtil.IsNotEmpty(proxy.ProxyLogin);
					// Version 5 and the offered methods: 0 (none) and 2 (user and password) when a
					// login is set, else 0 only.
					write(auth ? new byte[] { 5, 2, 0, 2 } : new byte[] { 5, 1, 0 });
					byte[] rep = readExact(2);
					if (rep[1] == 2)
					{
						byte[] u = Latin1.GetBytes(proxy.ProxyLogin), p = Latin1.GetBytes(proxy.ProxyPassword ?? "");
						List<byte> a = new List<byte>();
						a.Add(1); a.Add((byte)u.Length); a.AddRange(u); a.Add((byte)p.Length); a.AddRange(p);
						write(a.ToArray());
						if (readExact(2)[1] != 0) throw new IOException("SOCKS5 proxy refused the login");
					}
					else if (rep[1] != 0) throw new IOException("SOCKS5 proxy: no usable method");
					byte[] h = Latin1.GetBytes(host);
					List<byte> req = new List<byte>();
					// Address type 3 sends the host name, so the proxy resolves it.
					req.Add(5); req.Add(1); req.Add(0); req.Add(3); req.Add((byte)h.Length); req.AddRange(h);
					req.Add((byte)(port >> 8)); req.Add((byte)port);
					write(req.ToArray());
					byte[] head = readExact(4);
					if (head[1] != 0) throw new IOException("SOCKS5 proxy refused: " + head[1]);
					// The bound address is 4 bytes (type 1), 16 (type 4) or a length byte and a
					// name; it and the 2-byte port are read and dropped so the buffer holds only
					// the server's data.
					int len = head[3] == 1 ? 4 : head[3] == 4 ? 16 : readExact(1)[0];
					readExact(len + 2);
					break;
				}
			}
		}
		#endregion

		#region Commands
		public struct Status
		{
			public int Code;
			public string Text;
		}

		public Status Command(string line)
		{
			write(Latin1.GetBytes(line + "\r\n"));
			Status s = ReadStatus();
			// RFC 4643: a server may ask for the login only when a command needs it.
			if (s.Code == 480 && StringUtil.IsNotEmpty(Server.Login) && !line.StartsWith("AUTHINFO"))
			{
				// The command is sent once more after logging in; a second 480 is returned as it
				// is, and AUTHINFO lines are excluded so the login never repeats itself.
				authenticate();
				write(Latin1.GetBytes(line + "\r\n"));
				s = ReadStatus();
			}
			return s;
		}

		public Status ReadStatus()
		{
			string line = ReadLineText();
			if (line == null) throw new IOException("connection closed by the server");
			Status s;
			// "211 1234 3000 4233 misc.test" gives Code 211 and Text "1234 3000 4233 misc.test".
			s.Text = line.Length > 4 ? line.Substring(4) : "";
			// A malformed line throws IOException rather than NntpException, so NntpClient drops
			// the connection instead of returning it to the pool.
			if (line.Length < 3 || !int.TryParse(line.Substring(0, 3), out s.Code))
				throw new IOException("bad answer from the server: " + line);
			return s;
		}

		/// <summary>
		/// Makes the group current; returns the GROUP answer: count, first, last.
		/// </summary>
		public long[] SelectGroup(string group)
		{
			Status s = Command("GROUP " + group);
			if (s.Code != 211) throw new NntpException(s.Code, "GROUP " + group + ": " + s.Text);
			CurrentGroup = group;
			string[] f = s.Text.Split(' ');
			// For the example at ReadStatus this gives { 1234, 3000, 4233 }: count, first and last
			// article number.
			return new long[] { long.Parse(f[0]), long.Parse(f[1]), long.Parse(f[2]) };
		}

		/// <summary>
		/// The lines of a multi-line answer up to the terminating dot, dot-stuffing undone,
		/// without line ends.
		/// </summary>
		public List<byte[]> ReadBlock()
		{
			List<byte[]> lines = new List<byte[]>();
			long total = 0;
			while (true)
			{
				byte[] line = ReadLine();
				if (line == null) throw new IOException("connection closed within an answer");
				// Counts each line with its CRLF as received, the final dot line included and
				// before the dot-stuffing is undone.
				total += line.Length + 2;
				if (line.Length == 1 && line[0] == '.') break;
				// A leading ".." loses one dot: "..x" becomes ".x".
				if (line.Length > 1 && line[0] == '.' && line[1] == '.')
				{
					byte[] l = new byte[line.Length - 1];
					Array.Copy(line, 1, l, 0, l.Length);
					line = l;
				}
				lines.Add(line);
			}
			NewsServerList.Instance.AddBytes(Server, total);
			return lines;
		}

		/// <summary>
		/// Sends lines as a multi-line block (dot-stuffed, ended by a dot line).
		/// </summary>
		public void WriteBlock(string[] lines)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string l in lines)
			{
				// A line starting with "." gets one more, so "." is sent as ".." and cannot end
				// the block early.
				if (l.StartsWith(".")) sb.Append('.');
				sb.Append(l).Append("\r\n");
			}
			sb.Append(".\r\n");
			write(Latin1.GetBytes(sb.ToString()));
		}
		#endregion

		#region IO
		private void write(byte[] data)
		{
			stream.Write(data, 0, data.Length);
			// Flushing puts the bytes on the wire before the caller waits for the reply.
			stream.Flush();
		}

		private byte[] readExact(int n)
		{
			byte[] r = new byte[n];
			for (int i = 0; i < n; i++)
			{
				if (bufPos >= bufLen && !fill()) throw new IOException("connection closed");
				r[i] = buffer[bufPos++];
			}
			return r;
		}

		private bool fill()
		{
			bufPos = 0;
			bufLen = stream.Read(buffer, 0, buffer.Length);
			// Each filled chunk is passed with its size to SpeedLimitController.
			if (bufLen > 0) SpeedLimitController.Instance.Limit(bufLen);
			return bufLen > 0;
		}

		/// <summary>
		/// One line without CRLF, or null at the end of the stream.
		/// </summary>
		public byte[] ReadLine()
		{
			MemoryStream line = null;
			while (true)
			{
				if (bufPos >= bufLen && !fill())
					return line == null ? null : line.ToArray();
				int end = Array.IndexOf(buffer, (byte)'\n', bufPos, bufLen - bufPos);
				// No LF in the unread bytes: all of them go into line and the buffer is refilled,
				// which joins a line split across reads.
				if (end < 0)
				{
					if (line == null) line = new MemoryStream();
					line.Write(buffer, bufPos, bufLen - bufPos);
					bufPos = bufLen;
					continue;
				}
				int len = end - bufPos;
				byte[] result;
				if (line == null)
				{
					result = new byte[len];
					Array.Copy(buffer, bufPos, result, 0, len);
				}
				else
				{
					line.Write(buffer, bufPos, len);
					result = line.ToArray();
				}
				bufPos = end + 1;
				// Removing a trailing CR lets lines ended by LF alone be read as well.
				if (result.Length > 0 && result[result.Length - 1] == '\r')
					Array.Resize(ref result, result.Length - 1);
				return result;
			}
		}

		public string ReadLineText()
		{
			byte[] line = ReadLine();
			return line == null ? null : Latin1.GetString(line);
		}
		#endregion

		public void Dispose()
		{
			try
			{
				if (IsOpen)
				{
					// QUIT is sent without waiting for the answer; errors are swallowed because
					// the connection may already be broken.
					write(Latin1.GetBytes("QUIT\r\n"));
				}
			}
			catch (Exception) {}
			try { if (stream != null) stream.Close(); } catch (Exception) {}
			try { if (tcp != null) tcp.Close(); } catch (Exception) {}
			// With tcp null, IsOpen is false and a second Dispose sends no QUIT.
			tcp = null;
		}
	}

	/// <summary>
	/// An NNTP error answer.
	/// </summary>
	internal class NntpException : IOException
	{
		/// <summary>
		/// NntpClient returns the connection to the pool only when Code is above 0 and the
		/// connection is still open; otherwise it drops it.
		/// </summary>
		public readonly int Code;

		public NntpException(int code, string message) : base(code + " " + message)
		{
			Code = code;
		}
	}
}
