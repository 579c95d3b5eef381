/*
 * Declares the code-behind half of a partial WPF Window class whose layout is declared in the
 * matching markup; it adds only a parameterless constructor.
 */
namespace VistaBridgeControls
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    
    
    /// <summary>
    /// Interaction logic for ConcreteAeroWizard.xaml
    /// </summary>
    public partial class ConcreteAeroWizard : Window
    {
        /// <summary>
        /// Public and parameterless, so code can create the window with new.
        /// </summary>
        public ConcreteAeroWizard()
        {
            InitializeComponent();
        }
        

    }
}
