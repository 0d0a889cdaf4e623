/*
 * Rewrites the version at the end of Revit built-in parameter schema ids and derives a collection
 * id from a model id. OverrideReferenceParameterSchemaId passes ids without the built-in prefix
 * through unchanged. For the rest it picks "3.0.0" when the id starts with a name in
 * SpecialParameters followed by a hyphen, and "2.0.0" otherwise. CreateNewSchemaId then overwrites
 * the id's tail with the chosen version. The helper keeps no state beyond the fixed list, so calls
 * may come in any order.
 */
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.RevitExtractor.Data
{
    public static class AimHelper
    {
        public const string RevitBuiltInParameterTypeIdPrefix = "autodesk.revit.parameter:";
        public const string OverrideParameterVersionPostfix = "2.0.0";
        public const string SpecialOverrideParameterVersionPostfix = "3.0.0";

        /// <summary>
        /// Ids that begin with one of these names get the special "3.0.0" version instead of
        /// "2.0.0".
        /// </summary>
        private static readonly List<string> SpecialParameters = new List<string>()
        {
            $"{RevitBuiltInParameterTypeIdPrefix}anyPatternIdParam",
            $"{RevitBuiltInParameterTypeIdPrefix}conceptualConstructionMaterial",
            $"{RevitBuiltInParameterTypeIdPrefix}continuousrailMaterialsParam",
            $"{RevitBuiltInParameterTypeIdPrefix}dividedSurfaceOriginalSurfaceMaterial",
            $"{RevitBuiltInParameterTypeIdPrefix}dividedSurfacePatternFillMaterial",
            $"{RevitBuiltInParameterTypeIdPrefix}dpartMaterialIdParam",
            $"{RevitBuiltInParameterTypeIdPrefix}fabricationInsulationMaterialFinish",
            $"{RevitBuiltInParameterTypeIdPrefix}fasciaMaterialParam",
            $"{RevitBuiltInParameterTypeIdPrefix}foregroundAnyPatternIdParam",
            $"{RevitBuiltInParameterTypeIdPrefix}gutterMaterialParam",
            $"{RevitBuiltInParameterTypeIdPrefix}layerTypeMaterialsParam",
            $"{RevitBuiltInParameterTypeIdPrefix}massSurfacedataMaterial",
            $"{RevitBuiltInParameterTypeIdPrefix}massZoneMaterial",
            $"{RevitBuiltInParameterTypeIdPrefix}materialIdParam",
            $"{RevitBuiltInParameterTypeIdPrefix}objectStyleMaterialIdParam",
            $"{RevitBuiltInParameterTypeIdPrefix}pocheMatId",
            $"{RevitBuiltInParameterTypeIdPrefix}rampAttrMaterial",
            $"{RevitBuiltInParameterTypeIdPrefix}rbsElecLoadClassification",
            $"{RevitBuiltInParameterTypeIdPrefix}rbsPipeMaterialParam",
            $"{RevitBuiltInParameterTypeIdPrefix}slabEdgeMaterialParam",
            $"{RevitBuiltInParameterTypeIdPrefix}stairsAttrBodyMaterial",
            $"{RevitBuiltInParameterTypeIdPrefix}stairsAttrRiserMaterial",
            $"{RevitBuiltInParameterTypeIdPrefix}stairsAttrStringerMaterial",
            $"{RevitBuiltInParameterTypeIdPrefix}stairsAttrTreadMaterial",
            $"{RevitBuiltInParameterTypeIdPrefix}stairsLandingtypeLandingMaterial",
            $"{RevitBuiltInParameterTypeIdPrefix}stairsRuntypeRunMaterial",
            $"{RevitBuiltInParameterTypeIdPrefix}stairsSupporttypeMaterial",
            $"{RevitBuiltInParameterTypeIdPrefix}stairsTrisertypeRiserMaterial",
            $"{RevitBuiltInParameterTypeIdPrefix}stairsTrisertypeTreadMaterial",
            $"{RevitBuiltInParameterTypeIdPrefix}structuralMaterialParam"
        };

        /// <summary>
        /// Replaces the last overridePostfix.Length characters with the postfix, so the id should
        /// end in a version of the same length. For example, "autodesk.revit.parameter:foo-1.0.0"
        /// becomes "autodesk.revit.parameter:foo-2.0.0". The caller has already checked the prefix,
        /// so the id is always longer than the five-character postfix.
        /// </summary>
        private static string CreateNewSchemaId(string parameterSchemaId, string overridePostfix){
            return parameterSchemaId.Substring(0, parameterSchemaId.Length - overridePostfix.Length) + overridePostfix;
        }

        public static string OverrideReferenceParameterSchemaId(string parameterSchemaId)
        {
            // Null, empty and non-built-in ids are returned exactly as given.
            if (string.IsNullOrEmpty(parameterSchemaId) || !parameterSchemaId.StartsWith(RevitBuiltInParameterTypeIdPrefix))
            {
                return parameterSchemaId;
            }

            // The trailing hyphen makes the match exact on the name, so "anyPatternIdParam" does
            // not catch "foregroundAnyPatternIdParam-…". An id that is exactly the name, with no
            // hyphen, falls through to "2.0.0".
            if (SpecialParameters.Any(p => parameterSchemaId.StartsWith(p + "-")))
            {
                return CreateNewSchemaId(parameterSchemaId, SpecialOverrideParameterVersionPostfix);
            }

            return CreateNewSchemaId(parameterSchemaId, OverrideParameterVersionPostfix);
        }

        public static string GetParameterCollectionId(string modelId)
        {
            // Null or empty input gives null rather than an empty string.
            if (string.IsNullOrEmpty(modelId))
            {
                return null;
            }

            // Strips every hyphen and underscore, so "ab-12_cd" becomes "ab12cd".
            return modelId.Replace("-", "").Replace("_", "");
        }
    }
}
