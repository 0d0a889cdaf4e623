// Stand-in for the drawing database library: finds the standard records of a drawing database.
using System;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public static class SymbolUtilityServices
    {
        public static ObjectId GetBlockModelSpaceId(Database database) => new ObjectId(new IntPtr(2), database);
    }
}
