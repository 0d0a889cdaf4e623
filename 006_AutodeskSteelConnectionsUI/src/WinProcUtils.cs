namespace Autodesk.SteelConnectionsUI
{
    /// <summary>
    /// The window slots, styles and positioning flags with which a page is set into the host's window.
    /// </summary>
    internal static class WinProcUtils
    {
        internal enum GWL
        {
            GWL_STYLE = NativeMethods.GWL_STYLE,
            GWL_EXSTYLE = NativeMethods.GWL_EXSTYLE,
        }

        [System.Flags]
        internal enum WS : uint
        {
            WS_CHILD = NativeMethods.WS_CHILD,
            WS_VISIBLE = NativeMethods.WS_VISIBLE,
            WS_TABSTOP = NativeMethods.WS_TABSTOP,
        }

        [System.Flags]
        internal enum WS_EX : uint
        {
            WS_EX_CONTROLPARENT = NativeMethods.WS_EX_CONTROLPARENT,
        }

        [System.Flags]
        internal enum SWP
        {
            SWP_NOMOVE = 0x0002,
            SWP_NOZORDER = 0x0004,
            SWP_NOACTIVATE = 0x0010,
        }
    }
}
