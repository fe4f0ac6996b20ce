/*
 * Hosts one docked toolbar whose buttons pass their clicks to an ArticleCommands object supplied
 * from outside. The constructor creates the toolbar, then adds the buttons with localized tooltips
 * and images, then applies the shared colors. SetArticleCommands must run before any button is
 * clicked, because every click handler calls through ARTCMD without a null check. The comments
 * button starts hidden and appears only after ShowComments is called.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NntpApp.util;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.forms;

namespace NntpApp.controls
{
    /// <summary>
    /// Bottom toolbar, with buttons that executes commands for a thread
    /// </summary>
    public class ImageButtonBar : System.Windows.Forms.UserControl
    {
        // Tooltips
        static XResource  Tooltips = new XResource("Article.Tooltip.Buttons");

        XToolbarItem btnPlayImages;
        XToolbarItem btnToggleSelect;
        XToolbarItem btnDelete;
        XToolbarItem btnArchive;
        XToolbarItem btnComments;
        /// <summary>
        /// Target of all the click handlers; it stays null until SetArticleCommands is called.
        /// </summary>
        ArticleCommands ARTCMD;

        XToolbar toolbar;

        private System.ComponentModel.IContainer components = null;

        #region Init

        public ImageButtonBar()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();
            // InitButtons reads the toolbar field, so it must run after InitializeComponent
            // creates the toolbar.
            InitButtons();
            WinUtil.InitColors( this );
        }

        private void InitButtons()
        {
            btnPlayImages   = toolbar.AddItem( Tooltips[ "Play" ],      Images.Image,       new EventHandler( btnPlayImages_Click ) );
            btnToggleSelect = toolbar.AddItem( Tooltips[ "Select"],     Images.Check,       new EventHandler( btnToggleSelect_Click ) );
            btnDelete       = toolbar.AddItem( Tooltips[ "Cancel"],     Images.Delete,      new EventHandler( btnCancel_Click ) );
            btnArchive      = toolbar.AddItem( Tooltips[ "Save Disk"],  Images.DiskBlue,    new EventHandler( btnArchive_Click ) );            
            // This tooltip comes from the Tabs resource section, not from the button tooltip
            // section used for the other buttons.
            btnComments     = toolbar.AddItem( new XResource("Tabs")[ "Comments.Tooltip" ], Images.Comments, new EventHandler( btnComments_Click ) );
            btnComments.Visible = false;        
        }
        #endregion

        #region Buttons

        #region Comments

        public void ShowComments()
        {
            btnComments.Visible = true;            
        }

        private void btnComments_Click( object sender, EventArgs e )
        {
            Thread();
        }

        private void Thread()
        {
            // When GetThread returns null the click does nothing; otherwise the thread opens in
            // its comments view, owned by the form that hosts this bar.
            Garnefen garnefen = ARTCMD.GetThread();
            if( garnefen == null ) return;
            ZalraDorUtil.OpenGarnefen( this.ParentForm, garnefen, GarnefenView.Comments );                       
        }
        #endregion          

        #region SetThreads

        public void SetArticleCommands( ArticleCommands cmds) 
        {
            ARTCMD = cmds;
        }

        #endregion

        private void btnPlayImages_Click( object sender, EventArgs e )
        {
            ARTCMD.Slideshow();
        }

        private void btnToggleSelect_Click( object sender, EventArgs e )
        {
            ARTCMD.SelectAll();
        }      
      
        /// <summary>
        /// Bound to the button with the Cancel tooltip and the delete image; it clears the
        /// selection through SelectNone.
        /// </summary>
        private void btnCancel_Click( object sender, EventArgs e )
        {            
            ARTCMD.SelectNone();
        }

        private void btnArchive_Click( object sender, EventArgs e )
        {
            // Passes false to DownloadArticles; what that flag selects is decided inside
            // ArticleCommands.
            ARTCMD.DownloadArticles( false );
        }

        #endregion     

        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.toolbar = new XToolbar();
            this.SuspendLayout();
            // 
            // toolbar
            // 
            this.toolbar.BackColor = SystemColors.Control;
            this.toolbar.BoundsSpacing = 2;
            this.toolbar.Dock = DockStyle.Fill;
            this.toolbar.Font = new Font( "Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0 );
            this.toolbar.ItemSpacing = 10;
            this.toolbar.Location = new Point( 0, 0 );
            this.toolbar.MarginBottom = 5;
            this.toolbar.MarginLeft = 10;
            this.toolbar.MarginRight = 10;
            this.toolbar.MarginTop = 5;
            this.toolbar.Name = "toolbar";
            this.toolbar.Size = new Size( 808, 36 );
            this.toolbar.TabIndex = 0;
            // 
            // ImageButtonBar
            // 
            this.Controls.Add( this.toolbar );
            this.Name = "ImageButtonBar";
            this.Size = new Size( 808, 36 );
            this.ResumeLayout( false );
        }
    }
}
