/*
 * Declares native entry points: LoadLibrary and GetProcAddress from Kernel32, with their string
 * arguments marshalled as ANSI strings, and two functions from ASRealDWGLoaderMgd.dll. The two
 * library functions are internal so other classes in the assembly can call them, while the
 * Kernel32 imports stay private.
 */
using System;

namespace Autodesk.SteelConnectionsDB
{
    class Loader
    {
        [System.Runtime.InteropServices.DllImport("Kernel32.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        private static extern IntPtr LoadLibrary([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string lpFileName);

        [System.Runtime.InteropServices.DllImport("Kernel32.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        private static extern IntPtr GetProcAddress(IntPtr hModule, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string lpProcName);

        /// <summary>
        /// With no MarshalAs, the bool argument uses the default P/Invoke rule for bool, a 4-byte
        /// Win32 BOOL.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ASRealDWGLoaderMgd.dll")]
        internal static extern int LoadAdvanceSteel(bool bSetupHostApp);

        [System.Runtime.InteropServices.DllImport("ASRealDWGLoaderMgd.dll")]
        internal static extern int SetupEnvironmentForRevit();
    }
 }
