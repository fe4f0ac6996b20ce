using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp;

namespace NntpApp.controls
{
	/// <summary>
	/// Horizontal row of hyperlinks and plain text, used for page-number navigation.
	/// </summary>
	public class LinkListControl : Panel
	{
		public delegate void LinkClickedHandler( object param );

		private class Link
		{
			public bool IsLink;
			public string Text;
			public LinkClickedHandler OnClicked;
			public object OnClickedParam;
			public bool Visited;
		}

		private class LinkControl
		{
#if WXWIDGETS
			public wx.HyperlinkCtrl Control;
#else
			public LinkLabel Control;
#endif
			public bool IsLink;
			public string Text;
			public bool Visited;
			public bool Visible;

#if WXWIDGETS
			public LinkControl( wx.HyperlinkCtrl Control )
#else
			public LinkControl( LinkLabel Control )
#endif
			{
				this.Control = Control;
			}
		}

		List<Link> Links = new List<Link>();
		List<LinkControl> LinkControls = new List<LinkControl>();

		public LinkListControl()
		{
			HSpace = 5;
			ColorText = Color.Black;
			ColorNormal = Color.Blue;
			ColorMouseOver = Color.Red;
			ColorVisited = Color.FromArgb( 50, 25, 139 );

			Links = new List<Link>();
		}

		public int HSpace { get; set; }
		public Color ColorText { get; set; }
		public Color ColorNormal { get; set; }
		public Color ColorVisited { get; set; }
		public Color ColorMouseOver { get; set; }
		public int CurrentPage { get; set; }
		public Font FontText { get; set; }

#if WXWIDGETS
		protected override void InitialCreateWxWidgetsControl()
		{
			base.InitialCreateWxWidgetsControl();
			( ( wx.BoxSizer ) WxWidgetsControl.Sizer ).Orientation = wx.Orientation.wxHORIZONTAL;
		}

		protected override void InitialCreateChildControls()
		{
			Invalidate();
		}
#else
		protected override void OnHandleCreated( EventArgs e )
		{
			base.OnHandleCreated( e );
			Invalidate();
		}
#endif

		public void Clear()
		{
			lock ( this ) {
				Links.Clear();
			}
		}

		public void SetupPages( int TheCurrentPage, int NumPages, int MaxVisible, LinkClickedHandler SwitchPage, string LinkPrefix )
		{
			Clear();

			int fromPage = 1;
			int toPage = NumPages;
			// Keeps at most MaxVisible pages each side of the current one; page 10 of 30 with
			// MaxVisible 3 shows 1 ... 7-13 ... 30.
			if ( TheCurrentPage - fromPage > MaxVisible ) {
				fromPage = TheCurrentPage - MaxVisible;
			}
			if ( toPage - TheCurrentPage > MaxVisible ) {
				toPage = TheCurrentPage + MaxVisible;
			}

			// only show there is a spacer between 1 and 2, if there is more than one number in between
			if ( fromPage != 1 ) {
				AddPage( 1, SwitchPage, TheCurrentPage, LinkPrefix );
				if ( fromPage != 2 ) {
					AddText( "..." );
				}
			}

			for ( int i = fromPage; i <= toPage; i++ ) {
				AddPage( i, SwitchPage, TheCurrentPage, LinkPrefix );
			}
			if ( toPage != NumPages ) {
				// No "..." when the last visible page is directly before the final page.
				if ( toPage != NumPages - 1 ) {
					AddText( "..." );
				}
				AddPage( NumPages, SwitchPage, TheCurrentPage, LinkPrefix );
			}

			CurrentPage = TheCurrentPage;
			Invalidate();
		}

		private void AddPage( int Page, LinkClickedHandler SwitchPage, int TheCurrentPage, string LinkPrefix )
		{
			// The current page is shown as plain text, not a link.
			if ( TheCurrentPage == Page ) {
				AddText( Page.ToString() );
			} else {
				bool vis = false;
				if ( LinkPrefix != null && VisitedLinks.Instance.Contains( LinkPrefix + Page ) ) {
					vis = true;
				}
				AddLink( Page.ToString(), vis, SwitchPage, Page );
			}
		}

		public void AddLink( string text, bool visited, LinkClickedHandler onClicked, object onClickParam )
		{
			lock ( this ) {
				Link link = new Link();
				link.IsLink = true;
				link.Visited = visited;
				link.Text = text;
				link.OnClicked = onClicked;
				link.OnClickedParam = onClickParam;
				Links.Add( link );
			}
		}

		public void AddText( string TheText )
		{
			lock ( this ) {
				Link link = new Link();
				link.IsLink = false;
				link.Text = TheText;
				Links.Add( link );
			}
		}

		/// <summary>
		/// Reuses wx controls by index: creates only missing ones, updates changed ones and hides
		/// the surplus, never destroying any.
		/// </summary>
#if WXWIDGETS
		public override void Invalidate()
		{
			if ( !CanWxWidgetsControlBeUsed )
				return;

			wx.Sizer Sizer = null;
			for ( int i = LinkControls.Count; i < Links.Count; i++ ) {
				var HyperlinkCtrl = new wx.HyperlinkCtrl( WxWidgetsControl, wx.Window.UniqueID, string.Empty, string.Empty, DefaultPosition, DefaultSize, 2 );
				// The control's URL holds its index so the click handler can find the matching
				// Link.
				HyperlinkCtrl.Url = i.ToString();
				HyperlinkCtrl.EVT_HYPERLINK( Handle_EVT_HYPERLINK );
				if( Sizer == null )
					Sizer = WxWidgetsControl.Sizer;
                if (i == 0)
					Sizer.Add( HyperlinkCtrl, 0, wx.SizerFlags.Expand );
				else
					Sizer.Add( HyperlinkCtrl, 0, wx.SizerFlags.Expand | wx.SizerFlags.Left, HSpace );
				// Colours are set only when they differ from the defaults given in the
				// constructor.
				if (ColorNormal != Color.Blue)
					HyperlinkCtrl.NormalColour = new wx.Colour( ColorNormal );
				if (ColorMouseOver != Color.Red)
					HyperlinkCtrl.HoverColour = new wx.Colour( ColorMouseOver );
				if (ColorVisited != Color.FromArgb( 50, 25, 139 ))
					HyperlinkCtrl.VisitedColour = new wx.Colour( ColorVisited );

				var LinkControl = new LinkControl( HyperlinkCtrl );
				LinkControl.Visible = true;
				LinkControls.Add( LinkControl );
			}

			for ( int i = 0; i < Links.Count; i++ ) {
				var LinkControl = LinkControls[ i ];
				var HyperlinkCtrl = LinkControl.Control;
				var Link = Links[ i ];
				if ( LinkControl.Text != Link.Text ) {
					HyperlinkCtrl.Title = Link.Text;
					LinkControl.Text = Link.Text;
				}
				if ( LinkControl.Visited != Link.Visited ) {
					HyperlinkCtrl.Visited = Link.Visited;
					LinkControl.Visited = Link.Visited;
				}
                if (!LinkControl.Visible)
                {
                    HyperlinkCtrl.Visible = true;
                    LinkControl.Visible = true;
                }
				// LinkControl.IsLink holds the inverse of the applied style: a new control (false)
				// gets styled either way; once styled, the flag stops the same style being applied
				// again.
				if ( Link.IsLink && LinkControl.IsLink ) {
					HyperlinkCtrl.NormalColour = new wx.Colour( ColorNormal );
					HyperlinkCtrl.HoverColour = new wx.Colour( ColorMouseOver );
					HyperlinkCtrl.VisitedColour = new wx.Colour( ColorVisited );
					LinkControl.IsLink = false;
					var Font = HyperlinkCtrl.Font;
					Font.Underlined = true;
					HyperlinkCtrl.Font = Font;
				} else if ( !Link.IsLink && !LinkControl.IsLink ) {
					var Color = new wx.Colour( ColorText );
					HyperlinkCtrl.NormalColour = Color;
					HyperlinkCtrl.HoverColour = Color;
					HyperlinkCtrl.VisitedColour = Color;
					LinkControl.IsLink = true;
					var Font = HyperlinkCtrl.Font;
					Font.Underlined = false;
					HyperlinkCtrl.Font = Font;
				}
			}
			for ( int i = Links.Count; i < LinkControls.Count; i++ ) {
				var LinkControl = LinkControls[ i ];
				if( LinkControl.Visible == false )
					continue;
				LinkControl.Control.Visible = false;
				LinkControl.Visible = false;
			}
			if ( WxWidgetsControl.Parent != null )
				WxWidgetsControl.Parent.Layout();
			WxWidgetsControl.Refresh();
		}


		void Handle_EVT_HYPERLINK( object Sender, wx.Event E )
		{
			var Hyperlink = E as wx.HyperlinkEvent;
			if( Hyperlink == null )
				return;
			int Index;
			// Clicks are ignored unless the URL parses to an index within the current Links.
			if( !int.TryParse( Hyperlink.Url, out Index ) )
				return;
            if( Index < 0 || Index >= Links.Count )
                return;
            var Link = Links[Index];
			if( Link.OnClicked == null )
				return;
			Link.OnClicked( Link.OnClickedParam );
		}
#else
		public new void Invalidate()
		{
			if ( !IsHandleCreated )
				return;

			SuspendLayout();
			for ( int i = LinkControls.Count; i < Links.Count; i++ ) {
				var label = new LinkLabel();
				label.AutoSize = true;
				// The label's tag holds its index so the click handler can find the matching Link.
				label.Tag = i;
				label.LinkClicked += Handle_LinkClicked;
				Controls.Add( label );
				LinkControls.Add( new LinkControl( label ) );
			}
			int x = 0;
			for ( int i = 0; i < LinkControls.Count; i++ ) {
				var label = LinkControls[ i ].Control;
				label.Visible = i < Links.Count;
				if ( !label.Visible )
					continue;
				var link = Links[ i ];
				label.Text = link.Text;
				label.LinkVisited = link.Visited;
				label.LinkArea = new LinkArea( 0, link.IsLink ? link.Text.Length : 0 );
				label.ForeColor = ColorText;
				label.LinkColor = ColorNormal;
				label.ActiveLinkColor = ColorMouseOver;
				label.VisitedLinkColor = ColorVisited;
				label.Location = new Point( x, 0 );
				x += label.PreferredWidth + HSpace;
			}
			ResumeLayout();
			base.Invalidate();
		}

		void Handle_LinkClicked( object Sender, LinkLabelLinkClickedEventArgs E )
		{
			int Index = ( int ) ( ( Control ) Sender ).Tag;
			if( Index < 0 || Index >= Links.Count )
				return;
			var Link = Links[Index];
			if( Link.OnClicked == null )
				return;
			Link.OnClicked( Link.OnClickedParam );
		}
#endif
	} // end of class LinkListControl
} // end of namespace NntpApp.controls
