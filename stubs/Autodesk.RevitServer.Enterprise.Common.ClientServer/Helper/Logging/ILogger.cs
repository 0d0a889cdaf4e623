// Stand-in for the model server's client-server library: a logger at five levels.
namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Logging
{
    public interface ILogger
    {
        void LogDebug(string strDebug);

        void LogInfo(string strInfo);

        void LogWarn(string strWarn);

        void LogError(string strError);

        void LogFatal(string strFatal);
    }
}
