/*
 * Turns template text into a Template of named sections, each a list of text, variable, params and
 * resource-string elements. ParseString walks the text once and gathers plain characters in a
 * buffer, which AddText flushes into the current section at each element or section boundary.
 * ParseVar and ParseTag read one brace or bracket element and move the shared position to its
 * closing character. Text and {var} elements outside any section are dropped.
 */
using System;
using System.IO;
using System.Text;

namespace NntpApp.web {
	public class TemplateParser {

		public TemplateParser() {
		}

		public static Template ParseFile(string path, string themeName) {
			return ParseString(File.ReadAllText(path, Encoding.UTF8), themeName);
		}

		/// <summary>
		/// Example: "[Main]Hi {name}[/]" gives section Main holding text "Hi " and variable name. A
		/// doubled "{{" or "[[" yields one literal character, and an element that cannot be parsed
		/// stays as literal text.
		/// </summary>
		public static Template ParseString(string str, string themeName) {
			Template template = new Template(themeName);
			TemplateElementList section = null;
			int len = str.Length;
			StringBuilder buf = new StringBuilder(len);
			for (int pos = 0; pos < len; pos++) {
				char ch = str[pos];
				switch(ch){
				case '{':
					{
						string expr = ParseVar(str, ref pos);
						if(expr == null || expr == "{") {
							buf.Append('{');
						}else if(section != null){
							AddText(section, buf);
							if(expr == "params"){
								section.Add(new TemplateElementParams());
							}else{
								section.Add(new TemplateElementVar(expr));
							}
						}
						break;
					}
				case '[':
					{
						string expr = ParseTag(str, ref pos);
						if(expr == null || expr == "[") {
							buf.Append('[');
						}else{
							AddText(section, buf);
							if(expr.StartsWith("/")){
								section = null;
							}else if(expr.StartsWith("=")){
								if(section != null){
									section.Add(new TemplateElementVar(expr.Substring(1)));
								}
							}else if(expr.StartsWith("$")){
								if(section != null){
									section.Add(new TemplateElementResourceString(expr.Substring(1)));
								}
							}else{
								SkipLineEnd(str, ref pos);
								section = new TemplateElementList();
								template.Add(expr, section);
								// Clearing the buffer discards any text gathered since the last
								// closing tag, so only text inside sections is kept.
								buf.Length = 0;
							}
						}
						break;
					}
				default:
					buf.Append(ch);
					break;
				}
			}
			AddText(section, buf);
			return template;
		}

		private static void AddText(TemplateElementList section, StringBuilder buf) {
			if(section != null && buf.Length > 0){
				section.Add(new TemplateElementText(buf.ToString()));
				buf.Length = 0;
			}
		}

		/// <summary>
		/// Returns null when the brace is the last character, has no closing '}', or encloses
		/// whitespace. The caller then keeps '{' as text and leaves the position unchanged, so "{a
		/// b}" stays literal.
		/// </summary>
		private static string ParseVar(string str, ref int idx) {
			if(idx + 1 >= str.Length) {
				return null;
			}
			if(str[idx + 1] == '{') {
				idx++;
				return "{";
			}
			int close = str.IndexOf('}', idx + 1);
			if (close == -1) {
				return null;
			}
			string expr = str.Substring(idx + 1, close - idx - 1);
			foreach (char ch in expr) {
				if (char.IsWhiteSpace(ch)) {
					return null;
				}
			}
			idx = close;
			return expr;
		}

		private static string ParseTag(string str, ref int idx) {
			if(idx + 1 >= str.Length) {
				return null;
			}
			if(str[idx + 1] == '[') {
				idx++;
				return "[";
			}
			int close = str.IndexOf(']', idx + 1);
			if (close == -1) {
				return null;
			}
			string expr = str.Substring(idx + 1, close - idx - 1);
			foreach (char ch in expr) {
				if (ch == '\r' || ch == '\n') {
					return null;
				}
			}
			idx = close;
			return expr;
		}

		private static void SkipLineEnd(string str, ref int idx) {
			while (idx < str.Length) {
				char ch = str[idx];
				if (ch == '\n') {
					break;
				}
				if (!char.IsWhiteSpace(ch)) {
					break;
				}
				idx++;
			}
		}
		
	}
}
