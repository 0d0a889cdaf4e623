/*
 * Simulates mouse input on a WinForms control by sending Win32 button messages straight to its
 * window handle. MouseDown picks the down or double-click message for the left, right or middle
 * button, MouseUp picks the matching up message, and MouseClick sends one after the other.
 */
using System.Windows.Forms;
namespace AddInJournalClient
{
    public class ControlMouse
    {
        const uint WM_LBUTTONDOWN = 0x0201;
        const uint WM_LBUTTONUP = 0x0202;
        const uint WM_LBUTTONDBLCLK = 0x0203;
        const uint WM_RBUTTONDOWN = 0x0204;
        const uint WM_RBUTTONUP = 0x0205;
        const uint WM_RBUTTONDBLCLK = 0x0206;
        const uint WM_MBUTTONDOWN = 0x0207;
        const uint WM_MBUTTONUP = 0x0208;
        const uint WM_MBUTTONDBLCLK = 0x0209;

        public static void MouseDown(Control control, MouseButtons button, bool bSingle, int x, int y)
        {
            uint Cmd = 0;
            if (button == MouseButtons.Left)
            {
                // With bSingle false the double-click message is sent instead of a plain down
                // message, and no up message is sent here.
                Cmd = bSingle? WM_LBUTTONDOWN : WM_LBUTTONDBLCLK;
            }
            else if (button == MouseButtons.Right)
            {
                Cmd = bSingle ? WM_RBUTTONDOWN : WM_RBUTTONDBLCLK;
            }
            else if (button == MouseButtons.Middle)
            {
                Cmd = bSingle ? WM_MBUTTONDOWN : WM_MBUTTONDBLCLK;
            }
            // SendMessage returns only after the control's window procedure has handled the
            // message. Coordinates x=10, y=20 pack into lParam 0x0014000A. A wParam of 0 reports
            // no modifier keys or other buttons held.
            WindowsAPI.SendMessage((nint)control.Handle, Cmd, (nint)0, WindowsAPI.MakeLParam(x, y));
        }

        public static void MouseUp(Control control, MouseButtons button, int x, int y)
        {
            uint Cmd = 0;
            if (button == MouseButtons.Left)
            {
                Cmd = WM_LBUTTONUP;
            }
            else if (button == MouseButtons.Right)
            {
                Cmd = WM_RBUTTONUP;
            }
            else if (button == MouseButtons.Middle)
            {
                Cmd = WM_MBUTTONUP;
            }
            WindowsAPI.SendMessage((nint)control.Handle, Cmd, (nint)0, WindowsAPI.MakeLParam(x, y));
        }

        public static void MouseClick(Control control, MouseButtons button, int x, int y)
        {
            ControlMouse.MouseDown(control, button, true, x, y);
            ControlMouse.MouseUp(control, button, x, y);
        }
    }
}
