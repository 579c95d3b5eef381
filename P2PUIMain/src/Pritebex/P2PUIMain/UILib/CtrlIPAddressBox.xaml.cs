/*
 * Turns four numeric text boxes into one IPv4 address or subnet mask editor. txtBox_KeyDown
 * filters keystrokes to digits and the dot, and moves focus forward on a dot or a fourth digit.
 * UserControl_KeyDown previews keys for the whole control, handling arrows, Backspace, Space and
 * Tab across box edges. txtBox_TextChanged clamps out-of-range parts, warns with a message box,
 * then joins the four parts and pushes them into the IP dependency property. The IP property's
 * change callback writes the bytes back into the boxes while the static updateUIOnly flag is set,
 * so that those writes don't feed back into IP.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Net;

namespace Pritebex.P2PUIMain.UILib
{
	/// <summary>
	/// Interaction logic for CtrlIPAddressBox.xaml
	/// </summary>
	public partial class CtrlIPAddressBox : UserControl
	{
		/// <summary>
		/// if this control is a Subnet Mask control
		/// </summary>
		private bool _isSubnetMask = false;

		/// <summary>
		/// true if want to update the UI only without updating the dependency property
		/// </summary>
		private static bool updateUIOnly = false;

		#region Constructor

		/// <summary>
		/// Instantiate a CtrlIPBox
		/// </summary>
		public CtrlIPAddressBox()
		{
			InitializeComponent();
		}

		/// <summary>
		/// set this IP box as a subnet mask
		/// </summary>
		public bool IsSubnetMask
		{
			get
			{
				return this._isSubnetMask;
			}
			set
			{
				this._isSubnetMask = value;

				// Setting true leaves the IsTabStop values as they already are.
				if (!_isSubnetMask)
				{	//not subnetmask, the first, second and the last textboxes should be not able to get focus
					// Outside mask mode only box 3 is a tab stop, and the Tab handling in
					// UserControl_KeyDown starts its traversal from box 3 in that mode.
					this.txtBox1.IsTabStop = false;
					this.txtBox2.IsTabStop = false;
					this.txtBox3.IsTabStop = true;
					this.txtBox4.IsTabStop = false;
				}
			}
		}

		#endregion

		/// <summary>
		/// TextChanged of a textbox, update the dependency property if valid
		/// </summary>
		/// <param name="sender">the sender of this event</param>
		/// <param name="e">event args</param>
		private void txtBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			// Runs for every text change, including the ones this method and the IP callback make
			// themselves, so a clamp below re-enters it with the clamped text.
			int byteValue = 0;
			TextBox txtBox = (TextBox)sender;

			// A failed parse leaves 0, so empty text reaches the invalid branch with byteValue 0
			// and is told apart only by the Text != "" checks.
			Int32.TryParse(txtBox.Text, out byteValue);

			//handle validition issues
			if ((byteValue > 255) || (byteValue <=0))
			{	//invalid

				//for the first txtBox
				if (txtBox.Name == "txtBox1")
				{
					//not 0
					if ((byteValue == 0) && (txtBox.Text != "") && (!_isSubnetMask))
					{
						// For example, typing "0" in box 1 of an address gives byteValue 0 with
						// non-empty text, so the box becomes "1" and a warning shows. In mask
						// mode, 0 is left alone.
						txtBox.Text = "1";
						txtBox.SelectAll();
						MessageBox.Show(byteValue + " " + StrRes.strInvalidIPAddress + "1 " + StrRes.strAndString + " 223.", StrRes.strErrorTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
					}
					else if ((byteValue > 223) && (!_isSubnetMask))
					{	//not subnetMask, 1st txtBox should be < 224
						txtBox.Text = "223";
						txtBox.SelectAll();
						MessageBox.Show(byteValue + " " + StrRes.strInvalidIPAddress + "1 " + StrRes.strAndString + " 223.", StrRes.strErrorTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
					}
					else if ((byteValue > 255) && (_isSubnetMask))
					{	//subnetMask
						txtBox.Text = "255";
						txtBox.SelectAll();
						MessageBox.Show(byteValue + " " + StrRes.strInvalidIPAddress + "1 " + StrRes.strAndString + " 255.", StrRes.strErrorTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
					}
					else if (byteValue < 0)
					{	//negtive
						txtBox.Text = "1";
						txtBox.SelectAll();
						MessageBox.Show(byteValue + " " + StrRes.strInvalidIPAddress + "1 " + StrRes.strAndString + " 223.", StrRes.strErrorTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
					}
				}
				else
				{
					// Boxes 2 to 4 accept 0 and empty text untouched, and any other out-of-range
					// value becomes 255. For example, "300" becomes "255", which re-raises
					// TextChanged with a valid value.
					if ((byteValue != 0) && (txtBox.Text!=""))
					{
						txtBox.Text = "255";
						txtBox.SelectAll();
						MessageBox.Show(byteValue + " " + StrRes.strInvalidIPAddress + "1 " + StrRes.strAndString + " 255.", StrRes.strErrorTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
					}
				}
			}
			else
			{	//valid
				// Values from 224 to 255 pass the range test above, so box 1 of an address is
				// checked again here. For example, "230" is replaced by "223".
				if ((txtBox.Name == "txtBox1") && (!_isSubnetMask) && (byteValue > 223))
				{	//not subnetMask, 1st txtBox should be < 224
					txtBox.Text = "223";
					txtBox.SelectAll();
					MessageBox.Show(byteValue + " " + StrRes.strInvalidIPAddress + "1 " + StrRes.strAndString + " 223.", StrRes.strErrorTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
				}
			}

			//update the IP DP
			if (!updateUIOnly)
			{
				IPAddress newIP;
				// IP is set only when the joined text parses, so a box left empty leaves the
				// previous IP in place.
				if (IPAddress.TryParse(txtBox1.Text + "." + txtBox2.Text + "." + txtBox3.Text + "." + txtBox4.Text, out newIP))
				{
					// The IP setter skips SetValue when the text is unchanged, so the outer pass
					// after a nested clamp doesn't raise a second change.
					this.IP = newIP;
				}
			}
		}

		/// <summary>
		/// is the key a number
		/// </summary>
		/// <param name="k">key</param>
		/// <returns>if is numeral</returns>
		private bool IsNumeral(Key k)
		{
			// Accepts the top-row digit keys and the numeric keypad digits, nothing else.
			return ((k >= Key.D0) && (k <= Key.D9)) || ((k >= Key.NumPad0) && (k <= Key.NumPad9));
		}

		/// <summary>
		/// check key value
		/// </summary>
		/// <param name="sender">sender of this event</param>
		/// <param name="e">key args</param>
		private void txtBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Filters keys typed into a single box. Any non-digit key, including the dot, is
			// marked handled so it never reaches the text.
			Key key = e.Key;	//current key
			TextBox txtBox = (TextBox)sender;
			//handle '.'
			if ((key == Key.OemPeriod)/*European keyboard's '.'*/ || (key == Key.Decimal)/*numbpad's '.'*/)
			{
				// A dot moves on only from a non-empty box 1, 2 or 3. It then falls through to the
				// IsNumeral check below, which swallows it so no dot is typed into either box.
				if (txtBox.Name == "txtBox1" && txtBox1.Text != "")
				{	//switch to the 2nd text box
					txtBox2.SelectAll();
					txtBox2.Focus();
				}
				else if (txtBox.Name == "txtBox2"&& txtBox2.Text != "")
				{	//switch to the 3rd text box
					txtBox3.SelectAll();
					txtBox3.Focus();
				}
				else if (txtBox.Name == "txtBox3" && txtBox3.Text != "")
				{	//switch to the 4th text box
					txtBox4.SelectAll();
					txtBox4.Focus();
				}
				else
				{
					// A dot in box 4, or in an empty box, is swallowed without moving.
					e.Handled = true;	//'.' is handled
					return;
				}
			}

			//if the key is not a number 
			if (!IsNumeral(key))
			{
				e.Handled = true;	//is not a number, don't accept this input
				return;
			}

			//the text is 3 digit long
			if (txtBox.Text.Length >= 3 && txtBox.SelectedText != txtBox.Text)
			{ 
				// With three digits already present and not all of them selected, another digit
				// moves focus to the next box and leaves the key unhandled. Box 4 has no next box,
				// so a fourth digit can be typed there and TextChanged clamps it, for example
				// "1234" to "255".
				if (txtBox.Name == "txtBox1")
				{	//switch to the 2nd text box
					txtBox2.SelectAll();
					txtBox2.Focus();
					return;
				}
				else if (txtBox.Name == "txtBox2")
				{	//switch to the 3rd text box
					txtBox3.SelectAll();
					txtBox3.Focus();
					return;
				}
				else if (txtBox.Name == "txtBox3")
				{	//switch to the 4th text box
					txtBox4.SelectAll();
					txtBox4.Focus();
				}
			}               
		}

		#region move cursor from one text box to another when left arrow clicked when the cursor is at the begin of text and vice versa

		/// <summary>
		/// check key value
		/// </summary>
		/// <param name="sender">sender of this event</param>
		/// <param name="e">key args</param>
		private void UserControl_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// This handler is attached as PreviewKeyDown on the control, so it sees keys before
			// the focused box does. OriginalSource is the box that has focus.
			TextBox txtBox = e.OriginalSource as TextBox;

			if (e.Key == Key.Left)
			{
				// Left at caret 0 jumps to the end of the previous box and is marked handled, so
				// the caret doesn't stay at the start.
				if (txtBox.Name == "txtBox2")
				{
					if (txtBox.CaretIndex == 0)
					{
						txtBox1.Focus();
						txtBox1.CaretIndex = txtBox1.Text.Length; //move the cursor to the end of the text
						e.Handled = true;
					}
				}
				else if (txtBox.Name == "txtBox3")
				{
					if (txtBox.CaretIndex == 0)
					{
						txtBox2.Focus();
						txtBox2.CaretIndex = txtBox2.Text.Length; //move the cursor to the end of the text
						e.Handled = true;
					}
				}
				else if ((txtBox.Name == "txtBox4") && (txtBox.CaretIndex == 0))
				{
					txtBox3.Focus();
					txtBox3.CaretIndex = txtBox3.Text.Length; //move the cursor to the end of the text
					e.Handled = true;
				}
			}
			else if (e.Key == Key.Right)
			{
				// Right at the end of the text jumps to the start of the next box.
				if (txtBox.Name == "txtBox1")
				{   if (txtBox.CaretIndex == txtBox.Text.Length)
					{
						txtBox2.Focus();
						txtBox2.CaretIndex = 0; //move the cursor to the beginning of the text
						e.Handled = true;
					}
				}
				else if (txtBox.Name == "txtBox2")
				{   if (txtBox.CaretIndex == txtBox.Text.Length)
					{
						txtBox3.Focus();
						txtBox3.CaretIndex = 0; //move the cursor to the beginning of the text
						e.Handled = true;
					}
				}
				else if ((txtBox.Name == "txtBox3") && (txtBox.CaretIndex == txtBox.Text.Length))
				{	
					txtBox4.Focus();
					txtBox4.CaretIndex = 0; //move the cursor to the beginning of the text
					e.Handled = true;
				}
			}
			else if (e.Key == Key.Back)
			{
				// Backspace at caret 0 moves focus to the end of the previous box. Unlike Left and
				// Right, it is not marked handled here.
				if (txtBox.Name == "txtBox2")
				{
					if (txtBox.CaretIndex == 0)
					{
						txtBox1.Focus();
						if (txtBox1.Text.Length!=0)
						{
							txtBox1.Text = txtBox1.Text.Substring(0, txtBox1.Text.Length);
							txtBox1.CaretIndex = txtBox1.Text.Length; //move the cursor to the end of the text
						}

					}
				}
				else if (txtBox.Name == "txtBox3")
				{
					if (txtBox.CaretIndex == 0)
					{
						txtBox2.Focus();
						txtBox2.CaretIndex = txtBox2.Text.Length; //move the cursor to the end of the text
					}
				}
				else if ((txtBox.Name == "txtBox4") && (txtBox.CaretIndex == 0))
				{
					txtBox3.Focus();
					txtBox3.CaretIndex = txtBox3.Text.Length; //move the cursor to the end of the text
				}
			}

			// Space is always swallowed, so it never reaches the boxes.
			if (e.Key == Key.Space)
			{
				e.Handled = true;
			}

			//handle 'tab'
			if ((e.Key == Key.Tab) && (Keyboard.Modifiers == ModifierKeys.None))
			{
				// Traversal is computed from box 1 in mask mode and from box 3 otherwise, rather
				// than from the focused box, and it combines with the IsTabStop values set by
				// IsSubnetMask.
				TextBox textBox = _isSubnetMask ? txtBox1 : txtBox3;
				if (textBox != null)
				{
					textBox.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
					e.Handled = true;
					return;
				}
			}
			else if ((e.Key == Key.Tab) && (Keyboard.Modifiers == ModifierKeys.Shift))
			{	//handle backwards tab
				TextBox textBox = _isSubnetMask ? txtBox1 : txtBox3;
				if (textBox != null)
				{
					textBox.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Previous));
					e.Handled = true;
				}
			}
			
		}
		#endregion

		#region IP DependencyProperty and its get set

		/// <summary>
		/// GET & SET for IP
		/// </summary>
		public System.Net.IPAddress IP
		{
			// Bindable address, kept in sync with the boxes in both directions by
			// txtBox_TextChanged and IPAddrePropertyChanged.
			get { return (IPAddress)GetValue(IPAddreProperty); }
			set 
			{
                // Compares the dotted text rather than the object references, so an equal address
                // parsed again from the boxes doesn't raise a property change.
                if (Convert.ToString(GetValue(IPAddreProperty)) != value.ToString())
                {
                    SetValue(IPAddreProperty, value);
                }
			}
		}

		/// <summary>
		/// Dependency property for IP
		/// </summary>
		public static  DependencyProperty IPAddreProperty =
			 DependencyProperty.Register("IP", typeof(System.Net.IPAddress), typeof(CtrlIPAddressBox), new UIPropertyMetadata(IPAddress.Parse("192.168.167.1"), new PropertyChangedCallback(IPAddrePropertyChanged)));
      
        /// <summary>
        /// respond to changes of IP DP
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
		private static void IPAddrePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
            // Runs on every change of IP, whether it comes from a binding, from code or from the
            // control's own TextChanged.
            CtrlIPAddressBox ctrl = (CtrlIPAddressBox)d;
			IPAddress newValue = (IPAddress)e.NewValue;

			// Only 4-byte IPv4 addresses update the boxes. For example, a null or a 16-byte IPv6
			// address leaves them unchanged.
			byte[] addressBytes = (newValue != null) ? newValue.GetAddressBytes() : new byte[0];
			if (addressBytes.Length == 4)
			{
                // The flag is static, so it is shared by all instances. While it is true, the four
                // writes below raise TextChanged without rebuilding IP from half-updated boxes.
                updateUIOnly = true;
				//update the UI
				ctrl.txtBox1.Text = addressBytes[0].ToString();
				ctrl.txtBox2.Text = addressBytes[1].ToString();
				ctrl.txtBox3.Text = addressBytes[2].ToString();
				ctrl.txtBox4.Text = addressBytes[3].ToString();
                updateUIOnly = false;
			}
		}

		/// <summary>
		/// flags to enable fields
		/// </summary>
		public enum Fields
		{
			/// <summary>
			/// None
			/// </summary>
			None = 0,

			/// <summary>
			/// First field
			/// </summary>
			First = 1,

			/// <summary>
			/// Second field
			/// </summary>
			Second = 2,

			/// <summary>
			/// Third field
			/// </summary>
			Third = 4,

			/// <summary>
			/// Forth field
			/// </summary>
			Fourth = 8,

			/// <summary>
			/// all fields
			/// </summary>
			All = First | Second | Third | Fourth,

			/// <summary>
			/// the address class only (first field)
			/// </summary>
			AddressClass = First,

			/// <summary>
			/// the whole address, from the first field on
			/// </summary>
			IP1 = All
		}

		/// <summary>
		/// enable some but not all the boxes. Use Fields.All to enable all sub fields
		/// </summary>
		/// <param name="fields">Fields to enable</param>
        public void EnableIPControl(CtrlIPAddressBox.Fields fields)
		{
			// Each bit enables one box. For example, Third | Fourth (value 12) enables boxes 3 and
			// 4 and disables boxes 1 and 2.
			txtBox1.IsEnabled = (fields & Fields.First) != 0;
			txtBox2.IsEnabled = (fields & Fields.Second) != 0;
			txtBox3.IsEnabled = (fields & Fields.Third) != 0;
			txtBox4.IsEnabled = (fields & Fields.Fourth) != 0;

			// Only exactly All gets a white background. Any partial set, including None, gets the
			// light grey.
			if (fields == Fields.All)
				BackgroundCanvas.Background = new SolidColorBrush(Colors.White);
			else
                BackgroundCanvas.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0xF1, 0xF1, 0xF1));
		}
		#endregion
	}
}
