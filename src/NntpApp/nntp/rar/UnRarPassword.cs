using System;
using System.Collections.Generic;

namespace NntpApp.nntp.rar {
	/// <summary>
	/// Supplies the password of an encrypted archive: one that already opened a volume of the
	/// same set is used again; otherwise, when allowed, the user is asked. A password is kept for
	/// the set once an archive opened with it.
	/// </summary>
	public class UnRarPassword {
		private static readonly Dictionary<string, string> known = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		private readonly string setName;
		private readonly bool askUser;
		private string password;

		public UnRarPassword(string file, bool askUser) {
			this.setName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(file)), UnRarUtil.GetBaseName(file));
			this.askUser = askUser;
		}

		/// <summary>Answers the archive's password requests.</summary>
		public void AddHandler(Unrar unrar) {
			unrar.PasswordRequired += new PasswordRequiredHandler(OnPasswordRequired);
		}

		private void OnPasswordRequired(object sender, PasswordRequiredEventArgs e) {
			lock (known) {
				if (known.TryGetValue(setName, out password)) {
					e.Password = password;
					return;
				}
			}
			password = null;
			if (askUser) {
				bool allowSubmit;
				password = AppCommands.Instance.AskRarArchivePassword(out allowSubmit);
			}
			if (password == null) {
				e.ContinueOperation = false;
			} else {
				e.Password = password;
			}
		}

		/// <summary>The archive opened: its password is kept for the set.</summary>
		public void OnUncompressSuccess() {
			if (password == null) return;
			lock (known) known[setName] = password;
		}
	}
}
