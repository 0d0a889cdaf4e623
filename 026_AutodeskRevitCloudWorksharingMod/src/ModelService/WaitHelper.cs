/*
 * Waits for a task or for any of several wait handles. On managed thread 1, when sliceTaskWait
 * allows, it waits in 15-second slices and pumps Windows Forms messages between them; otherwise it
 * blocks outright.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Revit.CloudWorksharing.ModelData.ModelService
{
    public static class WaitHelper
    {
        const int WaitSliceInMS = 15 * 1000;
        const int MainThreadId = 1;

        public static void WaitTask(Task task)
        {
            if (ToSliceWait())
            {
                // After each 15-second timeout, DoEvents processes pending UI messages so the
                // message loop keeps running during a long wait.
                while (!task.Wait(WaitSliceInMS))
                {
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            else
            {
                task.Wait();
            }
        }

        public static int WaitAnyHandles(WaitHandle[] handles)
        {
            int idx = WaitHandle.WaitTimeout;
            if (ToSliceWait())
            {
                // The loop ends with the index of a signalled handle, never WaitTimeout.
                while ((idx = WaitHandle.WaitAny(handles, WaitSliceInMS)) == WaitHandle.WaitTimeout)
                {
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            else
            {
                idx = WaitHandle.WaitAny(handles);
            }

            return idx;
        }

        private static bool ToSliceWait()
        {
            // Slicing needs both managed thread id 1 and sliceTaskWait to return true.
            return ((Thread.CurrentThread.ManagedThreadId == MainThreadId) && DataStorageServices.RevitDBService.sliceTaskWait());
        }
    }
}
