// Stand-in for the outside exporter library: the document's substitution settings, kept in its project information so they are
// saved with the model.
using Autodesk.Revit.DB;

namespace DatasmithRevitExporter.Substitution
{
    public static class SubstitutionSettingsManager
    {
        private const string EnabledParameter = "DatasmithSubstitutionEnabled";

        public class SubSettings
        {
            public bool SubstitutionEnabled { get; set; }
        }

        public static SubSettings readSettings(Document document) => new SubSettings
        {
            SubstitutionEnabled = document.ProjectInformation.ParameterStore.TryGetValue(EnabledParameter, out object value) && System.Convert.ToBoolean(value)
        };

        public static void writeSettings(Document document, SubSettings settings)
        {
            using (var transaction = new Transaction(document, "Substitution Settings"))
            {
                transaction.Start();
                document.ProjectInformation.ParameterStore[EnabledParameter] = settings.SubstitutionEnabled;
                transaction.Commit();
            }
        }
    }
}
