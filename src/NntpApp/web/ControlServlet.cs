using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.web {
	// Web Control: simple control of the downloader via HTTP
	// - Addresses start with /ctl/MAGICKEY/command
	// - MAGICKEY is stored in AppConfig
	// - Commands:
	//		exit -- terminate application

	public class ControlServlet : NntpApp.util.httpd.HttpServlet {
		/// <summary>
		/// Requests whose path does not start with this prefix are ignored by Run.
		/// </summary>
		public const string Prefix = "/ctl/";
		private RandomNumberGenerator rnd = RandomNumberGenerator.Create();

		public ControlServlet() {
		}

		public string GetMagicCode() {
			// Serializes first use, so two concurrent requests cannot each generate and store a
			// different code.
			lock(this){
				string r = AppConfig.Instance.GetString("WebCtlMagic");
				if (StringUtil.IsEmpty(r)) {
					StringBuilder buf = new StringBuilder();
					byte[] one = new byte[1];
					for (int n = 0; n < 16; n++) {
						do {
							rnd.GetBytes(one);
						} while (one[0] >= 234);
						buf.Append((char)('a' + one[0] % 26));
					}
					r = buf.ToString();
					AppConfig.Instance.Set("WebCtlMagic", r);
				}
				return r;
			}
		}

		public override void Run(NntpApp.util.httpd.HttpRequest req, NntpApp.util.httpd.HttpResponse res) {
			string path = req.Path;
			if (!path.StartsWith(Prefix)) {
				return; // not for this servlet
			}
			path = path.Substring(Prefix.Length);
			// now path is magic/command

			string magic = GetMagicCode();
			// Together with the "/" check below, the code must be followed directly by a slash, so
			// "/ctl/CODEx/exit" is rejected.
			if (!path.StartsWith(magic)) {
				return;
			}
			path = path.Substring(magic.Length);
			if (!path.StartsWith("/")) {
				return;
			}
			string cmd = path.Substring(1); // remove leading slash
			if (cmd == "exit") {
				DoExit();
			}
		}

		private void DoExit() {
			Program.DoExit();
		}
	}
}
