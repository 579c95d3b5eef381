/*
 * Defines the callback a list view raises when the mouse moves onto or off an item, carrying only
 * that two-way position.
 */
using System.Windows;

using System.Windows.Controls;
using System.Windows.Controls.Primitives;



using Pritebex.DCWlan;
using Pritebex.P2PUIMain.Utils;

using Pritebex.P2PUIMain.ObjLib;

namespace Pritebex.P2PUIMain.UILib
{
    public delegate void MouseTagartChanged(MousePosion pos);
    public enum MousePosion
    {
        OnItem,
        OffItem
    }
}
