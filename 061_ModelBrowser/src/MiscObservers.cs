/*
 * Hooks OLE drag and drop onto the Chromium child window hosting the web page, so files dropped on
 * it are opened by Revit. ChromeWindgetWindowFinder walks the child windows of a host handle to
 * find the first one with a given class name. DragDropManager then registers itself as that
 * window's drop target, accepts every drag and hands dropped file paths to the drop service.
 * RevokeDragDropHook only has something to revoke after RegisterDragDropHook has found a window.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using UIFrameworkServices;
using Autodesk.UI.Windows.WebOnDesktop.Controls;

namespace ModelBrowser
{
    public class ChromeWindgetWindowFinder
    {
        /// <summary>
        /// Returns IntPtr.Zero when no child window has the requested class name. The callback
        /// writes the match into hWndChrome through the ref parameter.
        /// </summary>
        public static IntPtr GetChromeWindow(IntPtr hWnd, string targetWindowClassName)
        {
            IntPtr hWndChrome = IntPtr.Zero;
            ChromeWindgetWindowFinder childFinder = new ChromeWindgetWindowFinder(targetWindowClassName);
            DragDorpInterOp.EnumWindowsCallback gcwProc = new DragDorpInterOp.EnumWindowsCallback(childFinder.GetChildWindowProc);
            DragDorpInterOp.EnumChildWindows(hWnd, gcwProc, ref hWndChrome);

            return hWndChrome;
        }

        /// <summary>
        /// The only constructor assigns this field, so the initial value is always replaced by the
        /// class name the caller passes.
        /// </summary>
        private readonly string TargetWindowClassName = "Chrome_WidgetWin_0"; // Default which is available in Chrome 53 and earlier

        private ChromeWindgetWindowFinder(string targetWindowClassName)
        {
            TargetWindowClassName = targetWindowClassName;
        }

        private bool GetChildWindowProc(int hWndChild, ref int lParam)
        {
            // Class names longer than the 128-character buffer are truncated and cannot match.
            // Returning false stops EnumChildWindows at the first match; returning true continues
            // the walk.
            StringBuilder className = new StringBuilder(128);
            DragDorpInterOp.GetClassName(new IntPtr(hWndChild), className, className.Capacity);
            if (className.ToString() == TargetWindowClassName)
            {
                // found the window -  save handle
                lParam = hWndChild;
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    public class DragDropManager: DragDorpInterOp.IOleDropTarget
    {
        public const int S_OK = 0;
        public DragDropManager()
        {

        }

        public void RegisterDragDropHook(IntPtr hWnd, string targetWindowClass)
        {
            m_dropTargetWindowHandle = ChromeWindgetWindowFinder.GetChromeWindow(hWnd, targetWindowClass);
            if (m_dropTargetWindowHandle == IntPtr.Zero)
            {
                DebugWarnService.warn("Cannot get the target window handle to register drag-drop event!", "Alex Morgan", "01/12/2024");
                return;
            }

            // Any existing drop target on the window is revoked first, since OLE refuses to
            // register a second one on the same window.
            DragDorpInterOp.RevokeDragDrop(m_dropTargetWindowHandle);

            int revokeDragDropResult = DragDorpInterOp.RegisterDragDrop(m_dropTargetWindowHandle, this);

            // Holds the RegisterDragDrop result. Any non-zero HRESULT is logged, and the window is
            // then left without a drop target.
            if (revokeDragDropResult != S_OK)
            {
                DebugWarnService.warn("Register DragDrop event failed: " + revokeDragDropResult, "Alex Morgan", "01/12/2024");
            }
        }

        public void RevokeDragDropHook()
        {
            if (m_dropTargetWindowHandle != IntPtr.Zero)
            {
                DragDorpInterOp.RevokeDragDrop(m_dropTargetWindowHandle);
            }
        }

        /// <summary>
        /// The enter, over and leave callbacks accept every drag without changing pdwEffect.
        /// </summary>
        public int OleDragEnter(object data, int grfKeyState, long pt, ref int pdwEffect)
        {
            return S_OK;
        }

        public int OleDragOver(int grfKeyState, long pt, ref int pdwEffect)
        {
            return S_OK;
        }

        public int OleDragLeave()
        {
            return S_OK;
        }

        public int OleDrop(object data, int grfKeyState, long pt, ref int pdwEffect)
        {
            // Only file-drop payloads are acted on. Other data formats yield null and are ignored,
            // though the COM object is still released below.
            System.Windows.DataObject dataObject = new System.Windows.DataObject(data);
            string[] fileNames = dataObject.GetData(System.Windows.DataFormats.FileDrop) as string[];
            if (fileNames != null && fileNames.Length > 0)
            {
                DragDropService.openFiles(fileNames);
            }

            // Call to release the dragging object (its ref count is incremented by the OleDrop)
            // This is set as a workaround to unload data in external use cases, e.g. in-CEF data drag will cause crash if the ender is released.
            System.Runtime.InteropServices.Marshal.FinalReleaseComObject(data);

            return S_OK;
        }

        private IntPtr m_dropTargetWindowHandle = IntPtr.Zero;
    }
}
