/*
 * Holds shared display settings for table-style controls: header and layer fonts that fall back to
 * the control's own Font, header and item heights that repaint when set, a selection height that
 * defaults to the item height, and public color fields.
 */
using System.Drawing;
using System.Windows.Forms;

namespace NntpApp.controls
{
	public class TableBase : UserControl
    {
        private Font _headerFont = null;

        private Font _layerFont = null;

        /// <summary>
        /// Any value of 0 or less means unset, so SelectionHeight reports ItemHeight instead: -1
        /// with ItemHeight 16 gives 16.
        /// </summary>
        private int selectionHeight = -1;

        public static Image CheckBoxOnImage { get; set; }

        public Font HeaderFont
        {
            // Assigning null restores the fallback to the control's Font.
            get { if (_headerFont != null) return _headerFont; return Font; }
            set { _headerFont = value; }
        }

        public Font LayerFont
        {
            get { if (_layerFont != null) return _layerFont; return Font; }
            set { _layerFont = value; }
        }

        protected int headerHeight = 18;

        public int HeaderHeight
        {
            get { return headerHeight; }
            set 
            { 
                // Refresh repaints at once so the new height shows immediately.
                headerHeight = value; 
                Refresh(); 
            }
        }

        public int SelectionHeight
        {
            get { return selectionHeight <= 0 ? ItemHeight : selectionHeight; }
            // Unlike HeaderHeight and ItemHeight, setting this does not repaint.
            set { selectionHeight = value; }
        }
        
        protected int itemHeight = 16;
        public int ItemHeight
        {
            get { return itemHeight; }
            set 
            { 
                itemHeight = value; 
                Refresh(); 
            }
        }

        /// <summary>
        /// These are plain fields, so changing them triggers no repaint.
        /// </summary>
        public Color ColorHeaderText = Color.Black;
        public Color ColorMouseOver = Color.FromArgb(216, 222, 255);
        public Color ColorSelected = Color.FromArgb(122, 150, 223);
        public Color ColorSelectedNoFocus = Color.FromArgb(122, 150, 223);
        public Color ColorProgressA = Color.FromArgb(49, 106, 197);
        public Color ColorProgressB = Color.FromArgb(101, 151, 227);
        public Color ColorArrow = Color.FromArgb(90, 90, 80);
    }
}
