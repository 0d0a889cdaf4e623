// Stand-in for the host's API: the host's own parameters (the names that parts ask for).
namespace Autodesk.Revit.DB
{
    public enum BuiltInParameter
    {
        INVALID = -1,
        ELEM_CATEGORY_PARAM = -1000100,
        ALL_MODEL_MARK,
        ALL_MODEL_INSTANCE_COMMENTS,
        REBAR_SPLICE_LENGTH_MULT,
        REBAR_SPLICE_STAGGER_MULT,
    }
}
