using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.RaaS.RevitAddin
{
    /// <summary>The views offered for rendering, and the image size of each view chosen.</summary>
    internal class RenderSetting
    {
        /// <summary>The size of a view's image until one is set: 800 x 600 pixels.</summary>
        internal const int DefaultWidth = 800;
        internal const int DefaultHeight = 600;

        public List<ViewNameID> ViewsList { get; set; } = new List<ViewNameID>();

        public List<RenderResolution> Resolutions { get; } = new List<RenderResolution>();

        /// <summary>Gives each chosen view that has no image size yet the default one; sizes already set stay.</summary>
        public void getOrCheckImagesizeForSelection(ref List<ElementId> viewIds)
        {
            foreach (ElementId id in viewIds)
            {
                if (!Resolutions.Any(r => r.Id == id))
                {
                    Resolutions.Add(new RenderResolution(id, DefaultWidth, DefaultHeight));
                }
            }
        }
    }
}
