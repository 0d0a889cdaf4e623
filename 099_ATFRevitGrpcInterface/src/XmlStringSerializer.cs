/*
 * Converts objects to and from XML text with XmlSerializer, using a serializer built for the
 * generic type on each call. WriteToFile serializes first and then writes the text to disk.
 * TryFromXmlString wraps FromXmlString and gives null when the content cannot be deserialized.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace ATFRevitGrpcInterface
{
    public static class XmlStringSerializer
    {
        public static void WriteToFile<T>(T t, string fileName)
        {
            var xmlString = ToXmlString(t);
            // The text is written as UTF-16, which matches the encoding declared by a
            // StringWriter-produced XML header.
            File.WriteAllText(fileName, xmlString, Encoding.Unicode);
        }

        public static string ToXmlString<T>(T t)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, t);
            return writer.ToString();
        }

        public static T FromXmlString<T>(string xmlString)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // With a null XmlResolver, external resources referenced from the XML text are not
            // fetched while it is read.
            System.Xml.XmlReader reader = new System.Xml.XmlTextReader(new StringReader(xmlString)) { XmlResolver = null };
            return (T)serializer.Deserialize(reader);
        }

        /// <summary>
        /// Returns default(T) if data is invalid
        /// </summary>
        /// <param name="xmlString"></param>
        /// <returns></returns>
        public static T TryFromXmlString<T>(string xmlString) where T : class
        {
            try
            {
                return FromXmlString<T>(xmlString);
            }
            catch (System.InvalidOperationException)
            {
                return default(T);
            }
        }
    }
}
