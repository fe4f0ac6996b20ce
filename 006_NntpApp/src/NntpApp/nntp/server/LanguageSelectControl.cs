/*
 * Shows a row of flag buttons that prefix a language name to the text of an attached combo box
 * and/or text box. The caller assigns comboBox or textBox; the constructor adds flags in an order
 * based on the current UI language. A flag click passes that language's Lang to changeLang, which
 * rewrites each attached box's text through changeLangInString. The static langs table drives both
 * the prefix text and the detection of prefixes already present.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

using PelveLia.NntpPlusPlus;
using PelveLia.NntpPlusPlus.cores;

using NntpApp.nntp;
using NntpApp.util;
using NntpApp.controls;

namespace NntpApp.nntp.server {
	/// <summary> A user control which contains flags to change a text box or combobox to a foreing language.
	/// </summary>
	public class LanguageSelectControl : System.Windows.Forms.UserControl {
				/// <summary> The combo box to be modified. </summary>
				public System.Windows.Forms.ComboBox	comboBox;

				/// <summary> The text box to be modified. </summary>
				public System.Windows.Forms.TextBox	textBox;

				///<summary> Language meta info.</summary>
				private class Lang {
						/// <summary> Constructor. </summary>
						public Lang(string code, string name) {
								Code = code;
								Name = name;
						}
						public string Code;
						public string Name;
				}
				/// <summary>
				/// Display names come from NntpCore.Text when the class is first used, so they
				/// follow the UI locale at that time.
				/// </summary>
				private static Lang	langGerman	= new Lang("de", NntpCore.Text["Locale.German"]);
				private static Lang	langEnglish	= new Lang("en", NntpCore.Text["Locale.English"]);
				private static Lang	langFrench	= new Lang("fr", NntpCore.Text["Locale.French"]);
				private static Lang	langSpanish	= new Lang("es", NntpCore.Text["Locale.Spanish"]);
				private static Lang[] langs	= new Lang[] {langGerman, langEnglish, langFrench, langSpanish};

				/// <summary> Constructor. Initializes the flag toolbar depending on the current language.</summary>
				public LanguageSelectControl() {
						comboBox = null;
						textBox = null;
						components = null;

						InitializeComponent();
						// The first two letters pick the flags. The current language's flag comes
						// first. A language outside the four hides the control and adds no
						// buttons.
						string curLang = Settings.Language.ToLower().Substring(0, 2);
						if (curLang == "de") {
								AddGerman();
								AddEnglish();
						} else if (curLang == "en") {
								AddEnglish();
								AddFrench();
								AddSpanish();
								AddGerman();
						} else if (curLang == "fr") {
								AddFrench();
								AddEnglish();
						} else if (curLang == "es") {
								AddSpanish();
								AddEnglish();
						} else {
								Visible = false;
						}
						// This runs after InitializeComponent, so it replaces the designer's
						// ItemSpacing of 10.
						this.toolbarIcons.ItemSpacing = 5;
						WinUtil.InitColors(this);
				}

				/// <summary> Adds an English-flag button to the toolbar. </summary>
				private void AddEnglish() {
						toolbarIcons.AddItem(null, Images.FlagEN, new System.EventHandler(englishClicked));
				}

				/// <summary> Adds a German-flag button to the toolbar. </summary>
				private void AddGerman() {
						toolbarIcons.AddItem(null, Images.FlagDE, new System.EventHandler(germanClicked));
				}

				/// <summary> Adds an French-flag button to the toolbar. </summary>
				private void AddFrench() {
						toolbarIcons.AddItem(null, Images.FlagFR, new System.EventHandler(frenchClicked));
				}

				/// <summary> Adds an Spanish-flag button to the toolbar. </summary>
				private void AddSpanish() {
						toolbarIcons.AddItem(null, Images.FlagES, new System.EventHandler(spanishClicked));
				}

				/// <summary>
				/// Does nothing for a null language. Each attached box is rewritten and focused,
				/// and its caret ends at the end of the new text.
				/// </summary>
				private void changeLang(Lang l) {
						if (l == null) return;

						if (comboBox != null) {
								comboBox.Text = changeLangInString(l, comboBox.Text);
								comboBox.Focus();
								comboBox.Select(0, 0);
								comboBox.Select(comboBox.Text.Length, 0);
						}

						if (textBox != null) {
								textBox.Text = changeLangInString(l, textBox.Text);
								textBox.Focus();
								textBox.Select(0, 0);
								textBox.Select(textBox.Text.Length, 0);
						}
				}

				/// <summary>
				/// Example: "English - Hello  world" with German gives parts
				/// ["English","-","Hello","","world"]. "English" matches a name, so it and the "-"
				/// after it are skipped. The empty part is dropped, which leaves "Hello world" with
				/// the German name and " - " in front.
				/// </summary>
				private string changeLangInString(Lang lang, string s) {
						string[] parts = s.Split(' ');
						StringBuilder sb = new StringBuilder();
						for (int i = 0; i < parts.Length; i++) {
								string part = parts[i];
								if (IsOtherLang(part)) {
										// A name is skipped even without a following "-". The "-"
										// is consumed only when it comes right after a name.
										if (i + 1 < parts.Length && parts[i + 1] == "-") i++;
										continue;
								}
								if (StringUtil.IsEmpty(part)) continue;
								if (sb.Length > 0) sb.Append(" ");
								sb.Append(part);
						}
						s = sb.ToString();
						// The prefix is added even when no text is left, for example "<name> - "
						// for an empty box.
						s = lang.Name + " - " + s;
						return s;
				}

				/// <summary>
				/// The check is case-insensitive against all four names, including the chosen one.
				/// Clicking the same flag again therefore replaces the prefix rather than adding a
				/// second one.
				/// </summary>
				private bool IsOtherLang(string lang2) {
						foreach(Lang l in langs) {
								if (String.Compare(l.Name, lang2, true) == 0) return true;
						}
						return false;
				}
#region UI code

				/// <summary> The toolbar which contains the buttons. </summary>
				private NntpApp.controls.XToolbar toolbarIcons;
				private System.ComponentModel.IContainer components;

				protected override void Dispose(bool disposing) {
						if (disposing && components != null) {
								components.Dispose();
						}
						base.Dispose(disposing);
				}

				/// <summary> Designer code. </summary>
				private void InitializeComponent() {
						this.toolbarIcons = new NntpApp.controls.XToolbar();
						this.SuspendLayout();
						// 
						// toolbarIcons
						// 
						this.toolbarIcons.BackColor = System.Drawing.SystemColors.Control;
						this.toolbarIcons.BoundsSpacing = 2;
						this.toolbarIcons.Dock = System.Windows.Forms.DockStyle.Fill;
						this.toolbarIcons.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
						this.toolbarIcons.ItemSpacing = 10;
						this.toolbarIcons.Location = new System.Drawing.Point(0, 0);
						this.toolbarIcons.MarginBottom = 5;
						this.toolbarIcons.MarginLeft = 10;
						this.toolbarIcons.MarginRight = 10;
						this.toolbarIcons.MarginTop = 5;
						this.toolbarIcons.Name = "toolbarIcons";
						this.toolbarIcons.Size = new System.Drawing.Size(216, 24);
						this.toolbarIcons.TabIndex = 0;
						// 
						// LanguageSelectControl
						// 
						this.Controls.Add(this.toolbarIcons);
						this.Name = "LanguageSelectControl";
						this.Size = new System.Drawing.Size(216, 24);
						this.EnabledChanged += new System.EventHandler(this.enabledChanged);
						this.ResumeLayout(false);
				}

				/// <summary>
				/// Passes the control's Enabled state on to the toolbar, so the flags cannot be
				/// clicked while the control is disabled.
				/// </summary>
				private void enabledChanged(object sender, System.EventArgs e) {
						this.toolbarIcons.Enabled = this.Enabled;
				}
				
				private void englishClicked(object sender, System.EventArgs e) {
						changeLang(langEnglish);
				}

				private void germanClicked(object sender, System.EventArgs e) {
						changeLang(langGerman);
				}

				private void frenchClicked(object sender, System.EventArgs e) {
						changeLang(langFrench);
				}

				private void spanishClicked(object sender, System.EventArgs e) {
						changeLang(langSpanish);
				}
#endregion
		}
}
