/*
 * Arranges the release management window with wx sizers: a password row on top, and below it the
 * release table beside a column of release fields and action buttons. Children are fetched from
 * Control.Controls by name, so these keys must match the form's control names. Both rows go into
 * the sizer the window already has, and only the second row is given a share of the spare space.
 */
namespace wxNntpApp.nntp.update
{
    using System.Windows.Forms;
    using wx;
    using NntpApp.nntp.update;
    using System.Windows.Forms.Customization;
    
    
    [Customization(typeof(global::NntpApp.nntp.update.ReleaseManageForm))]
    public class ReleaseManageForm : ILayout
    {
        
        public ReleaseManageForm()
        {
        }
        
        public void Layout(System.Windows.Forms.Control Control)
        {
            global::wx.Sizer sizer1 = Control.WxWidgetsControl.Sizer;
            // In the first row, the password label and box each keep 10 pixels on their right, and
            // the connect button ends the row with no border.
            global::wx.Sizer sizer2 = new BoxSizer(Orientation.Horizontal);
            sizer2.Add(Control.Controls["labelPassword"].WxWidgetsControl, 0, SizerFlags.Right|SizerFlags.AlignCenterVertical, 10);
            sizer2.Add(Control.Controls["textBoxPassword"].WxWidgetsControl, 0, SizerFlags.Right|SizerFlags.AlignCenterVertical, 10);
            sizer2.Add(Control.Controls["buttonConnect"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
            // Proportion 0 keeps this row at its natural size. Expand with the 10-pixel top, left
            // and right border lets it span the window.
            sizer1.Add(sizer2, 0, SizerFlags.Top|SizerFlags.Left|SizerFlags.Right|SizerFlags.Expand, 10);
            // Reusing the variable is fine because sizer1 already holds the first row. This new
            // sizer holds the table and the right-hand column.
            sizer2 = new BoxSizer(Orientation.Horizontal);
            // Proportion 1 gives the table all spare width, while the right-hand column added
            // later keeps its natural width.
            sizer2.Add(Control.Controls["table"].WxWidgetsControl, 1, SizerFlags.Right|SizerFlags.Expand, 10);
            Sizer sizer3 = new BoxSizer(Orientation.Vertical);
            
            // The grid has eight rows by two columns with 10-pixel gaps, and the adds below fill
            // exactly 16 cells. In order they are three label/field pairs, a gap row, the setup
            // path row, the only-older row with an empty label cell, another gap row, and the
            // update/delete row with an empty label cell. Adding or dropping one cell shifts every
            // later cell into the wrong column.
            Sizer table = new FlexGridSizer(8, 2, 10, 10);
            table.Add(Control.Controls["label1"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
            table.Add(Control.Controls["textBoxVersion"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
            table.Add(Control.Controls["label3"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
            table.Add(Control.Controls["comboBoxReleaseType"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
            table.Add(Control.Controls["label2"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
            table.Add(Control.Controls["comboBoxOS"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
            // This pair of empty cells forms a gap row, its height set by the 10-pixel spacer plus
            // the grid gaps.
            table.AddSpacer(10);
            table.AddSpacer(0);
            table.Add(Control.Controls["label6"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
            global::wx.Sizer sizer5 = new BoxSizer(Orientation.Horizontal);
            sizer5.Add(Control.Controls["textBoxSetupPath"].WxWidgetsControl, 0, SizerFlags.Right|SizerFlags.AlignCenterVertical, 10);
            sizer5.Add(Control.Controls["buttonSelectFile"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
            table.Add(sizer5, 0, SizerFlags.AlignCenterVertical, 0);
            // The empty cell fills the label column, so the only-older controls land in the field
            // column under the setup path.
            table.AddSpacer(0);
            global::wx.Sizer sizer6 = new BoxSizer(Orientation.Horizontal);
            sizer6.Add(Control.Controls["checkBoxOnlyOlder"].WxWidgetsControl, 0, SizerFlags.Right|SizerFlags.AlignCenterVertical, 10);
            sizer6.Add(Control.Controls["textBoxOnlyOlder"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
            table.Add(sizer6, 0, SizerFlags.AlignCenterVertical, 0);
            table.AddSpacer(10);
            table.AddSpacer(0);
            table.AddSpacer(0);
            global::wx.Sizer sizer7 = new BoxSizer(Orientation.Horizontal);
            sizer7.Add(Control.Controls["buttonUpdate"].WxWidgetsControl, 0, SizerFlags.Right|SizerFlags.AlignCenterVertical, 10);
            sizer7.Add(Control.Controls["buttonDelete"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
            
            table.Add(sizer7, 0, SizerFlags.AlignCenterVertical, 0);
            sizer3.Add(table);
            
            // The stretch spacer takes the column's spare height, which pushes the closing button
            // row to the bottom.
            sizer3.AddStretchSpacer(1);
            global::wx.Sizer sizer4 = new BoxSizer(Orientation.Horizontal);
            // The leading stretch spacer right-aligns the three buttons.
            sizer4.AddStretchSpacer(1);
            sizer4.Add(Control.Controls["buttonStatistics"].WxWidgetsControl, 0, SizerFlags.Right, 10);
            sizer4.Add(Control.Controls["buttonTest"].WxWidgetsControl, 0, SizerFlags.Right, 10);
            sizer4.Add(Control.Controls["buttonClose"].WxWidgetsControl, 0, SizerFlags.Right, 10);
            sizer3.Add(sizer4, 0, SizerFlags.Expand, 0);
            sizer2.Add(sizer3, 0, SizerFlags.Expand, 0);
            // Proportion 1 lets this row take all the space left in the window's sizer after the
            // password row.
            sizer1.Add(sizer2, 1, SizerFlags.Right|SizerFlags.Top|SizerFlags.Bottom|SizerFlags.Expand|SizerFlags.Left, 10);
        }
    }
}
