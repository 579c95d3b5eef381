/*
 * Asks AppBarInfo where the system taskbar sits and turns that into either the docked screen edge
 * or a screen point near the tray. Each call builds a fresh AppBarInfo and calls
 * GetSystemTaskBarPosition before reading Edge or WorkArea, so nothing is cached between calls.
 */
using System.Drawing;

namespace Pritebex.P2PUIMain.UILib
{
    public static class TrayInfo
    {
        /// <summary>
        /// returns the screen edge the tray is docked to
        /// </summary>
        public static AppBarInfo.ScreenEdge GetEdge()
        {
            AppBarInfo abInfo = new AppBarInfo();
            abInfo.GetSystemTaskBarPosition();
            return abInfo.Edge;
        }

        /// <summary>
        /// returns x and y coordinates that represent the dock location of the application near the tray
        /// </summary>
        public static Point GetTrayLocation()
        {
            AppBarInfo abInfo = new AppBarInfo();
            abInfo.GetSystemTaskBarPosition();
            Rectangle r = abInfo.WorkArea;
            int x = 0;
            int y = 0;
            // Picks a corner of WorkArea by edge: Left gives (Left + 2, Bottom), Top gives (Right,
            // Top), and Bottom and Right both give (Right, Bottom); an edge matching none of these
            // leaves the point at (0, 0).
            if (abInfo.Edge == AppBarInfo.ScreenEdge.Left)
            {
                x = r.Left + 2;
                y = r.Bottom;
            }
            else if (abInfo.Edge == AppBarInfo.ScreenEdge.Bottom)
            {
                x = r.Right;
                y = r.Bottom;
            }
            else if (abInfo.Edge == AppBarInfo.ScreenEdge.Top)
            {
                x = r.Right;
                y = r.Top;
            }
            else if (abInfo.Edge == AppBarInfo.ScreenEdge.Right)
            {
                x = r.Right;
                y = r.Bottom;
            }

            Point retPoint = new Point();
            retPoint.X = x;
            retPoint.Y = y;
            return retPoint;
        }
    }
}
