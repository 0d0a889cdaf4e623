// Stand-in for the host's API: the host's state of a collaboration being set up on the active model.
namespace Autodesk.Revit.DB.Collaborate
{
    public static class CollaborateInitialionInterface
    {
        /// <summary>Stand-in plumbing: a collaboration is being set up; the editors of the model were closed for it.</summary>
        public static bool CollaborateInitialionFlag { get; private set; }
        public static int EditorsCleared { get; private set; }

        public static void setCollaborateInitialionFlag(bool flag) => CollaborateInitialionFlag = flag;

        /// <summary>Closes the model's open in-place editors (sketch, group, family editors): the stand-in has none to close.</summary>
        public static void clearAllEditors() => EditorsCleared++;
    }
}
