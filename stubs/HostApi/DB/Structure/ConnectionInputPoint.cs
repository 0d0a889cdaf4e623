// Stand-in for the host's API: an input point of a structural connection, with the id of the object it belongs to.
using System;

namespace Autodesk.Revit.DB.Structure
{
    public class ConnectionInputPoint
    {
        public ConnectionInputPoint(XYZ point, Guid id)
        {
            Point = point;
            Id = id;
        }

        public XYZ Point { get; set; }
        public Guid Id { get; set; }
    }
}
