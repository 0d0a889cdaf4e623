// Stand-in for the host's API: how the first number of a numbering sequence is shown.
namespace Autodesk.Revit.DB
{
    public enum FirstNumberFormattingOptions
    {
        FirstNumberIsHidden,
        ShowFirstNumberWithFormat,
        ShowFirstNumberWithoutFormat,
        DoNotFormatFirstNumber,
    }
}
