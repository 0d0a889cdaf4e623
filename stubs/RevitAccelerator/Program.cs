// Stand-in for the accelerator's core: its start. It opens the two channels to its tray UI (part 095), answers the UI's
// requests and shows the tray icon until the process is stopped.
using System;
using RevitAccelerator.UI;
using RevitAccelerator.UiInterop.Eventing;

namespace RevitAccelerator
{
    public static class Program
    {
        [STAThread]
        public static int Main()
        {
            var uiToCore = new PacEventManager();
            var coreToUi = new PacEventManager();
            var core = new PacCore(uiToCore, coreToUi);
            var settings = core.Settings();
            Console.WriteLine($"cache {settings.RootCachePath}: {settings.UsedSpaceBytes} bytes used of {settings.TotalStorageAvailableBytes}, limit {settings.DiskCacheLimitGB} GB");
            try
            {
                ShowTray(uiToCore, coreToUi);
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("the tray UI failed to start: " + e.Message);
                return 1;
            }
        }

        /// <summary>The UI in a method of its own: where WPF is missing (Mono), the start reports it instead of failing to load.</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void ShowTray(IPacEventManager uiToCore, IPacEventManager coreToUi)
        {
            using (var ui = new PacUIApp())
            {
                ui.SetupCommunicationWithCore(uiToCore, coreToUi);
                ui.DisplaySystemTray();
                Console.WriteLine("tray icon shown");
                System.Windows.Forms.Application.Run();
            }
        }
    }
}
