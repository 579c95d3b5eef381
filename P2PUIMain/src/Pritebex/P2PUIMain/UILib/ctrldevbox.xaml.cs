/*
 * A device entry box of fixed height that turns its border light blue on hover and transparent
 * when the pointer leaves. A static reference shared by all instances marks one box as exempt from
 * hover changes, and BackToStander resets that box's border and height. A visibility change on any
 * box triggers that reset.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Pritebex.Trace;

namespace Pritebex.P2PUIMain.UILib
{
    /// <summary>
    /// Interaction logic for ctrldevbox.xaml
    /// </summary>
    public partial class CtrlDevBox : UserControl
    {
        /// <summary>
        /// These fields are static, so all instances share the height, the brushes and the
        /// exempt-box reference.
        /// </summary>
        private static double _standardHeight = 27;
        /// <summary>
        /// When this is null, no box is exempt from hover highlighting.
        /// </summary>
        private static CtrlDevBox _gSelected = null;
        private static Brush _borderBrush1 = new SolidColorBrush(Colors.LightBlue);
        private static Brush _borderBrush0 = new SolidColorBrush(Colors.Transparent);
        private static Brush _borderBrush2 = new SolidColorBrush(Colors.Blue);
        #region Constructor
        public CtrlDevBox()
        {
            InitializeComponent();
            Height = _standardHeight;
        }

        #endregion
        #region Event Handling
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            if(_gSelected != this)
            {
                myBorder.BorderBrush = _borderBrush1;
            }
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            if (_gSelected != this)
            {
                myBorder.BorderBrush = _borderBrush0;
            }
        }
        /// <summary>
        /// Does nothing when no box is marked. It does not clear the reference, so the same box
        /// stays exempt from hover changes afterwards.
        /// </summary>
        public static void BackToStander()
        {
            if (_gSelected != null)
            {
                _gSelected.myBorder.BorderBrush = _borderBrush0;
                _gSelected.Height = _standardHeight;
            }
        }
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        
        /// <summary>
        /// Runs whenever this box is shown or hidden, and resets the marked box even when a
        /// different box changed visibility.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CtrlDevBox.BackToStander();
        }
 
        #endregion

    }
}
