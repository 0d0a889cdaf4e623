// Stand-in for the host's API: a load combination usage (a label that combinations carry).
namespace Autodesk.Revit.DB.Structure
{
    public class LoadUsage : Element
    {
        public LoadUsage(Document document) : base(document) { }

        public override string Name
        {
            get => ParameterStore.TryGetValue("Name", out var name) ? (string)name : string.Empty;
            set { UniqueNames.CheckRename(this, value); ParameterStore["Name"] = value; }
        }

        public static LoadUsage Create(Document document, string name) => UniqueNames.Add(document, new LoadUsage(document), name);
    }
}
