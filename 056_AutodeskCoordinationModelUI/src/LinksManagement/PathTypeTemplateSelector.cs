using Autodesk.CoordinationModelDB;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.CoordinationModelUI.LinksManagement
{
    /// <summary>
    /// A PathType template selector to show path and dropdown
    /// </summary>
    public class PathTypeTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Set the Text template
        /// </summary>
        public DataTemplate TextTemplate { get; set; }

        /// <summary>
        /// Set the Combobox template
        /// </summary>
        public DataTemplate ComboTemplate { get; set; }

        /// <summary>
        /// Select the template in the row in the data grid.
        /// If Cloud value is true, it will be readonly textboxrow or else dropdown
        /// </summary>
        /// <param name="item">The current item for which template to be selected</param>
        /// <param name="container">The container where data grid rows</param>
        /// <returns>selected templeate</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ExternalDataUI data)
            {
                // The cloud flag is looked up by the enum member's name; Properties must not be
                // null for an ExternalDataUI row.
                if (data.Properties.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.Cloud.ToString(), out string cloudValue))
                {
                    // Only a true boolean value makes the path type read-only; any other value
                    // gets the dropdown.
                    if (bool.TryParse(cloudValue, out bool isCloud) && isCloud)
                    {
                        return TextTemplate;
                    }
                    return ComboTemplate;
                }
            }

            // Rows that are not ExternalDataUI or have no cloud entry get the read-only text
            // template.
            return TextTemplate;
        }
    }

    /// <summary>
    /// A PathType
    /// </summary>
    public class PathType
    {
        /// <summary>
        /// Name persisted in the Revit file
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Display Name
        /// </summary>
        public string DisplayedName { get; set; }
    }
}
