/*
 * Presents a vertical slider as a menu item's header and maps slider positions to the item's
 * children by index. Moving the slider, or setting Value, runs OnValueChanged, which moves the
 * slider into step and raises SliderMoved for the child at the rounded position.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Pritebex.P2PUIMain.UILib
{
    /// <summary>
    /// A menu item with a slider beside its child items: each child holds its slider position in
    /// ValueProperty (its index), and moving the slider raises SliderMoved with the child it reached.
    /// </summary>
    public class SliderMenuItem : MenuItem
    {
        /// <summary>
        /// Serves twice: as this menu's current position and, set on each child, as that child's
        /// index. The callback acts only when the owner is a SliderMenuItem.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.RegisterAttached(
            "Value", typeof(double), typeof(SliderMenuItem), new FrameworkPropertyMetadata(0.0, OnValueChanged));

        public event SliderMovedTo SliderMoved;

        /// <summary>
        /// Reversed vertical direction puts 0 at the top, in line with the first child. Snapping to
        /// ticks of 1 keeps the value on whole indices.
        /// </summary>
        readonly Slider _slider = new Slider { Orientation = Orientation.Vertical, IsDirectionReversed = true, IsSnapToTickEnabled = true, TickFrequency = 1, MinHeight = 100 };

        public SliderMenuItem()
        {
            Header = _slider;
            // Dependency property callbacks run only when the value changes, so setting the slider
            // back in OnValueChanged does not loop.
            _slider.ValueChanged += (s, e) => Value = e.NewValue;
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // Indices are reassigned after every change, so they follow the current order. Items
            // that are not MenuItems still take up a position: for [A, separator, B], B gets 2.
            for (int i = 0; i < Items.Count; i++)
            {
                MenuItem item = Items[i] as MenuItem;
                if (item != null)
                    item.SetValue(ValueProperty, (double)i);
            }
            // With no children the maximum is 0.
            _slider.Maximum = Math.Max(0, Items.Count - 1);
        }

        static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SliderMenuItem menu = d as SliderMenuItem;
            if (menu == null)
                return;
            // Keeps the slider in step when Value is set from code rather than by dragging.
            menu._slider.Value = (double)e.NewValue;
            // For example, 1.6 rounds to 2; an index outside the item range raises no event.
            int index = (int)Math.Round((double)e.NewValue);
            if (menu.SliderMoved != null && index >= 0 && index < menu.Items.Count)
                menu.SliderMoved(menu.Items[index], new RoutedEventArgs());
        }
    }
}
