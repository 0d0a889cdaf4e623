using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Autodesk.Revit.Config.Client
{
    /// <summary>
    /// The accessor reads HttpResult after GetAsync completes, so implementations must keep the
    /// property settable and return the last stored response.
    /// </summary>
    public interface IHttpClientWrapper : IDisposable
    {
        /// <summary>
        /// To support UTs for RvtConfigSettingsServiceAccessor where HttpClient is mocked.
        /// </summary>
        Task<HttpResponseMessage> GetAsync(Uri requestUri);

        /// <summary>
        /// To support UTs for RvtConfigSettingsServiceAccessor where HttpClient is mocked.
        /// </summary>
        string GetCheckSumHeader();

        /// <summary>
        /// To support UTs for RvtConfigSettingsServiceAccessor where HttpClient is mocked.
        /// </summary>

        HttpResponseMessage HttpResult { get; set; }
    }
}
