/*
 * Windows-side chat helpers that route clicked links, check the nickname, fill in reply prefixes
 * and grant admin rights through an RPC call. These helpers show message boxes with texts from the
 * "Chat Util" resources and hand actions to AppCommandsWindows or WinUtil.
 */
using System;
using System.Windows.Forms;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.nntp.config;
using NntpApp.nntp.search;
using NntpApp.nntp.chat;
using NntpApp.nntp.server;

namespace NntpApp.chat {
    public static class ChatUtilWindows {

        private static XResource resources = new XResource("Chat Util");

        /// <summary>
        /// telvovan links may start a download after the user confirms, news links open a
        /// newsgroup, and anything else goes to the browser. A null url throws.
        /// </summary>
        public static void OpenLink(string url) {
            if (url.StartsWith("telvovan:")) {
                bool autoDownload = CheckAutoStartDownload(url);
                AppCommandsWindows.Instance.OpenLink(WinUtil.MainWindow.GetControl(), url, autoDownload);
            } else if (url.StartsWith("news:")) {
                OpenNewsLink(url);
            } else {
                if (url.StartsWith("www"))
                    url = "http://" + url;
                WinUtil.OpenURL(url);
            }
        }

        private static void OpenNewsLink(string url) {
            if (!url.StartsWith("news:"))
                return;
            // For example, "news:alt.test" opens the group "alt.test".
            string newsgroup = url.Substring("news:".Length);
            AppCommandsWindows.Instance.OpenNewsgroup(newsgroup);
        }

        /// <summary>
        /// Returns true when connected. Otherwise it asks the connection to retry at once, tells
        /// the user, and returns false.
        /// </summary>
        private static bool CheckConnected(Control parent) {
            if (ChatServerConnection.Instance.IsConnected)
                return true;
            ChatServerConnection.Instance.TryConnect();
            MessageBox.Show(parent, resources.GetString("connected"), resources.GetString("connected_title"));
            return false;
        }

        /// <summary>
        /// When the nickname is invalid, it shows a message, opens the account settings and returns
        /// false.
        /// </summary>
        public static bool CheckNicknameSet(Control parent) {
            if (!ChatUtil.IsValidNickname()) {
                MessageBox.Show(parent, resources["username"], resources["username_title"]);
                AppCommandsWindows.Instance.ShowConfigForm(ConfigTarget.Account);
                return false;
            }
            return true;
        }

        public static void SetReplyToUser(TextBox text, string user, ref string lastReplyUser) {
            if (StringUtil.IsEmpty(user))
                return;
            if (!text.Enabled)
                return;

            string str = text.Text;

            if (lastReplyUser != null) {
                string last = "@" + lastReplyUser;
                if (str.Trim().EndsWith(last)) {
                    str = str.Trim();
                    int idx = str.LastIndexOf(last);
                    if (idx != -1)
                        str = str.Substring(0, idx).Trim();
                }
            }
            lastReplyUser = user;

            if (StringUtil.IsEmpty(str)) {
                str = "@" + user + " ";
            } else {
                str = str.Trim() + " @" + user;
            }
            text.Text = str;
            text.Focus();
            text.SelectionStart = str.Length;
        }

        public static void SetChatAdmin(Control parent, string nickname) {
            // Nothing is sent unless the user confirms.
            DialogResult res = MessageBox.Show(parent, resources["msg_chatadmin", nickname], resources["msg_chatadmin_title"], MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
            if (res != DialogResult.Yes)
                return;
            bool ret = false;
            try {
                using (RpcClient client = new RpcClient(RpcClient.ServerType.Group)) {
                    ret = client.SetChatAdmin(nickname);
                }
            } catch (Exception ex) {
                AppLog.Log("SetChatAdmin", ex);
            }
            MessageBox.Show(parent, resources[ret ? "msg_chatadmin_success" : "msg_chatadmin_error", nickname], resources["msg_chatadmin_title"]);
        }

        /// <summary>
        /// A link that fails to parse, or does not ask to start a download, gives false. Otherwise
        /// the user must confirm before the result is true.
        /// </summary>
        private static bool CheckAutoStartDownload(string url) {
            bool autoDownload = false;
            try {
                Link link = LinkFactory.Instance.ParseLink(url);
                if (link != null) {
                    if (link.StartDownload)
                        autoDownload = true;
                }
            } catch (Exception) {
            }
            if (autoDownload) {
                if (MessageBox.Show(WinUtil.MainWindow.GetControl(), resources.GetString("autodl_text"), resources.GetString("autodl_title"),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) {
                    autoDownload = false;
                }
            }
            return autoDownload;
        }
    }
}
