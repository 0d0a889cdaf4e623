using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using System.Linq;

using Autodesk.CoordinationModelDB;
using Autodesk.CoordinationModelUI.Properties;

namespace Autodesk.CoordinationModelUI
{
    /// <summary>
    /// Convert a NavisworksLinkPathType to and from a string that represents its value.
    /// </summary>
    [ValueConversion(typeof(NavisworksLinkPathType), typeof(string))]
    public class NavisworksLinkPathTypeConverter : IValueConverter
    {
        /// <summary>
        /// Convert the NavisworksLinkPathType to a string that represents its value.
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <param name="targetType">Target Type</param>
        /// <param name="parameter">Parameter</param>
        /// <param name="culture">Culture Info</param>
        /// <returns> Converted result </returns>
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // Only defined values of an enum get text, so an undefined numeric value falls through
            // to UnsetValue instead of being shown as a path type.
            if ((value is Enum myEnum) && myEnum.GetType().IsEnumDefined(value))
            {
                NavisworksLinkPathType assumptionType = (NavisworksLinkPathType)value;
                // Every defined value other than RelativePath is shown as the absolute path text,
                // so a new enum member would display as absolute.
                if (assumptionType == NavisworksLinkPathType.RelativePath)
                {
                    return Resources.String_RelativePathTypeText;
                }
                else
                {
                   return Resources.String_AbsolutePathTypeText;
                }
            }
                
            // UnsetValue tells the binding no value was produced, so the target falls back to its
            // default or fallback value.
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Convert string and convert it to a NavisworksLinkPathType value.
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <param name="targetType">Target Type</param>
        /// <param name="parameter">Parameter</param>
        /// <param name="culture">Culture Info</param>
        /// <returns> Converted result </returns>
        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            string pathTypeValue = value as string;
            // Matching is against the localized text, so the binding must send back exactly the
            // string Convert produced for the current culture; any other string maps to
            // AbsolutePath.
            if (pathTypeValue.Equals(Resources.String_RelativePathTypeText))
            {
                return NavisworksLinkPathType.RelativePath;
            }
            else
            {
                return NavisworksLinkPathType.AbsolutePath;
            }
        }
    }
}
