// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.ConstructionTypes.IFiler, named values that a steel object reads and writes.
using System.Collections.Generic;

namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    public interface IFiler : System.IDisposable
    {
        object ReadItem(string itemName);
        void WriteItem(object value, string itemName);
        Dictionary<string, object> GetItems();
        int ReadVersion();
        void WriteVersion(int version);
        int Length();
    }
}
