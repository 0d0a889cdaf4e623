// Stand-in for the cloud model server's client-server library: the temporary storage credentials that a write of a model's data gets for its upload.
using System;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess
{
    [Serializable]
    public class DataWritingCredentials
    {
        public DataWritingCredentials(string path, string accessKey, string secretAccessKey, string sessionToken, DateTime expiration)
        {
            Path = path;
            AccessKey = accessKey;
            SecretAccessKey = secretAccessKey;
            SessionToken = sessionToken;
            Expiration = expiration;
        }

        public string Path { get; set; }

        public string AccessKey { get; set; }

        public string SecretAccessKey { get; set; }

        public string SessionToken { get; set; }

        public DateTime Expiration { get; set; }
    }
}
