// Stand-in for the outside exporter library: the substitution library of an installed version and the asset a family type is
// rendered as (kept in the type's parameters, so it is saved with the model).
using System;
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace DatasmithRevitExporter
{
    public static class RenderingSubstitutionUtils
    {
        private const string GuidParameter = "DatasmithRenderingSubstitution";

        /// <summary>
        /// The library the user set in the host's library paths ("PRODUCT Library"), else the version's own Library folder; null
        /// when no version is installed.
        /// </summary>
        public static RenderingSubstitutionData GetRenderingSubstitutionData(Application application, TMVersion version)
        {
            if (version == null)
            {
                return null;
            }
            IDictionary<string, string> paths = application.GetLibraryPaths();
            if (!paths.TryGetValue(version.Product + " Library", out string libraryPath) || string.IsNullOrEmpty(libraryPath))
            {
                libraryPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(version.ExePath), "Library");
            }
            return new RenderingSubstitutionData(libraryPath);
        }

        public static Guid GetGuidFromFamilySymbol(Element element) =>
            element != null && element.ParameterStore.TryGetValue(GuidParameter, out object value) && Guid.TryParse(value as string, out Guid guid) ? guid : Guid.Empty;

        /// <summary>Sets the asset of the type in its own transaction; Guid.Empty clears it.</summary>
        public static bool SetGuidInFamilySymbol(Element element, Guid guid)
        {
            using (var transaction = new Transaction(element.Document, "Set Rendering Substitution"))
            {
                transaction.Start();
                element.ParameterStore[GuidParameter] = guid == Guid.Empty ? null : guid.ToString();
                return transaction.Commit() == TransactionStatus.Committed;
            }
        }
    }
}
