// Stand-in for the viewer core library: a group of elements of one referenced model, associated as one.
using System.Collections.Generic;

namespace LightboxCore.Model
{
    public class ElementsGroup
    {
        public int Id { get; set; }
        public int ReferenceId { get; set; }
        public List<string> ElementIds { get; set; } = new List<string>();
    }
}
