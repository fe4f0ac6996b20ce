/*
 * Shows the bookmarks from the shared BookmarkList in a table and lets the user open, rename,
 * delete or copy the links of the selected entries through toolbar buttons, a context menu,
 * double-click or keys. The constructor publishes the form in the static Instance field and
 * subscribes to BookmarksChanged, whose handler reloads the table on the main thread. Closing the
 * form calls Dispose, which unsubscribes and sets Instance back to null. Each command reads the
 * current table selection, and selection changes decide which toolbar buttons are enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.util;
using NntpApp.controls;
using System.Resources;

namespace NntpApp.bookmark
{
    public class BookmarkManagerForm : Form
    {
        #region Init

        /// <summary>
        /// Localized strings for the title, toolbar labels, menu items, column headers and delete
        /// confirmations.
        /// </summary>
        private static XResource resources
            = new XResource("Bookmark Manager");

        /// <summary>
        /// Null wenn die Form nicht AKTIV
        /// ist.
        /// </summary>
        public static BookmarkManagerForm Instance
            = null;

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // Unsubscribing stops the shared BookmarkList from calling into this form, or
                // keeping it alive, after it is disposed.
                BookmarkList.Instance
                    .BookmarksChanged -= myBookmarksChangedHandler;
                Instance = null;

                if( components != null ) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }


        public BookmarkManagerForm()
        {
            // Instance is set before any control exists, so for the whole construction Instance
            // refers to a form that is not yet fully built.
            Instance = this;
            InitializeComponent();
            this.Icon = WinUtil.MainWindow.GetIcon();

            // The delegate is kept in a field so Dispose removes the same handler that was added
            // here.
            myBookmarksChangedHandler = 
                new BookmarkList.BookmarksChangedHandler(
                    Instance_BookmarksChanged );
            BookmarkList.Instance.BookmarksChanged += myBookmarksChangedHandler;

            // The table starts with the filtered list; later changes arrive through
            // Instance_BookmarksChanged.
            tableLinks.Items = BookmarkList.Instance.GetListFiltered();

            Text = resources.Title;

            // These calls must follow InitializeComponent, because the menu items are created
            // there.
            WinUtil.Translate( resources, miOpen, "bOpen" );
            WinUtil.Translate( resources, miRename, "bRename" );
            WinUtil.Translate( resources, miDelete, "bDelete" );
			WinUtil.Translate( resources, miCopy, "bCopy" );

            InitTable();
            InitToolbar();

            WinUtil.InitColors( this );
        }


        private void InitTable()
        {
            Table< Bookmark >.Column col;

            // The icon column is fixed at 20 pixels and cannot be sorted, resized or moved.
            col = tableLinks.AddColumn( "icon", "", 20 );
            col.AddImage( new Table< Bookmark >.GetImage( colIcon ), 20 );
            col.CanSort = false;
            col.CanResize = false;
            col.CanMove = false;

            col = tableLinks.AddColumn( "name", "Name", 300 );
            col.AddText( new Table< Bookmark >.GetText( colName ) );
            // Neither column can be sorted, so rows keep the order GetListFiltered returns.
            col.CanSort = false;

            tableLinks.Localize( resources );
            // Stored table settings are loaded under the form's key only after both columns exist.
            tableLinks.LoadConfig( "BookmarkManagerForm" );
        }


        private Image colIcon( Bookmark bookmark )
        {
            return Images.Get( BookmarkUtil.GetIcon( bookmark ) );
        }

        private string colName( Bookmark bookmark )
        {
            return bookmark.Name;
        }

        #endregion

        #region Toolbar

        private XToolbarItem bOpen;
        private XToolbarItem bDelete;
        private XToolbarItem bRename;
        private XToolbarItem bCopy;

        private void InitToolbar()
        {
            bOpen = toolbar.AddItem(
                "bOpen", resources, resources[ "bOpen" ], Images.Bookmark,
                new EventHandler( CmdOpen ) );
            // Every button starts disabled because nothing is selected yet;
            // tableLinks_SelectionChanged enables them.
            bOpen.Enabled = false;

            bDelete = toolbar.AddItem(
                "bDelete", resources, resources[ "bDelete" ], Images.Delete,
                new EventHandler( CmdDelete ) );
            bDelete.Enabled = false;

            bRename = toolbar.AddItem(
                "bRename", resources, resources[ "bRename" ], Images.Rename,
                new EventHandler( CmdRename ) );
            bRename.Enabled = false;

            bCopy = toolbar.AddItem(
                "bCopy", resources, resources[ "bCopy" ], Images.Copy,
                new EventHandler( CmdCopy ) );
            bCopy.Enabled = false;

            GraphicsUtil.InitDefaultToolbar( toolbar );
        }

        #endregion

        #region Cache

        private Map<Bookmark, Link> bookmarkToLink = new Map<Bookmark, Link>();

        private Link GetLink( Bookmark bookmark )
        {
            // A null entry counts as not cached, so each bookmark's link text is parsed once and
            // then reused from bookmarkToLink.
            lock( this )
            {
                Link link = bookmarkToLink[ bookmark ];

                if( link != null )
                {
                    return link;
                }

                link = LinkFactory.Instance.ParseLink( bookmark.Link );
                bookmarkToLink[ bookmark ] = link;
                return link;
            }
        }


        #endregion

        #region Designer

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private TableBookmark tableLinks;
        private NntpApp.controls.XToolbar toolbar;

        private ContextMenu contextMenu = null;
        private MenuItem miOpen;
        private MenuItem miDelete;
        private MenuItem miRename;
		private MenuItem miCopy;

        private void InitializeComponent()
        {
            this.tableLinks = new NntpApp.controls.TableBookmark();
			this.contextMenu = new System.Windows.Forms.ContextMenu();
            this.miOpen = new System.Windows.Forms.MenuItem();
            this.miDelete = new System.Windows.Forms.MenuItem();
            this.miRename = new System.Windows.Forms.MenuItem();
			this.miCopy = new System.Windows.Forms.MenuItem();
            this.toolbar = new NntpApp.controls.XToolbar();
            this.SuspendLayout();
            // 
            // tableLinks
            // 
            this.tableLinks.Anchor = ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom ) | System.Windows.Forms.AnchorStyles.Left ) | System.Windows.Forms.AnchorStyles.Right );
            this.tableLinks.BackColor = System.Drawing.SystemColors.Control;
            this.tableLinks.CanChangeSelection = true;
            this.tableLinks.ContextMenu = this.contextMenu;
            this.tableLinks.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.tableLinks.HeaderHeight = 18;
            this.tableLinks.ItemHeight = 16;
            this.tableLinks.Location = new System.Drawing.Point( 0, 36 );
            this.tableLinks.Name = "tableLinks";
            this.tableLinks.ScrollBarAlwaysVisible = false;
            this.tableLinks.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.tableLinks.Size = new System.Drawing.Size( 626, 435 );
            this.tableLinks.TabIndex = 0;
            this.tableLinks.SelectionChanged += new NntpApp.controls.Table<NntpApp.nntp.bookmark.Bookmark>.SelectionChangedHandler( this.tableLinks_SelectionChanged );
            this.tableLinks.KeyDown += new System.Windows.Forms.KeyEventHandler( this.tableLinks_KeyDown );
            this.tableLinks.DoubleClickItem += new NntpApp.controls.Table<NntpApp.nntp.bookmark.Bookmark>.ClickItemHandler( this.tableLinks_ClickItem );
            // 
            // contextMenu
            // 
            this.contextMenu.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
			   this.miOpen,
			   this.miDelete,
			   this.miRename,
			   this.miCopy} );
            // 
            // miOpen
            // 
            this.miOpen.Index = 0;
            this.miOpen.Text = "�ffnen";
            this.miOpen.Click += new System.EventHandler( this.miOpen_Click );
            // 
            // miDelete
            // 
            this.miDelete.Index = 1;
            this.miDelete.Shortcut = System.Windows.Forms.Shortcut.Del;
            this.miDelete.Text = "L�schen";
            this.miDelete.Click += new System.EventHandler( this.miDelete_Click );
            // 
            // miRename
            // 
            this.miRename.Index = 2;
            this.miRename.Text = "Umbenennen";
            this.miRename.Click += new System.EventHandler( this.miRename_Click );
            // 
            // miCopy
            // 
            this.miCopy.Index = 3;
            this.miCopy.Text = "Link kopieren";
            this.miCopy.Click += new System.EventHandler( this.miCopy_Click );
            // 
            // toolbar
            // 
            this.toolbar.Anchor = ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) | System.Windows.Forms.AnchorStyles.Right );
            this.toolbar.BoundsSpacing = 2;
            this.toolbar.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.toolbar.ItemSpacing = 10;
            this.toolbar.Location = new System.Drawing.Point( 0, 0 );
            this.toolbar.MarginBottom = 5;
            this.toolbar.MarginLeft = 10;
            this.toolbar.MarginRight = 10;
            this.toolbar.MarginTop = 5;
            this.toolbar.Name = "toolbar";
            this.toolbar.Size = new System.Drawing.Size( 626, 36 );
            this.toolbar.TabIndex = 1;
            // 
            // BookmarkManagerForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size( 5, 13 );
            this.ClientSize = new System.Drawing.Size( 626, 473 );
            this.Controls.Add( this.toolbar );
            this.Controls.Add( this.tableLinks );
            this.Name = "BookmarkManagerForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Favoriten verwalten";
            this.Closed += new System.EventHandler( this.BookmarkManagerForm_Closed );
            this.ResumeLayout( false );
        }
        #endregion

        private void tableLinks_KeyDown( object sender, KeyEventArgs e )
        {
            // Closing raises Closed, which in turn disposes the form.
            if( e.KeyCode == Keys.Escape )
            {
                Close();
            }
        }

        private void BookmarkManagerForm_Closed( object sender, EventArgs e )
        {
            // This Dispose call runs the cleanup that unsubscribes from BookmarkList and clears
            // Instance.
            Dispose();
        }


        #region Event-Handlers

        private void tableLinks_SelectionChanged( List<Bookmark> selectedItems )
        {
            int nbItems = selectedItems.Count;

            // Open and rename need exactly one item, copy and delete at least one; with three rows
            // selected, only copy and delete are enabled, and with none, every button is disabled.
            bOpen.Enabled = nbItems == 1;
            bRename.Enabled = nbItems == 1;
			bCopy.Enabled = nbItems >= 1;
            bDelete.Enabled = nbItems >= 1;

            // Repaints the toolbar so the new enabled states become visible.
            toolbar.Invalidate();
        }

        /// <summary>
        /// Gibt NULL zur�ck, wenn nichts ausgew�lt ist.
        /// </summary>
        private Bookmark GetSelected()
        {
            return tableLinks.GetSelectedItem();
        }

        private List< Bookmark > GetAllSelected()
        {
            return tableLinks.GetSelectedItems();
        }

        private void CmdRename( object sender, EventArgs ev )
        {
            // The context menu items are never disabled, so this null check is what makes rename
            // do nothing when no row is selected.
            Bookmark bookmark = GetSelected();

            if( bookmark != null )
            {
                AppCommandsWindows.Instance.RenameBookmark( this, bookmark );
            }
        }

        private void CmdCopy( object sender, EventArgs ev )
        {
            try
            {
                List<Bookmark> selectedItems = GetAllSelected();

                if( selectedItems.Count == 0 )
                {
                    // With nothing selected, the clipboard is set to an empty string.
                    WinUtil.SetClipboard( "" );
                }
                else if( selectedItems.Count == 1 )
                {
                    WinUtil.SetClipboard( selectedItems[ 0 ].Link );
                }
                else if( selectedItems.Count > 1 )
                {
                    // For bookmarks A and B this yields "A:\r\nlinkA\r\n\r\nB:\r\nlinkB\r\n\r\n",
                    // so each name precedes its link.
                    StringBuilder builder = new StringBuilder();
                    foreach( Bookmark bookmark in selectedItems )
                    {
                        builder.Append(
                            bookmark.Name + ":\r\n"
                            + bookmark.Link + "\r\n\r\n" );
                    }
                    WinUtil.SetClipboard( builder.ToString() );
                }
            }
            catch( Exception e )
            {
                // A failure while copying is logged and not shown to the user.
                AppLog.Log( e );
            }
        }

        private void CmdOpen( object sender, EventArgs ev )
        {
            // Toolbar and menu use the current selection, whereas a double-click passes the
            // clicked row directly to the overload below.
            CmdOpen( GetSelected() );
        }

        private void CmdOpen( Bookmark bookmark )
        {
            if( bookmark != null )
            {
                // The main window is brought to the front before the link is opened, with this
                // form as the owner.
                WinUtil.MainWindow.BringToFront();
                AppCommandsWindows.Instance.OpenLink( 
                    this, bookmark.Link, false, bookmark.Garnefen );
            }
        }

        private void CmdDelete( object sender, EventArgs ev )
        {
            List<Bookmark> result = GetAllSelected();

			// An empty selection or a "No" answer leaves every bookmark untouched.
			if( result.Count == 0
					|| !ConfirmDeleteBookmarks( result ) )
			{
				return;
			}

            foreach( Bookmark bookmark in result )
            {
                BookmarkList.Instance.RemoveBookmark( bookmark );
            }
            
            // Once the bookmarks are removed, the selection is cleared and the table is redrawn.
            tableLinks.SetNoSelection();
            tableLinks.Refresh();
        }

		#endregion

		#region Helper


		private bool ConfirmDeleteBookmarks( List<Bookmark> bookmarks )
		{
			// An empty list returns false without showing a dialog.
			if( bookmarks.Count == 0 )
			{
				return false;
			}
			else if( bookmarks.Count == 1 )
			{
				// One bookmark is confirmed by its name, using msgbox_delete as a format string.
				return MessageBox.Show(
					this, 
					string.Format( resources[ "msgbox_delete" ],
						bookmarks[ 0 ].Name ),
					resources[ "msgbox_delete_title" ],
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button1 ) == DialogResult.Yes;
			}
			else
			{
				// With more bookmarks the text shows only the count, so four selected rows produce
				// msgbox_delete_multi formatted with 4; in both cases Yes is the default button.
				return MessageBox.Show(
					this,
					string.Format( resources[ "msgbox_delete_multi" ],
						bookmarks.Count ),
					resources[ "msgbox_delete_multi_title" ],
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button1 ) == DialogResult.Yes;
			}
		}

		#endregion

		#region Protokoll zur Multithreading Problematik

		/// <summary>
		/// Threadsicher
		/// </summary>
        private void Instance_BookmarksChanged()
        {
            // BookmarksChanged may come from another thread; the table may be touched only from
            // the thread that created it, so the reload runs through ThreadUtilWindows on the main
            // thread.
            ThreadUtilWindows.RunInMainThreadWait( this, delegate()
            {
                tableLinks.Items = BookmarkList.Instance.GetListFiltered();
                tableLinks.Refresh();
            } );
		}

		#endregion

        #region Events

        /// <summary>
        /// Each context menu item forwards to the same command as its toolbar button.
        /// </summary>
        private void miOpen_Click( object sender, EventArgs e )
        {
            CmdOpen( sender, e );
        }

        private void miDelete_Click( object sender, EventArgs e )
        {
            CmdDelete( sender, e );
        }

        private void miRename_Click( object sender, EventArgs e )
        {
            CmdRename( sender, e );
        }

        private void miCopy_Click( object sender, EventArgs e )
        {
            CmdCopy( sender, e );
        }

        #endregion

        private NntpApp.nntp.bookmark.BookmarkList.BookmarksChangedHandler myBookmarksChangedHandler;
        private void tableLinks_ClickItem( Bookmark bookmark, int index, string column )
        {
            // Opens the double-clicked bookmark itself, whatever the current selection is.
            CmdOpen( bookmark );
        }
    }
}
