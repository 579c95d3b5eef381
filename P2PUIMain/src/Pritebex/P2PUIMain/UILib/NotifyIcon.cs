/*
 * Declares the interop types for a taskbar notification icon: Shell_NotifyIcon commands, mouse
 * events, balloon icons and protocol versions. It also lists which clicks can open a popup and
 * whether the icon is shown. Small structs and delegates cover a window-procedure callback, a
 * device double-click and a slider move.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Pritebex.Trace;
using Pritebex.P2PUIMain.Utils;
using Pritebex.P2PUIMain.ObjLib;

namespace Pritebex.P2PUIMain.UILib
{
    #region notify icon enums

    /// <summary>
    /// Receives the window handle, the message and its two parameters, all passed as unsigned
    /// 32-bit values.
    /// </summary>
    public delegate long WindowProcedureHandler(IntPtr hwnd, uint uMsg, uint wparam, uint lparam);

    /// <summary>
    /// Values that are used with the Shell_NotifyIcon function.
    /// </summary>
    public enum NotifyCommand
    {
        /// <summary>
        /// These are the Shell_NotifyIcon message codes, so the numbers must stay exactly as given.
        /// </summary>
        Add = 0x00000000,
        Modify = 0x00000001,
        Delete = 0x00000002,
        SetFocus = 0x00000003,
        SetVersion = 0x00000004
    }  // end enum


    public enum MouseEvent
    {
        MouseMove = 0,
        IconRightMouseDown = 1,
        IconLeftMouseDown = 2,
        IconRightMouseUp = 3,
        IconLeftMouseUp = 4,
        IconMiddleMouseDown = 5,
        IconMiddleMouseUp = 6,
        IconDoubleClick = 7,
        BalloonToolTipClicked = 8
    }


    public enum PopupActivationMode
    {
        LeftClick,
        RightClick,
        DoubleClick,
        LeftOrRightClick,
        LeftOrDoubleClick,
        MiddleClick,
        All,
    }
    public enum BalloonIcon
    {
        None = 0x0,
        Info = 0x1,
        Warning = 0x2,
        Error = 0x3
    }
    #endregion

    public enum NotifyIconVersion
    {
        /// <summary>
        /// Windows 95
        /// </summary>
        Win95 = 0,
        /// <summary>
        /// Windows 2000
        /// </summary>
        Win2000 = 3,
        /// <summary>
        /// Windows XP / Windows Vista
        /// </summary>
        Vista = 4
    }

    public enum IconState
    {
        Visible,
        Hidden
    }

/// <summary>
/// Because this Point is declared in this namespace, an unqualified Point here resolves to it
/// rather than to System.Windows.Point from the using directive.
/// </summary>
public struct Point
{
    public int X;
    public int Y;
}

/// <summary>
/// The field order left, right, top, bottom follows the Win32 MARGINS layout and must not change if
/// the struct is marshalled.
/// </summary>
public struct MARGINS
{
    public int cxLeftWidth;
    public int cxRightWidth;
    public int cyTopHeight;
    public int cyBottomHeight;
}

public delegate void DeviceDoubleClick(object device);

public delegate void SliderMovedTo(object sender, RoutedEventArgs e);
}
