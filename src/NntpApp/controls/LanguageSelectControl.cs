/*
 * A row of flag buttons, one for each language that AppSpecific allows for the current UI
 * language. The whole control hides when that list is empty. Clicking a flag puts that language's
 * localized name first in the text of the attached combo box and/or text box. It strips any
 * language names already there, then leaves the caret at the end.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;

using NntpApp.util;
using NntpApp.nntp;
using NntpApp.tracking;

namespace NntpApp.controls 
{
	public class LanguageSelectControl : System.Windows.Forms.UserControl
	{
		static XResource resources = new XResource("LanguageSelectControl");

		static Language LanguageDE = new Language("de", Images.FlagDE);
		static Language LanguageEN = new Language("en", Images.FlagEN);
		static Language LanguageFR = new Language("fr", Images.FlagFR);
		static Language LanguageES = new Language("es", Images.FlagES);

		static Language[] Languages = new Language[] { LanguageDE, LanguageEN, LanguageFR, LanguageES };

		/// <summary>
		/// Public fields the host sets to attach its input boxes; either or both may be left null,
		/// and SetLanguage only updates the ones that are set.
		/// </summary>
		public ComboBox comboBox = null;
		public TextBox textBox = null;

		#region Language
		class Language
		{
			public string Code;
			public ImageObject Image;

			public Language(string code, ImageObject image)
			{
				this.Code = code;
				this.Image = image;
			}

			/// <summary>
			/// The localized name comes from the resource key "text." plus the code, so this name
			/// is both what gets inserted and what later gets matched and removed.
			/// </summary>
			public string Name { get { return resources["text."+Code]; } }
		}
		#endregion

		XToolbar toolbar;
		private System.ComponentModel.IContainer components;

		#region Constructor Destructors
		public LanguageSelectControl() {
			InitializeComponent();

			InitToolbar();
			WinUtil.InitColors(this);

			TrackingManager.Instance.IgnoreInTrackingPath(this.toolbar);
		}

		void InitToolbar()
		{
			// Uses only the first two letters of the setting in lower case, so "DE-de" becomes
			// "de"; the setting needs at least two characters.
			string langCur = Settings.Language.ToLower().Substring(0, 2);

			string[] choices = AppSpecific.Instance.GetLanguageChoices(langCur);

			AppLog.Trace("languageselect", "InitToolbar: app lang is " + langCur+", allowed languages are " +choices.Length);

			if (choices.Length == 0)
			{
				this.Visible = false;
			}
			else
			{
				foreach (string choice in choices)
					Add(choice);
			}

			toolbar.ItemSpacing = 5;
		}

		Language GetLanguage(string code)
		{
			foreach (Language language in Languages)
			 if (language.Code == code)
				return language;

			return null;
		}
		
		void Add(string code)
		{
			Language language = GetLanguage(code);

			// Each item shows only its flag, with a null caption, and its delegate captures this
			// call's Language, so each button sets its own language.
			toolbar.AddItem(code, resources, null, language.Image, delegate(object a, EventArgs b) { SetLanguage(language); });
		}
		#endregion

		#region Event Handler
		void SetLanguage(Language language)
		{	
			if(language==null)
				return;

			if (comboBox != null)
			{
				comboBox.Text = AddLanguage(language, comboBox.Text);
				comboBox.Focus();
				// Selecting at 0 and then at the text length leaves the caret after the last
				// character with nothing selected.
				comboBox.Select(0, 0);
				comboBox.Select(comboBox.Text.Length, 0);
			}
			if (textBox != null)
			{
				textBox.Text = AddLanguage(language, textBox.Text);
				textBox.Focus();
				textBox.Select(0, 0);
				textBox.Select(textBox.Text.Length, 0);
			}
		}
		#endregion

		#region Utils
		/// <summary>
		/// Splits on single spaces and drops empty pieces and any piece matching a language name,
		/// then prepends the new name; if the names were German and French, "french  cars" becomes
		/// "German cars", and empty text gives "German " with a trailing space.
		/// </summary>
		string AddLanguage(Language language, string text)
		{
			string[] phrases = text.Split(' ');

			StringBuilder sb = new StringBuilder();

			for (int i = 0; i < phrases.Length; ++i)
			{
				string cur = phrases[i];

				if (IsLanguage(cur))
					continue;

				if (StringUtil.IsEmpty(cur))
					continue;

				if (sb.Length > 0)
					sb.Append(" ");

				sb.Append(cur);
			}

			text = sb.ToString();

			text = language.Name + " " + text;

			return text;
		}

		/// <summary>
		/// Matches whole space-separated words against all four localized names, ignoring case, so
		/// a multi-word name would never match.
		/// </summary>
		bool IsLanguage(string cur)
		{
			foreach (Language language in Languages)
			 if (string.Compare(language.Name, cur, true) == 0)
				return true;

			return false;
		}
		#endregion

		#region Component Designer generated code

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.toolbar = new XToolbar();
			this.SuspendLayout();
			//
			// toolbar
			//
			this.toolbar.BoundsSpacing = 2;
			this.toolbar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.toolbar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.toolbar.ItemSpacing = 10;
			this.toolbar.Location = new System.Drawing.Point(0, 0);
			this.toolbar.MarginBottom = 5;
			this.toolbar.MarginLeft = 10;
			this.toolbar.MarginRight = 10;
			this.toolbar.MarginTop = 5;
			this.toolbar.Name = "toolbar";
			this.toolbar.Size = new System.Drawing.Size(216, 24);
			this.toolbar.TabIndex = 0;
			//
			// LanguageSelectControl
			//
			this.Controls.Add(this.toolbar);
			this.Name = "LanguageSelectControl";
			this.Size = new System.Drawing.Size(216, 24);
			this.EnabledChanged += new System.EventHandler(this.LanguageSelectControl_EnabledChanged);
			this.ResumeLayout(false);

		}
		#endregion


		#endregion

		/// <summary>
		/// Keeps the inner toolbar's enabled state in step with this control, so disabling the
		/// control disables every flag button.
		/// </summary>
		private void LanguageSelectControl_EnabledChanged(object sender, System.EventArgs e)
		{
			toolbar.Enabled = this.Enabled;
		}
	}
}
