using System.Collections.Generic;

namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// Message reports status with complex fields
    /// </summary>
    public class ComplexFieldsStatusReportMsg : StatusReportMsg
    {
        /// <summary>
        /// No initializer, so this is null until assigned.
        /// </summary>
        public Dictionary<string, object> ComplexFieldProps { get; set; }

        /// <summary>
        /// Convert Dictionary ComplexFieldProps to Json
        /// </summary>
        /// <returns>The value of Json string</returns>
        public string GetComplexFieldsMessage()
        {
            // Null gives an empty string. Otherwise the result is the dictionary as a JSON object.
            if (this.ComplexFieldProps != null)
            {
                return JsonSerializer.Stringify(this.ComplexFieldProps);
            }

            return string.Empty;
        }
    }
}
