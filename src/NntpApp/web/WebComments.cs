/*
 * Prints comments through the "comments" template: a Begin block, one Comment block per comment,
 * then an End block. A single WebChatMessage formats all of the texts. Its author colour map is
 * filled for every comment before any text is formatted, so each text can use the colours of all
 * authors.
 */
using System.Collections.Generic;
using NntpApp.util;
using NntpApp.nntp.server;
using NntpApp.nntp;

namespace NntpApp.web
{
	public class WebComments : WebElement
	{
		private List<Comment> comments;

		public WebComments(List<Comment> comments)
		{
			this.comments = comments;
		}

		public override void Print(WebContext ctx)
		{
			Template template = ctx.GetTemplate("comments");
			template.Get("Begin").Print(ctx);
			WebElement webElement = template.Get("Comment");
			WebChatMessage webChatMessage = new WebChatMessage();
			foreach (Comment comment in comments)
			{
				if (StringUtil.IsNotEmpty(comment.Author))
				{
					webChatMessage.usernameToColor[comment.Author] = comment.UserColor;
				}
			}
			// Garnefen and blocked links accumulate, so later comments also see those of earlier
			// ones.
			foreach (Comment comment2 in comments)
			{
				if (comment2.Garnefens != null)
				{
					foreach (string key in comment2.Garnefens.Keys)
					{
						webChatMessage.linkToGarnefen[key] = comment2.Garnefens[key];
					}
				}
				if (comment2.SpamLinks != null)
				{
					foreach (string spamLink in comment2.SpamLinks)
					{
						webChatMessage.disabledLinks.Add(spamLink);
					}
				}
				ctx.Set("commentColor", WebNntpUtil.GetColor(comment2.UserColor));
				ctx.Set("commentUser", comment2.Author);
				// Date, rating and text are set without escaping, since they are markup already
				// produced by the formatting helpers. Author goes through the escaping Set.
				ctx.SetNoEsc("commentDate", WebNntpUtil.FormatDate(comment2.Created));
				ctx.SetNoEsc("commentRating", WebNntpUtil.FormatRating(comment2.Rating));
				ctx.SetNoEsc("commentText", webChatMessage.Format(comment2.Text));
				webElement.Print(ctx);
			}
			template.Get("End").Print(ctx);
		}
	}
}
