/*
 * Adapts log4net to the ILogger interface for the server. The constructor loads log4net settings
 * from a config file in the application base directory, then takes the logger named
 * "ServerLogger". Each Log method forwards its text at the matching level. ServerLoggerSettings
 * supplies the config file name, so it must be set before a ServerLogger is built for the change
 * to apply.
 */
namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper.Logging
{
    using System.Diagnostics;
    using System.IO;

    using ClientServer.Helper.Logging;

    using log4net;
    using log4net.Config;

    public class ServerLogger : ILogger
    {
        #region Class Member Variables

        /// <summary>
        /// The log4net logger name that Server logger uses
        /// </summary>
        private const string sLoggerName = "ServerLogger";

        /// <summary>
        /// The log4net logger used by the Server logger
        /// </summary>
        private ILog m_Logger;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ServerLogger()
        {
            // The config name is resolved against the application base directory, so a relative
            // name such as the default "log4net.config" must sit beside the executable.
            FileInfo finfo = 
                new FileInfo(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, ServerLoggerSettings.ServerLoggerConfigFileName));
            // Configure sets up log4net's process-wide default repository, so each new
            // ServerLogger reapplies the file to every log4net logger.
            XmlConfigurator.Configure(finfo);

            m_Logger = LogManager.GetLogger(sLoggerName);
        }

        #region ILogger Members

        public void LogDebug(string strDebug)
        {
            // Each level method skips logging while m_Logger is null instead of throwing.
            if (m_Logger != null)
                m_Logger.Debug(strDebug);
        }

        public void LogInfo(string strInfo)
        {
            if (m_Logger != null)
                m_Logger.Info(strInfo);
        }

        public void LogWarn(string strWarn)
        {
            if (m_Logger != null)
                m_Logger.Warn(strWarn);
        }

        public void LogError(string strError)
        {
            if (m_Logger != null)
                m_Logger.Error(strError);
        }

        public void LogFatal(string strFatal)
        {
            if (m_Logger != null)
                m_Logger.Fatal(strFatal);
        }

        #endregion
    }

    public static class ServerLoggerSettings
    {
        /// <summary>
        /// Holds the name of the log4net config file.
        /// </summary>
        private static string sLog4NetConfigFileName;

        public static string ServerLoggerConfigFileName
        {
            // Null or empty falls back to "log4net.config", and that default is stored back in the
            // field. Setting an empty string therefore restores the default on the next read.
            get 
            {
                if (string.IsNullOrEmpty(sLog4NetConfigFileName))
                {
                    sLog4NetConfigFileName = "log4net.config";
                }
                return sLog4NetConfigFileName; 
            }

            set { sLog4NetConfigFileName = value; }
        }
    }
}
