/*
 * Tests the template engine: a template is parsed from a string and one section is printed into
 * memory, with variables set on a WebContext.
 */
using System.IO;
using System.Text;
using NntpApp.util.httpd;
using NntpApp.web;
using Xunit;

namespace NntpApp.Tests
{
	public class TemplateTests
	{
		private static string Print(Template template, string section, System.Action<WebContext> setVars)
		{
			WebContext ctx = new WebContext();
			// The response starts on Stream.Null, then its stream is swapped for a MemoryStream
			// that collects the output. Flush is needed before the bytes are read.
			ctx.Response = new HttpResponse(Stream.Null);
			MemoryStream output = new MemoryStream();
			ctx.Response.Stream = output;
			setVars(ctx);
			template.Include(ctx, section);
			ctx.Flush();
			return Encoding.UTF8.GetString(output.ToArray());
		}

		[Fact]
		public void ListRepeatsItsSectionAndMissingVariablePrintsNothing()
		{
			WebTestApp.Init();
			Template template = TemplateParser.ParseString(
				"[Main]\n<ul>{items}</ul>{missing}!\n[/]\n[Item]\n<li>{name}</li>[/]", "Vista");

			TemplateElementList items = new TemplateElementList();
			foreach (string name in new[] { "a", "<b>" })
			{
				TemplateWrapper item = new TemplateWrapper(template.Get("Item"));
				item.Set("name", name);
				items.Add(item);
			}
			string html = Print(template, "Main", ctx => ctx.Set("items", items));

			// Text after a section header keeps its newline, and each list item prints its own
			// section. Values are HTML-escaped, and the missing variable prints nothing.
			Assert.Equal("\n<ul>\n<li>a</li>\n<li>&lt;b&gt;</li></ul>!\n", html);
		}

		/// <summary>
		/// {{ gives a literal {, braces with spaces stay as text, and [=v] prints the value. A
		/// ".Vista" section replaces the plain one for that parser style, while a section only for
		/// another style prints nothing.
		/// </summary>
		[Theory]
		[InlineData("[Main]x{{v}y[/]", "x{v}y")]
		[InlineData("[Main]f() { v }[/]", "f() { v }")]
		[InlineData("[Main]a[=v]b[/]", "a1b")]
		[InlineData("[Main]all[/][Main.Vista]vista[/]", "vista")]
		[InlineData("[Main.Mac]mac[/]", "")]
		public void ParserRules(string source, string expected)
		{
			WebTestApp.Init();
			Template template = TemplateParser.ParseString(source, "Vista");

			Assert.Equal(expected, Print(template, "Main", ctx => ctx.Set("v", 1L)));
		}
	}
}
