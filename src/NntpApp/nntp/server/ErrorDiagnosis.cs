using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NntpApp.util;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// One line of the diagnosis: how it went and what was found.
	/// </summary>
	public class ErrorDiagnosisMessage
	{
		public ErrorType ErrorType;
		public string Text;

		public ErrorDiagnosisMessage(ErrorType type, string text)
		{
			ErrorType = type;
			Text = text;
		}
	}

	/// <summary>
	/// Finds out why the program cannot reach its servers: on a worker thread it looks up and
	/// connects to each test server (reading the greeting of news servers) and then asks the
	/// service whether the configured account signs in, reporting each step as a message.
	/// </summary>
	public class ErrorDiagnosis
	{
		public delegate void MessageDlg(ErrorDiagnosisMessage message);
		public delegate void FinishedDlg();

		public event MessageDlg OnMessage;
		public event FinishedDlg Finished;

		private const int TimeoutMs = 10000;
		private static readonly XResource resources = new XResource("ErrorDiagnosis");

		private class TestServer
		{
			public string Host;
			public int Port;
			public bool IsNewsServer;
		}

		private List<TestServer> servers = new List<TestServer>();
		private volatile bool canceled;

		/// <summary>
		/// A server to try; for a news server its greeting must be a ready code (200 or 201).
		/// </summary>
		public void AddTestServer(string host, int port, bool isNewsServer)
		{
			TestServer s = new TestServer();
			s.Host = host;
			s.Port = port;
			s.IsNewsServer = isNewsServer;
			servers.Add(s);
		}

		public void Start()
		{
			ThreadUtil.StartThread("ErrorDiagnosis", new ThreadStart(Run));
		}

		/// <summary>
		/// Stops after the step running now; no more messages are sent.
		/// </summary>
		public void Cancel()
		{
			canceled = true;
		}

		private void Message(ErrorType type, string key, params object[] args)
		{
			if (canceled) {
				return;
			}
			MessageDlg dlg = OnMessage;
			if (dlg != null) {
				dlg(new ErrorDiagnosisMessage(type, resources[key, args]));
			}
		}

		private void Run()
		{
			try {
				foreach (TestServer s in servers) {
					if (canceled) {
						return;
					}
					TestConnection(s);
				}
				if (!canceled) {
					TestAccount();
				}
			} finally {
				FinishedDlg dlg = Finished;
				if (dlg != null && !canceled) {
					dlg();
				}
			}
		}

		private void TestConnection(TestServer s)
		{
			IPAddress[] addresses;
			try {
				addresses = Dns.GetHostAddresses(s.Host);
			} catch (Exception e) {
				Message(ErrorType.Error, "DnsFailed", s.Host, e.Message);
				return;
			}
			Message(ErrorType.Info, "DnsOK", s.Host, addresses.Length > 0 ? addresses[0].ToString() : "");
			try {
				using (TcpClient tcp = new TcpClient()) {
					IAsyncResult r = tcp.BeginConnect(s.Host, s.Port, null, null);
					if (!r.AsyncWaitHandle.WaitOne(TimeoutMs) || !tcp.Connected) {
						Message(ErrorType.Error, "ConnectTimeout", s.Host, s.Port);
						return;
					}
					tcp.EndConnect(r);
					if (!s.IsNewsServer) {
						Message(ErrorType.Success, "ConnectOK", s.Host, s.Port);
						return;
					}
					tcp.ReceiveTimeout = TimeoutMs;
					string greeting = new StreamReader(tcp.GetStream()).ReadLine() ?? "";
					if (greeting.StartsWith("200") || greeting.StartsWith("201")) {
						Message(ErrorType.Success, "NewsServerOK", s.Host, s.Port, greeting);
					} else {
						Message(ErrorType.Warning, "NewsServerRefused", s.Host, s.Port, greeting);
					}
				}
			} catch (Exception e) {
				Message(ErrorType.Error, "ConnectFailed", s.Host, s.Port, e.Message);
			}
		}

		private void TestAccount()
		{
			if (!AppConfig.Instance.IsAccountConfigured) {
				Message(ErrorType.Warning, "NoAccount");
				return;
			}
			try {
				long days;
				bool managed;
				AccountStatusEnum status;
				using (RpcClient client = new RpcClient()) {
					status = client.GetAccountStatus(out days, out managed);
				}
				Message(status == AccountStatusEnum.OK ? ErrorType.Success : ErrorType.Warning, "Account." + status);
			} catch (Exception e) {
				Message(ErrorType.Error, "ServiceFailed", e.Message);
			}
		}
	}
}
