using log4net;
using System;
using System.Text;
using System.Text.RegularExpressions;
using Autodesk.ExtractorUtility;

namespace Autodesk.ExtractorUtility
{
	public class NameAndValidityCheckUtility
	{
		// Make sure encoded the string, also make sure it's a valid resource
		// each char should be a-z, A-Z or 0-9, any other char is replaced by _.
		public static string encodeName(String name)
		{
			StringBuilder encodedName = new StringBuilder();
			for (int i = 0; i < name.Length; i++)
			{
				if (isValidURIChar(name[i]))
				{
					encodedName.Append(name[i]);
				}
				else {
					encodedName.Append("_");
				}
			}
			return encodedName.ToString();
		}

        public static string ReplaceProhibitedChars(string name)
        {
            // Only the listed control and punctuation chars become '_'; spaces, dots and slashes
            // are kept.
            return Regex.Replace(name, m_prohibitedChars, "_");
        }

		private static bool isValidURIChar(char c)
		{
			return ( (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') );
		}

        private static readonly string m_prohibitedChars = @"[\r\n\f\t\v{}[\]|;<>?`~\\:]";
    }
}
