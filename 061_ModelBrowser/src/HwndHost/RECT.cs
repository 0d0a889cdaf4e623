/*
 * Holds four public int edges, left, top, right and bottom, in a plain struct.
 */
using System.Security.Permissions;
using System.Windows;

namespace ModelBrowser.HwndHost
{
    public struct RECT
    {
        public int left;
        public int top;
        public int right ;
        public int bottom ;
    }
}
