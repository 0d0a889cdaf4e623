using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Autodesk.RaaS.RevitAddin
{
    /// <summary>
    /// Reads and mends the JSON that the settings page and the service hand back. A render job names its renderings under
    /// "Renderings", each with its "RenderCameraName" (the view's name) and its image size.
    /// </summary>
    internal static class RetrievedJsonModifier
    {
        public static string[] GetSelectedViewNamesFromJsonString(string jobJson)
        {
            return (JObject.Parse(jobJson)["Renderings"] ?? new JArray()).Select(r => (string)r["RenderCameraName"]).ToArray();
        }

        /// <summary>Writes each rendering's view's image size into the job.</summary>
        public static string SetRenderResolutionToJsonString(string jobJson, IDictionary<string, ViewNameID> views, RenderSetting renderSetting)
        {
            JObject job = JObject.Parse(jobJson);
            foreach (JObject rendering in job["Renderings"] ?? new JArray())
            {
                if (views.TryGetValue((string)rendering["RenderCameraName"], out ViewNameID view)
                    && renderSetting.Resolutions.FirstOrDefault(r => r.Id == view.ViewId) is RenderResolution resolution)
                {
                    rendering["RenderResolutionX"] = resolution.RenderResolutionX;
                    rendering["RenderResolutionY"] = resolution.RenderResolutionY;
                }
            }
            return job.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>The string under the key; null when the JSON has none.</summary>
        public static string GetPathFromJsonString(string json, string key)
        {
            return (string)JObject.Parse(json)[key];
        }
    }
}
