/*
 * Closes the generic Table over two row types, giving each of them a concrete non-generic class.
 */
using System.Windows.Forms;

namespace NntpApp.controls
{
    public class TableCategoryWrapper : Table<NntpApp.forms.GroupCategoriesForm.CategoryWrapper>
    {

    }

    public class TableRarItem : Table<NntpApp.nntp.rar.UnRarForm.RarItem>
    {

    }
}
