/*
 * Holds a message type, an error code and a list of string parameters, and converts it to and from
 * JSON through JsonSerializer. Each constructor creates Parameters and fills it in argument order
 * with zero, one or two values. JSONParse returns null instead of throwing when parsing fails.
 */
using System;
using System.Collections.Generic;
using Autodesk.ExtractorUtility;

namespace ExtractorToolkitInterop
{
    /// <summary>
    /// Container class for passing a message to the Metadata Description Stream native code.
    /// This class allows the extractor to provide JSON information to specific error messages
    /// </summary>
    public class GeometryNodeMessage
    {
        public GeometryNodeMessageType Type;
        public ErrorCodes Code;
        public List<string> Parameters;

        // serializer
        public static string JSONStringify(GeometryNodeMessage msg)
        {
            return JsonSerializer.Stringify(msg);
        }

        // deserializer
        public static GeometryNodeMessage JSONParse(string jsonString)
        {
            GeometryNodeMessage message = null;

            // Any exception from parsing is swallowed, so a caller must check the result for null
            // rather than catch.
            try
            {
                message = JsonSerializer.Parse<GeometryNodeMessage>(jsonString);
            }
            catch (Exception) {}

            return message;
        }

        public GeometryNodeMessage(GeometryNodeMessageType type, ErrorCodes code, string param1, string param2)
        {
            Type = type;
            Code = code;
            Parameters = new List<string>();
            // A null argument is still added, so the list keeps a fixed position for each
            // parameter.
            Parameters.Add(param1);
            Parameters.Add(param2);
            GC.KeepAlive(this);
        }

        public GeometryNodeMessage(GeometryNodeMessageType type, ErrorCodes code, string param1)
        {
            Type = type;
            Code = code;
            Parameters = new List<string>();
            Parameters.Add(param1);
            GC.KeepAlive(this);
        }

        public GeometryNodeMessage(GeometryNodeMessageType type, ErrorCodes code)
        {
            Type = type;
            Code = code;
            Parameters = new List<string>();
        }

        /// <summary>
        /// Type and Code keep their default values here; only the empty list is set.
        /// </summary>
        public GeometryNodeMessage()
        {
            Parameters = new List<string>();
        }
    }
}
