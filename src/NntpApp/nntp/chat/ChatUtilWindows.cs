/*
 * Static helpers behind the chat window's actions: sending public, moderator and private messages,
 * banning users, granting chat admin, opening links and building an "@user" reply prefix in the
 * input box. Each send first checks the chat server connection and the configured nickname, then
 * trims the text and hands it to ChatAsyncSend, which calls RpcClient on its own thread and
 * retries. Ban and admin changes confirm through a dialog before calling RpcClient with the Chat
 * server type. Failures reach the user through ZalraDorUtil.Error or message boxes.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.config;
using NntpApp.nntp.server;
using NntpApp.util;
using NntpApp.config;

namespace NntpApp.nntp.chat {
public static class ChatUtilWindows {
    private static XResource res = new XResource("ChatUtil");

    /// <summary>
    /// Returns true once the send is queued on a background thread, not when the server accepts it;
    /// the false argument marks a normal, non-moderator message.
    /// </summary>
    public static bool SendMessage(String message) {
        if (!checkConnected(ZalraDor.forms.ZalraDorForm.Instance)) return false;
        if (!CheckNicknameSet(ZalraDor.forms.ZalraDorForm.Instance)) return false;

        message = message.Trim();
        new ChatAsyncSend(message, false);
        return true;
    }

    public static void BanUser(String nickname) {
        using (ChatBanForm form = new ChatBanForm(nickname)) {
            // Anything but OK cancels, and no RPC call is made.
            if (form.ShowDialog(ZalraDor.forms.ZalraDorForm.Instance) != DialogResult.OK) return;

            try {
                using (RpcClient client = new RpcClient(RpcClient.ServerType.Chat)) {
                    client.ChatBanUser(nickname, form.Days, form.Comment, false, false);
                }
            }
            catch (Exception ex) {
                ZalraDorUtil.Error(ZalraDor.forms.ZalraDorForm.Instance, ex);
            }
        }
    }

    public static void OpenLink(String url) {
        // Links in the app's own scheme may carry a download request, so the user is asked before
        // anything starts.
        if (url.StartsWith("zalrador://")) {
            bool download = askDownloadLink(url);
            ZalradorLinkUtil.OpenLink(ZalraDor.forms.ZalraDorForm.Instance, url, download);
        }
        else if (url.StartsWith("changenick://")) {
            doChangenickLink(url);
        }
        else {
            if (url.StartsWith("www.")) {
                url = "http://" + url;
            }

            WinUtil.OpenURL(url);
        }
    }

    private static void doChangenickLink(String link) {
        if (!link.StartsWith("changenick://")) return;

        // Everything after the scheme prefix is the nickname; the chat settings are opened so it can be changed.
        String nickname = link.Substring("changenick://".Length);
        ConfigForm.DoShow(ConfigTarget.Chat);
    }

    public static void SendFile(String dstUser) {
        if (StringUtil.IsEmpty(dstUser)) return;

        // The form is shown modeless and is not disposed here.
        ChatSendFileForm form = new ChatSendFileForm(dstUser);
        form.Show();
    }

    public static bool SendPrivateMessage(String message,
        string toUser, Control parent)
    {
        // The connection prompt uses the caller's parent control, while the nickname prompt uses
        // the main form.
        if (!checkConnected(parent)) return false;
        if (!CheckNicknameSet(ZalraDor.forms.ZalraDorForm.Instance)) return false;

        message = message.Trim();
        new ChatAsyncSend(message, toUser);
        return true;
    }

    public static bool SendChatModMessage(string message,
        Control parent)
    {
        if (!checkConnected(parent)) return false;
        if (!CheckNicknameSet(ZalraDor.forms.ZalraDorForm.Instance)) return false;

        message = message.Trim();
        new ChatAsyncSend(message, true);
        return true;
    }

    /// <summary>
    /// When not connected, a reconnect is started, but this call still returns false, so the user
    /// has to send again after it succeeds.
    /// </summary>
    private static bool checkConnected(Control parent) {
        if (ChatServerConnection.Instance.IsConnected) return true;

        ChatServerConnection.Instance.TryConnect();
        MessageBox.Show(parent, res.GetString("ChatNotConnected"),
            res.GetString("ChatNotConnectedTitle"));
        return false;
    }

    /// <summary>
    /// On an invalid nickname, the chat settings are opened so the user can set one, and the send
    /// is abandoned.
    /// </summary>
    public static bool CheckNicknameSet(Control parent) {
        if (ChatUtil.IsValidNickname()) return true;

        MessageBox.Show(parent, res["NicknameNotSet"],
            res["NicknameNotSetTitle"]);
        ConfigForm.DoShow(ConfigTarget.Chat);
        return false;
    }

    public static void SetReplyToUser(TextBox text, string user, ref string lastReplyUser) {
        if (StringUtil.IsEmpty(user)) return;
        if (!text.Enabled) return;

        String textStr = text.Text;

        if (lastReplyUser != null) {
            String toStr = "@" + lastReplyUser;

            // Only an "@name" at the end of the trimmed text counts as the previous target.
            // IndexOf cuts from its first occurrence.
            if (textStr.Trim().EndsWith(toStr)) {
                textStr = textStr.Trim();

                int lafi = textStr.IndexOf(toStr);

                if (lafi != -1) {
                    textStr = textStr.Substring(0, lafi).Trim();
                }
            }
        }

        // Updated through ref before the text is built, so the caller's field tracks the target
        // the box now ends with.
        lastReplyUser = user;

        if (StringUtil.IsEmpty(textStr)) {
            textStr = "@" + user + ": ";
        }
        else {
            textStr = textStr.Trim() + " @" + user;
        }

        text.Text = textStr;
        text.Focus();
        text.SelectionStart = textStr.Length;
    }

    public static void SetChatAdmin(Control parent, string nickname) {
        if (MessageBox.Show(parent,
                res["AskMakeChatAdmin", nickname],
                res["AskMakeChatAdminTitle"],
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning) != DialogResult.Yes) return;

        // Stays false when the RPC throws, so the "not set" message is shown and the exception
        // only goes to the log.
        bool result = false;

        try {
            using (RpcClient client = new RpcClient(RpcClient.ServerType.Chat)) {
                result = client.SetChatAdmin(nickname);
            }
        }
        catch (Exception e) {
            AppLog.Log("Set chat admin", e);
        }

        MessageBox.Show(parent,
            res[result ? "ChatAdminSet" : "ChatAdminNotSet", nickname],
            res["ChatAdminResultTitle"]);
    }

    /// <summary>
    /// A link that fails to parse or throws is treated as not requesting a download. A download
    /// link is kept only if the user answers Yes.
    /// </summary>
    private static bool askDownloadLink(String url) {
        bool isDownload = false;

        try {
            ZalraDorLink link = ZalraDorLink.ParseLink(url);

            if (link != null && link.StartDownload) isDownload = true;
        }
        catch (Exception) {
        }

        if (isDownload) {
            if (MessageBox.Show(ZalraDor.forms.ZalraDorForm.Instance,
                    res.GetString("LinkDownloadAD"),
                    res.GetString("LinkDownloadTitleAD"),
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) != DialogResult.Yes) {
                isDownload = false;
            }
        }

        return isDownload;
    }

    /// <summary>
    /// Holds one outgoing message. Each constructor starts a new thread at once, so callers only
    /// create it and never keep a reference.
    /// </summary>
    private class ChatAsyncSend {
        private bool chatmod;
        private String message;
        private String toUser;
        private bool privateMessage;

        public ChatAsyncSend(String message, bool chatmod) {
            this.chatmod = chatmod;
            privateMessage = false;
            this.message = message;
            startThread();
        }

        public ChatAsyncSend(String message, String toUser) {
            privateMessage = true;
            this.message = message;
            this.toUser = toUser;
            startThread();
        }

        private void startThread() {
            ThreadUtil.StartThread("CMW.AsyncSend",
                new ThreadStart(run));
        }

        private void run() {
            Program.SetLanguage();
            Exception exception = null;
            bool recon = true;

            // Up to three attempts, with a two-second pause after each failure. The first
            // exception is kept for reporting, and a later success clears it.
            for (int i = 0; i < 3; i++) {
                try {
                    using (RpcClient client = new RpcClient(RpcClient.ServerType.Chat)) {
                        if (privateMessage) {
                            bool result = client.ChatSendPrivateMessage(message, toUser);

                            // A false result or a banned status is a definite refusal: recon is
                            // set false, so the loop stops without retrying.
                            if (!result) {
                                recon = false;
                                throw new ChatException(ChatUtil.resources.GetString("ChatSendFailed"));
                            }
                        }
                        else {
                            RpcClient.ChatBannedStatus banned = client.ChatSendMessage(message, chatmod);

                            if (banned != null) {
                                // The error text combines the banned notice, the ban end time and,
                                // when present, the moderator's comment, separated by blank lines.
                                String args = ChatUtil.resources.GetString("ChatUserBanned") + "\r\n\r\n" +
                                              banned.BannedUntil.ToString();

                                if (StringUtil.IsNotEmpty(banned.Comment))
                                    args += "\r\n\r\n" + ChatUtil.resources.GetString("ModeratorComment") + "\r\n" +
                                            banned.Comment;

                                recon = false;
                                throw new ChatException(args);
                            }
                        }
                    }

                    exception = null;
                    break;
                }
                catch (Exception ex) {
                    if (exception == null) {
                        exception = ex;
                    }

                    if (!recon)
                        break;
                    else {
                        Thread.Sleep(new TimeSpan(0, 0, 2));
                        continue;
                    }
                }
            }

            // Only reached with an exception when every attempt failed or the server refused. The
            // error is shown against the main form from this worker thread.
            if (exception != null) {
                ZalraDorUtil.Error(ZalraDor.forms.ZalraDorForm.Instance, exception);
            }
        }
    }
}

/// <summary>
/// Carries only a user-facing message. ChatAsyncSend throws it for refusals, so they are reported
/// through the same error path as RPC failures.
/// </summary>
public class ChatException : Exception {
    public ChatException(String msg) : base(msg) {
    }
}
}
