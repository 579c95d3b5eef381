/*
 * Displays text that behaves like a link on hover. Entering the text underlines it and switches
 * the cursor to a hand. Leaving clears the decorations and sets the cursor to the stored
 * _normalCursor field. The Text property reads and writes the DisplayText block directly, so the
 * control keeps no copy of the string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Pritebex.Trace;

namespace Pritebex.P2PUIMain.UILib
{
    /// <summary>
    /// Interaction logic for CtrFlatButton.xaml
    /// </summary>
    public partial class CtrFlatButton : UserControl
    {
        Cursor _normalCursor;
        TextDecoration _underline = new TextDecoration(TextDecorationLocation.Underline, null, (double)0, TextDecorationUnit.FontRecommended, TextDecorationUnit.FontRecommended);

        public CtrFlatButton()
        {
            InitializeComponent();
        }
        public String Text
        {
            get
            {
                return DisplayText.Text;
            }
            set
            {
                DisplayText.Text = value;
            }

        }

        /// <summary>
        /// Adds a fresh underline object on every enter. This relies on the leave handler clearing
        /// the whole collection; without that, repeated hovers would stack decorations.
        /// </summary>
        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            DisplayText.TextDecorations.Add( 
                new TextDecoration(TextDecorationLocation.Underline, null, (double)0, TextDecorationUnit.FontRecommended, TextDecorationUnit.FontRecommended ));
            this.Cursor = Cursors.Hand;            
        }

        private void TextBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = _normalCursor;
            DisplayText.FontStretch = System.Windows.FontStretch.FromOpenTypeStretch(9);
            // Clear removes every decoration on DisplayText, including any set in markup, not only
            // the underline added on enter.
            DisplayText.TextDecorations.Clear();
        }


    }
}
