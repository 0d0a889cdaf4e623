/*
 * Turns the properties of a coordination model's external data type into a flat string dictionary
 * of analytics attributes. ExtractAttributesFromExternalDataType reads the type's properties and
 * Id, then hands the properties to ExtractAttributesFromExternalDataTypeProps. That method copies
 * each non-null value under a prefixed key, derives the link source and model extension, and can
 * add the document's path value under the unprefixed ModelPath key. Entries written later replace
 * earlier ones with the same key, so derived values win over copied properties. HashAttribute is a
 * separate helper that returns a hex SHA-256 digest.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Autodesk.CoordinationModelDB.Analytics
{
    internal static class ADPUtils
    {
        /// <summary>
        /// Values stored under the prefixed LinkSource key: the first for a path type of exactly
        /// "Cloud", the second for any other path type.
        /// </summary>
        internal const string LINK_SOURCE_AUTODESKDOCS = "Autodesk Docs";
        internal const string LINK_SOURCE_LOCAL = "Local";

        internal const string ATTRIBUTE_MODEL_PATH = "ModelPath";
        internal const string ATTRIBUTE_COORDINATIONMODELTYPE_PREFIX = "CoordinationModelType";

        internal const string ATTRIBUTE_LINK_SOURCE = "LinkSource";
        internal const string ATTRIBUTE_NUMBER_OF_INSTANCE = "InstancesCount";
        internal const string ATTRIBUTE_LOAD_STATUS = "Status";
        internal const string ATTRIBUTE_EXTERNALDATATYPE_GUID = "Guid";
        internal const string ATTRIBUTE_DATA_SOURCE = "DataSource";
        internal const string ATTRIBUTE_ELAPSED_TIME = "ElapsedTime";
        internal const string ATTRIBUTE_MODEL_EXTENSION = "ModelExtension";

        internal const string ATTRIBUTE_SOURCE_APPLICATION = "SourceApplication";

        /// <summary>
        /// Returns an empty dictionary when edt is null, even if doc is given, because the document
        /// path step runs only inside the props method, which is then never called.
        /// </summary>
        internal static Dictionary<string, string> ExtractAttributesFromExternalDataType(ExternalDataType edt, Document doc = null)
        {
            Dictionary<string, string> edtPropForADP = new Dictionary<string, string>();
            if (edt != null)
            {
                IDictionary<string, string> edtProps = edt.GetPropertiesInformation();
                edtPropForADP = ExtractAttributesFromExternalDataTypeProps(edtProps, doc);

                // Written after the copied properties, so the type's Id replaces any property that
                // maps to the same "CoordinationModelType.Guid" key.
                edtPropForADP[GetCoordinationModalAttributeName(ATTRIBUTE_EXTERNALDATATYPE_GUID)] = edt.Id.ToString();
            }

            return edtPropForADP;
        }

        internal static Dictionary<string, string> ExtractAttributesFromExternalDataTypeProps(IDictionary<string, string> edtProps, Document doc = null)
        {
            Dictionary<string, string> edtPropForADP = new Dictionary<string, string>();
            if (edtProps != null)
            {
                foreach (KeyValuePair<string, string> edtPropAttribute in edtProps)
                {
                    // Null values are skipped rather than stored, and an empty key maps to the
                    // bare prefix.
                    if (edtPropAttribute.Value != null)
                    {
                        edtPropForADP[GetCoordinationModalAttributeName(edtPropAttribute.Key)] = edtPropAttribute.Value;
                    }
                }

                // The match is case-sensitive, so "cloud" counts as Local; if the path type
                // property is absent, no LinkSource entry is written.
                if (edtProps.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.PathType.ToString(), out var pathType))
                {
                    if (pathType == "Cloud")
                    {
                        edtPropForADP[GetCoordinationModalAttributeName(ATTRIBUTE_LINK_SOURCE)] = LINK_SOURCE_AUTODESKDOCS;
                    }
                    else
                    {
                        edtPropForADP[GetCoordinationModalAttributeName(ATTRIBUTE_LINK_SOURCE)] = LINK_SOURCE_LOCAL;
                    }
                }

                string modelExtension = TryGetModelExtensionFromExternalDataTypeProps(edtProps);
                if (!string.IsNullOrEmpty(modelExtension))
                {
                    edtPropForADP[GetCoordinationModalAttributeName(ATTRIBUTE_MODEL_EXTENSION)] = modelExtension;
                }
            }

            if(doc != null)
            {
                string strModelPath = ModelPathUtils.HashDocumentPathName(doc);
                if (!string.IsNullOrEmpty(strModelPath))
                {
                    // Only this key is stored without the prefix.
                    edtPropForADP[ADPUtils.ATTRIBUTE_MODEL_PATH] = strModelPath;
                }
            }

            return edtPropForADP;
        }

        /// <summary>
        /// Takes the text after the last dot of the ModelName property: "tower.rvt" gives
        /// LastIndexOf 5, dotIndex 6 and result "rvt". A name with no dot gives dotIndex 0 and
        /// returns the whole name, and a trailing dot makes dotIndex equal the length, so empty is
        /// returned, as it is when the property is missing. edtProps must not be null.
        /// </summary>
        internal static string TryGetModelExtensionFromExternalDataTypeProps(IDictionary<string, string> edtProps)
        {
            if (edtProps.TryGetValue(BIM360ExternalDataTypeServer.LinkProperties.ModelName.ToString(), out var modelName))
            {
                int dotIndex = modelName.LastIndexOf(".") + 1;
                if (dotIndex < modelName.Length)
                {
                    return modelName.Substring(dotIndex);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// For example "Status" becomes "CoordinationModelType.Status"; null or empty input returns
        /// the prefix alone.
        /// </summary>
        internal static string GetCoordinationModalAttributeName(string attr)
        {
            if (!string.IsNullOrEmpty(attr))
            {
                return $"{ATTRIBUTE_COORDINATIONMODELTYPE_PREFIX}.{attr}";
            }

            return ATTRIBUTE_COORDINATIONMODELTYPE_PREFIX;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes with SHA-256. BitConverter yields pairs like "3F-A0", and
        /// removing the hyphens leaves 64 uppercase hex characters. Null or empty input returns an
        /// empty string without hashing.
        /// </summary>
        internal static string HashAttribute(string attr)
        {
            string attrEncoded = string.Empty;

            if (!string.IsNullOrEmpty(attr))
            {
                using (var sha256 = SHA256.Create())
                {
                    attrEncoded = BitConverter.ToString(sha256.ComputeHash(Encoding.UTF8.GetBytes(attr))).Replace("-", "");
                }
            }

            return attrEncoded;
        }
    }
}
