/*
 * Lets the user view and edit the address mapped to each known server. When the table loads, it
 * lists every key from the server defaults with its currently mapped URL. Selecting one row copies
 * it into the label and text box. Typing in the box writes straight back into that row object.
 * Changes stay in the table's items until OK writes every row back to UrlMapping; Cancel just
 * closes.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using NntpCore;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.controls;

namespace NntpApp.admin
{
    public class AdminServerMappings : Form
    {
		private System.ComponentModel.IContainer components;
		private NntpApp.controls.TableKeyValue table;
		private System.Windows.Forms.Label labelServerLabel;
		private System.Windows.Forms.Label labelServer;
		private System.Windows.Forms.Label labelAddressLabel;
		private System.Windows.Forms.TextBox textBoxAddress;
		private NntpApp.controls.PlaceholderButton button1;
		private NntpApp.controls.PlaceholderButton buttonOK;
		private NntpApp.controls.PlaceholderButton buttonCancel;

        public AdminServerMappings()
        {
            InitializeComponent();
            InitTable();

			Icon = WinUtil.MainWindow.GetIcon();
            WinUtil.InitColors(this);
        }

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.table = new NntpApp.controls.TableKeyValue();
			this.labelServerLabel = new System.Windows.Forms.Label();
			this.labelServer = new System.Windows.Forms.Label();
			this.labelAddressLabel = new System.Windows.Forms.Label();
			this.textBoxAddress = new System.Windows.Forms.TextBox();
			this.button1 = new NntpApp.controls.PlaceholderButton();
			this.buttonOK = new NntpApp.controls.PlaceholderButton();
			this.buttonCancel = new NntpApp.controls.PlaceholderButton();
			this.SuspendLayout();
			// 
			// table
			// 
			this.table.BackColor = System.Drawing.SystemColors.Control;
			this.table.CanChangeSelection = true;
			this.table.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.table.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.table.HeaderHeight = 18;
			this.table.ItemHeight = 16;
			this.table.LayerFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.table.Location = new System.Drawing.Point(12, 12);
			this.table.Name = "table";
			this.table.ScrollBarAlwaysVisible = false;
			this.table.SelectionHeight = 16;
			this.table.SelectionMode = System.Windows.Forms.SelectionMode.One;
			this.table.Size = new System.Drawing.Size(384, 208);
			this.table.TabIndex = 0;
			this.table.SelectionChanged += new NntpApp.controls.Table<NntpApp.controls.KeyValue>.SelectionChangedHandler(this.table_SelectionChanged);
			this.table.Load += new System.EventHandler(this.table_Load);
			// 
			// labelServerLabel
			// 
			this.labelServerLabel.AutoSize = true;
			this.labelServerLabel.Location = new System.Drawing.Point(403, 13);
			this.labelServerLabel.Name = "labelServerLabel";
			this.labelServerLabel.Size = new System.Drawing.Size(41, 13);
			this.labelServerLabel.TabIndex = 1;
			this.labelServerLabel.Text = "Server:";
			// 
			// labelServer
			// 
			this.labelServer.Location = new System.Drawing.Point(450, 13);
			this.labelServer.Name = "labelServer";
			this.labelServer.Size = new System.Drawing.Size(200, 13);
			this.labelServer.TabIndex = 2;
			// 
			// labelAddressLabel
			// 
			this.labelAddressLabel.AutoSize = true;
			this.labelAddressLabel.Location = new System.Drawing.Point(403, 39);
			this.labelAddressLabel.Name = "labelAddressLabel";
			this.labelAddressLabel.Size = new System.Drawing.Size(48, 13);
			this.labelAddressLabel.TabIndex = 3;
			this.labelAddressLabel.Text = "Address:";
			this.labelAddressLabel.Click += new System.EventHandler(this.label1_Click);
			// 
			// textBoxAddress
			// 
			this.textBoxAddress.Location = new System.Drawing.Point(457, 32);
			this.textBoxAddress.Name = "textBoxAddress";
			this.textBoxAddress.Size = new System.Drawing.Size(200, 20);
			this.textBoxAddress.TabIndex = 4;
			this.textBoxAddress.TextChanged += new System.EventHandler(this.textBoxAddress_TextChanged);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(663, 29);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(109, 23);
			this.button1.TabIndex = 5;
			this.button1.Text = "Restore Default";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(697, 221);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 6;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(574, 221);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(117, 23);
			this.buttonCancel.TabIndex = 7;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// AdminServerMappings
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(784, 256);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.textBoxAddress);
			this.Controls.Add(this.labelAddressLabel);
			this.Controls.Add(this.labelServer);
			this.Controls.Add(this.labelServerLabel);
			this.Controls.Add(this.table);
			this.Name = "AdminServerMappings";
			this.Text = "RPC Server Addresses";
			this.ResumeLayout(false);
			this.PerformLayout();

		}



        /// <summary>
        /// Both columns read from the KeyValue rows, and sorting is turned off so rows keep the
        /// order in which they were loaded.
        /// </summary>
        void InitTable() {
            Table<KeyValue>.Column c;

            c = table.AddColumn("Server", string.Empty, 200);
            c.AddText(k => k.Key);
            c.CanSort = false;

            c = table.AddColumn("Address", string.Empty, 200);
            c.AddText(k => k.Value);
            c.CanSort = false;
        }

        private void table_Load(object sender, EventArgs e)
        {
            // The keys come from the defaults map, but each row shows the value of GetMappedUrl,
            // so any existing override appears instead of the default.
            Map<string, string> map = UrlMapping.Instance.ServerDefaults;

            List<KeyValue> items = new List<KeyValue>();
			foreach(string key in map.Keys) 
			{
				items.Add(new KeyValue(key, UrlMapping.Instance.GetMappedUrl(key)));
			}
			
            table.Items = items;
            table.Refresh();
        }

        private void label1_Click(object sender, EventArgs e)
        {

        }

        private void button1_Click(object sender, EventArgs e)
        {
            Map<string, string> map = UrlMapping.Instance.ServerDefaults;

            // Setting the text fires textBoxAddress_TextChanged, which copies the default into the
            // selected row; nothing is saved until OK.
            if (map.ContainsKey(labelServer.Text))
            {
                textBoxAddress.Text = map[this.labelServer.Text];
                textBoxAddress.Refresh();
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Every row is written, whether or not it was edited.
            foreach (KeyValue k in table.Items)
            {
                UrlMapping.Instance.OverrideServerAddress(k.Key, k.Value);
            }

            Close();
        }

        /// <summary>
        /// The single selected row, or null when zero or several rows are selected; text-box edits
        /// change this object in place.
        /// </summary>
        private KeyValue selectedItem;

        private void table_SelectionChanged(List<KeyValue> items)
        {
            selectedItem = items.Count == 1 ? items[0] : null;

            if (selectedItem != null)
            {
                labelServer.Text = selectedItem.Key;
                textBoxAddress.Text = selectedItem.Value;
            }
            else
            {
                labelServer.Text = String.Empty;
                textBoxAddress.Clear();
            }
        }

        private void textBoxAddress_TextChanged(object sender, EventArgs e)
        {
            if (selectedItem != null) selectedItem.Value = textBoxAddress.Text;
            table.Refresh();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Closes without calling OverrideServerAddress, so edits made in the table are
            // dropped.
            Close();
        }
    }
}
