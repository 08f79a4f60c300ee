/*
 * Code-behind for a window that draws its own title-bar buttons. It shows Maximize or Restore to
 * match the window state. It also loads the RTF EULA into a RichTextBox and enables the accept
 * button only once the text fits in view or has been scrolled to the end. The Loaded and
 * ScrollChanged handlers share _eulaLoaded, so scroll events that come before the text is loaded
 * are ignored.
 */
using Prism.Ioc;

using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace NucSoftwareStudio.Views
{
    public partial class MainWindow : Window
    {
        private bool _eulaLoaded;

        public MainWindow()
        {
            InitializeComponent();

            StateChanged += MainWindow_StateChanged;

            // Set here because StateChanged fires only on later changes, not for the initial
            // state.
            MaximizeButton.Visibility = WindowState == WindowState.Maximized ? Visibility.Collapsed : Visibility.Visible;
            RestoreButton.Visibility = WindowState == WindowState.Maximized ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Keeps exactly one of the two buttons visible: Restore while maximized, Maximize
        /// otherwise.
        /// </summary>
        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                MaximizeButton.Visibility = Visibility.Collapsed;
                RestoreButton.Visibility = Visibility.Visible;
            }
            else
            {
                RestoreButton.Visibility = Visibility.Collapsed;
                MaximizeButton.Visibility = Visibility.Visible;
            }
        }

        private void EulaTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Assumes this handler is attached only to a RichTextBox.
            var richTextBox = (RichTextBox)sender;

            // Load RTF data
            MemoryStream eulaStream = new MemoryStream(Encoding.Default.GetBytes(Properties.Resources.Intel_OBL_Commercial_Use_License));
            // The range spans the whole document, so Load replaces any existing content. The
            // resource string is turned into bytes with the system default encoding because the
            // RTF loader reads a stream.
            TextRange documentTextRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
            documentTextRange.Load(eulaStream, DataFormats.Rtf);
            // Applies the box's own foreground over the colours set in the RTF.
            documentTextRange.ApplyPropertyValue(TextElement.ForegroundProperty, richTextBox.Foreground);

            // Scroll changes count from here on; a text that already fits may raise none, so it is measured now.
            _eulaLoaded = true;
            // Forces a layout pass so ExtentHeight and ViewportHeight describe the newly loaded
            // text.
            richTextBox.UpdateLayout();
            if (richTextBox.ExtentHeight <= richTextBox.ViewportHeight)
            {
                AcceptButton.IsEnabled = true;
            }
        }

        private void EulaTextBox_Scroll(object sender, ScrollChangedEventArgs e)
        {
            // The first layout pass raises this for the still empty box.
            if (!_eulaLoaded)
            {
                return;
            }

            // If there is nothing to scroll over, the whole text is in view and can be accepted
            if (((ScrollViewer)e.OriginalSource).ScrollableHeight == 0)
            {
                AcceptButton.IsEnabled = true;
                return;
            }

            // Requires an exact match with the end. With ScrollableHeight 500, an offset of 500
            // enables the button and 499.5 does not. Nothing disables it again.
            if (e.VerticalOffset == ((ScrollViewer)e.OriginalSource).ScrollableHeight)
            {
                AcceptButton.IsEnabled = true;
            }
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void MaximizeRestoreButton_Click(object sender, RoutedEventArgs e)
        {
            // Any state other than Maximized, Minimized included, switches to Maximized.
            WindowState = (WindowState == WindowState.Maximized) ? WindowState.Normal : WindowState.Maximized;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
