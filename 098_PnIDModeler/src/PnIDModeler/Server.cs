/*
 * Lists the server targets, with -1 meaning no server.
 */
namespace PnIDModeler
{
    public enum Server
    {
        NoServer = -1,
        ProductionServer = 0,
        StagingServer = 1,
        DevelopmentServer = 2
    }
}
