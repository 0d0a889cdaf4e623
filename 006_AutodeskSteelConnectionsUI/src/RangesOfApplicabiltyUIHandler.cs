using System;
using System.Windows.Interop;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.SteelConnectionsUI.GUI;

namespace Autodesk.SteelConnectionsUI
{
    /// <summary>
    /// Shows the ranges of applicability of a connection's type, in the window the host hands the
    /// ranges server, as the modal connection pages are shown in theirs.
    /// </summary>
    internal class RangesOfApplicabiltyUIHandler
    {
        private readonly Document _doc;
        private readonly StructuralConnectionHandler _connection;
        private readonly IntPtr _parentWindowHandle;

        internal RangesOfApplicabiltyUIHandler(Document document, Guid guid, StructuralConnectionHandler connection, IntPtr parentWindowHandle)
        {
            _doc = document;
            ConnectionGuid = guid;
            _connection = connection;
            _parentWindowHandle = parentWindowHandle;
        }

        internal Guid ConnectionGuid { get; }

        /// <summary>The ranges of the connection's type, as the page edits them.</summary>
        internal RangesOfApplicabilityDataUI RangesData { get; private set; }

        internal void ShowUI()
        {
            RangesData = new RangesOfApplicabilityDataUI(_doc, _connection);
            var page = new RangesOfAplicabilityPage(_doc, RangesData);

            HwndSourceParameters hwndSourceParams = new HwndSourceParameters();
            hwndSourceParams.ParentWindow = _parentWindowHandle;
            hwndSourceParams.SetPosition(0, 0);
            hwndSourceParams.WindowStyle = (int)(WinProcUtils.WS.WS_CHILD | WinProcUtils.WS.WS_VISIBLE | WinProcUtils.WS.WS_TABSTOP);
            hwndSourceParams.ExtendedWindowStyle = (int)WinProcUtils.WS_EX.WS_EX_CONTROLPARENT;
            HwndSource source = new HwndSource(hwndSourceParams);
            source.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            source.RootVisual = page;
        }
    }
}
