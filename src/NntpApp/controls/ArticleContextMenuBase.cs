using System.Windows.Forms;
using NntpApp.nntp;

namespace NntpApp.controls
{
	/// <summary>
	/// The place of the article context menu in a form: the designer puts this plain control there,
	/// and the form replaces it by the menu AppSpecific.CreateArticleContextMenu makes, which works
	/// on the ArticleCommands of the form.
	/// </summary>
	public class ArticleContextMenuBase : UserControl
	{
		protected ArticleCommands cmds;

		/// <summary>Lets the host hide "Open Newsgroup" whatever the selection.</summary>
		public bool OpenNewsgroupVisible = true;
		/// <summary>Lets the host hide "Open Garnefen" whatever the selection.</summary>
		public bool OpenGarnefenVisible = true;

		public void SetArticleCommands(ArticleCommands cmds)
		{
			this.cmds = cmds;
		}

		/// <summary>
		/// The menu to show on the article table; the plain placeholder has none.
		/// </summary>
		public virtual ContextMenuStrip GetContextMenu()
		{
			return null;
		}
	}
}
