// Stand-in for the host's API: the settings of one numbering schema, as the numbering templates dialog reads and saves them.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class AdvancedNumberingSchemaSettings
    {
        private ISet<ElementId> m_categories = new HashSet<ElementId>();
        private ISet<NumberingParameter> m_matching = new HashSet<NumberingParameter>();
        private ISet<NumberingParameter> m_partitioning = new HashSet<NumberingParameter>();
        private NumberingParameter m_output = new NumberingParameter(ElementId.InvalidElementId, NumberingParameterType.Native);
        private IDictionary<ElementId, bool> m_builtInMatching = new Dictionary<ElementId, bool>();
        private NumberingFormatSettings m_formatting = new NumberingFormatSettings();

        public string Name { get; set; } = string.Empty;
        /// <summary>The name the schema had in the document, when these settings rename it; empty for a new schema.</summary>
        public string OldName { get; set; } = string.Empty;
        public bool Enabled { get; set; }
        public int Priority { get; set; }
        public bool MatchGeometry { get; set; }

        public ISet<ElementId> GetCategories() => m_categories;
        public void SetCategories(ISet<ElementId> categories) => m_categories = categories;
        public ISet<NumberingParameter> GetMatchingParameters() => m_matching;
        public void SetMatchingParameters(ISet<NumberingParameter> parameters) => m_matching = parameters;
        public ISet<NumberingParameter> GetPartitioningParameters() => m_partitioning;
        public void SetPartitioningParameters(ISet<NumberingParameter> parameters) => m_partitioning = parameters;
        public NumberingParameter GetNumberingOutputParameter() => m_output;
        public void SetNumberingOutputParameter(NumberingParameter parameter) => m_output = parameter;
        public IDictionary<ElementId, bool> GetUseBuiltInMatchingForCategories() => m_builtInMatching;
        public void SetUseBuiltInMatchingForCategories(IDictionary<ElementId, bool> useBuiltInMatching) => m_builtInMatching = useBuiltInMatching;
        public NumberingFormatSettings GetFormatting() => m_formatting;
        public void SetFormatting(NumberingFormatSettings formatting) => m_formatting = formatting;
    }
}
