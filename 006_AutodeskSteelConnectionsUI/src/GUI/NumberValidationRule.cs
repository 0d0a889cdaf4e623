/*
 * A WPF validation rule that accepts any input whose string form converts to a double.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Autodesk.SteelConnectionsUI.GUI
{
    public class NumberValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                // Uses the current thread culture, not cultureInfo. A null value throws here, and
                // the catch reports it as not a number.
                double d = Convert.ToDouble(value.ToString());
                return ValidationResult.ValidResult;
            }
            catch
            {
                return new ValidationResult(false, "Input is not a number");
            }
        }
    }
}
