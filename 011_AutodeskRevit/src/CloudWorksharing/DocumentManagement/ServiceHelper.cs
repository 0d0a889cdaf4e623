/*
 * Serializes objects to JSON with DataContractJsonSerializer for the management client, and
 * exposes the current SSO login name.
 */
using System;
using System.Threading.Tasks;
using System.IO;
using System.Runtime.Serialization.Json;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement
{
    public static class ServiceHelper
    {

        /// <summary>
        /// The serializer writes a date as \/Date(&lt;ms&gt;&lt;offset&gt;)\/. Stripping the
        /// wrapper turns \/Date(1000+0000)\/ into 1000+0000.
        /// </summary>
        public static String convertJSON(Type T, object o)
        {
            //convert the list of projects to json.
            MemoryStream stream = new MemoryStream();

            DataContractJsonSerializer serializer = new DataContractJsonSerializer(T);
            serializer.WriteObject(stream, o);
            stream.Position = 0;

            using (var sr = new StreamReader(stream))
            {
                var value = sr.ReadToEnd();

                //strip off the masked date format.  it's wasting space and we can reconstruct it later.
                value = value.Replace("\\/Date(", "")
                .Replace(")\\/", "");

                return value;
            }
        }

        /// <summary>
        /// A null task yields null. Otherwise it blocks for the result and serializes it as the
        /// declared type T, not the result's runtime type.
        /// </summary>
        public static string getJSONFromTask<T>(Task<T> task)
        {
            if (task == null)
                return null;
            var result = task.GetAwaiter().GetResult();
            return convertJSON(typeof(T), result);
        }

        public static string getLoginName()
        {
            return Autodesk.Revit.DB.Collaborate.ManageSSO.getLoginUserName();
        }
    }
}
