using System;
using System.Windows.Forms;
#if WXWIDGETS
using wx;
#endif
using System.Drawing;

namespace NntpApp.controls
{
	/// <summary>
	/// Combo box whose items are shown with an optional icon and custom text supplied through
	/// GetIcon and GetText.
	/// </summary>
	public class ComboBoxEx : System.Windows.Forms.ComboBox
	{
		public delegate System.Drawing.Image GetIconDlg( object Item );
		public delegate string GetTextDlg( object Item );

		public GetIconDlg GetIcon;
		public GetTextDlg GetText;


        public ComboBoxEx()
            : base()
#if WXWIDGETS
        {
        }
#else
        {
            DrawMode = DrawMode.OwnerDrawFixed;
        }
#endif

#if WXWIDGETS
		protected override void InitialCreateWxWidgetsControl()
		{
			// wxCB_DROPDOWN is always set; Simple and DropDownList add their own flags on top.
			var Style = (uint) wxStyles.wxCB_DROPDOWN;
			if (DropDownStyle == ComboBoxStyle.Simple)
				Style |= (uint)wxStyles.wxCB_SIMPLE;
			if (DropDownStyle == ComboBoxStyle.DropDownList)
				Style |= (uint)wxStyles.wxCB_READONLY;
			if( AcceptsReturn )
				Style |= (uint)wxStyles.wxTE_PROCESS_ENTER;

			var ComboBox = new wx.BitmapComboBox( WxParentContent, WxWidgetsId, InitialText,
				DefaultPosition, DefaultSize,
				null, Style, null, InitialName );
			WxWidgetsControl = ComboBox;

			ComboBox.GetIcon = DoGetIcon;
			ComboBox.GetText = DoGetText;

			// Measures every item so the minimum width fits the widest text plus icon plus 10
			// pixels of padding.
			var DC = new ClientDC( ComboBox );
			int Width = 0;
			for( int i = 0; i < Items.Count; i++ ) {
				var Text = DoGetText( Items[ i ] );
				int TextWidth, TextHeight;
				DC.GetTextExtent( Text, out TextWidth, out TextHeight );
				var Icon = DoGetIcon( Items[ i ] );
				Width = Math.Max( Width, TextWidth + ( Icon == null ? 0 : Icon.Width ) + 10 );
				ComboBox.Items.Add( Items[i] );
            }
			var ns = ComboBox.MinSize;
            // Another 40 pixels are added for the drop-down button; with no items the minimum
            // width is 40.
            ns.Width = Width + 40;
			InitialMinimumSize = ns;
        }


		wx.Bitmap DoGetIcon( object Item )
		{
			if( GetIcon != null )
				return ImageHelper.ConvertToBitmap( GetIcon( Item ) );
			return null;
		}
#else
		/// <summary>
		/// Draws each item as its icon (if any) followed by its text.
		/// </summary>
		protected override void OnDrawItem( DrawItemEventArgs e )
		{
			e.DrawBackground();
			if( e.Index >= 0 ) {
				int x = e.Bounds.X + 2;
				var Icon = GetIcon != null ? GetIcon( Items[ e.Index ] ) : null;
				if( Icon != null ) {
					e.Graphics.DrawImage( Icon, x, e.Bounds.Y + ( e.Bounds.Height - Icon.Height ) / 2, Icon.Width, Icon.Height );
					x += Icon.Width + 2;
				}
				var TextBounds = new Rectangle( x, e.Bounds.Y, Math.Max( 0, e.Bounds.Right - x ), e.Bounds.Height );
				TextRenderer.DrawText( e.Graphics, DoGetText( Items[ e.Index ] ), Font, TextBounds, e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix );
			}
			e.DrawFocusRectangle();
			base.OnDrawItem( e );
		}
#endif


		string DoGetText( object Item )
		{
			if( GetText != null )
				return GetText( Item );
			// Without a GetText delegate a null item shows as an empty string.
			return Item == null ? string.Empty : Item.ToString();
		}
	} // end of class ComboBoxEx
}
