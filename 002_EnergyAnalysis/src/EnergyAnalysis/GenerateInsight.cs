/*
 * Uploads a gbXML energy model to the Insight 360 run endpoint as a zipped multipart POST with an
 * OAuth2 bearer token, and returns the model id the server reports. Execute builds the form and
 * blocks until the response arrives, then hands the finished task to _HandleResult. On a 200
 * response the JSON body is read as a CreateRunResponse. Otherwise the server's message is mapped
 * through a prefix table to a localized text and shown in a Revit task dialog, with -1 returned,
 * or an exception is thrown when no message can be read. _Zip supplies the in-memory archive,
 * rewound so the upload reads it from the start.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using EnergyAnalysis.Helpers;
using EnergyAnalysis.Exceptions;
using EnergyAnalysis.Properties;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Linq;

namespace EnergyAnalysis
{
    /// <summary>
    /// Shape of the success JSON body, which JavaScriptSerializer fills by matching property names.
    /// </summary>
    public class CreateRunResponse
    {
        public int RunId { get; set; }
        public int ModelId { get; set; }
    }

    #region Server Messages

    public class GenerateInsight
    {
        /// <summary>
        /// Keys are only the opening words of server messages, so "Access denied for this project"
        /// still matches "Access denied".
        /// </summary>
        private static readonly Dictionary<string, string> m_serverErrorMessages = new Dictionary<string, string>
        {
            {"The service is experiencing some problems", Resources.StringInsightErrorService},
            {"Access denied", Resources.StringInsightErrorPrivilege},
            {"Autodesk Account Service", Resources.StringInsightErrorAccount},
            {"A gbXML model", Resources.StringInsightErrorGBXML},
            {"The energy model", Resources.StringInsightErrorDuplicate},
            {"Title is required", Resources.StringInsightErrorTitle},
            {"The length of the title", Resources.StringInsightErrorTitleLen},
            {"Either address", Resources.StringInsightErrorAddress},
            {"Latitude is out", Resources.StringInsightErrorLatitue},
            {"Longitude is out", Resources.StringInsightErrorLongitude},
            {"Invalid BuildingType", Resources.StringInsightErrorBuildingType},
            {"Invalid OperatingSchedule", Resources.StringInsightErrorSchedule},
            {"Invalid HVACSystem", Resources.StringInsightErrorHVAC},
            {"A valid location", Resources.StringInsightErrorLocation},
            {"Invalid electric cost", Resources.StringInsightErrorElecCost},
            {"Invalid fuel cost", Resources.StringInsightErrorFuelCost},
            {"Invalid weather station", Resources.StringInsightErrorWeatherId},
            {"Weather station does not exist", Resources.StringInsightErrorNoWeather},
            {"Failed to set weather", Resources.StringInsightErrorWeatherInfo},
            {"Invalid weather station year", Resources.StringInsightErrorWeatherYear},
            {"User does not have", Resources.StringInsightErrorUser}
        };
        #endregion

        // Member variables
        public static JavaScriptSerializer JsonConvert { get; } = new JavaScriptSerializer();

        /// <summary>
        /// Generate an Insight model.
        /// Uploads the model to Insight 360.
        /// </summary>
        public int Execute(string projectTitle, string address,
            string buildingTypeId, string hvacSystemId,
            string latitude, string longitude,
            string operationScheduleId, int weatherStationId,
            int weatherStationYear, string gbXmlPath, string modelId, string dashboardToken)
        {
        
            Config myConfig = Config.instance;
            string uri = string.Format("{0}/api/run", myConfig.Insight360Url);

            MultipartFormDataContent formData = new MultipartFormDataContent();
            // The zip stream is read only when the request is sent, so it must stay at position
            // zero until then.
            StreamContent gbXmlFormData = new StreamContent(_Zip(gbXmlPath));
            gbXmlFormData.Headers.ContentType = new MediaTypeHeaderValue("application/zip");
            // The part carries the gbXML file's own name and extension even though its content is
            // a zip archive.
            gbXmlFormData.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
            {
                FileName = Path.GetFileName(gbXmlPath),
                Name = "GbXml"
            };
            formData.Add(gbXmlFormData, "GbXml");
            formData.Add(new StringContent(projectTitle), "Title");
            formData.Add(new StringContent(address), "Address");
            formData.Add(new StringContent(buildingTypeId), "BuildingType");  // Revit Building Type
            formData.Add(new StringContent(hvacSystemId), "HVACSystem");        // Revit HVAC System
            formData.Add(new StringContent(latitude), "Latitude");
            formData.Add(new StringContent(longitude), "Longitude");
            formData.Add(new StringContent(operationScheduleId), "OperatingSchedule");   // Revit Operation Schedule

            // A modelId of "-1" is sent as an empty field rather than as the literal text.
            formData.Add(new StringContent(modelId == "-1" ? String.Empty : modelId), "ModelId");
            formData.Add(new StringContent(dashboardToken), "DashboardToken");

            formData.Add(new StringContent(weatherStationId.ToString()), "WeatherStationId");       // Revit Weather Source Id
            formData.Add(new StringContent(weatherStationYear.ToString()), "WeatherStationYear");   // Revit Weather Source Year                    

            HttpRequestMessage request = new HttpRequestMessage()
            {
                RequestUri = new Uri(uri),
                Method = HttpMethod.Post,
                Content = formData
            };

            // authentication
            string accessToken = AdWebServicesBase.GetInstance().GetOAuth2AccessToken();
            // A fresh access token is fetched on every call rather than cached here.
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            request.Headers.Add("X-Client-Name", "Revit");
            request.Headers.Add("X-Client-Version", Application.RevitVersion);

            using (HttpClient client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                // Wait blocks the calling thread until the response arrives, and any failure in
                // the send surfaces from it as an AggregateException.
                Task<HttpResponseMessage> taskSend = client.SendAsync(request);
                taskSend.Wait();

                // The result is computed before the using block disposes the client, so the
                // response body is read while the client still exists.
                return _HandleResult(taskSend);
            }
        }

        /// <summary>
        /// Dissect results from the server
        /// </summary>
        private static int _HandleResult(Task<HttpResponseMessage> task)
        {
            // The body is read before the status check because both the success and the error
            // branches need its text.
            Task<string> taskContent = task.Result.Content.ReadAsStringAsync();
            taskContent.Wait();

            // Only exactly 200 counts as success, so other 2xx codes take the error path.
            if (task.Result.StatusCode == HttpStatusCode.OK)
            {
                CreateRunResponse response = JsonConvert.Deserialize<CreateRunResponse>(taskContent.Result);
                return response.ModelId;
            }

            dynamic deserialized = JsonConvert.Deserialize<dynamic>(taskContent.Result);
            if (deserialized != null)
            {
                string msg = deserialized["message"];
                // When a message is present, the dialog is shown and control falls through to
                // return -1.
                if (null != msg)
                {
                    var msgBox = new TaskDialog(Resources.StringInsightUploadFailedTitle);
                    msgBox.MainContent = convertServerErrorMsg(msg);
                    msgBox.CommonButtons = TaskDialogCommonButtons.Close;
                    msgBox.DefaultButton = TaskDialogResult.Close;
                    msgBox.TitleAutoPrefix = false; // Remove default prefix
                    msgBox.Show();
                }
                else
                {
                    // A body without a message raises this exception instead of showing a dialog.
                    throw new HandledServerException(msg);
                }
            }
            else
            {
                // A body that deserializes to null, such as an empty one, ends up here.
                throw new System.Exception("There has been an unexpected problem.");
            }

            // -1 tells the caller the upload failed after the user has already seen the dialog.
            return -1;
        }

        /// <summary>
        /// Convert an error string from the server to something easier to read
        /// </summary>
        private static string convertServerErrorMsg(string serverErrorMsg)
        {
            // The first key whose text matches the start of the message wins, and only one
            // translation is returned.
            foreach (var key in m_serverErrorMessages.Keys)
            {
                // Only the first key.Length characters are compared, ignoring case; for "Invalid
                // fuel cost: 0" the key "Invalid fuel cost" matches its first 17 characters, while
                // a server message shorter than the key never matches.
                if (String.Compare(key, 0, serverErrorMsg, 0, key.Length, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return m_serverErrorMessages[key];
                }
            }
            // General error message
            return Resources.StringInsightFailedSubmission;
        }


        /// <summary>
        /// Generate in-memory zip file.
        /// </summary>
        private static Stream _Zip(string fileName)
        {
            MemoryStream memoryStream = new MemoryStream();
            // leaveOpen is true so that disposing the archive writes the zip directory without
            // closing the memory stream that is returned.
            using (var archive = new System.IO.Compression.ZipArchive(memoryStream,
                                   System.IO.Compression.ZipArchiveMode.Create, true))
            {
                // The entry is stored under the bare file name, without any folder path.
                archive.CreateEntryFromFile(fileName, Path.GetFileName(fileName));
            }

            // Writing leaves the position at the end, so without this rewind the request would
            // upload an empty part.
            memoryStream.Seek(0, SeekOrigin.Begin);
            return memoryStream;
        }



    }
} // namespace
