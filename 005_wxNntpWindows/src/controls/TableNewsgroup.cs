/*
 * Before the newsgroup table's widget is created, changes two of its columns by name. "select"
 * becomes an editable checkbox column and "size" a numeric column.
 */
using System.Windows.Forms.Customization;
using NntpApp.controls;
using System.Windows.Forms;

namespace wxNntpWindows.controls
{
    [Customization(typeof(NntpApp.controls.TableNewsgroup))]
    public class TableNewsgroup : IBeforeCreateControl
    {
        public void BeforeCreateControl(Control Control)
        {
            NntpApp.controls.TableNewsgroup table = (NntpApp.controls.TableNewsgroup)Control;
            Table<NntpApp.nntp.Newsgroup>.Column col = table.GetColumn("select");
            // GetColumn can return null when the table has no such column; each column is then
            // left as it was.
            if (col != null)
            {
                col.ColumnType = ColumnType.CHECKBOX;
                col.Editable = true;
            }
            col = table.GetColumn("size");
            if (col != null)
            {
                col.ColumnType = ColumnType.NUMBER;
            }
        }
    }
}
