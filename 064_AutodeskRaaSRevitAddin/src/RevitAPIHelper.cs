using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Autodesk.RaaS.RevitAddin
{
    /// <summary>The active document's views that can be rendered: its 3D views, templates aside.</summary>
    internal class RevitAPIHelper
    {
        private readonly UIApplication m_application;

        public RevitAPIHelper(UIApplication application)
        {
            m_application = application;
        }

        /// <summary>The name of the active view when it is a 3D view, else empty.</summary>
        public string ActiveRevit3DView
        {
            get
            {
                View active = m_application.ActiveUIDocument.ActiveView;
                return active != null && active.ViewType == ViewType.ThreeD ? active.Name : string.Empty;
            }
        }

        /// <summary>The 3D views by name; of two views with one name the first stands.</summary>
        public IDictionary<string, ViewNameID> GetAll3DViews()
        {
            var views = new Dictionary<string, ViewNameID>();
            foreach (View view in m_application.ActiveUIDocument.Document.AllElements.OfType<View>())
            {
                if (view.ViewType == ViewType.ThreeD && !view.IsTemplate && !views.ContainsKey(view.Name))
                {
                    views.Add(view.Name, new ViewNameID(view.Id, view.Name));
                }
            }
            return views;
        }
    }
}
