// Stand-in for the model server's data storage library: the S3 store: a file is downloaded from its signed address over HTTP and uploaded with the AWS
// SDK under the request's temporary credentials to the bucket that the settings name. The setting S3ServiceUrl (the
// application's configuration) points the uploads at an S3 service on this machine; without it the bucket's region is used.
using System;
using System.Configuration;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.SecurityToken.Model;
using Microsoft.Extensions.Logging;

namespace Autodesk.RevitServer.Storage.S3
{
    public class S3DataStorage : IDataStorage
    {
        private static readonly HttpClient s_http = new HttpClient();
        private readonly ILogger _logger;

        public S3DataStorage(ILogger logger)
        {
            _logger = logger;
        }

        public string Name => "S3";

        public async Task GetFileAsync(GetDataRequest request, string localFile, CancellationToken cancellationToken = default)
        {
            _logger?.LogDebug("Downloading {0} to {1}", request.Uri, localFile);
            using (var response = await s_http.GetAsync(request.Uri, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                    throw new HttpRequestStatusException(response.StatusCode, $"Download of {request.Uri} answered {(int)response.StatusCode} {response.ReasonPhrase}");
                using (var file = File.Create(localFile))
                    await response.Content.CopyToAsync(file).ConfigureAwait(false);
            }
        }

        public async Task PutFileAsync(IPutDataRequest request, string localFile, CancellationToken cancellationToken = default)
        {
            var credentials = (Credentials)request.Metadata["TemporaryCredentials"];
            var config = new AmazonS3Config();
            string serviceUrl = ConfigurationManager.AppSettings["S3ServiceUrl"];
            if (!string.IsNullOrEmpty(serviceUrl))
            {
                config.ServiceURL = serviceUrl;
                config.ForcePathStyle = true;
            }
            else if (request.Metadata.TryGetValue("Region", out object region))
            {
                config.RegionEndpoint = RegionEndpoint.GetBySystemName((string)region);
            }
            using (var client = new AmazonS3Client(new SessionAWSCredentials(credentials.AccessKeyId, credentials.SecretAccessKey, credentials.SessionToken), config))
            {
                _logger?.LogDebug("Uploading {0} as {1}", localFile, request.Key);
                await client.PutObjectAsync(new PutObjectRequest
                {
                    BucketName = (string)request.Metadata["DataLocation"],
                    Key = request.Key,
                    ContentType = request.ContentType,
                    FilePath = localFile,
                    // A storage service on this machine takes the file as it is, not in signed chunks.
                    UseChunkEncoding = string.IsNullOrEmpty(serviceUrl),
                }, cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
