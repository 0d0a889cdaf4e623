/*
 * Declares the PAC cache service: three activity notifications tagged with region, project and
 * model, and a stream-file copy that reports success as a bool. Also holds a WCF contract for
 * sending activities and reading streams, and the hit-or-miss result of a cache lookup.
 */
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using System;
using System.IO;
using System.ServiceModel;

namespace Autodesk.Revit.CloudWorksharing.ModelData.PacCache
{
    public interface IPacCacheService
    {
        void SendBeginSyncActivity(string region,
                                   Guid projectGuid,
                                   Guid modelGuid,
                                   Guid clientModelGuid,
                                   Guid localVersionEpisodeGuid,
                                   int localVersionNumber,
                                   string targetVersionUrn,
                                   ReadDataOption readDataOption);

        void SendTouchActivity(string region,
                               Guid projectGuid,
                               Guid modelGuid,
                               string targetVersionUrn);

        void SendDownloadStreamFileActivity(string region,
                                            Guid projectGuid,
                                            Guid modelGuid,
                                            string streamFileName);

        /// <summary>
        /// Returns a bool instead of throwing to report whether the stream file was copied to the
        /// destination path.
        /// </summary>
        bool CopyStreamFile(Guid projectGuid, Guid modelGuid, Guid versionEpisodeGuid, string streamFileName, string destinationFilePath);
    }

    [ServiceContract]
    public interface IPacService
    {
        /// <summary>
        /// One-way operation: the caller sends the activity and does not wait for a reply or a
        /// fault.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SendActivity(string activity, string context);

        [OperationContract]
        Stream GetStream(string project, string model, string stream);
    }

    /// <summary>
    /// Backed by int, so Hit is 0 and Miss is 1.
    /// </summary>
    public enum PacCacheResult : int
    {
        Hit,
        Miss
    }
}
