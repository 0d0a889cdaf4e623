/*
 * Deserializes configuration JSON into RevitConfiguration using camel-case property names, and
 * extracts the innermost exception message for log output.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace Autodesk.Revit.Config.Client
{
    internal static class Utils
    {
        public static RevitConfiguration ParseJsonDataAsConfigSettings(string jsonData)
        {
            var settings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };

            return JsonConvert.DeserializeObject<RevitConfiguration>(jsonData, settings);
        }

        public static string GetExceptionMessage(Exception ex)
        {
            // get the most inner exception message
            while (ex != null && ex.InnerException != null)
            {
                ex = ex.InnerException;
            }
            // The loop walks to the deepest inner exception, so a wrapper around an IOException
            // yields the IOException's message; null input yields an empty string.
            return ex == null ? "" : ex.Message;
        }
    }
}
