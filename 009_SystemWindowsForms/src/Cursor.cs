/*
 * Wraps a wx cursor for the Windows Forms API. It either holds a cursor passed in, or builds one
 * from a stock cursor id the first time WxCursor is read.
 */
using System.Drawing;
using wx;
using System.Drawing.Imaging;

namespace System.Windows.Forms
{
    public class Cursor
    {
        public Cursor()
        {
        }

        public Cursor(wx.Cursor Cursor)
        {
            _WxCursor = Cursor;
        }

        public Cursor(wx.StockCursor Cursor)
        {
            _StockCursor = Cursor;
        }

        private wx.Cursor _WxCursor;
        public wx.Cursor WxCursor
        {
            get
            {
                // A null cursor passed in also lands here. The Default stock id maps to the shared
                // Standard cursor rather than a newly built one.
                if (_WxCursor == null)
                {
                    _WxCursor = _StockCursor == wx.StockCursor.Default ? wx.StockCursors.Standard : new wx.Cursor(_StockCursor);
                }
                return _WxCursor;
            }
        }
        private wx.StockCursor _StockCursor = wx.StockCursor.Default;
        /// <summary>
        /// No id is given, so the stock id stays Default and WxCursor yields Standard.
        /// </summary>
        public static readonly Cursor Empty = new Cursor();
        public System.Drawing.Point Position
        {
            get
            {
                return wx.Utils.GetMousePosition();
            }
        }
    }
}
