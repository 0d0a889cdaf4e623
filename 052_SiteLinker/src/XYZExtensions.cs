using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Globalization;

namespace SiteLinker
{
  /// <summary>
  /// Extension utlity to convert string to double arrays
  /// </summary>
  static class XYZExtensions
  {

    /// <summary>
    /// separator for split items
    /// </summary>
    static char[] m_separator = { ' ' };
    /// <summary>
    /// Built lazily, with "." as the decimal separator, so parsing does not depend on the current
    /// culture.
    /// </summary>
    static NumberFormatInfo m_provider = null;

    static NumberFormatInfo GetFormatProvider()
    {
      if (m_provider == null)
      {
        m_provider = new NumberFormatInfo();
        m_provider.NumberDecimalSeparator = ".";
      }
      return m_provider;
    }

    /// <summary>
    /// Compare two XYZ in 2D, omitting the Z value
    /// </summary>
    /// <param name="thisXYZ">The first XYZ to be compared</param>
    /// <param name="otherXYZ">The second XYZ to be compared</param>
    /// <returns>True if these two XYZ is equal in 2D, false otherwise</returns>
    public static bool IsAlmostEqualIn2D(this XYZ thisXYZ, XYZ otherXYZ)
    {
        // Z is ignored. Points that differ only in elevation count as equal.
        return MathComparisonUtils.IsAlmostZero(thisXYZ.X - otherXYZ.X) && MathComparisonUtils.IsAlmostZero(thisXYZ.Y - otherXYZ.Y);
    }

    /// <summary>
    /// cleans up the string and splits
    /// </summary>
    /// <param name="text">Input string with separated values</param>
    /// <returns>string array</returns>
    public static string[] CleanAndSplitSpace(this string text)
    {
      // Line breaks are removed rather than turned into spaces, so "1\n2" becomes "12". Only outer
      // spaces are trimmed, so repeated inner spaces produce empty entries that double.Parse
      // rejects with an exception.
      return text.Replace("\r\n", "").Replace("\n", "").Trim(' ').Split(m_separator);
    }

    /// <summary>
    /// Parse space separated values (x1..step...xn)  to XYZ
    /// </summary>
    public static bool TryParseSSV(this string text, int step, out IList<XYZ> list)
    {
      NumberFormatInfo provider = GetFormatProvider();
      string[] arr = CleanAndSplitSpace(text);
      int count = arr.Count();

      // set to empty.
      list = new List<XYZ>();
      // Split always returns at least one entry, so the count test against step matters more than
      // the zero test. An empty list is assigned first, so callers get a non-null list even on
      // false.
      if (count == 0 || (count % step) != 0)
        return false;

      for (int i = 0; i < count; i += step)
      {

        // In each group the first value goes to Y and the second to X. For example "10 20 5" with
        // step 3 gives X=20, Y=10, Z=5. A step other than 2 or 3 returns true with an empty list.
        if (step == 2)
        {
          //2D XYZ            
          list.Add(new XYZ(double.Parse(arr[i + 1], provider), // x
                            double.Parse(arr[i], provider),  // y
                            0.0));  // z 
        }
        else if (step == 3)
        {
          //3D XYZ            
          list.Add(new XYZ(double.Parse(arr[i + 1], provider), // x
                           double.Parse(arr[i], provider),  //y
                           double.Parse(arr[i + 2], provider)));  //z 
        }

      }
      return true;
    }


        /// <summary>
        /// Parse space separated values (x1..step...xn) to XYZ
        /// </summary>
        /// <param name="text"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static bool TryParseSSV(this string text, out XYZ point)
        {
            NumberFormatInfo provider = GetFormatProvider();
            string[] arr = CleanAndSplitSpace(text);
            int count = arr.Count();
            point = null;
            // Any multiple of three values is accepted, but only the first triple is used. For
            // example "1 2 3 4 5 6" gives X=2, Y=1, Z=3.
            if (count == 0 || (count % 3) != 0)
                return false;
            //3D XYZ            
            point = new XYZ(double.Parse(arr[1], provider), // x
                           double.Parse(arr[0], provider),  //y
                           double.Parse(arr[2], provider));  //z 
            return true;
        }
  }
}
