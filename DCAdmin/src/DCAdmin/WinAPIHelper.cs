/*
 * Sends WM_CLOSE to every top-level window owned by a given process id, using user32 window
 * enumeration with the WindowEnum callback.
 */
namespace DCAdmin
{
    using System;
    using System.Runtime.InteropServices;

    class WinAPIHelper
    {
        [DllImport("user32")]
        public static extern int EnumWindows(EnumWindowsProc lpEnumFunc, int lParam);

        [DllImport("user32")]
        public static extern int SendMessage(int hWnd, uint Msg, long wParam, long lParam);

        [DllImport("user32")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        public delegate int EnumWindowsProc(IntPtr hwnd, int lParam);

        private const int WM_CLOSE = 0x0010;

        /// <summary>
        /// Called once per top-level window with the target process id; SendMessage blocks until
        /// that window handles the message. Returning 1 keeps the enumeration going, so all of the
        /// process's windows are reached.
        /// </summary>
        public int WindowEnum(IntPtr hwnd, int processId)
        {
            uint windowProcessId = 0;
            GetWindowThreadProcessId(hwnd, out windowProcessId);
            if (windowProcessId == processId)
            {
                SendMessage((int)hwnd, WM_CLOSE, 0, 0);
            }
            return 1;
        }
    }
}
