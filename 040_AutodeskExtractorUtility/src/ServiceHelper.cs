/*
 * Changes only the start mode of a Windows service. It calls the service control manager's
 * ChangeServiceConfig on the controller's handle, and the null strings and zero tag pointer leave
 * the other settings unchanged. A failed call becomes a Win32Exception.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// Changes a Windows service's configuration through the service control manager.
    /// </summary>
    public static class ServiceHelper
    {
        /// <summary>
        /// Passed for the service type and error-control arguments so that the manager keeps their
        /// current values.
        /// </summary>
        private const uint SERVICE_NO_CHANGE = 0xFFFFFFFF;

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ChangeServiceConfig(SafeHandle service, uint serviceType, uint startType, uint errorControl,
            string binaryPathName, string loadOrderGroup, IntPtr tagId, string dependencies, string serviceStartName,
            string password, string displayName);

        public static void ChangeStartMode(ServiceController service, ServiceStartMode mode)
        {
            if (!ChangeServiceConfig(service.ServiceHandle, SERVICE_NO_CHANGE, (uint)mode, SERVICE_NO_CHANGE,
                    null, null, IntPtr.Zero, null, null, null, null))
            {
                // SetLastError on the import lets GetLastWin32Error return the code the failed
                // call left, and that code becomes the exception's native error.
                throw new Win32Exception(Marshal.GetLastWin32Error(), $"Could not change the start mode of {service.ServiceName}.");
            }
        }
    }
}
