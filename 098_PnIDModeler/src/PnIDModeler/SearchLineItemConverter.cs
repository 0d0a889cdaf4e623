/*
 * Builds highlighted text for search results. Convert reads the current global search keyword and
 * picks the string to show from the bound view model according to the converter parameter. It
 * passes both to GetHilightedInlines, which asks TypeMatcher for match ranges and splits the
 * string into plain and highlighted runs inside a new Span.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Data;
using System.Windows;
using PnIDModeler.ViewModels;
using System.Globalization;
using UIFrameworkServices;
using System.Windows.Documents;
using System.Windows.Media;

namespace PnIDModeler
{
    class SearchLineItemConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string searchKeyword = SearchText.getSearchText();

            string searchText = "";
            // The parameter must be a string or null, and it decides which view model type the
            // value is cast to. A mismatched value throws on the cast.
            if ((string)parameter == "PartTag")
            {
                PartInfoViewModel part = (PartInfoViewModel)value;

                searchText = part.PartTag;
            }
            else if ((string)parameter == "Type")
            {
                PartInfoViewModel part = (PartInfoViewModel)value;

                searchText = part.PartType;
            }
            else if ((string)parameter == "LineTag")
            {
                LineInfoViewModel line = (LineInfoViewModel)value;

                searchText = line.LineTag;
            }
            else if ((string)parameter == "DrawingName")
            {
                DrawingInfoViewModel drawing = (DrawingInfoViewModel)value;

                searchText = drawing.DrawingName;
            }

            return GetHilightedInlines(searchKeyword, searchText);
        }

        public static InlineCollection GetHilightedInlines(string keyword, string displayName)
        {
            // Match items must be sorted by Start, must not overlap, and must have an inclusive
            // End. Otherwise the Substring calls below throw on a negative length or a position
            // past the end.
            IList<MatchItem> matchItems = TypeMatcher.ComputeHighlightItems(displayName, keyword);

            if (matchItems != null && matchItems.Count > 0)
            {
                Span container = new Span();

                System.Windows.Media.SolidColorBrush hilightBackground = new System.Windows.Media.SolidColorBrush();

                // One opaque brush is shared by all highlighted runs of a single call.
                hilightBackground.Color = System.Windows.Media.Color.FromArgb(255, 255, 218, 74);

                // pos marks the first character not yet emitted. For example, "ABCDE" with one
                // match of Start 1, Length 2 and End 2 gives the runs "A", highlighted "BC", then
                // "DE".
                int pos = 0;
                foreach (var item in matchItems)
                {
                    var left = displayName.Substring(pos, item.Start - pos);
                    if (!string.IsNullOrEmpty(left))
                    {
                        container.Inlines.Add(new Run() { Text = left });
                    }

                    string matchStr = displayName.Substring(item.Start, item.Length);
                    if (!string.IsNullOrEmpty(matchStr))
                    {
                        container.Inlines.Add(new Run() { Text = matchStr, Background = hilightBackground });
                    }

                    pos = item.End + 1;
                }

                var remained = displayName.Substring(pos);
                if (!string.IsNullOrEmpty(remained))
                {
                    container.Inlines.Add(new Run() { Text = remained });
                }

                // The caller gets the inline collection of a fresh Span, so each conversion
                // produces its own runs.
                return container.Inlines;

            }
            else
            {
                // With no matches, the whole text becomes one unhighlighted run.
                Span container = new Span();

                container.Inlines.Add(new Run() { Text = displayName });

                return container.Inlines;
            }
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // We don't need to  convert in the reverse direction
            return null;
        }
    }
}
