/*
 * Makes sure the Windows print spooler service is running, setting it to start automatically and
 * starting it if it is not. Any exception is logged as a warning and reported as false instead of
 * being thrown.
 */
using log4net;
using System;
using System.ServiceProcess;

namespace Autodesk.ExtractorUtility
{
    public static class SystemService
    {
        /// <summary>
        /// Start the Windows spooler service.
        /// </summary>
        /// <returns>True when the spooler service is running.</returns>
        public static bool StartSpoolerService()
        {
            bool spoolerServiceStarted = false;
            try
            {
                var sc = new ServiceController("Spooler");
                if (sc != null)
                {
                    if (sc.Status != ServiceControllerStatus.Running)
                    {
                        log.Debug("Spooler Service is not running");
                        // The start mode is changed before the start, so the service stays set to
                        // Automatic even if starting then fails.
                        ServiceHelper.ChangeStartMode(sc, ServiceStartMode.Automatic);
                        log.Debug("Spooler Service is set to be started automatically");
                        sc.Start();
                        log.Debug("Spooler Service start");
                        // Waits up to two minutes; if the status is not Running by then,
                        // WaitForStatus throws a timeout exception, which the catch below turns
                        // into a false result.
                        sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 2, 0));
                        spoolerServiceStarted = (sc.Status == ServiceControllerStatus.Running);
                        log.Debug("Spooler Service should be running now");
                    }
                    else
                    {
                        spoolerServiceStarted = true;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warn("Exception happens while starting Spooler service.", ex);
            }

            return spoolerServiceStarted;

        }

        private static readonly ILog log;
        static SystemService()
        {
            log = LogManager.GetLogger(typeof(SystemService));
        }
    }
}
