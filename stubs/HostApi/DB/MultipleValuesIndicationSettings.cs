// Stand-in for the host's API: the text shown where selected elements hold varying values.
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Holds the varying-values settings in the element's parameter store; the getter reuses the
    /// document's first such element or adds one.
    /// </summary>
    public class MultipleValuesIndicationSettings : Element
    {
        public MultipleValuesIndicationSettings(Document document) : base(document) { }

        public bool Custom
        {
            get => ParameterStore.TryGetValue(nameof(Custom), out var value) && value is bool custom && custom;
            set => ParameterStore[nameof(Custom)] = value;
        }

        public string CustomValue
        {
            get => ParameterStore.TryGetValue(nameof(CustomValue), out var value) ? value as string : string.Empty;
            set => ParameterStore[nameof(CustomValue)] = value;
        }

        public string Value => "<varies>";

        /// <summary>The document's settings, made on first use.</summary>
        public static MultipleValuesIndicationSettings GetMultipleValuesIndicationSettings(Document document)
        {
            var settings = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OfType<MultipleValuesIndicationSettings>(document.AllElements));
            if (settings == null)
            {
                settings = new MultipleValuesIndicationSettings(document);
                document.AddElement(settings);
            }
            return settings;
        }
    }
}
