/*
 * Command-link style user control that exposes Link, Note and Icon as change-notifying properties
 * for its own XAML bindings, and relays an inner button's click or a Return key press to its Click
 * event. IsCheck reads and writes the inner button's checked state directly.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;

namespace SimpleConnectWizard
{
    /// <summary>
    /// Interaction logic for CommandLinkAlt.xaml
    /// </summary>
    public partial class CommandLinkAlt : UserControl, INotifyPropertyChanged
    {
        public CommandLinkAlt()
        {
            // Connect the datasource from UserControl to xaml
            this.DataContext = this;

            InitializeComponent();

            button.Click += new RoutedEventHandler(button_Click);
        }

        void button_Click(object sender, RoutedEventArgs e)
        {
            // Rewriting Source lets Click handlers see this control rather than the inner button;
            // sender is still the button.
            e.Source = this;

            if (Click != null)
                Click(sender, e);
        }

        /// <summary>
        /// Plain auto-property: setting it raises no PropertyChanged, so bindings to it won't
        /// refresh.
        /// </summary>
        public RoutedUICommand Command
        {
            get;
            set;
        }

        public event RoutedEventHandler Click;


        private string link;
        public string Link
        {
            get
            {
                return link;
            }
            set
            {
                // The name passed to PropertyChanged must match the property, or bindings to Link
                // won't refresh; Note and Icon follow the same pattern.
                link = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Link"));
                }
            }
        }
        

        private string note;
        public string Note
        {
            get
            {
                return note;
            }

            set
            {
                note = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Note"));
                }
            }
        }

        private ImageSource icon;
        public ImageSource Icon
        {
            get
            {
                return icon;
            }

            set
            {
                icon = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Icon"));
                }
            }
        }

        /// <summary>
        /// No backing field or notification: it delegates to button.IsChecked, so a binding to
        /// IsCheck isn't told when a click changes the button.
        /// </summary>
        public bool? IsCheck
        {
            get { return button.IsChecked; }
            set { button.IsChecked = value; }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e != null)
            {
                // Return raises Click with the key event args, whose Source is not reset to this
                // control as button_Click does.
                if (e.Key == Key.Return)
                {
                    if(Click != null)
                        Click(sender, e);
                }

                // Can't map back here. If you do escape, you are already gone.
                if (e.Key == Key.Back)
                {
                    // Marking Back handled stops its routing, so handlers further up that skip
                    // handled events never see it.
                    e.Handled = true;
                }
            }
        }
    }
}
