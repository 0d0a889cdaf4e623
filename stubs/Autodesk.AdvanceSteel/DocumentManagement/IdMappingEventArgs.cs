// Stand-in for the steel modelling library: objects were inserted into a database from another; the ids of the sources with the ids of their copies.
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AdvanceSteel.DocumentManagement
{
    public class IdMappingEventArgs : EventArgs
    {
        public IdMappingEventArgs(IdMapping idMap) { IdMap = idMap; }

        public IdMapping IdMap { get; }
    }
}
