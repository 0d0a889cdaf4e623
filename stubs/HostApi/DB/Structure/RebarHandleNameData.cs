// Stand-in for the host's API: the host asks a rebar update server for the name of one of its handles.
namespace Autodesk.Revit.DB.Structure
{
    public class RebarHandleNameData
    {
        private readonly int m_tag;

        /// <summary>Stand-in plumbing: the host makes this for the handle it names.</summary>
        public RebarHandleNameData(int tag)
        {
            m_tag = tag;
        }

        /// <summary>Stand-in plumbing: the name the server gave.</summary>
        public string Name { get; private set; }

        public int GetCustomHandleTag() => m_tag;
        public void SetCustomHandleName(string name) => Name = name;
    }
}
