/*
 * Provides a dialog that shows a 6 by 10 grid of randomly coloured panels and returns the clicked
 * panel's colour in SelectedColor, closing with OK. panelToColor maps each panel to its colour and
 * is read by the click, hover and refresh handlers. "More colors" re-rolls every panel in place.
 * Hovering a panel shows the user's nickname in that colour as a preview. The ITrackable members
 * register the form and its buttons, and log the chosen colour once tracking is enabled.
 */
using System.Resources;

using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NntpApp.util;
using NntpApp.controls;
using NntpApp.nntp.chat;
using NntpApp.tracking;

namespace NntpApp.nntp.config {
	/// <summary>
	/// Dialog that lets the user pick a chat color from a grid of random colors.
	/// </summary>
	public class SelectChatColorForm : Form, ITrackable {
		private PlaceholderButton buttonCancel;
		private PlaceholderButton buttonMoreColors;
		private Label labelSample;
		private Container components = null;
		/// <summary>
		/// Every grid panel is a key here; the handlers ignore senders that are not in the map.
		/// </summary>
		private Map<Panel, Color> panelToColor = new Map<Panel, Color>();
		private static readonly XResource resources = new XResource("Config: Select Chat Color");
		/// <summary>
		/// Remains the default user colour when the dialog is cancelled.
		/// </summary>
		public XColor SelectedColor = ChatUtil.DefaultUserColor;
		/// <summary>
		/// Static, so all instances draw from one generator.
		/// </summary>
		private static System.Random rnd = new System.Random();

		/// <summary>
		/// False until EnableTracking is called; it gates the log call in panel_Click.
		/// </summary>
		private bool TrackingEnabled;

		public SelectChatColorForm() {
			InitializeComponent();
			CreateColorPanels();
			this.Text = resources.Title;
			buttonMoreColors.Text = resources["more_colors"];
			buttonCancel.Text = resources.Cancel;
			labelSample.Text = ChatUtil.GetNickname();
			WinUtil.InitColors(this);
			Icon = WinUtil.MainWindow.GetIcon();
		}

		private void CreateColorPanels() {
			SuspendLayout();
			for (int y=0; y<6; ++y) {
				for (int x=0; x<10; ++x) {
					Panel panel = new Panel();
					// Panels are 24 px with an 8 px gap on a 32 px pitch. For x=9, y=5 the panel
					// sits at (296,168) and ends at (320,192), above the buttons at y=202.
					panel.Location = new System.Drawing.Point(8+x*32, 8+y*32);
					panel.Name = "panel_" + x + "_" + y;
					panel.Size = new System.Drawing.Size(24, 24);
					panel.TabIndex = 1;
					panel.Click += new System.EventHandler(this.panel_Click);
					panel.MouseEnter += new System.EventHandler(this.panel_MouseEnter);
					panel.MouseLeave += new System.EventHandler(this.panel_MouseLeave);
					panel.BorderStyle = BorderStyle.FixedSingle;
					Color color = GetRandomColor();
					panel.BackColor = color;
					panelToColor[panel] = color;
					Controls.Add(panel);
				}
			}
			ResumeLayout(false);
		}

		private Color GetRandomColor() {
			// Makes up to 1000 tries for a colour whose largest channel lies between 76 and 174.
			// For example, (120,30,60) is accepted with max 120, while (200,10,10) is rejected
			// with max 200. If every try fails, the default user colour is used.
			for (int i=0; i<1000; ++i) {
				int r = rnd.Next(256);
				int g = rnd.Next(256);
				int b = rnd.Next(256);
				Color color = Color.FromArgb(r, g, b);
				int brightness = System.Math.Max(r, System.Math.Max(g, b));
				if (brightness < 175 && brightness > 75) {
					return color;
				}
			}
			return WinUtil.ToColor(ChatUtil.DefaultUserColor);
		}

		/// <summary>
		/// Weighted sum of the channels scaled back to roughly 0..254; white gives 255*254/255 =
		/// 254.
		/// </summary>
		private static int GetBrightness(Color color) {
			return (color.R * 76 + color.G * 150 + color.B * 28) / 255;
		}

		protected override void Dispose(bool disposing) {
			if(disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.buttonCancel = new NntpApp.controls.PlaceholderButton();
			this.buttonMoreColors = new NntpApp.controls.PlaceholderButton();
			this.labelSample = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonCancel.Location = new System.Drawing.Point(240, 202);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(79, 23);
			this.buttonCancel.TabIndex = 0;
			this.buttonCancel.Text = "Abbrechen";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonMoreColors
			// 
			this.buttonMoreColors.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonMoreColors.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonMoreColors.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonMoreColors.Location = new System.Drawing.Point(136, 202);
			this.buttonMoreColors.Name = "buttonMoreColors";
			this.buttonMoreColors.Size = new System.Drawing.Size(96, 23);
			this.buttonMoreColors.TabIndex = 16;
			this.buttonMoreColors.Text = "Weitere Farben";
			this.buttonMoreColors.Click += new System.EventHandler(this.buttonMoreColors_Click);
			// 
			// labelSample
			// 
			this.labelSample.Location = new System.Drawing.Point(8, 200);
			this.labelSample.Name = "labelSample";
			this.labelSample.Size = new System.Drawing.Size(100, 23);
			this.labelSample.TabIndex = 17;
			this.labelSample.Text = "Test";
			this.labelSample.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.labelSample.Visible = false;
			// 
			// SelectChatColorForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(328, 232);
			this.Controls.Add(this.buttonMoreColors);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.labelSample);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectChatColorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Chat Farbe ausw‰hlen";
			this.Load += new System.EventHandler(this.SelectChatColorForm_Load);
			this.ResumeLayout(false);
		}

		private void buttonCancel_Click(object sender, System.EventArgs e) {
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void panel_Click(object sender, System.EventArgs e) {
			if (sender is Panel) {
				Panel panel = (Panel) sender;
				if (panelToColor.ContainsKey(panel)) {
					Color c = panelToColor[panel];
					// The alpha channel is dropped; the grid colours come from FromArgb(r,g,b) and
					// are opaque.
					this.SelectedColor = XColor.FromArgb(c.R, c.G, c.B);
					if (TrackingEnabled) {
						TrackingManager.Instance.Log(TrackingEntryType.Click, this, this.SelectedColor);
					}
					DialogResult = DialogResult.OK;
					Close();
				}
			}
		}

		private void buttonMoreColors_Click(object sender, System.EventArgs e) {
			// Iterates a copy of the keys because the map's values are reassigned inside the loop.
			foreach (Panel panel in new List<Panel>(panelToColor.Keys)) {
				Color color = GetRandomColor();
				panelToColor[panel] = color;
				panel.BackColor = color;
			}
		}

		private void SelectChatColorForm_Load(object sender, System.EventArgs e) {
			using (Graphics g = CreateGraphics()) {
				WinUtil.FixOKCancel(this, null, buttonCancel);
				WinUtil.FixButtons(g, new Control[] { buttonCancel, buttonMoreColors });
			}
		}

		private void panel_MouseEnter(object sender, System.EventArgs e) {
			if (sender is Panel) {
				Panel panel = (Panel) sender;
				if (panelToColor.ContainsKey(panel)) {
					Color color = panelToColor[panel];
					// The sample label is hidden until the first hover and then shows the hovered
					// colour.
					labelSample.ForeColor = color;
					labelSample.Visible = true;
				}
			}
		}

		private void panel_MouseLeave(object sender, System.EventArgs e) {
		}

		#region ITrackable Members

		public void GetTrackableItems(TrackingItems trackables, List<object> children) {
			// The form is registered with a black colour as its sub value.
			trackables.Add(this, XColor.FromArgb(0, 0, 0));
			children.Add(buttonCancel);
			children.Add(buttonMoreColors);
		}

		public void EnableTracking() {
			TrackingEnabled = true;
		}

		public TrackingItemDesc GetDescription(TrackingItem item) {
			// A non-null Sub is taken to be an XColor and described by its channels, for example
			// "color{120,30,60}"; otherwise the form's name and title are used.
			if (item.Sub != null) {
				XColor color = (XColor)item.Sub;
				string colorStr = "{" + color.R + "," + color.G + "," + color.B +"}";
				return new TrackingItemDesc("color" + colorStr, colorStr, "color");
			} else {
				return new TrackingItemDesc(this.Name, this.Text, null);
			}
		}

		#endregion
	}
}
