using System;
using System.Windows;

namespace Pritebex.P2PUIMain.DevProperties
{
    /// <summary>
    /// Class for menu item property.
    /// </summary>
    public class MenuItemProperty : IEquatable<MenuItemProperty>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="caption">caption to display.</param>
        /// <param name="clickHandler">method invoked when selecting menu item.</param>
        public MenuItemProperty(string caption, RoutedEventHandler clickHandler)
        {
            this._caption = caption;
            this._clickHandler = clickHandler;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="caption">caption to display.</param>
        /// <param name="clickHandler">method invoked when selecting menu item.</param>
        /// <param name="defaultMenuItem">Double clicking invokes this action when true</param>
        public MenuItemProperty(string caption, RoutedEventHandler clickHandler, bool defaultMenuItem)
        {
            this._caption = caption;
            this._clickHandler = clickHandler;
            this._defaultActionMenu = defaultMenuItem;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="caption">caption to display.</param>
        /// <param name="clickHandler">method invoked when selecting menu item.</param>
        /// <param name="defaultMenuItem">Double clicking invokes this action when true</param>
        /// <param name="enable">indicates if the menu item is enabled (true) or disabled (false).</param>
        public MenuItemProperty(string caption, RoutedEventHandler clickHandler, bool defaultMenuItem, bool enable)
        {
            this._caption = caption;
            this._clickHandler = clickHandler;
            this._defaultActionMenu = defaultMenuItem;
            this._enable = enable;
        }

        /// <summary>
        /// Two items are equal when their captions match, whatever their handlers or flags. Two
        /// entries with the same caption therefore count as duplicates. A null argument throws.
        /// </summary>
        public bool Equals(MenuItemProperty item)
        {
            return (_caption == item.MenuCaption);
        }

        /// <summary>
        /// caption display to describe the device function.
        /// </summary>
        public string MenuCaption
        {
            get { return _caption; }
        }

        /// <summary>
        /// Get click handler method.
        /// </summary>
        public RoutedEventHandler ClickHandler
        {
            get { return _clickHandler; }
        }

        /// <summary>
        /// Get or set to indicate if Double clicking invokes this action when true
        /// </summary>
        public bool DefaultAction
        {
            // Settable after construction, so the default action can be changed once the item
            // exists.
            get { return _defaultActionMenu; }
            set { _defaultActionMenu = value; }
        }

        /// <summary>
        /// Indicates if the menu item is enabled (true) or disabled (false).
        /// </summary>
        public bool Enabled
        {
            // Settable after construction, so an item can be enabled or disabled once it exists.
            get { return _enable; }
            set { _enable = value; }
        }

        string _caption;
        RoutedEventHandler _clickHandler;
        /// <summary>
        /// The two-argument constructor leaves this false, so such items are never the double-click
        /// default.
        /// </summary>
        bool _defaultActionMenu = false;
        /// <summary>
        /// Only the four-argument constructor can create an item that starts disabled.
        /// </summary>
        bool _enable = true;  // enabled by default
    }

}
