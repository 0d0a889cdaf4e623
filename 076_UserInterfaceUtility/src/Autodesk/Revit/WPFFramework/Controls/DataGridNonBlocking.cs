/*
 * Data grid whose edit commands differ from the base DataGrid: begin-edit is allowed whenever the
 * grid is editable, and committing a cell also commits the pending item edit on the grid's
 * editable collection view.
 */
using System.Windows.Input;
using System.Windows.Controls;
using System.ComponentModel;
using System.Reflection;

namespace Autodesk.Revit.WPFFramework.Controls
{
    public class DataGridNonBlocking : DataGrid
    {
        protected override void OnCanExecuteBeginEdit(CanExecuteRoutedEventArgs e)
        {
            base.OnCanExecuteBeginEdit(e);
            // After the base decides, an editable grid forces begin-edit on and stops routing,
            // while a read-only grid lets the command continue to ancestors.
            if(!IsReadOnly)
            {
                e.CanExecute = true;
                e.Handled = true;
            }
            else
            {
                e.ContinueRouting = true;
            }
        }

        protected override void OnExecutedCommitEdit(ExecutedRoutedEventArgs e)
        {
            base.OnExecutedCommitEdit(e);

            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy;
            // Reads the non-public EditableItems view by reflection on the base type of the
            // runtime type; if the property isn't found, pi is null and no extra commit happens.
            PropertyInfo pi = this.GetType().BaseType.GetProperty("EditableItems", flags);
            IEditableCollectionView view = (IEditableCollectionView)pi?.GetValue(this);
            if(view!=null)
            {
                view.CommitEdit();
            }
        }
    }
}
