// Stand-in for the host's API: a load nature (dead, live, wind ...) that load cases belong to.
namespace Autodesk.Revit.DB.Structure
{
    public class LoadNature : Element
    {
        public LoadNature(Document document) : base(document) { }

        public override string Name
        {
            get => ParameterStore.TryGetValue("Name", out var name) ? (string)name : string.Empty;
            set { UniqueNames.CheckRename(this, value); ParameterStore["Name"] = value; }
        }

        public static LoadNature Create(Document document, string name) => UniqueNames.Add(document, new LoadNature(document), name);
    }
}
