using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Autodesk.CoordinationModelDB;
using Autodesk.CoordinationModelUI.Properties;

namespace Autodesk.CoordinationModelUI
{
    /// <summary>
    /// Convert a NavisworksLinkPositionType to and from a string that represents its value.
    /// </summary>
    [ValueConversion(typeof(NavisworksLinkPositionType), typeof(string))]
    public class NavisworksLinkPositionTypeConverter : IValueConverter
    {
        /// <summary>
        /// Convert the NavisworksLinkPositionType to a string that represents its value.
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <param name="targetType">Target Type</param>
        /// <param name="parameter">Parameter</param>
        /// <param name="culture">Culture Info</param>
        /// <returns>Converted result</returns>
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // Only defined values of an enum get text, so an undefined numeric value falls through
            // to UnsetValue instead of being shown as a positioning type.
            if ((value is Enum myEnum) && myEnum.GetType().IsEnumDefined(value))
            {
                NavisworksLinkPositionType assumptionType = (NavisworksLinkPositionType)value;
                // Registration is shown as shared positioning; every other defined value is shown
                // as origin to origin.
                if (assumptionType == NavisworksLinkPositionType.Registration)
                {
                    return Resources.String_SharedPositioningText;
                }
                else
                {
                    return Resources.String_OriginToOriginPositioningText;
                }
            }
            // UnsetValue tells the binding no value was produced, so the target falls back to its
            // default or fallback value.
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Convert string and convert it to a NavisworksLinkPositionType value.
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <param name="targetType">Target Type</param>
        /// <param name="parameter">Parameter</param>
        /// <param name="culture">Culture Info</param>
        /// <returns>Converted result</returns>
        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            string positioningTypeValue = value as string;
            // Matching is against the localized shared text, so any other string, including the
            // origin to origin text, maps back to Original.
            if (positioningTypeValue.Equals(Resources.String_SharedPositioningText))
            {
                return NavisworksLinkPositionType.Registration;
            }
            else
            {
                return NavisworksLinkPositionType.Original;
            }
        }
    }
}
