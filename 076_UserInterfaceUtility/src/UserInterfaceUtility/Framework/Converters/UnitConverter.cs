/*
 * Formats and parses Revit unit values for WPF bindings and input validation. Subclasses supply
 * the spec id and the Units, and every format and parse reads both. Convert shows a value through
 * FormatValue, with the unit symbol appended and trailing zeros dropped where the format allows
 * it. ConvertBack and Validate share ParseValue, which strips digit grouping before calling
 * UnitFormatUtils.TryParse. For the same text, Validate reports the parse error, while ConvertBack
 * yields 0.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Globalization;
using Autodesk.Revit.DB;

namespace UserInterfaceUtility.Framework.Converters
{
    public abstract class UnitConverter : ValidationRule, IValueConverter
    {
        protected abstract ForgeTypeId GetSpecTypeId();

        protected abstract Units GetUnits();

        public string FormatValue(double value)
        {
            Units units = GetUnits();
            ForgeTypeId specTypeId = GetSpecTypeId();

            FormatValueOptions formatOpts = new FormatValueOptions();
            formatOpts.AppendUnitSymbol = true;

            FormatOptions fo = units.GetFormatOptions(specTypeId);
            fo.Accuracy = 0.0000001;
            // Trailing-zero suppression is set only when the format options allow it.
            if (fo.CanSuppressTrailingZeros())
            {
                fo.SuppressTrailingZeros = true;
            }
            formatOpts.SetFormatOptions(fo);

            return Autodesk.Revit.DB.UnitFormatUtils.Format(units, specTypeId, value, false, formatOpts); 
        }

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound source value must be a double, because the cast throws for any other type.
            return FormatValue((double)value);
        }

        object IValueConverter.ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            double parsedValue = 0;
            if( ParseValue((string)value, out parsedValue, out string unused) )
            {
                return parsedValue;
            }
            // Text that fails to parse converts back to 0 instead of raising an error, and
            // Validate is what reports it.
            return 0d;
        }

        public override ValidationResult Validate(Object value, CultureInfo cultureInfo)
        {
            double parsedValue = 0;
            if (!ParseValue((String)value, out parsedValue, out string parseError))
            {
               return new ValidationResult(false, parseError);
            }
            return new ValidationResult(true, null);
        }

        /// <summary>
        /// Subclasses can override this hook to change how input text is parsed. By default it uses
        /// the default parsing options.
        /// </summary>
        protected virtual ValueParsingOptions GetValueParsingOptions()
        {
            return new ValueParsingOptions();
        }

        private bool ParseValue(string valueString, out double dVal, out string parseError)
        {
            Units units = GetUnits();
            ForgeTypeId specTypeId = GetSpecTypeId();

            FormatOptions formatOptions = units.GetFormatOptions(specTypeId);
            String modLocString = valueString;
            // Grouping symbols are removed only when the format uses grouping. For example, with
            // comma grouping "1,234.5" becomes "1234.5".
            if (formatOptions.UseDigitGrouping)
            {
                modLocString = RemoveDigitalGrouping(units.DigitGroupingSymbol, valueString);
            }

            return Autodesk.Revit.DB.UnitFormatUtils.TryParse(GetUnits(), GetSpecTypeId(), modLocString, GetValueParsingOptions(), out dVal, out parseError);
        }

        private string RemoveDigitalGrouping(DigitGroupingSymbol symbol, string groupedString)
        {
            switch(symbol)
            {
                case DigitGroupingSymbol.Apostrophe:
                    return groupedString.Replace("\'", "");
                case DigitGroupingSymbol.Comma:
                    return groupedString.Replace(",", "");
                case DigitGroupingSymbol.Period:
                    // With period grouping, "12.345,67" loses its periods and then has its comma
                    // turned into a decimal point, which gives "12345.67".
                    return groupedString.Replace(".", "").Replace(",", ".");   // in case numbers are grouped such as 12.345,67
                case DigitGroupingSymbol.Space:
                    return groupedString.Replace(" ", "");
            }
            // Any other grouping symbol leaves the text unchanged.
            return groupedString;
        }
    }
}
