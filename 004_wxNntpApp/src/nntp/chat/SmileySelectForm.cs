/*
 * Arranges the smiley picker's child controls into rows of four inside a panel with a 5 px border.
 * It then fits the window and centres it on the mouse pointer. Each new row is a horizontal sizer
 * stacked in the panel's sizer, and each child is made visible as it is placed.
 */
namespace wxNntpApp.nntp.chat
{
	[System.Windows.Forms.Customization.Customization( typeof( NntpApp.nntp.chat.SmileySelectForm ) )]
	public class SmileySelectForm : System.Windows.Forms.Customization.ILayout
	{
		public SmileySelectForm()
		{
		}

		public void Layout( System.Windows.Forms.Control Control )
		{
			const int numInRow = 4;

			System.Windows.Forms.Control panel = Control.Controls[ "panel" ];
			wx.Sizer topSizer = Control.WxWidgetsControl.Sizer;
			topSizer.Add( panel.WxWidgetsControl, 0, wx.SizerFlags.eALL, 5 );

			// Set on the first pass, when i is 0; with an empty panel the loop never runs and
			// nothing is added.
			wx.Sizer curSizer = null;
			wx.Sizer panelSizer = panel.WxWidgetsControl.Sizer;
			for( int i = 0; i < panel.Controls.Count; ++i )
			{
				// This is the position within the current row, not the row number. For example, i
				// = 5 gives 5 % 4 = 1, the second item of the second row.
				int rowIndex = i % numInRow;
				if( rowIndex == 0 )
				{
					curSizer = new wx.BoxSizer( wx.Orientation.eHORIZONTAL );
					// The first row gets no top border; each later row gets 5 px above it.
					if( i == 0 )
					{
						panelSizer.Add( curSizer );
					}
					else
					{
						panelSizer.Add( curSizer, 0, wx.SizerFlags.eTOP, 5 );
					}
				}

				panel.Controls[ i ].WxWidgetsControl.Visible = true;
				// The first item of a row has no left border; the rest sit 5 px apart.
				if( rowIndex == 0 )
				{
					curSizer.Add( panel.Controls[ i ].WxWidgetsControl );
				}
				else
				{
					curSizer.Add( panel.Controls[ i ].WxWidgetsControl, 0, wx.SizerFlags.eEXPAND | wx.SizerFlags.eLEFT, 5 );
				}
			}

			Control.WxWidgetsControl.Fit();
			System.Drawing.Size size = Control.WxWidgetsControl.Size;
			// Fit runs first so the size read here is final. A 200×120 window with the pointer at
			// (500, 400) is placed at (400, 340), centred on the pointer.
			Control.WxWidgetsControl.Position = new System.Drawing.Point( System.Windows.Forms.MousePosition.X - size.Width/2, System.Windows.Forms.MousePosition.Y - size.Height/2 );
		}
	}
}
