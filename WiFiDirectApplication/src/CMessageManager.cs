/*
 * Sends a bare message number, with wParam and lParam both zero, to a top-level window found by
 * its exact title. The message is either queued with PostMessage or delivered synchronously with
 * SendMessage. When no window has that title, nothing is sent and the caller is not told.
 */
using System;
using System.Runtime.InteropServices;
using System.Net.Sockets;

namespace WiFiDirectApplication
{
    class CMessageManager
    {
        /// <summary>
        /// windows message send method
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, int wParam,
           int lParam);
        /// <summary>
        /// find window by its title
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        private static extern IntPtr PostMessage(IntPtr hwnd, int msg, int wParam, int lParam);

        /// <summary>
        /// post message to logUi window
        /// </summary>
        public void PostMessageToLogWindow(int iMsg)
        {
            IntPtr iWndHandle = IntPtr.Zero;
            // A null class name makes FindWindow match on the title alone. The search runs again
            // on every call, so a window opened later is still found.
            iWndHandle = FindWindow(null, "VSN LogicUIWnd");
            if (iWndHandle != IntPtr.Zero)
            {
                // Returns without waiting for the window to handle the message, and the result is
                // discarded.
                PostMessage(iWndHandle, iMsg, 0, 0); 
            }
        }

        /// <summary>
        /// send message to LogUI window
        /// </summary>
        public void SendMessageToLogWindow(int iMsg)
        {
            IntPtr iWndHandle = IntPtr.Zero;
            iWndHandle = FindWindow(null, "VSN LogicUIWnd");
            if (iWndHandle != IntPtr.Zero)
            {
                // Blocks until the target window's procedure has handled the message, so this call
                // waits on that other window.
                SendMessage(iWndHandle, iMsg, 0, 0); 
            }
        }
    }
}
