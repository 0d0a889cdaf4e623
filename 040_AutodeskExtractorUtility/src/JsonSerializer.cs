/*
 * Wraps Newtonsoft JSON conversion with log4net logging, turning objects into JSON text and back.
 * Both directions return empty input without calling the library, and both log a failure before it
 * reaches the caller.
 */
using log4net;
using Newtonsoft.Json;
using System;

namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// JSON Serializer wraps the Base Serializer
    /// </summary>
    public static class JsonSerializer
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(JsonSerializer));

        [Serializable]
        public sealed class BadJsonStringException : Exception
        {
            public BadJsonStringException(string message, Exception innerException) : base(message, innerException)
            {
            }
        }

        /// <summary>
        /// Serialize object to string
        /// </summary>
        /// <typeparam name="T">Object Type</typeparam>
        /// <param name="obj">T object</param>
        /// <returns>Serialized string</returns>
        public static string Stringify<T>(T obj) where T : class
        {
            // A null object gives an empty string, not the JSON literal null, and Parse of that
            // empty string gives default(T).
            if (obj == null)
                return string.Empty;

            try
            {
                return JsonConvert.SerializeObject(obj);
            }
            catch(Exception exp)
            {
                Log.Error($"Unable to serialize object of type {typeof(T)}.", exp);
                // The original exception is rethrown unchanged, unlike Parse, which wraps its
                // failure.
                throw;
            }
        }

        /// <summary>
        /// Deserialize string to object
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="str">Deserilized string</param>
        /// <returns>Object</returns>
        public static T Parse<T>(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                // Null or empty text yields default(T), which is null for reference types and zero
                // or false for value types, with no error.
                return default(T);
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(str);
            }
            catch (Exception ex)
            {
                // The log entry holds the full JSON text, while the thrown exception's message
                // leaves it out.
                Log.Error($"Failed to deserialize JSON string to {typeof(T)} object. JSON: {str}", ex);

                throw new BadJsonStringException($"Failed to deserialize JSON string to {typeof(T)} object.", ex);
            }
        }
    }
}
