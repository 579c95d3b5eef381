/*
 * Stand-in for the SDK sample's AeroWizard window (no registry serves it): a window with a glyph,
 * a main instruction, one page shown at a time and Back/Next/Cancel buttons, with only the
 * members the wizards of this program call.
 */
namespace Microsoft.SDK.Samples.VistaBridge.Controls
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class AeroWizard : Window
    {
        private readonly List<Page> _pages = new List<Page>();
        private readonly List<Frame> _frames = new List<Frame>();
        private readonly Stack<Page> _history = new Stack<Page>();
        private readonly Grid _contentArea = new Grid();
        private readonly Image _glyph = new Image { Width = 16, Height = 16, Margin = new Thickness(4) };
        private readonly TextBlock _instruction = new TextBlock { FontSize = 15, Margin = new Thickness(8), TextWrapping = TextWrapping.Wrap };
        private readonly Button _backButton = new Button { Content = "<", Width = 28, Margin = new Thickness(4), IsEnabled = false };
        private readonly Button _nextButton = new Button { Content = "Next", MinWidth = 75, Margin = new Thickness(4) };
        private readonly Button _cancelButton = new Button { Content = "Cancel", MinWidth = 75, Margin = new Thickness(4), IsCancel = true };
        private bool _backEnabledByUi = true;

        /// <summary>Raised when Next is clicked, before the default step to the following page.</summary>
        public event RoutedEventHandler NextPageCalled;

        public AeroWizard()
        {
            Width = 600;
            Height = 450;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            DockPanel top = new DockPanel();
            DockPanel.SetDock(top, Dock.Top);
            DockPanel.SetDock(_backButton, Dock.Left);
            DockPanel.SetDock(_glyph, Dock.Left);
            top.Children.Add(_backButton);
            top.Children.Add(_glyph);
            top.Children.Add(_instruction);

            StackPanel commands = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            DockPanel.SetDock(commands, Dock.Bottom);
            commands.Children.Add(_nextButton);
            commands.Children.Add(_cancelButton);

            DockPanel root = new DockPanel();
            root.Children.Add(top);
            root.Children.Add(commands);
            root.Children.Add(_contentArea);
            Content = root;

            _backButton.Click += (s, e) => { if (_history.Count > 1) { _history.Pop(); ShowPage(_history.Peek()); } };
            _nextButton.Click += (s, e) =>
            {
                if (NextPageCalled != null)
                    NextPageCalled(this, e);
                if (!BlockDefaultNextPage)
                    NextPage();
            };
            _cancelButton.Click += (s, e) => Close();
        }

        /// <summary>Hands the wizard its pages, in the order Next steps through them.</summary>
        public static void SetPages(AeroWizard wizard, IEnumerable<Page> pages)
        {
            foreach (Page page in pages)
            {
                page.Visibility = Visibility.Collapsed;
                Frame frame = new Frame { Content = page, Focusable = false, Visibility = Visibility.Collapsed };
                wizard._pages.Add(page);
                wizard._frames.Add(frame);
                wizard._contentArea.Children.Add(frame);
            }
        }

        public FrameworkElement ContentArea { get { return _contentArea; } }

        public Page CurrentPage { get { return _history.Count > 0 ? _history.Peek() : null; } }

        public string MainInstruction { get { return _instruction.Text; } set { _instruction.Text = value; } }

        public ImageSource Glyph { get { return _glyph.Source; } set { _glyph.Source = value; } }

        /// <summary>When set, Next only raises NextPageCalled and the page decides where to go.</summary>
        public bool BlockDefaultNextPage { get; set; }

        public bool NextBtn { get { return _nextButton.IsEnabled; } set { _nextButton.IsEnabled = value; } }

        public bool NextBtnVisible
        {
            get { return _nextButton.Visibility == Visibility.Visible; }
            set { _nextButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool BackButtonEnabledByUi
        {
            get { return _backEnabledByUi; }
            set { _backEnabledByUi = value; _backButton.IsEnabled = value && _history.Count > 1; }
        }

        public string NextButtonCopy { get { return _nextButton.Content as string; } set { _nextButton.Content = value; } }

        public string CancelButtonCopy { get { return _cancelButton.Content as string; } set { _cancelButton.Content = value; } }

        /// <summary>Shows the named page and remembers it for Back.</summary>
        public void GoToPage(string pageName)
        {
            Page page = _pages.Find(p => p.Name == pageName);
            if (page == null)
                return;
            _history.Push(page);
            ShowPage(page);
        }

        /// <summary>Forgets the Back history and starts over at the named page.</summary>
        public void RestartSessionAtPage(string pageName)
        {
            Page current = CurrentPage;
            _history.Clear();
            if (current != null && current.Name == pageName)
                ShowPage(null);
            GoToPage(pageName);
        }

        /// <summary>Steps to the page that follows the current one in the page list.</summary>
        public void NextPage()
        {
            int index = _pages.IndexOf(CurrentPage) + 1;
            if (index > 0 && index < _pages.Count)
                GoToPage(_pages[index].Name);
        }

        private void ShowPage(Page page)
        {
            // The page being left is hidden before the new one shows, so the new page's settings
            // are the last ones applied to the window.
            for (int i = 0; i < _pages.Count; i++)
            {
                if (_pages[i] != page && _pages[i].Visibility == Visibility.Visible)
                {
                    _pages[i].Visibility = Visibility.Collapsed;
                    _frames[i].Visibility = Visibility.Collapsed;
                }
            }
            int index = _pages.IndexOf(page);
            if (index >= 0)
            {
                _frames[index].Visibility = Visibility.Visible;
                page.Visibility = Visibility.Visible;
            }
            _backButton.IsEnabled = _backEnabledByUi && _history.Count > 1;
        }
    }
}
