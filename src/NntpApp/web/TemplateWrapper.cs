/*
 * Collects named values; when printed, it copies each one into the WebContext and then prints the
 * wrapped element, so that element's templates can read them. Setting a name again replaces its
 * value.
 */
using System.Collections.Generic;

namespace NntpApp.web {
	// framework for template files

	// example: [Main]
	// Hello {name}!
	// [/]

	// elements:
	//  text, {var}, [tag] [/]
	//  [=varname]
	//  {params}
	//  [$resource]

	public class TemplateWrapper : WebElement
	{
		private WebElement other;
		private Dictionary<string, WebElement> variables = new Dictionary<string, WebElement>();

		public TemplateWrapper(WebElement other) {
			this.other = other;
		}
	
		public void Set(string name, WebElement value) {
			variables[name] = value;
		}

		/// <summary>
		/// String values go through TemplateElementTextEsc, while SetNoEsc and the long overload
		/// use TemplateElementText.
		/// </summary>
		public void Set(string name, string value) {
			Set(name, new TemplateElementTextEsc(value));
		}

		public void SetNoEsc(string name, string value) {
			Set(name, new TemplateElementText(value));
		}

		public void Set(string name, long value) {
			Set(name, new TemplateElementText(value.ToString()));
		}

		public override void Print(WebContext ctx) {
			foreach (string key in variables.Keys){
				ctx.Set(key, variables[key]);
			}
			if (other != null) {
				other.Print(ctx);
			}
		}
	}
}
