/*
 * Maps a part status to a boolean for one-way bindings. Only MappedWithIssues gives true, and
 * every other status gives false, including values outside the named members.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PnIDModeler
{
    public class MappingStatusElaborationToBooleanConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType,
            Object parameter, CultureInfo culture)
        {
            // The unboxing cast throws if the value is null or is not a PartStatus.
            PartStatus mappingStatus = (PartStatus)value;
            switch (mappingStatus)
            {
                case PartStatus.MappedWithIssues:
                    return true;
                default:
                    return false;
            }
        }

        public Object ConvertBack(Object value, Type targetType,
            Object parameter, CultureInfo culture)
        {
            // Reverse conversion is not supported, so any binding that uses this converter must be
            // one-way.
            throw new NotSupportedException();
        }

    }
}
