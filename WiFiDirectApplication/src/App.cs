using System;
using System.Windows;

namespace WiFiDirectApplication
{
    /// <summary>
    /// The program's start: the application object comes first, because MainWindow's constructor
    /// reads App.Current; the window's components are loaded here, which wires the Loaded handler
    /// that brings up the controller and the message hook.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            App app = new App();
            MainWindow window = new MainWindow();
            window.InitializeComponent();
            app.Run(window);
        }
    }
}
