/*
 * Declares the user32 calls and the Win32 message and dialog-result constants used for driving
 * windows. It also provides helpers that split or pack the two 16-bit halves of a message
 * parameter.
 */
using System.Runtime.InteropServices;

namespace AddInJournalClient
{
    internal static class WindowsAPI
    {
        [DllImport("user32.dll", EntryPoint = "GetDlgItem")]
        public static extern System.IntPtr GetDlgItem(System.IntPtr hDlg, int nIDDlgItem);

        [DllImport("user32.dll", EntryPoint = "SetFocus")]
        public static extern System.IntPtr SetFocus(System.IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(System.IntPtr hWnd, uint Msg, System.IntPtr wParam, System.IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "IsWindowVisible")]
        public static extern bool IsWindowVisible(System.IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "IsWindowEnabled")]
        public static extern bool IsWindowEnabled(System.IntPtr hWnd);

        public static uint WM_COMMAND = 0X0111;
        public static uint WM_NOTIFY = 0x004E;
        public static uint WM_DESTROY = 0x0002;
        public static uint WM_SYSCOMMAND = 0x0112;
        public static uint WM_CLOSE = 0x0010;
        public static System.IntPtr SC_CLOSE = new System.IntPtr(0xF060); 
        public static int IDOK = 1;
        public static int IDCANCEL =2;
        public static int IDABORT = 3;
        public static int IDRETRY = 4;
        public static int IDIGNORE = 5;
        public static int IDYES = 6;
        public static int IDNO = 7;

        public static int LowWord(System.IntPtr wparam)
        {
            // In a 64-bit process IntPtr.ToInt32 throws OverflowException for values beyond 32
            // bits, so the whole value is read first. For example, 0x00020001 gives low word 1.
            if (System.IntPtr.Size == 8)
            {
                return (int)(wparam.ToInt64() & 0xFFFF);
            }
            return (wparam.ToInt32() & 0xFFFF);
        }

        public static int HighWord(System.IntPtr wparam)
        {
            // 0x00020001 gives high word 2, and the mask drops any bits above the second word.
            if (System.IntPtr.Size == 8)
            {
                return (int)((wparam.ToInt64() >> 16) & 0xFFFF);
            }
            return ((wparam.ToInt32() >> 16) & 0xFFFF);
        }

        public static System.IntPtr MakeWParam(int low, int high)
        {
            // Both halves are masked to 16 bits, so low=1, high=2 gives 0x00020001. A high value
            // of 0x8000 or more makes the int negative before it widens to IntPtr.
            return (System.IntPtr)((low & 0xFFFF) | (high & 0XFFFF) << 16);
        }

        public static System.IntPtr MakeLParam(int low, int high)
        {
            // Only low is masked, so a negative high, such as a y above the client area, keeps its
            // sign in the result.
            return (System.IntPtr)(high << 16 | (low & 0xFFFF));
        }   
    }
}
