using System;
using System.Collections.Generic;
using System.Net.Sockets;

using NntpApp.nntp.chat;
using NntpApp.nntp.thumbnail;
using NntpApp.nntp.update;
using NntpApp.nntp.watch;
using NntpApp.util;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// The client of the provider's services (group index, search, thumbnails, comments, chat,
	/// accounts, uploads, watch lists, updates, administration). One instance holds one TCP
	/// connection to the server the settings name for its server type (AppEvents.
	/// GetRpcServerForType: the server mappings), through the proxy of the settings as the news
	/// connection. A call is its name, whether it is anonymous, the
	/// account login and password when it is not, its arguments and an end mark, all as typed
	/// values of <see cref="RpcStream"/>; the answer is a status (0, or an error code and its
	/// text) and the results.
	/// </summary>
	public class RpcClient : IDisposable
	{
		#region Nested types
		/// <summary>
		/// The part of the program a connection is made for; the settings map each type to a
		/// server (AppEvents.GetRpcServerForType).
		/// </summary>
		public enum ServerType
		{
			Default, DEFAULT, ACTIVE, Active, ADD_QUEUE_CLIENT_READ, Admin, AutoDl, BackendForum,
			CURRENT, Chat, ChatRead, Cockpit, CommentServer, DB, Download, DownloadBackground, Edit,
			FILE, FOREGROUND, FileListServer, FileTracking, Forms, Freezone, GarnefenServer,
			GetThreadFiles, Group, Group0, GroupIndexer, Http, IDLE, Information, LIGHTWEIGHT,
			LoaderAutodl, Local, MainServer, MetaService, Monitoring, NServer, Newsgroup_Info, Nntp,
			PREVIEW, ProxyConfig, Public, Search, SyncServerAccount, THUMBNAILS, Thumbnail, UPLOAD,
			Upload, UploadManager2, UploadServer, UsenetNews, VIRTUAL, WEB_SERVER_GARNEFEN,
			WEB_SERVER_NFO, WEB_SERVER_THUMBNAILS, WEB_SERVER_UPDATE, WebServer, ZalraDor, Zalrador,
			zalraDorKeepAliveCheck, zalraDorUpdates
		}

		/// <summary>
		/// Result of <see cref="Test"/>; OK and Success are the same passed test.
		/// </summary>
		public enum TestResultEnum
		{
			OK = 0,
			Success = 0,
			Error = 1,
			BadConfig = 2,
			Queued = 3,
			SuccessOnlyWithZalraDor = 4
		}

		/// <summary>
		/// One line of the service's own log, as sent by <see cref="GetLog"/>.
		/// </summary>
		public class LogEntry
		{
			public string Message;
			public bool IsError;
			public string ErrType;
			public string ErrMessage;
			public string ErrStacktrace;
		}

		public delegate bool LogEntryDlg(LogEntry entry);

		/// <summary>
		/// One page of the threads of a group and the number of threads the group has.
		/// </summary>
		public class GroupThreadsResult
		{
			public List<Garnefen> Threads = new List<Garnefen>();
			public int NumThreads;

			public static GroupThreadsResult Empty()
			{
				return new GroupThreadsResult();
			}
		}

		/// <summary>
		/// What the service's index holds of one group.
		/// </summary>
		public class GroupOverview
		{
			public int NumThreads;
			public int NumFiles;
			public bool ExistsFiles;
			public bool ExistsThumbnails;
		}

		/// <summary>
		/// The ban that kept a chat message from being sent.
		/// </summary>
		public class ChatBannedStatus
		{
			public DateTime BannedUntil;
			public string Comment;
		}

		/// <summary>
		/// Gets each chat message; returning false ends <see cref="ChatReceive"/>.
		/// </summary>
		public delegate bool ChatMessageReceivedDlg(ChatMessage message);

		public delegate void ProgressEventHandler(int progress, string message);

		public delegate void GarnefenReceivedDlg(Garnefen garnefen);

		public delegate void ArticleReceivedDlg(Article article);
		#endregion

		#region Constants
		private const int MaxBytes = 0x4000000;
		#endregion

		#region Fields
		private TcpClient tcp;
		private ServerType type;
		private bool anonymous;
		private RpcNntpConfig config = new RpcNntpConfig();
		public RpcStream str;
		public event ProgressEventHandler Progress;
		#endregion

		#region Constructor
		public RpcClient() : this(ServerType.Default)
		{
		}

		public RpcClient(ServerType type) : this(GetServerAddress(type), type, false)
		{
		}

		/// <summary>
		/// Connects to the service at the given host:port instead of the one of the settings.
		/// </summary>
		public RpcClient(string address) : this(address, ServerType.Default, false)
		{
		}

		private RpcClient(string address, ServerType type, bool anonymous)
		{
			this.type = type;
			this.anonymous = anonymous;
			string host = address;
			int port = 0;
			int colon = address.LastIndexOf(':');
			if (colon > 0) {
				host = address.Substring(0, colon);
				int.TryParse(address.Substring(colon + 1), out port);
			}
			if (port <= 0) {
				throw new RpcConnectException("bad service address '" + address + "' (host:port)", null);
			}
			try {
				tcp = new TcpClient();
				tcp.NoDelay = true;
				tcp.SendTimeout = config.SendTimeoutSeconds * 1000;
				NntpConnection.Connect(tcp, host, port);
			} catch (Exception e) {
				CloseSocket();
				throw new RpcConnectException("cannot connect to the service at " + address + ": " + e.Message, e);
			}
			str = new RpcStream(tcp.GetStream());
		}

		public static RpcClient Chat()
		{
			return new RpcClient(ServerType.Chat);
		}

		public static RpcClient Edit()
		{
			return new RpcClient(ServerType.Edit);
		}

		public static RpcClient Search()
		{
			return new RpcClient(ServerType.Search);
		}

		public static RpcClient Upload()
		{
			return new RpcClient(ServerType.Upload);
		}

		/// <summary>
		/// A connection whose calls never send the account login.
		/// </summary>
		public static RpcClient SearchAnonymous()
		{
			return new RpcClient(GetServerAddress(ServerType.Search), ServerType.Search, true);
		}

		/// <summary>
		/// host:port of the server the settings give for the type.
		/// </summary>
		private static string GetServerAddress(ServerType type)
		{
			string server = null;
			int port = 0;
			if (AppEvents.GetRpcServerForType != null) {
				AppEvents.GetRpcServerForType(type, out server, out port);
			}
			if (StringUtil.IsEmpty(server)) {
				throw new RpcConnectException("no server is set for " + type, null);
			}
			return server + ":" + port;
		}
		#endregion

		#region Call mechanics
		/// <summary>
		/// Starts the call: its name, whether it is anonymous and, when it is not, the account
		/// login and password. Its arguments follow on <see cref="str"/>; <see cref="CheckError"/>
		/// ends the request and reads the status.
		/// </summary>
		public void Call(string name, bool anonymousCall)
		{
			AppLog.Trace("RpcClient", type + ": " + name);
			tcp.ReceiveTimeout = config.ReceiveTimeoutSeconds * 1000;
			str.SendString(name);
			bool sendLogin = !anonymousCall && !anonymous && AppConfig.Instance != null && AppConfig.Instance.IsAccountConfigured;
			str.SendBool(!sendLogin);
			if (sendLogin) {
				str.SendString(AppConfig.Instance.GetLogin());
				str.SendString(AppConfig.Instance.GetPassword());
			}
		}

		/// <summary>
		/// Ends the request and reads the status of the call; throws the service's error.
		/// </summary>
		public void CheckError()
		{
			str.SendEnd();
			str.Flush();
			int status = str.GetInt();
			if (status != 0) {
				string message = str.GetString();
				throw new RpcException(status, message);
			}
		}

		private void Begin(string name)
		{
			Call(name, false);
		}

		private void BeginAnonymous(string name)
		{
			Call(name, true);
		}

		/// <summary>
		/// For calls that stream for as long as the service has something to send.
		/// </summary>
		private void NoReceiveTimeout()
		{
			tcp.ReceiveTimeout = 0;
		}

		public void Close()
		{
			CloseSocket();
		}

		private void CloseSocket()
		{
			TcpClient t = tcp;
			tcp = null;
			if (t != null) {
				try {
					t.Close();
				} catch (Exception) {
				}
			}
		}

		void IDisposable.Dispose()
		{
			CloseSocket();
		}
		#endregion

		#region Wire helpers
		private void SendLongs(IEnumerable<long> ids)
		{
			List<long> list = new List<long>(ids);
			str.SendInt(list.Count);
			foreach (long id in list) {
				str.SendLong(id);
			}
		}

		private void SendStrings(List<string> list)
		{
			str.SendInt(list.Count);
			foreach (string s in list) {
				str.SendString(s);
			}
		}

		private void SendGroupsOf(NewsgroupList.Category category)
		{
			List<string> names = new List<string>();
			if (category != null) {
				foreach (Newsgroup g in NewsgroupList.Subscribed.GetNewsgroupsForCategory(category)) {
					names.Add(g.Name);
				}
			}
			SendStrings(names);
		}

		private static long ToMillis(DateTime date)
		{
			if (date == DateTime.MinValue) {
				return 0;
			}
			return (long)(date.ToUniversalTime() - Epoch).TotalMilliseconds;
		}

		private static DateTime FromMillis(long millis)
		{
			if (millis == 0) {
				return DateTime.MinValue;
			}
			return Epoch.AddMilliseconds(millis).ToLocalTime();
		}

		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// A thread: id, title, message id, group, size, first and last date, files, comments,
		/// rating (-1 none), type, whether it has an NFO and thumbnails, and the poster.
		/// </summary>
		private Garnefen ReadGarnefen()
		{
			Garnefen g = new Garnefen();
			g.GarnefenID = str.GetLong();
			g.Title = str.GetString();
			g.MessageID = str.GetString();
			g.Newsgroup = str.GetString();
			g.Size = str.GetLong();
			g.FirstDate = FromMillis(str.GetLong());
			g.LastDate = FromMillis(str.GetLong());
			g.CountFiles = str.GetInt();
			g.NumComments = str.GetInt();
			g.AvgRating = str.GetInt();
			g.ThreadType = str.GetInt();
			g.IsNfo = str.GetBool();
			g.FlagContainsThumbnails = str.GetBool();
			g.User = str.GetString();
			return g;
		}

		private List<Garnefen> ReadGarnefens()
		{
			int count = str.GetInt();
			List<Garnefen> list = new List<Garnefen>(count);
			for (int i = 0; i < count; i++) {
				list.Add(ReadGarnefen());
			}
			return list;
		}

		/// <summary>
		/// A file: file id, thread id, subject, poster, group, date and its parts (number,
		/// message id, size) out of the total the subject names.
		/// </summary>
		private Article ReadArticle()
		{
			ServerArticle a = new ServerArticle();
			a.FileID = str.GetLong();
			a.ThreadID = str.GetLong();
			a.Subject = str.GetString();
			a.Author = str.GetString();
			a.Newsgroup = str.GetString();
			DateTime date = FromMillis(str.GetLong());
			a.TotalParts = str.GetInt();
			int parts = str.GetInt();
			for (int i = 0; i < parts; i++) {
				Article part = new Article();
				int number = str.GetInt();
				part.MessageID = str.GetString();
				part.Size = str.GetLong();
				part.Subject = a.Subject;
				part.Author = a.Author;
				part.Newsgroup = a.Newsgroup;
				part.Date = date;
				a.Add(part, number);
			}
			a.Date = date;
			return a;
		}

		private List<Article> ReadArticles()
		{
			int count = str.GetInt();
			List<Article> list = new List<Article>(count);
			for (int i = 0; i < count; i++) {
				list.Add(ReadArticle());
			}
			return list;
		}

		private Comment ReadComment()
		{
			Comment c = new Comment();
			c.CommentID = str.GetLong();
			c.ThreadID = str.GetLong();
			c.Author = str.GetString();
			c.Text = str.GetString();
			c.Rating = str.GetInt();
			c.RatingAudio = str.GetInt();
			c.RatingImage = str.GetInt();
			c.Language = str.GetString();
			c.Created = FromMillis(str.GetLong());
			c.UserColor = str.GetInt();
			return c;
		}

		/// <summary>
		/// A thumbnail: the file it shows, its file name and title, original and thumb size and
		/// the picture.
		/// </summary>
		private Thumbnail ReadThumbnail()
		{
			ServerArticle a = (ServerArticle)ReadArticle();
			Thumbnail t = new Thumbnail(a);
			t.FileID = a.FileID;
			t.MessageID = a.MessageID;
			t.Newsgroup = a.Newsgroup;
			t.FileSize = a.Size;
			t.FileDate = a.Date;
			t.Author = a.Author;
			t.FileName = str.GetString();
			t.Title = str.GetString();
			t.OrigWidth = str.GetInt();
			t.OrigHeight = str.GetInt();
			t.ThumbWidth = str.GetInt();
			t.ThumbHeight = str.GetInt();
			t.Content = str.GetByteArray(MaxBytes);
			return t;
		}

		/// <summary>
		/// Thumbnails come as the total count, then each one behind a true mark, ended by false.
		/// Once the receiver returns false the rest are read and dropped.
		/// </summary>
		private void ReadThumbnails(ref int total, ReceiveThumbnailDlg dlg, object param)
		{
			total = str.GetInt();
			bool wanted = true;
			while (str.GetBool()) {
				Thumbnail t = ReadThumbnail();
				if (wanted && dlg != null) {
					wanted = dlg(param, t, total);
				}
			}
		}

		private List<ThumbnailOverview> ReadThumbnailOverviews()
		{
			int count = str.GetInt();
			List<ThumbnailOverview> list = new List<ThumbnailOverview>(count);
			for (int i = 0; i < count; i++) {
				ThumbnailOverview o = new ThumbnailOverview();
				o.GroupID = str.GetLong();
				o.Date = str.GetInt();
				o.FileIDFirst = str.GetLong();
				o.FileIDLast = str.GetLong();
				o.NumFiles = str.GetInt();
				list.Add(o);
			}
			return list;
		}

		private ChatMessage ReadChatMessage()
		{
			ChatMessage m = new ChatMessage();
			m.MessageType = (ChatMessage.MessageTypeEnum)str.GetInt();
			m.User = str.GetString();
			m.UserIsAdmin = str.GetBool();
			m.Message = str.GetString();
			m.RoomID = str.GetLong();
			m.Date = FromMillis(str.GetLong());
			int color = str.GetInt();
			if (color != -1) {
				m.IsColor = true;
				m.Color = XColor.DecodeChatColor(color);
			}
			m.CommentThreadID = str.GetLong();
			m.CommentThreadTitle = str.GetString();
			m.CommentUser = str.GetString();
			m.CommentRating = str.GetInt();
			m.CommentText = str.GetString();
			m.CommentID = str.GetLong();
			m.VoteID = str.GetLong();
			m.VoteBanUser = str.GetString();
			m.VoteTime = str.GetInt();
			int users = str.GetInt();
			if (users >= 0) {
				m.UserList = new ChatUser[users];
				for (int i = 0; i < users; i++) {
					m.UserList[i] = new ChatUser(str.GetString(), str.GetBool());
					m.UserList[i].IsKnown = str.GetBool();
				}
			}
			if (m.CommentThreadID > 0) {
				m.CommentThread = new Garnefen();
				m.CommentThread.GarnefenID = m.CommentThreadID;
				m.CommentThread.MessageID = m.CommentThreadID.ToString();
				m.CommentThread.Title = m.CommentThreadTitle;
			}
			if (m.MessageType == ChatMessage.MessageTypeEnum.RenameGarnefen) {
				m.RenameGarnefen = m.CommentThread;
			}
			return m;
		}

		private UpdateVersionInfo ReadVersionInfo()
		{
			if (!str.GetBool()) {
				return null;
			}
			UpdateVersionInfo v = new UpdateVersionInfo();
			v.Version = str.GetString();
			v.Variant = (ProgramVariant)str.GetInt();
			v.ReleaseType = (ReleaseType)str.GetInt();
			v.UpdateURL = str.GetString();
			v.SetupSize = str.GetLong();
			v.UpdateOnlyIfOlder = str.GetString();
			v.Created = FromMillis(str.GetLong());
			v.LastModified = FromMillis(str.GetLong());
			return v;
		}

		private void SendVersionInfo(UpdateVersionInfo v)
		{
			str.SendString(v.Version);
			str.SendInt((int)v.Variant);
			str.SendInt((int)v.ReleaseType);
			str.SendString(v.UpdateURL);
			str.SendLong(v.SetupSize);
			str.SendString(v.UpdateOnlyIfOlder);
			str.SendLong(ToMillis(v.Created));
			str.SendLong(ToMillis(v.LastModified));
		}

		private Watch ReadWatch()
		{
			Watch w = new Watch();
			w.WatchID = str.GetLong();
			w.Category = str.GetString();
			w.QueryStr = str.GetString();
			w.Enabled = str.GetBool();
			w.Name = str.GetString();
			w.ValidUntil = FromMillis(str.GetLong());
			w.MaxResults = str.GetInt();
			return w;
		}
		#endregion

		#region Account and status
		public TestResultEnum Test()
		{
			Begin("Test");
			CheckError();
			return (TestResultEnum)str.GetInt();
		}

		/// <summary>
		/// The state of the configured account; days is what is left of it, managed whether it
		/// is run by a partner.
		/// </summary>
		public AccountStatusEnum GetAccountStatus(out long days, out bool managed)
		{
			Call("GetAccountStatus", false);
			CheckError();
			AccountStatusEnum status = (AccountStatusEnum)str.GetInt();
			days = str.GetLong();
			managed = str.GetBool();
			return status;
		}

		public CaptchaChallenge GetCaptcha(string key)
		{
			BeginAnonymous("GetCaptcha");
			str.SendString(key);
			CheckError();
			CaptchaChallenge c = new CaptchaChallenge();
			c.ChallengeHash = str.GetString();
			c.ImageDataPNG = str.GetByteArray(MaxBytes);
			return c;
		}

		public string GetPublicKey()
		{
			Begin("GetPublicKey");
			CheckError();
			return str.GetString();
		}

		public string GetServerVersion()
		{
			BeginAnonymous("GetServerVersion");
			CheckError();
			return str.GetString();
		}

		/// <summary>
		/// Streams the service's log to the receiver until it returns false or the connection
		/// ends.
		/// </summary>
		public void GetLog(LogEntryDlg dlg)
		{
			Begin("GetLog");
			NoReceiveTimeout();
			CheckError();
			while (str.GetBool()) {
				LogEntry e = new LogEntry();
				e.Message = str.GetString();
				e.IsError = str.GetBool();
				e.ErrType = str.GetString();
				e.ErrMessage = str.GetString();
				e.ErrStacktrace = str.GetString();
				if (!dlg(e)) {
					return;
				}
			}
		}
		#endregion

		#region Groups, threads and files
		public GroupThreadsResult GetGroupThreads(Newsgroup newsgroup, string position, long offset, int count, bool sortDate)
		{
			return GetGroupThreads(newsgroup.Name, position, (int)offset, count, sortDate);
		}

		/// <summary>
		/// A page of count threads of the group, sorted by date (else by rating); with position
		/// "end" the offset counts from the newest thread.
		/// </summary>
		public GroupThreadsResult GetGroupThreads(string newsgroup, string position, int offset, int count, bool sortDate)
		{
			List<string> groups = new List<string>();
			groups.Add(newsgroup);
			return GetGroupThreadsVirtual(groups, position, offset, count, sortDate);
		}

		public GroupThreadsResult GetGroupThreadsVirtual(List<string> newsgroups, string position, int offset, int count, bool sortDate)
		{
			Begin("GetGroupThreads");
			SendStrings(newsgroups);
			str.SendString(position);
			str.SendInt(offset);
			str.SendInt(count);
			str.SendBool(sortDate);
			CheckError();
			GroupThreadsResult r = new GroupThreadsResult();
			r.NumThreads = str.GetInt();
			r.Threads = ReadGarnefens();
			return r;
		}

		public GroupThreadsResult GetGroupThreadsSystem(SystemCategory category, string position, int offset, int count, bool sortDate)
		{
			List<string> names = new List<string>();
			foreach (Newsgroup g in NewsgroupList.Subscribed.GetNewsgroupsForCategory(category)) {
				names.Add(g.Name);
			}
			return GetGroupThreadsVirtual(names, position, offset, count, sortDate);
		}

		/// <summary>
		/// Every group the service indexes, each handed over as it arrives with the number of
		/// groups.
		/// </summary>
		public void GetGroupList(NntpProtocol.GroupReceiver receiver)
		{
			Begin("GetGroupList");
			NoReceiveTimeout();
			CheckError();
			int count = str.GetInt();
			for (int i = 0; i < count; i++) {
				ServerGroup g = new ServerGroup();
				g.Name = str.GetString();
				g.ID = str.GetLong();
				g.NumFiles = str.GetInt();
				g.NumThreads = str.GetInt();
				g.NumArticles = str.GetInt();
				g.Thumbnails = str.GetBool();
				g.Search = str.GetBool();
				g.LastUpdated = FromMillis(str.GetLong());
				g.NewsgroupType = str.GetString();
				g.PresetCategoryIDs = new int[str.GetInt()];
				for (int j = 0; j < g.PresetCategoryIDs.Length; j++) {
					g.PresetCategoryIDs[j] = str.GetInt();
				}
				receiver(g.ToNewsgroup(), count);
			}
		}

		public GroupOverview GetGroupOverview(string newsgroup)
		{
			Begin("GetGroupOverview");
			str.SendString(newsgroup);
			CheckError();
			GroupOverview o = new GroupOverview();
			o.NumThreads = str.GetInt();
			o.NumFiles = str.GetInt();
			o.ExistsFiles = o.NumFiles > 0;
			o.ExistsThumbnails = str.GetBool();
			return o;
		}

		public List<Article> GetGroupFiles(string newsgroup, int start, int count, out int totalCount)
		{
			Begin("GetGroupFiles");
			str.SendString(newsgroup);
			str.SendInt(start);
			str.SendInt(count);
			CheckError();
			totalCount = str.GetInt();
			return ReadArticles();
		}

		public List<Article> GetThreadFiles(long threadID, out Garnefen thread)
		{
			Begin("GetThreadFiles");
			str.SendLong(threadID);
			CheckError();
			thread = str.GetBool() ? ReadGarnefen() : null;
			List<Article> files = ReadArticles();
			if (thread != null) {
				thread.Articles = files;
			}
			return files;
		}

		/// <summary>
		/// The files of a thread, each with the view state the status store holds for it.
		/// </summary>
		public List<Article> GetThreadFiles(long threadID, out Garnefen thread, ArticleStatus status)
		{
			List<Article> files = GetThreadFiles(threadID, out thread);
			foreach (Article a in files) {
				ArticleStatus.Status s = status.Get(a.MessageID, false);
				if (s != null) {
					a.SetState(s.ArticleState);
				}
			}
			return files;
		}

		public List<Article> GetArticles(long[] fileIDs)
		{
			Begin("GetArticles");
			SendLongs(fileIDs);
			CheckError();
			return ReadArticles();
		}

		public void GarnefenExists(long[] ids, ref Set<long> exist, ref Set<long> notExist)
		{
			Begin("GarnefenExists");
			SendLongs(ids);
			CheckError();
			foreach (long id in ids) {
				if (str.GetBool()) {
					exist.Add(id);
				} else {
					notExist.Add(id);
				}
			}
		}

		public List<Garnefen> GetSimilarGarnefens(long threadID, int count, int page)
		{
			Begin("GetSimilarGarnefens");
			str.SendLong(threadID);
			str.SendInt(count);
			str.SendInt(page);
			CheckError();
			return ReadGarnefens();
		}

		public byte[] GetNfoFile(long threadID)
		{
			Begin("GetNfoFile");
			str.SendLong(threadID);
			CheckError();
			return str.GetByteArray(MaxBytes);
		}
		#endregion

		#region Search
		/// <summary>
		/// Files whose subject holds every word of the query, in the server category given by
		/// its code ("" or ALL for every group).
		/// </summary>
		public List<Article> SearchFiles(string query, string category, bool binaries, bool headers)
		{
			Begin("SearchFiles");
			str.SendString(query);
			str.SendString(category);
			SendStrings(new List<string>());
			str.SendBool(binaries);
			str.SendBool(headers);
			CheckError();
			return ReadArticles();
		}

		public void SearchFilesVirtual(string query, NewsgroupList.Category category, bool binaries, bool headers, ArticleReceivedDlg dlg)
		{
			Begin("SearchFiles");
			str.SendString(query);
			str.SendString("");
			SendGroupsOf(category);
			str.SendBool(binaries);
			str.SendBool(headers);
			CheckError();
			foreach (Article a in ReadArticles()) {
				dlg(a);
			}
		}

		/// <summary>
		/// Threads whose title holds every word of the query; when none does, the service
		/// answers threads holding any word and sets relaxed.
		/// </summary>
		public void SearchGarnefensVirtual(string query, NewsgroupList.Category category, bool erotic, out bool relaxed, bool sortRating, GarnefenReceivedDlg dlg)
		{
			Begin("SearchThreads");
			str.SendString(query);
			str.SendString("");
			SendGroupsOf(category);
			str.SendBool(erotic);
			str.SendBool(sortRating);
			CheckError();
			relaxed = str.GetBool();
			foreach (Garnefen g in ReadGarnefens()) {
				dlg(g);
			}
		}

		/// <summary>
		/// Threads matching the query in the server category given by its code, as above.
		/// </summary>
		public List<Garnefen> SearchGarnefens(string query, string category, out bool relaxed)
		{
			Begin("SearchThreads");
			str.SendString(query);
			str.SendString(category);
			SendStrings(new List<string>());
			str.SendBool(false);
			str.SendBool(false);
			CheckError();
			relaxed = str.GetBool();
			return ReadGarnefens();
		}

		/// <summary>
		/// The threads holding the file; the service reports its progress on the way.
		/// </summary>
		public List<Garnefen> SearchThreadsContainingfile(long fileID)
		{
			Begin("SearchThreadsContainingFile");
			str.SendLong(fileID);
			NoReceiveTimeout();
			CheckError();
			while (str.GetBool()) {
				int progress = str.GetInt();
				string message = str.GetString();
				if (Progress != null) {
					Progress(progress, message);
				}
			}
			return ReadGarnefens();
		}
		#endregion

		#region Thumbnails
		public List<ThumbnailOverview> GetThumbnailOverview(Newsgroup newsgroup)
		{
			return GetThumbnailOverview(newsgroup.Name);
		}

		public List<ThumbnailOverview> GetThumbnailOverview(string newsgroup)
		{
			List<string> groups = new List<string>();
			groups.Add(newsgroup);
			return GetThumbnailOverviewVirtual(groups);
		}

		public List<ThumbnailOverview> GetThumbnailOverviewVirtual(List<string> newsgroups)
		{
			Begin("GetThumbnailOverview");
			SendStrings(newsgroups);
			CheckError();
			return ReadThumbnailOverviews();
		}

		public List<ThumbnailOverview> GetThumbnailOverviewSystem(SystemCategory category)
		{
			Begin("GetThumbnailOverview");
			SendGroupsOf(category);
			CheckError();
			return ReadThumbnailOverviews();
		}

		/// <summary>
		/// The thumbnails of the group's images of one day (yyyymmdd, 0 for all), from index
		/// from to index to.
		/// </summary>
		public void GetThumbnailsForGroup(string newsgroup, int date, int from, int to, ref int total, ReceiveThumbnailDlg dlg, object param)
		{
			List<string> groups = new List<string>();
			groups.Add(newsgroup);
			GetThumbnailsForGroupVirtual(groups, date, from, to, ref total, dlg, param);
		}

		public void GetThumbnailsForGroupVirtual(List<string> newsgroups, int date, int from, int to, ref int total, ReceiveThumbnailDlg dlg, object param)
		{
			Begin("GetThumbnailsForGroup");
			SendStrings(newsgroups);
			str.SendInt(date);
			str.SendInt(from);
			str.SendInt(to);
			CheckError();
			ReadThumbnails(ref total, dlg, param);
		}

		public void GetThumbnailsForGroupSystem(SystemCategory category, int date, int from, int to, ref int total, ReceiveThumbnailDlg dlg, object param)
		{
			Begin("GetThumbnailsForGroup");
			SendGroupsOf(category);
			str.SendInt(date);
			str.SendInt(from);
			str.SendInt(to);
			CheckError();
			ReadThumbnails(ref total, dlg, param);
		}

		public void GetThumbnailsForThread(long threadID, int offset, int count, ReceiveThumbnailDlg dlg, object param)
		{
			Begin("GetThumbnailsForThread");
			str.SendLong(threadID);
			str.SendInt(offset);
			str.SendInt(count);
			CheckError();
			int total = 0;
			ReadThumbnails(ref total, dlg, param);
		}

		public void SearchThumbnails(string query, int from, int to, ref int total, ReceiveThumbnailDlg dlg, object param)
		{
			Begin("SearchThumbnails");
			str.SendString(query);
			str.SendInt(from);
			str.SendInt(to);
			CheckError();
			ReadThumbnails(ref total, dlg, param);
		}
		#endregion

		#region Comments
		public List<Comment> GetComments(long threadID)
		{
			Begin("GetComments");
			str.SendLong(threadID);
			CheckError();
			int count = str.GetInt();
			List<Comment> list = new List<Comment>(count);
			for (int i = 0; i < count; i++) {
				list.Add(ReadComment());
			}
			return list;
		}

		/// <summary>
		/// Stores the comment and rating of a thread; with toChat the service also shows it in the
		/// chat room instead.
		/// </summary>
		public void CreateComment(Comment comment, bool toChat)
		{
			Begin("CreateComment");
			str.SendLong(comment.ThreadID);
			str.SendLong(comment.CommentID);
			str.SendString(ChatUtil.GetNickname());
			str.SendString(comment.Text);
			str.SendInt(comment.Rating);
			str.SendInt(comment.RatingAudio);
			str.SendInt(comment.RatingImage);
			str.SendString(comment.Language);
			str.SendInt(comment.UserColor);
			str.SendBool(toChat);
			str.SendLong(Settings.ChatRoomID);
			CheckError();
			comment.CommentID = str.GetLong();
		}
		#endregion

		#region Chat
		/// <summary>
		/// Joins the chat room under the configured nickname and hands every message to the
		/// receiver until it returns false or the connection ends.
		/// </summary>
		public void ChatReceive(ChatMessageReceivedDlg dlg)
		{
			Begin("ChatReceive");
			str.SendString(ChatUtil.GetNickname());
			str.SendLong(Settings.ChatRoomID);
			NoReceiveTimeout();
			CheckError();
			for (;;) {
				ChatMessage m = ReadChatMessage();
				if (!dlg(m)) {
					return;
				}
			}
		}

		/// <summary>
		/// Sends a message to the chat room; returns the ban when the user may not write.
		/// </summary>
		public ChatBannedStatus ChatSendMessage(string message, bool chatmod)
		{
			Begin("ChatSendMessage");
			str.SendString(ChatUtil.GetNickname());
			str.SendLong(Settings.ChatRoomID);
			str.SendString(message);
			str.SendBool(chatmod);
			str.SendInt(AppConfig.Instance.GetUseChatColors() ? XColor.EncodeChatColor(AppConfig.Instance.GetChatColor()) : -1);
			CheckError();
			if (!str.GetBool()) {
				return null;
			}
			ChatBannedStatus banned = new ChatBannedStatus();
			banned.BannedUntil = FromMillis(str.GetLong());
			banned.Comment = str.GetString();
			return banned;
		}

		public bool ChatSendPrivateMessage(string message, string toUser)
		{
			Begin("ChatSendPrivateMessage");
			str.SendString(ChatUtil.GetNickname());
			str.SendLong(Settings.ChatRoomID);
			str.SendString(toUser);
			str.SendString(message);
			CheckError();
			return str.GetBool();
		}

		public void ChatNotify(string user)
		{
			Begin("ChatNotify");
			str.SendString(ChatUtil.GetNickname());
			str.SendLong(Settings.ChatRoomID);
			str.SendString(user);
			CheckError();
		}

		public void ChatBanUser(string nickname, int days, string comment, bool byVote, bool silent)
		{
			Begin("ChatBanUser");
			str.SendString(nickname);
			str.SendInt(days);
			str.SendString(comment);
			str.SendBool(byVote);
			str.SendBool(silent);
			CheckError();
		}

		public void ChatBanVoteRequest(string me, string user)
		{
			Begin("ChatBanVoteRequest");
			str.SendString(me);
			str.SendString(user);
			str.SendLong(Settings.ChatRoomID);
			CheckError();
		}

		/// <summary>
		/// Frees a registered nickname with the token the service mailed; anonymous names start
		/// with the prefix.
		/// </summary>
		public bool ChatUnregister(string token, string anonymousPrefix)
		{
			Begin("ChatUnregister");
			str.SendString(token);
			str.SendString(anonymousPrefix);
			CheckError();
			return str.GetBool();
		}

		/// <summary>
		/// Makes the nickname this account's; with register no other account may take it.
		/// </summary>
		public void ChatSetNickname(string nickname, bool register)
		{
			Begin("ChatSetNickname");
			str.SendString(nickname);
			str.SendBool(register);
			CheckError();
		}

		public bool SetChatAdmin(string nickname)
		{
			Begin("SetChatAdmin");
			str.SendString(nickname);
			CheckError();
			return str.GetBool();
		}
		#endregion

		#region Watch lists
		public List<Watch> WatchList()
		{
			Begin("WatchList");
			CheckError();
			int count = str.GetInt();
			List<Watch> list = new List<Watch>(count);
			for (int i = 0; i < count; i++) {
				list.Add(ReadWatch());
			}
			return list;
		}

		/// <summary>
		/// Stores the watch; a new one (id 0) gets its id from the service.
		/// </summary>
		public void WatchSet(Watch watch)
		{
			Begin("WatchSet");
			str.SendLong(watch.WatchID);
			str.SendString(watch.Category);
			str.SendString(watch.QueryStr);
			str.SendBool(watch.Enabled);
			str.SendString(watch.Name);
			str.SendLong(ToMillis(watch.ValidUntil));
			str.SendInt(watch.MaxResults);
			CheckError();
			watch.WatchID = str.GetLong();
		}

		public void WatchDelete(long watchID)
		{
			Begin("WatchDelete");
			str.SendLong(watchID);
			CheckError();
		}

		/// <summary>
		/// The threads the watches found; onlyNew leaves out those already reported, and
		/// markSeen makes the service count these as reported.
		/// </summary>
		public List<WatchResult> WatchResults(bool onlyNew, bool markSeen)
		{
			Begin("WatchResults");
			str.SendBool(onlyNew);
			str.SendBool(markSeen);
			CheckError();
			int count = str.GetInt();
			List<WatchResult> list = new List<WatchResult>(count);
			for (int i = 0; i < count; i++) {
				WatchResult r = new WatchResult();
				r.Watch = ReadWatch();
				r.Thread = ReadGarnefen();
				list.Add(r);
			}
			return list;
		}

		public WatchConfig WatchGetCfg()
		{
			Begin("WatchGetCfg");
			CheckError();
			if (!str.GetBool()) {
				return null;
			}
			WatchConfig c = new WatchConfig();
			c.NotifyMail = str.GetBool();
			c.MailAddress = str.GetString();
			c.MailDaily = str.GetBool();
			c.MailTime = str.GetInt();
			c.Language = str.GetString();
			return c;
		}

		public void WatchSetCfg(WatchConfig cfg)
		{
			Begin("WatchSetCfg");
			str.SendBool(cfg.NotifyMail);
			str.SendString(cfg.MailAddress);
			str.SendBool(cfg.MailDaily);
			str.SendInt(cfg.MailTime);
			str.SendString(cfg.Language);
			CheckError();
		}
		#endregion

		#region Updates and releases
		public UpdateVersionInfo UpdateCheck(UpdateCheckMode mode)
		{
			BeginAnonymous("UpdateCheck");
			str.SendString(typeof(RpcClient).Assembly.GetName().Version.ToString());
			str.SendInt((int)mode);
			str.SendBool(AppConfig.Instance.GetInstallBetaVersions());
			CheckError();
			return ReadVersionInfo();
		}

		/// <summary>
		/// Writes the setup of the release to the stream as it comes, telling the percent done.
		/// </summary>
		public void GetReleaseSetup(UpdateVersionInfo info, System.IO.Stream output, UpdateProgressDlg progress)
		{
			BeginAnonymous("GetReleaseSetup");
			str.SendString(info.Version);
			str.SendInt((int)info.Variant);
			NoReceiveTimeout();
			CheckError();
			long total = str.GetLong();
			long done = 0;
			while (str.GetBool()) {
				byte[] chunk = str.GetByteArray(MaxBytes);
				output.Write(chunk, 0, chunk.Length);
				done += chunk.Length;
				progress(info, total > 0 ? (int)(done * 100 / total) : 100);
			}
		}

		public List<UpdateStat> GetUpdateStat()
		{
			Begin("GetUpdateStat");
			CheckError();
			int count = str.GetInt();
			List<UpdateStat> list = new List<UpdateStat>(count);
			for (int i = 0; i < count; i++) {
				UpdateStat s = new UpdateStat();
				s.Version = str.GetString();
				s.Count = str.GetInt();
				s.Percent = str.GetInt();
				list.Add(s);
			}
			return list;
		}

		public List<UpdateVersionInfo> ReleaseList(string password)
		{
			Begin("ReleaseList");
			str.SendString(password);
			CheckError();
			int count = str.GetInt();
			List<UpdateVersionInfo> list = new List<UpdateVersionInfo>(count);
			for (int i = 0; i < count; i++) {
				list.Add(ReadVersionInfo());
			}
			return list;
		}

		public void ReleaseUpdate(string password, UpdateVersionInfo info, byte[] setup)
		{
			Begin("ReleaseUpdate");
			str.SendString(password);
			SendVersionInfo(info);
			str.SendByteArray(setup, 0, setup == null ? 0 : setup.Length);
			CheckError();
		}

		public void ReleaseDelete(string password, string version, ProgramVariant variant)
		{
			Begin("ReleaseDelete");
			str.SendString(password);
			str.SendString(version);
			str.SendInt((int)variant);
			CheckError();
		}
		#endregion

		#region Administration
		public AdminAccountInfo GetAccount(string login)
		{
			Begin("GetAccount");
			str.SendString(login);
			CheckError();
			if (!str.GetBool()) {
				return null;
			}
			AdminAccountInfo a = new AdminAccountInfo();
			a.Login = str.GetString();
			a.FoundDatabase = str.GetBool();
			a.AllowRenameGarnefens = str.GetBool();
			a.AllowThumbnails = str.GetBool();
			a.ChatBanned = str.GetBool();
			a.Role = str.GetString();
			a.TrialExpired = str.GetBool();
			a.FoundRadius = str.GetBool();
			a.Flatrate = str.GetBool();
			a.BytesDownloaded = str.GetLong();
			a.BytesRemaining = str.GetLong();
			a.BytesUploaded = str.GetLong();
			a.UploadEnabled = str.GetBool();
			a.Flags = str.GetInt();
			return a;
		}

		private void AdminCall(string name, string login, bool flag)
		{
			Begin(name);
			str.SendString(login);
			str.SendBool(flag);
			CheckError();
		}

		public void SetAccountAllowRename(string login, bool allow)
		{
			AdminCall("SetAccountAllowRename", login, allow);
		}

		public void SetAccountRemoveChatBan(string login)
		{
			AdminCall("SetAccountRemoveChatBan", login, false);
		}

		public void SetAccountUploadEnabled(string login, bool enabled)
		{
			AdminCall("SetAccountUploadEnabled", login, enabled);
		}

		/// <summary>
		/// The action log's rename items: restrict takes the user's right to rename away, false gives it back.
		/// </summary>
		public void SetAllowRename(long userID, bool restrict)
		{
			AdminCall("SetAccountAllowRename", userID.ToString(), !restrict);
		}

		public List<ActionLog> GetLogEntries()
		{
			Begin("GetActionLog");
			CheckError();
			int count = str.GetInt();
			List<ActionLog> list = new List<ActionLog>(count);
			for (int i = 0; i < count; i++) {
				ActionLog a = new ActionLog();
				a.ID = str.GetLong();
				a.Action = str.GetString();
				a.Created = FromMillis(str.GetLong());
				a.Param1 = str.GetString();
				a.Param2 = str.GetString();
				a.Param3 = str.GetString();
				a.ThreadID = str.GetLong();
				a.FileID = str.GetLong();
				a.GroupID = str.GetLong();
				a.UserID = str.GetLong();
				a.SearchableText = str.GetString();
				list.Add(a);
			}
			return list;
		}

		public void DeleteActionLog()
		{
			Begin("DeleteActionLog");
			CheckError();
		}

		public void UndoActions(List<long> actionIDs)
		{
			Begin("UndoActions");
			SendLongs(actionIDs);
			CheckError();
		}

		public void UndoActionsForUser(long userID)
		{
			Begin("UndoActionsForUser");
			str.SendLong(userID);
			CheckError();
		}

		public void DeleteThread(long threadID)
		{
			BatchDeleteThread(new long[] { threadID });
		}

		public void BatchDeleteThread(long[] threadIDs)
		{
			Begin("DeleteThreads");
			SendLongs(threadIDs);
			CheckError();
		}

		public void DeleteFiles(List<long> fileIDs)
		{
			Begin("DeleteFiles");
			SendLongs(fileIDs);
			CheckError();
		}

		/// <summary>
		/// Removes every file of the poster; returns the poster the service deleted, or null.
		/// </summary>
		public string DeleteUploader(string poster)
		{
			Begin("DeleteUploader");
			str.SendString(poster);
			CheckError();
			return str.GetString();
		}

		/// <summary>
		/// Gives the thread a new title; the chat room is told.
		/// </summary>
		public void RenameThread(long threadID, string title)
		{
			Begin("RenameThread");
			str.SendLong(threadID);
			str.SendString(title);
			CheckError();
		}

		public void JoinThreads(long[] threadIDs, string title)
		{
			Begin("JoinThreads");
			SendLongs(threadIDs);
			str.SendString(title);
			CheckError();
		}

		public void SplitThread(long threadID, long[] fileIDs, string title)
		{
			Begin("SplitThread");
			str.SendLong(threadID);
			SendLongs(fileIDs);
			str.SendString(title);
			CheckError();
		}
		#endregion
	}
}
