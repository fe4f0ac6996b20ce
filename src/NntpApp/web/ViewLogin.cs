/*
 * Handles the login page: form credentials are checked against the stored account, and on a match
 * a session cookie is set and the browser is redirected. When no account is configured yet, the
 * credentials are first tried against the server and kept only if the test passes. Otherwise the
 * page is shown again with a failure message, and the "r" parameter carries the page to return to.
 */
using System;

using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.web
{
    
    public class ViewLogin: WebPage
    {
        public ViewLogin()
        {
        }

        public override void Print(WebContext ctx)
        {
            Title = "Login";
            InitContentBox(ctx);

            DoLogin(ctx);

            ctx.Set("r", ctx.GetParam("r"));
            Template template = ctx.GetTemplate("login");
            Add(template.Get("Main"));

            base.Print(ctx);
        }
        
        /// <summary>
        /// Does nothing unless both fields are filled. Usernames are compared trimmed and
        /// lower-cased, passwords only trimmed, so "Bob " matches "bob" but passwords differing in
        /// case do not.
        /// </summary>
        private void DoLogin(WebContext ctx)
        {
            String login = ctx.GetParam("username");
            String password = ctx.GetParam("password");

            if (StringUtil.IsEmpty(login) || StringUtil.IsEmpty(password)) {
                return;
            }

            if (!AppConfig.Instance.IsAccountConfigured) {
                TryInitAccount(login, password);
            }
            
            if (AppConfig.Instance.IsAccountConfigured &&
                    (NormalizeUsername(login) == NormalizeUsername(AppConfig.Instance.GetLogin()) &&
                    NormalizePassword(password) == NormalizePassword(PlatformSpecific.Instance.GetPassword()))) {
                
                WebSession.SetSessionCookie(ctx.Response);
                RedirectNext(ctx);

            } else {
                ctx.Set("info", ctx.GetTemplate("login").Get("Failed"));
            }
        }

        /// <summary>
        /// Stores the trimmed credentials and tests them with an RPC. If the test fails or throws,
        /// the previous values are restored, with null as "". Settings are saved either way, and an
        /// exception is rethrown after logging.
        /// </summary>
        private void TryInitAccount(String login, String password)
        {
            String oldLogin = AppConfig.Instance.GetLogin();
            String oldPass = PlatformSpecific.Instance.GetPassword();

            bool ok = false;
            try {
                AppConfig.Instance.SetLogin(login.Trim(), password.Trim());
                try {
                    using (RpcClient client = new RpcClient()) {
                        ok = (client.Test() == RpcClient.TestResultEnum.OK);
                    }
                } catch (Exception e) {
                    AppLog.Log(e);
                    ok = false;
                    throw;
                }
                
            } finally {
                if (!ok) {
                    AppConfig.Instance.SetLogin(oldLogin == null ? "" : oldLogin, oldPass == null ? "" : oldPass);
                }
                AppConfig.Instance.Save();
            }
        }

        /// <summary>
        /// Falls back to "/" when the target is empty, not local or starts with /login, and "/"
        /// becomes /newsgroups. For example, "/login?x=1" leads to /newsgroups.
        /// </summary>
        private void RedirectNext(WebContext ctx)
        {
            String r = ctx.GetParam("r");
            if (StringUtil.IsEmpty(r) || !IsLocalPath(r) || r.StartsWith("/login")) {
                r = "/";
            }
            
            if (r == "/") {
                r = "/newsgroups";
            }
            
            throw new WebRedirect(r);
        }

        /// <summary>
        /// A local path starts with a single "/". A path starting with "//" or "/\" could be taken
        /// by browsers as another host, and control characters such as CR or LF are refused.
        /// </summary>
        private bool IsLocalPath(String path)
        {
            if (!path.StartsWith("/") || path.StartsWith("//") || path.StartsWith("/\\")) {
                return false;
            }
            foreach (char ch in path) {
                if (Char.IsControl(ch)) {
                    return false;
                }
            }
            return true;
        }

        private string NormalizeUsername(string str)
        {
            return str == null ? "" : str.Trim().ToLower();
        }

        private string NormalizePassword(string str)
        {
            return str == null ? "" : str.Trim();
        }
    }

}
