/*
 * Validation rule that accepts text parsing to a number between Min and Max inclusive, returning
 * the caller-set format or range message otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization ;

namespace UserInterfaceUtility.Framework.Validators
{
    public class IntRangeValidationRule : ValidationRule
    {
               
        public double Min { get; set; }
        public double Max { get; set; }

        public string InvalidFormatErrorMessage { get; set; }
        public string OutOfRangeErrorMessage { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            double inputVal = 0;

            try
            {
                // Empty text skips parsing and is checked as 0, so it passes only when 0 is in
                // range; null text throws inside the try and is reported as a format error.
                // double.Parse here uses the current culture, not cultureInfo.
                if (!((string)value).Length.Equals(0))
                {
                    inputVal = double.Parse((string)value);
                }
            }
            catch (Exception)
            {
                return new ValidationResult(false, InvalidFormatErrorMessage);
            }

            if ((inputVal < Min) || (inputVal > Max))
            {
                return new ValidationResult(false, OutOfRangeErrorMessage);
            }

            return new ValidationResult(true, null);
        }
    }
}
