/*
 * Command-link style user control whose Link, Note and Icon raise PropertyChanged, so its own XAML
 * bindings, which use the control as DataContext, refresh when they change. button_Click relays a
 * click to the Click event with the control as Source.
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
    /// Interaction logic for CustomCommandLink.xaml
    /// </summary>
    public partial class CustomCommandLink : UserControl, INotifyPropertyChanged
    {
        public CustomCommandLink()
        {
            // Connect the datasource from UserControl to xaml
            this.DataContext = this;

            InitializeComponent();
        }

        void button_Click(object sender, RoutedEventArgs e)
        {
            // Handlers see this control as Source, while sender stays the original element.
            e.Source = this;

            if (Click != null)
                Click(sender, e);
        }

        /// <summary>
        /// Plain auto-property: no PropertyChanged is raised when it is set.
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
                // The property name string must match exactly, or bindings keep stale values; Note
                // and Icon follow the same pattern.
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

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
