/*
 * Wraps a raw window handle as an IWin32Window so it can be passed where Windows Forms expects an
 * owner window.
 */
#region Using Directives
using System;
using System.Windows.Forms;

#endregion

namespace DCAdmin
{
    public class WindowWrapper : IWin32Window
    {
        private IntPtr _hwnd;
        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }

        #region IWin32Window Members

        public IntPtr Handle
        {
            get { return _hwnd; }
        }

        #endregion
    }
}
