/*
 * Connects Revit unit formatting to WPF bindings. ParamUnitConverter gives its base converter a
 * unit spec, the current document's units and, where negatives are not allowed, a positive-only
 * parsing option. DynamicUnitConverter is a multi-binding converter: its second value picks the
 * unit spec and rebuilds the converter, and its first value is the number to format or parse.
 * InverseBooleanConverter negates a bool in both directions.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using UserInterfaceUtility.Framework.Converters;

namespace Autodesk.SteelConnectionsUI.GUI
{
    public class ParamUnitConverter : UnitConverter
    {
        private readonly ForgeTypeId UnitType;

        private readonly bool AlowNegativeValues;

        /// <summary>
        /// Static, so all instances share it, and GetUnits returns null until it is set.
        /// </summary>
        public static Document CurrentDocument { get; set; }

        public ParamUnitConverter(ForgeTypeId unitType, bool allowNegativeValues)
        {
            UnitType = unitType;
            AlowNegativeValues = allowNegativeValues;
        }

        protected override Units GetUnits()
        {
            return CurrentDocument?.GetUnits();
        }

        protected override ValueParsingOptions GetValueParsingOptions()
        {
            var options = base.GetValueParsingOptions();
            // Only converters built with allowNegativeValues false restrict parsing to positive
            // values.
            if (!AlowNegativeValues)
            {
                options.AllowedValues = AllowedValues.Positive;
            }
            return options;
        }

        protected override ForgeTypeId GetSpecTypeId()
        {
            return UnitType;
        }
    }

    public class DynamicUnitConverter : IMultiValueConverter
    {
        /// <summary>
        /// Kept between calls, so ConvertBack uses the converter built by the latest Convert that
        /// received a unit type.
        /// </summary>
        private IValueConverter Converter;

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (false == ReferenceEquals(values[1], DependencyProperty.UnsetValue))
            {
                var unitType = values[1] as ForgeTypeId;

                // A null answer from AllowsNegativeValues is treated as allowing negatives.
                Converter = new ParamUnitConverter(unitType, SectionShapeUtils.AllowsNegativeValues(unitType) ?? true);
            }

            if (ReferenceEquals(values[0], null) || ReferenceEquals(values[0], DependencyProperty.UnsetValue))
            {
                return null;
            }

            // Only doubles are formatted, and other values pass through unchanged.
            if (values[0] is double)
            {
                return Converter?.Convert(values[0], targetType, parameter, culture);
            }
            else
            {
                return values[0];
            }                
        }

        /// <summary>
        /// Only the first binding is written back, and the unit-type binding gets DoNothing. Blank
        /// or whitespace text writes null. Text that fails validation, or any text when the
        /// converter is not a ValidationRule, is written back unchanged.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            bool valueIsNonWhiteSpace = !string.IsNullOrEmpty(value?.ToString()?.Trim());
            var retVal = new List<object> { value, System.Windows.Data.Binding.DoNothing };

            if (!valueIsNonWhiteSpace)
            {
                retVal[0] = null;
            }
            else if ((Converter as ValidationRule)?.Validate(value, culture).IsValid ?? false)
            {
                retVal[0] = Converter?.ConvertBack(value, targetTypes[0], parameter, culture);
            }

            return retVal.ToArray();
        }
    }

    [ValueConversionAttribute(typeof(Boolean), typeof(Boolean))]
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or non-bool input gives null instead of throwing.
            if (value == null || !(value is Boolean))
                return null;

            return !(bool)value;
        }

        /// <summary>
        /// Negation is its own inverse, so ConvertBack reuses Convert.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
