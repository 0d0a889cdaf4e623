// Stand-in for the steel modelling library: named values with a version, the way joints save their parameters.
using System;
using System.Collections.Generic;

namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    public interface IFiler : IDisposable
    {
        object ReadItem(string itemName);
        void WriteItem(object value, string itemName);
        Dictionary<string, object> GetItems();
        int ReadVersion();
        void WriteVersion(int version);
        int Length();
    }
}
