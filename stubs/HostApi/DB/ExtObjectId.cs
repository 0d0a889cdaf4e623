// Stand-in for the host's API: the id of an element's object in an attached (steel) model: the model and the object's unique id.
using System;

namespace Autodesk.Revit.DB
{
    public class ExtObjectId
    {
        public Guid ExtId { get; set; }
        public string ModelId { get; set; }
    }
}
