namespace Autodesk.Revit.CloudWorksharing.UI.ExportViewSelector;

/// <summary>
/// This is a helper class for dialog control.
/// </summary>
internal sealed class DialogUtility
{
    /// <summary>
    /// Returns true if str matches any item in existingStrings.
    /// When comparing two strings, it follows Alphabetical comparison, ignores the case, and ignores the leading or trailing spaces.
    /// For example: "abc" and "AbC" are considered to be the same.
    /// " abcd   " and "aBcD" are consider to be the same.
    /// Null string is always duplicated.
    /// </summary>
    /// <param name="str">The string to check duplication.</param>
    /// <param name="existingStrings">The existing list of strings to compare with.</param>
    /// <returns>Whether str matches any item in existingStrings.</returns>
    public static bool IsStringDuplicated(string str, List<String> existingStrings)
    {
        // A null or empty name, or a null list, is reported as duplicated, so callers reject it as
        // a name. A whitespace-only name is not caught here, because it trims to empty only after
        // this check.
        if( string.IsNullOrEmpty(str) || existingStrings == null )
            return true;

        string newstr = TrimAndLowerString(str);

        foreach (String value in existingStrings)
        {
            // Null or empty entries in the list normalize to an empty string and can never match a
            // non-empty name.
            if (TrimAndLowerString(value) == newstr)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Return the result string that is trimmed and transformed to Lower String.
    /// The string to handle. If this is null or empty, return empty string.
    /// </summary>
    /// <param name="str">The string to work on.</param>
    public static string TrimAndLowerString(string str)
    {
        // ToLower uses the current culture, so whether two names match can depend on the user's
        // locale. Example: "  Level 1 " becomes "level 1".
        if (string.IsNullOrEmpty(str))
            return string.Empty;
        else
            return str.Trim().ToLower();
    }
}
