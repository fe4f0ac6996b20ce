/*
 * Declares one non-generic subclass of the generic Table control for each row type the program
 * shows, so each table can be named by a plain class name instead of a constructed generic type.
 * None of these subclasses adds members, so they all behave exactly like Table<T> for their item
 * type. KeyValue is a small mutable pair of strings that serves as the row type for TableKeyValue.
 */
using System.Windows.Forms;
using NntpApp.nntp;

namespace NntpApp.controls
{
	public class TableGarnefen : Table<Garnefen> {}
	public class TableArticle : Table<Article> {}
	public class TableString : Table<string> {}
	public class TableNewsgroup : Table<Newsgroup> {}
	/// <summary>
	/// Types outside NntpApp.nntp are written with their full namespace, because that is the only
	/// application namespace imported here.
	/// </summary>
	public class TableTask : Table<NntpApp.task.Task> {}
	public class TableDownloadTask : Table<NntpApp.nntp.autodl.DownloadTask> {}
	public class TableDownloadTaskFileItem : Table<NntpApp.nntp.autodl.DownloadTask.FileItem> {}
	public class TableFolderTarget : Table<NntpApp.nntp.autodl.FolderTarget> {}
	public class TableVerifyFileInfo : Table<NntpApp.nntp.verify.VerifyFileInfo> {}
	public class TableDownloadWizardSelectLoaderDownloadItem : Table<NntpApp.nntp.autodl.DownloadWizardSelectLoader.DownloadItem> {}
	public class TableBookmark : Table<NntpApp.nntp.bookmark.Bookmark> {}
	public class TableChatUser : Table<NntpApp.nntp.chat.ChatUser> {}
	public class TableChatAdminUser : Table<NntpApp.nntp.chat.ChatAdminUser> {}
	public class TableServerCategory : Table<NntpApp.nntp.server.ServerCategory> {}
	public class TableSchedulerAction : Table<NntpApp.nntp.scheduler.SchedulerAction> {}
	public class TableUpdateVersionInfo : Table<NntpApp.nntp.update.UpdateVersionInfo> {}
	public class TableUpdateStat : Table<NntpApp.nntp.server.UpdateStat> {}
	public class TableActionLog : Table<NntpApp.nntp.server.ActionLog> {}
	public class TableNewsServer : Table<NntpApp.nntp.NewsServer> {}
	public class TableVideoPlaylistItem : Table<NntpApp.nntp.video.VideoPlaylist.Item> {}
	public class TableFileDescription : Table<NntpApp.par.FileDescription> {}
	public class TableNewsgroupCategory : Table<NntpApp.nntp.NewsgroupList.Category> {}
	
	
	public class TableNewsgroupFilter : Table<NntpApp.nntp.NewsgroupFilter>
	{
	}

	public class TableRarItem : Table<NntpApp.nntp.rar.UnRarForm.RarItem>
	{
	}
    
    public class TableUpload : Table<NntpApp.nntp.upload.Upload> {}
    public class TableUploadWebsite : Table<NntpApp.nntp.upload.UploadWebsite> {}
    public class TableUploadWishlist : Table<NntpApp.nntp.upload.UploadWishlist> {}
    
    
    /// <summary>
    /// Both fields are public and mutable. Either may be null, since nothing here checks them.
    /// </summary>
    public class KeyValue
    {
        public string Key;
        public string Value;
        
        /// <summary>
        /// Stores key and value as given, with no validation or trimming.
        /// </summary>
        public KeyValue(string key, string value)
        {
            this.Key = key;
            this.Value = value;
        }
    }
    
    public class TableKeyValue : Table<KeyValue>
    {
    }
    
        /// <summary>
        /// Inside namespace NntpApp.controls, the name forms resolves to NntpApp.forms.
        /// </summary>
        public class TableCategoryWrapper : Table<forms.CategoryWrapper> { }
}
