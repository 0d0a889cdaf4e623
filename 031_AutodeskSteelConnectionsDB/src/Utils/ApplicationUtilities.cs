/*
 * Holds the Revit controlled application assigned by its caller, and passes debug-mode queries and
 * journal comments on to Revit; journal writes are skipped while App is null.
 */
using Autodesk.Revit.ApplicationServices;
using System.Windows.Media.Media3D;

namespace Autodesk.SteelConnectionsDB.Utils
{
  static class ApplicationUtilities
  {
    public static ControlledApplication App
    {
      get;
      set;
    }

    internal static bool IsDebugModeEnabled(string debugModeName)
    {
      return Application.IsDebugModeSet(debugModeName);
    }

    internal static void WriteJournalComment(string strText, bool bIncludeTimeStamp = true)
    {
      if (null != App)
      {
        App.WriteJournalComment(strText, bIncludeTimeStamp);
      }
    }
  }
}
