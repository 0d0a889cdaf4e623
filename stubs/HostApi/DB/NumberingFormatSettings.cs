// Stand-in for the host's API: how a numbering schema writes its numbers, and the label that they stand in.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class NumberingFormatSettings
    {
        private IList<NumberingFormattedParameter> m_parameters = new List<NumberingFormattedParameter>();

        public int MinimumNumberOfDigits { get; set; } = 1;
        public bool AsCharacters { get; set; }
        public bool UppercaseCharacters { get; set; }
        public FirstNumberFormattingOptions FirstNumberFormattingOption { get; set; } = FirstNumberFormattingOptions.DoNotFormatFirstNumber;

        public IList<NumberingFormattedParameter> GetParameters() => m_parameters;

        public void SetParameters(IList<NumberingFormattedParameter> parameters) => m_parameters = parameters;

        /// <summary>A number as the settings write it: bijective base 26 (A = 1, AA = 27) as characters, else digits padded with zeros.</summary>
        internal string Format(int number)
        {
            if (!AsCharacters)
            {
                return number.ToString().PadLeft(MinimumNumberOfDigits, '0');
            }
            var text = string.Empty;
            for (; number > 0; number = (number - 1) / 26)
            {
                text = (char)('A' + (number - 1) % 26) + text;
            }
            return UppercaseCharacters ? text : text.ToLowerInvariant();
        }
    }
}
