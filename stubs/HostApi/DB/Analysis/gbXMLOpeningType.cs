// Stand-in for the host's API: the gbXML type of an analytical opening.
namespace Autodesk.Revit.DB.Analysis
{
    public enum gbXMLOpeningType
    {
        FixedWindow,
        NonSlidingDoor,
        ShadingOpening,
        Air,
    }
}
