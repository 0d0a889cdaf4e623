/*
 * Picks the item template for a part row. Branch parts get the LineItemTemplate resource and all
 * other parts get PartItemTemplate. FindResource searches from the container up the element tree
 * to the application resources and throws if the key is not found.
 */
using PnIDModeler.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace PnIDModeler
{
    public class PartItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (element != null)
            {
                PartInfoViewModel part = item as PartInfoViewModel;
                if (part != null)
                {
                    if (part.IsBranch)
                    {
                        return element.FindResource("LineItemTemplate") as DataTemplate;
                    }
                    else
                    {
                        return element.FindResource("PartItemTemplate") as DataTemplate;
                    }
                }
            }
            // Returning null lets WPF use its default template when the container is not a
            // FrameworkElement or the item is not a PartInfoViewModel.
            return null;
        }
    }
}
