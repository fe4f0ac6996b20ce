/*
 * Maps the Windows Forms named cursors onto wx cursors, one Cursor instance per field. Fields
 * given a stock id build their wx cursor on first WxCursor read. Fields given
 * wx.StockCursors.Standard wrap that existing object.
 */
using wx;

namespace System.Windows.Forms
{
    public static class Cursors
    {
        public static readonly Cursor AppStarting = new Cursor(wx.StockCursor.Hourglass);
        public static readonly Cursor Arrow = new Cursor(wx.StockCursor.Arrow);
        public static readonly Cursor Cross = new Cursor(wx.StockCursor.Cross);
        /// <summary>
        /// Wraps the Standard object itself, so WxCursor returns it without building anything.
        /// </summary>
        public static readonly Cursor Default = new Cursor(wx.StockCursors.Standard);
        public static readonly Cursor Hand = new Cursor(wx.StockCursor.Hand);
        public static readonly Cursor Help = new Cursor(StockCursor.QuestionArrow);
        /// <summary>
        /// HSplit takes the west-east sizing shape, and VSplit below takes north-south.
        /// </summary>
        public static readonly Cursor HSplit = new Cursor(StockCursor.SizeWE);
        public static readonly Cursor IBeam = new Cursor(wx.StockCursor.IBeam);
        public static readonly Cursor No = new Cursor(wx.StockCursor.No);
        /// <summary>
        /// The three NoMove fields reuse the No id. Each still builds its own wx cursor on first
        /// use.
        /// </summary>
        public static readonly Cursor NoMove2D = new Cursor(wx.StockCursor.No);
        public static readonly Cursor NoMoveHoriz = new Cursor(wx.StockCursor.No);
        public static readonly Cursor NoMoveVert = new Cursor(wx.StockCursor.No);
        /// <summary>
        /// The pan cursors and UpArrow fall back to the Standard cursor.
        /// </summary>
        public static readonly Cursor PanEast = new Cursor(wx.StockCursors.Standard);
        public static readonly Cursor PanNE = new Cursor(wx.StockCursors.Standard);
        public static readonly Cursor PanNorth = new Cursor(wx.StockCursors.Standard);
        public static readonly Cursor PanNW = new Cursor(wx.StockCursors.Standard);
        public static readonly Cursor PanSE = new Cursor(wx.StockCursors.Standard);
        public static readonly Cursor PanSouth = new Cursor(wx.StockCursors.Standard);
        public static readonly Cursor PanSW = new Cursor(wx.StockCursors.Standard);
        public static readonly Cursor PanWest = new Cursor(wx.StockCursors.Standard);
        public static readonly Cursor SizeAll = new Cursor(wx.StockCursor.Sizing);
        public static readonly Cursor SizeNESW = new Cursor(wx.StockCursor.SizeNESW);
        public static readonly Cursor SizeNS = new Cursor(wx.StockCursor.SizeNS);
        public static readonly Cursor SizeNWSE = new Cursor(wx.StockCursor.SizeNWSE);
        public static readonly Cursor SizeWE = new Cursor(wx.StockCursor.SizeWE);
        public static readonly Cursor UpArrow = new Cursor(wx.StockCursors.Standard);
        public static readonly Cursor VSplit = new Cursor(wx.StockCursor.SizeNS);
        /// <summary>
        /// Uses the same Hourglass id as AppStarting, but it is a separate instance.
        /// </summary>
        public static readonly Cursor WaitCursor = new Cursor(wx.StockCursor.Hourglass);
    }
}
