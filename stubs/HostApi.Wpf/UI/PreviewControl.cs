// Stand-in for the host's API: the control that previews a view of a document. The host's renderer is not rebuilt: the control shows the view's title.
using System;
using System.Windows.Controls;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public class PreviewControl : UserControl, IDisposable
    {
        public PreviewControl(Document document, ElementId viewId)
        {
            if (!(document.GetElement(viewId) is View view))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The id is not of a view.");
            }
            UIView = new UIView(viewId);
            Content = new TextBlock { Text = view.Title };
        }

        /// <summary>The window of the view it previews.</summary>
        public UIView UIView { get; }

        public void Dispose()
        {
            Content = null;
        }
    }
}
