/*
 * Base of the connect wizard's pages: each page keeps the title, glyph, instruction and button
 * settings it wants, and Reset hands them to the wizard window. Reset runs whenever the page's
 * Visibility changes once the wizard shows pages, that is each time the wizard shows or hides it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Pritebex.DCWlan;
using Pritebex.P2PUIMain.UILib;

namespace SimpleConnectWizard
{
    public class WizardPageBase : Page, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string PageTitle { get; set; }
        public string PageGlyph { get; set; }
        public string PageInstruction { get; set; }
        public string CancelButtonCopy { get; set; }
        public string NextButtonCopy { get; set; }
        public bool ShowNextButton { get; set; }
        public bool BlockDefaultNextPage { get; set; }
        public WzMainWindow ParentMainWindow { get; set; }

        public WizardPageBase()
        {
            CancelButtonCopy = StrRes.strCancel;
            NextButtonCopy = "Next";
            ShowNextButton = true;
        }

        /// <summary>The device the wizard works on, for the page's bindings.</summary>
        public DCP2PDevice SelectedDevice
        {
            get { return ParentMainWindow != null ? ParentMainWindow.SelectedDevice : null; }
        }

        public WzMainWindow GetParentMainWindow()
        {
            return ParentMainWindow;
        }

        public virtual void Reset()
        {
            WzMainWindow mw = ParentMainWindow;
            if (mw == null)
                return;
            mw.Title = PageTitle;
            mw.Glyph = string.IsNullOrEmpty(PageGlyph) ? null : new BitmapImage(new Uri(PageGlyph.Replace('\\', '/'), UriKind.Relative));
            mw.MainInstruction = PageInstruction;
            mw.CancelButtonCopy = CancelButtonCopy;
            mw.NextButtonCopy = NextButtonCopy;
            mw.NextBtnVisible = ShowNextButton;
            mw.BlockDefaultNextPage = BlockDefaultNextPage;
        }

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // The wizard collapses every page while it is built, before it shows one: no Reset then.
            if (e.Property == VisibilityProperty && ParentMainWindow != null && ParentMainWindow.CurrentPage != null)
                Reset();
        }
    }
}
