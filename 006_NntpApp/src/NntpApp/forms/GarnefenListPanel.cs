/*
 * Shows a list of Garnefen items in a sortable, single-selection table, with a button bar above it
 * and a context menu. Open replaces the rows, resets the buttons to an empty selection, and gives
 * the context menu a delegate that reads the table's current selection. Selection changes then go
 * to the button bar, and sort requests go through NntpUtil.SortGarnefens. A double-click opens the
 * item in a view chosen by the clicked column. The columns are built when the button bar raises
 * its Load event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

using NntpApp.util;
using NntpApp.controls;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.server;

namespace NntpApp.forms
{
    public class GarnefenListPanel : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private NntpApp.controls.TableGarnefen tableGarnefens;
        private ThreadButtonBar ucGarnefenButtons;
        private ThreadContextControl ctxMenu;

        public GarnefenListPanel()
        {
            InitializeComponent();
            WinUtil.InitColors( this );
        }

        public void Open( List<Garnefen> garnefens )
        {
            // A null list is shown as an empty table.
            if( garnefens == null ) garnefens = new List<Garnefen>();
            this.tableGarnefens.ReplaceItems( garnefens );
            // Resets the buttons to an empty selection so they do not act on threads from the
            // previous list.
            this.ucGarnefenButtons.SetThreads( new List<Garnefen>() );

            this.tableGarnefens.ContextMenuStrip = this.ctxMenu.ctxMenu;
            this.ctxMenu.SetSelectionSource( SelectionSource );

            this.tableGarnefens.SetSort( null, true );
        }        

        public void Clear()
        {
            Open( new List<Garnefen>() );
        }

        private void TableInit()
        {
            // Columns are added in this order: icon, date, size, file count, nfo marker, rating,
            // whatever AudioPlayerUtilWindows adds, then subject.
            Table<Garnefen>.Column col = this.tableGarnefens.AddColumn( "", "", 20 );
            col.MaxWidth = 20;
            col.AddImage( GetThreadIcon, 20 );

            col = this.tableGarnefens.AddDateColumn( "NewDate", "NewDate", GetTextUpdateDate, 70 );            
            col = this.tableGarnefens.AddSizeColumn( "Size", "Size", GetThreadSize, 55 );
            col = this.tableGarnefens.AddCountColumn( "Count", "Count", GetThreadCountFiles, 30 );
            
            col = this.tableGarnefens.AddColumn( "", "", 16 );
            col.AddImage( GetThreadIconNfo, 16 );
            col.CanResize = false;

            col = this.tableGarnefens.AddRatingColumn( "", "", 44 );
            col.AddImage( GetThreadRating, 44 );

            NntpApp.nntp.audio.AudioPlayerUtilWindows.AddColumnGarnefen( this.tableGarnefens );

            col = this.tableGarnefens.AddColumn( "Subject", "Subject", 300 );
            col.AddTextStyle( GetThreadTextStyle );

            // Passes the Headers resource section so the table can localize the column titles
            // added above.
            this.tableGarnefens.Localize( XResource.Section( "Headers" ) );
        }

        private Image GetThreadIcon( Garnefen f )
        {
            return Images.Get( NntpUtil.GetThreadIcon( f, true, true ) );
        }

        private Image GetThreadRating( Garnefen f )
        {
            XImage xbmp = NntpUtil.GetThreadRatingStars( f );
            Image ibmp = Images.Get( xbmp );
            return ibmp;
        }

        private XTextStyle GetThreadTextStyle( Garnefen f )
        {
            return NntpUtil.GetThreadTitle( f );
        }

        private XTextStyle GetThreadCountFiles( Garnefen f )
        {
            XTextStyle t = new XTextStyle( f.CountFiles.ToString() );
            t.Align = XTextStyle.Alignment.Center;
            // Items with zero or one file show their count in dim gray.
            if( f.CountFiles <= 1 ) t.Color = XColor.DimGray;
            return t;
        }

        private XTextStyle GetThreadSize( Garnefen f )
        {
            return NntpUtil.FormatSizeStyle( f.Size );
        }

        private XTextStyle GetNewsgroupStyle( Garnefen f )
        {
            XTextStyle t = new XTextStyle( f.Newsgroup );
            t.Shorten = TextShortenAlgorithm.StartEllipsis;
            return t;
        }

        private string GetTextUpdateDate( Garnefen f )
        {
            return NntpUtil.FormatDateYear( f.LastDate );
        }

        private Image GetThreadIconNfo( Garnefen f )
        {
            // Items without the nfo flag get no image in this column.
            if( f.IsNfo ) return Images.InfoSmall;
            return null;
        }

        /// <summary>
        /// InitializeComponent wires this to the button bar's Load event, not to this panel's Load,
        /// so TableInit runs when that child control loads.
        /// </summary>
        private void GarnefenListPanel_Load( object sender, EventArgs e )
        {
            TableInit();
        }

        private void tableGarnefens_SelectionChanged( List<Garnefen> selectedItems )
        {
            this.ucGarnefenButtons.SetThreads( selectedItems );
        }

        private List<Garnefen> SelectionSource()
        {
            return this.tableGarnefens.GetSelectedItems();
        }

        private void tableGarnefens_DoubleClickItem( Garnefen t, int itemIndex, string column )
        {
            NntpApp.nntp.GarnefenView fv = NntpApp.nntp.GarnefenView.GarnefenDetail;
            // Double-clicking Size on an nfo item opens the Nfo view. Double-clicking NewDate on
            // an item with comments opens the Comments view. Any other cell opens the detail view.
            if( column == "Size" && t != null && t.IsNfo ) fv = GarnefenView.Nfo;
            else if( column == "NewDate" && t != null && t.NumComments > 0 ) fv = GarnefenView.Comments;
            
            NntpApp.nntp.server.ZalraDorUtil.OpenGarnefen( this, t, fv );            
        }

        /// <summary>
        /// The last requested sort column and direction, kept so that DoSort can apply them to a
        /// list.
        /// </summary>
        string sortColumnName;
        bool sortDir;
        private void tableGarnefens_Sort( List<Garnefen> list, string column, bool dir )
        {
            sortColumnName = column;
            sortDir = dir;
            DoSort( list );
        }

        private void DoSort( List<Garnefen> list )
        {
            NntpUtil.SortGarnefens( list, sortColumnName, sortDir );           
        }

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
            this.ucGarnefenButtons = new ThreadButtonBar();
            this.tableGarnefens = new NntpApp.controls.TableGarnefen();
            this.ctxMenu = new ThreadContextControl();
            this.SuspendLayout();
            // 
            // ucGarnefenButtons
            // 
            this.ucGarnefenButtons.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.ucGarnefenButtons.Location = new Point( 3, 3 );
            this.ucGarnefenButtons.Name = "ucGarnefenButtons";
            this.ucGarnefenButtons.Size = new Size( 959, 36 );
            this.ucGarnefenButtons.TabIndex = 1;
            this.ucGarnefenButtons.Load += new EventHandler( this.GarnefenListPanel_Load );
            // 
            // tableGarnefens
            // 
            this.tableGarnefens.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tableGarnefens.BackColor = SystemColors.Control;
            this.tableGarnefens.CanChangeSelection = true;
            this.tableGarnefens.Font = new Font( "Microsoft Sans Serif", 8.25f );
            this.tableGarnefens.HeaderHeight = 18;
            this.tableGarnefens.ItemHeight = 16;
            this.tableGarnefens.Location = new Point( 3, 40 );
            this.tableGarnefens.Name = "tableGarnefens";
            this.tableGarnefens.ScrollBarAlwaysVisible = false;
            this.tableGarnefens.SelectionMode = SelectionMode.One;
            this.tableGarnefens.Size = new Size( 959, 518 );
            this.tableGarnefens.TabIndex = 0;
            this.tableGarnefens.SelectionChanged += new Table<Garnefen>.SelectionChangedHandler( this.tableGarnefens_SelectionChanged );
            this.tableGarnefens.Sort += new Table<Garnefen>.SortEventHandler( this.tableGarnefens_Sort );
            this.tableGarnefens.DoubleClickItem += new Table<Garnefen>.ClickItemHandler( this.tableGarnefens_DoubleClickItem );
            // 
            // ctxMenu
            // 
            this.ctxMenu.Location = new Point( 441, 378 );
            this.ctxMenu.Name = "ctxMenu";
            this.ctxMenu.Size = new Size( 159, 32 );
            this.ctxMenu.TabIndex = 2;
            this.ctxMenu.Visible = false;
            // 
            // GarnefenListPanel
            // 
            this.AutoScaleDimensions = new SizeF( 6f, 13f );
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add( this.ctxMenu );
            this.Controls.Add( this.ucGarnefenButtons );
            this.Controls.Add( this.tableGarnefens );
            this.Name = "GarnefenListPanel";
            this.Size = new Size( 965, 558 );
            this.ResumeLayout( false );
        }
    }
}
