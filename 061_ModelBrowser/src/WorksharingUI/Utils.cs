using System;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;

namespace ModelBrowser.WorksharingUI
{
    /// <summary>
    /// Document checks and helpers of the collaborate workflows.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// A document that was never saved has no file yet.
        /// </summary>
        public static bool DocumentWasNeverSaved(Document document)
        {
            return string.IsNullOrEmpty(document.PathName);
        }

        /// <summary>
        /// A saved project document that is neither workshared nor in the cloud can be enabled for cloud collaboration.
        /// </summary>
        public static bool CanEnableCloudCollaboration(Document document)
        {
            return !document.IsFamilyDocument && !document.IsWorkshared && !document.IsModelInCloud
                && !DocumentWasNeverSaved(document) && document.CanEnableWorksharing();
        }

        /// <summary>
        /// "Name=value, …" of the object's public properties, for the journal.
        /// </summary>
        public static string ObjectPropertiesAsString(object o)
        {
            if (o == null)
            {
                return "null";
            }

            return string.Join(", ", o.GetType().GetProperties().Select(p => p.Name + "=" + p.GetValue(o)));
        }

        internal static class NativeMethods
        {
            [DllImport("user32.dll")]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool EnableWindow(IntPtr hWnd, [MarshalAs(UnmanagedType.Bool)] bool bEnable);
        }
    }
}
