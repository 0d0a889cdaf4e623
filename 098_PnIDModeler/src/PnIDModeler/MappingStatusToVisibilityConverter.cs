/*
 * Shows an element only when the part status has underlying value zero, whichever PartStatus
 * member that is. Every other status hides the element but keeps its layout space.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PnIDModeler
{
    public class MappingStatusToVisibilityConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType,
            Object parameter, CultureInfo culture)
        {
            // The unboxing cast throws if the value is null or is not a PartStatus.
            PartStatus mappingStatus = (PartStatus)value;
            switch (mappingStatus)
            {
                case 0:
                    return Visibility.Visible;
                default:
                    return Visibility.Hidden;
            }
        }

        public Object ConvertBack(Object value, Type targetType,
            Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
