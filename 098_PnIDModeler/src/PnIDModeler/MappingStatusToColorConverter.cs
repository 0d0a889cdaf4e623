/*
 * Chooses the brush that paints a part's mapping status. NotMapped, Mapped and any unlisted status
 * get a solid brush parsed from a hex string. Ignore and MappedWithIssues get a striped brush of
 * two colors, and MappedWithIssues reuses the Mapped color for its second band. A new brush is
 * built on every call, so bound elements never share a brush instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace PnIDModeler
{
    public class MappingStatusToColorConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType,
            Object parameter, CultureInfo culture)
        {
            // The unboxing cast throws if the value is null or is not a PartStatus.
            PartStatus mappingStatus = (PartStatus)value;
            switch (mappingStatus)
            {
                case PartStatus.NotMapped:
                    return (SolidColorBrush)(new BrushConverter().ConvertFrom("#666666"));
                case PartStatus.Mapped:
                    return (SolidColorBrush)(new BrushConverter().ConvertFrom("#77bd0d"));
                case PartStatus.Ignore:
                    LinearGradientBrush brush = new LinearGradientBrush();
                    GradientStopCollection collection = new GradientStopCollection();
                    // Two pairs of stops meet at offset 0.5, which gives a hard edge instead of a
                    // fade, so each period shows two flat bands of equal width.
                    collection.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#e0e0e0"), 0));
                    collection.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#e0e0e0"), 0.5));
                    collection.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#666666"), 0.5));
                    collection.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#666666"), 1));
                    brush.GradientStops = collection;
                    // With Absolute mapping, one period runs diagonally from (4,4) to (0,0) in
                    // device-independent units, and Repeat tiles it over the whole area. The
                    // stripes therefore keep the same width whatever the element's size.
                    brush.StartPoint = new System.Windows.Point(4, 4);
                    brush.EndPoint = new System.Windows.Point(0, 0);
                    brush.MappingMode = BrushMappingMode.Absolute;
                    brush.SpreadMethod = GradientSpreadMethod.Repeat;
                    return brush;
                case PartStatus.MappedWithIssues:
                    LinearGradientBrush brush2 = new LinearGradientBrush();
                    GradientStopCollection collection2 = new GradientStopCollection();
                    collection2.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#ffff00"), 0));
                    collection2.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#ffff00"), 0.5));
                    collection2.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#77bd0d"), 0.5));
                    collection2.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#77bd0d"), 1));
                    brush2.GradientStops = collection2;
                    // Uses the same geometry as the Ignore brush, so the two striped statuses
                    // differ only in their colors.
                    brush2.StartPoint = new System.Windows.Point(4, 4);
                    brush2.EndPoint = new System.Windows.Point(0, 0);
                    brush2.MappingMode = BrushMappingMode.Absolute;
                    brush2.SpreadMethod = GradientSpreadMethod.Repeat;
                    return brush2;
                // Any status not listed, such as a number cast to PartStatus with no named member,
                // gets the NotMapped brush.
                default:
                    return (SolidColorBrush)(new BrushConverter().ConvertFrom("#666666"));
            }
        }

        public Object ConvertBack(Object value, Type targetType,
            Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
