/*
 * Lets a WPF binding treat an enum property as a boolean: the value counts as true when it matches
 * the enum given as the converter parameter, and setting it to true writes that parameter back.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace Autodesk.AnalyticalAutomationTools.Convertors
{
    [ValueConversion(typeof(Enum), typeof(bool))]
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Enum enumValue = value as Enum;
            if (enumValue == null)
            {
                throw new ArgumentException("The value should be of type Enum");
            }

            Enum parameterValue = parameter as Enum;
            if (parameterValue == null)
            {
                throw new ArgumentException("The parameter should be of type Enum");
            }

            Type enumType = enumValue.GetType();
            Type parameterType = parameterValue.GetType();

            // Values of different enum types never match, so the result is false rather than an
            // error.
            if (enumType != parameterType)
            {
                return false;
            }

            // For a [Flags] enum, the result is true when every bit of the bound value is also set
            // in the parameter, e.g. bound 3 with parameter 7 gives true, bound 3 with parameter 1
            // gives false.
            if (enumType.GetTypeInfo().GetCustomAttribute<FlagsAttribute>() != null)
            {
                return parameterValue.HasFlag(enumValue);
            }
            else
            {
                return Enum.Equals(enumValue, parameterValue);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A false or null value returns Binding.DoNothing, leaving the source unchanged.
            if (value == null || !value.Equals(true))
            {
                return Binding.DoNothing;
            }

            return parameter;
        }
    }
}
