#pragma warning disable 109

namespace NntpApp.forms
{
    using NntpApp.controls;
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    
    public partial class VideoForm : Form
    {
        private TableVideoPlaylistItem tableFiles;
        private ContextMenu ctxMenu;
        private MenuItem miLaunchPlayer;
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableFiles = new NntpApp.controls.TableVideoPlaylistItem();
            this.ctxMenu = new System.Windows.Forms.ContextMenu();
            this.miLaunchPlayer = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            this.tableFiles.Anchor = ((AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tableFiles.BackColor = System.Drawing.SystemColors.Control;
            this.tableFiles.CanChangeSelection = false;
            this.tableFiles.ContextMenu = this.ctxMenu;
            this.tableFiles.HeaderHeight = 18;
            this.tableFiles.ItemHeight = 16;
            this.tableFiles.Location = new System.Drawing.Point(0, 0);
            this.tableFiles.Name = "tableFiles";
            this.tableFiles.ScrollBarAlwaysVisible = false;
            this.tableFiles.SelectionMode = System.Windows.Forms.SelectionMode.One;
            this.tableFiles.Size = new System.Drawing.Size(280, 244);
            this.tableFiles.TabIndex = 0;
            this.tableFiles.DoubleClickItem += new Table<NntpApp.nntp.video.VideoPlaylist.Item>.ClickItemHandler(this.tableFiles_DoubleClickItem);
            this.ctxMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                        this.miLaunchPlayer});
            this.ctxMenu.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.miLaunchPlayer.Index = 0;
            this.miLaunchPlayer.Text = "VLC Player starten";
            this.miLaunchPlayer.Click += new System.EventHandler(this.miLaunchPlayer_Click);
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(280, 246);
            this.Controls.Add(this.tableFiles);
            this.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.MaximizeBox = false;
            this.Name = "VideoForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RAR Dateien abspielen";
            this.Closed += new System.EventHandler(this.VideoForm_Closed);
            this.ResumeLayout(false);
        }
    }

}
