using AddInManagerDB.Properties;
using System.Globalization;
using System.Windows.Data;

namespace AddInManagerDB.Converters {
    /// <summary>
    /// Converter for converting the characteristic object's loading time from milliseconds to a string.
    /// </summary>
    [ValueConversion ( typeof ( int ) , typeof ( string ) )]
    public class LoadTimeToStringConverter : IValueConverter {
        /// <summary>
        /// Converts the loading time value from milliseconds to a string.
        /// </summary>
        /// <param name="value">The object numeric value, representing the loading time in milliseconds.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The parameter to be passed to the converter.</param>
        /// <param name="culture">The culture of the conversion.</param>
        /// <returns>The loading time value, in a human-friendly formatted string.</returns>
        /// <exception cref="InvalidOperationException">Thrown when the parameter cannot be converted to a time notion.</exception>
        public object Convert ( object value , Type targetType , object parameter , CultureInfo culture ) {
            // Any value whose text form parses as an int is accepted, so an int or a numeric
            // string both work; null or non-numeric input throws rather than showing a blank cell.
            if ( value == null || !int.TryParse ( value.ToString () , out int parameterValue ) ) {
                throw new InvalidOperationException ( "The input value has an invalid format." );
            }

            // Values at or below the unestimated marker, including any negative time, are shown as
            // unknown instead of being formatted as a duration.
            if ( parameterValue <= Constants.UnestimatedAddInLoadTime ) {
                return Resources.UnknownTimeSymbol;
            }

            TimeSpan parameterTimespan = TimeSpan.FromMilliseconds ( parameterValue );
            // Everything up to and including one second collapses to one label, so 1 ms and 1000
            // ms both read "≤ 1" plus the seconds symbol.
            if (parameterTimespan.TotalSeconds <= 1) {
                return "≤ 1" + Resources.SecondsSymbol;
            }
            else if ( parameterTimespan.TotalMinutes < 1 ) {
                // TotalSeconds is fractional, so 1500 ms prints as "1.5" followed by the symbol,
                // formatted with the current culture.
                return $"{parameterTimespan.TotalSeconds} {Resources.SecondsSymbol}";
            }
            else {
                // Minutes are truncated and the leftover seconds come from Seconds, so 125000 ms
                // prints as "2 min 5 sec".
                return $"{(int)parameterTimespan.TotalMinutes} {Resources.MinutesSymbol} {parameterTimespan.Seconds} {Resources.SecondsSymbol}";
            }
        }

        /// <summary>
        /// Converts the loading time value back from a string, to milliseconds.
        /// </summary>
        /// <param name="value">The object representing the loading time string.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The parameter to be passed to the converter.</param>
        /// <param name="culture">The culture of the conversion.</param>
        /// <returns>The loading time value, in milliseconds.</returns>
        /// <exception cref="NotSupportedException"></exception>
        public object ConvertBack ( object value , Type targetType , object parameter , CultureInfo culture ) {
            // The column is read-only, so converting the display text back to milliseconds is
            // never needed.
            throw new NotSupportedException ();
        }
    }
}
