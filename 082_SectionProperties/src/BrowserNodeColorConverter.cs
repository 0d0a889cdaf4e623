/*
 * Turns a text and a search keyword into WPF inline runs in which the first case-insensitive match
 * of the keyword gets a highlight background. It also supplies a TextBlock subclass that accepts
 * such runs through a bindable property. The converter returns an InlineCollection, and
 * CustomTextBlock copies it into its own Inlines whenever the bound value changes.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Documents;
using System.Globalization;
using System.Windows;
using System.Linq;

namespace SectionProperties
{
    class BrowserNodeColorConverter : IMultiValueConverter
    {
        /// <summary>
        /// Expects exactly two values, the text and then the keyword; a null array or any other
        /// count yields null.
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            if (value.Count() != 2)
            {
                return null;
            }
            string str = value[0] as string;
            string keyword = value[1] as string;
            keyword = (keyword == null ? string.Empty : keyword);

            if (!string.IsNullOrEmpty(keyword) && !string.IsNullOrEmpty(str))
            {
                if (str.ToLower().Contains(keyword.ToLower()))
                {
                    Span span = new Span();
                    SolidColorBrush b = new SolidColorBrush();
                   
                    b.Color = Color.FromArgb(255, 255, 218, 74);

                    // Example: text "Wide Flange" with keyword "fla" gives index 5 and the runs
                    // "Wide ", a highlighted "Fla", and "nge". If this ordinal lookup finds
                    // nothing, the code falls through to a single plain run.
                    int index = str.IndexOf(keyword, StringComparison.OrdinalIgnoreCase);
                    if (index != -1)
                    {
                        span.Inlines.Add(new Run() { Text = str.Substring(0, index) });

                        span.Inlines.Add(new Run() { Text = str.Substring(index, keyword.Length), Background = b });

                        span.Inlines.Add(new Run() { Text = str.Substring(index + keyword.Length) });

                        return span.Inlines;
                    }
                }
            }

            // With no match, an empty keyword or empty text, the whole text goes into one
            // unhighlighted run.
            Span tmpSpan = new Span();
            tmpSpan.Inlines.Add(new Run() { Text = str });
            return tmpSpan.Inlines;


        }

        /// <summary>
        /// Conversion runs one way only; returning null sends nothing back to the sources.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
 
    /// <summary>
    /// CustomTextBlock class is used for highlighting the specific text part of the TetxBlock Control
    /// </summary>
    public class CustomTextBlock : System.Windows.Controls.TextBlock
    {
        public InlineCollection InlineCollection
        {
            get { return (InlineCollection)GetValue(InlineCollectionProperty); }
            set { SetValue(InlineCollectionProperty, value); }
        }
        /// <summary>
        /// The change callback replaces the block's inlines with a snapshot, taken by ToList, of
        /// the new collection's items. A null or non-InlineCollection value leaves the block empty.
        /// </summary>
        public static readonly DependencyProperty InlineCollectionProperty =
            DependencyProperty.Register("InlineCollection", typeof(InlineCollection), typeof(CustomTextBlock),
                new UIPropertyMetadata((sender, args) =>
                {
                    var t = sender as CustomTextBlock;
                    if (t != null)
                    {
                        t.Inlines.Clear();
                        var inlines = args.NewValue as InlineCollection;
                        if (inlines != null)
                            t.Inlines.AddRange(inlines.ToList());
                    }
                }));

    }
}
