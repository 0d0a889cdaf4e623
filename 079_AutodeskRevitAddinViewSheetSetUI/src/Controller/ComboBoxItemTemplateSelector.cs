/*
 * Picks one template for items shown inside the combo box drop-down list and another for the
 * selected item shown in the closed box.
 */
using Autodesk.Revit.Addin.ViewSheetSetUI.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace Autodesk.Revit.Addin.ViewSheetSetUI.Controller
{
  public class ComboBoxItemTemplateSelector : DataTemplateSelector
  {
    public DataTemplate DropDownTemplate { get; set; }

    public DataTemplate SelectedTemplate { get; set; }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      // The walk starts at the container's parent and climbs until GetParent returns null at the
      // root; any ComboBoxItem ancestor means drop-down.
      while (container != null)
      {
        container = VisualTreeHelper.GetParent(container);
        if (container is ComboBoxItem)
        {
          return DropDownTemplate;
        }
      }
      return SelectedTemplate;
    }
  }
}
