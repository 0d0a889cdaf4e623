// Stand-in for the host's API: the kinds of steel model data a document keeps (the central model, a workset's, and the forms the steel add-in loads).
namespace Autodesk.Revit.DB.Steel
{
    public enum SteelModelFlavour
    {
        Master,
        Workset,
        Ast2Ext,
        kLocalDbFile,
    }
}
