/*
 * Lets an article context menu be given its ArticleCommands.
 */
using NntpApp.nntp;

namespace NntpApp.forms
{
	public interface IArticleContextMenu
	{
		void SetArticleCommands(ArticleCommands cmds);
	}
}
