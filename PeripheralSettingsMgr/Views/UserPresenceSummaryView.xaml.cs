/*
 * A WPF user control with no logic of its own, placed in a feature's region when that feature's
 * priority level is not 0.
 */
using System.Windows.Controls;

namespace PeripheralSettingsMgr.Views
{
    /// <summary>
    /// Interaction logic for UserPresenceSummaryView.xaml
    /// </summary>
    public partial class UserPresenceSummaryView : UserControl
    {
        public UserPresenceSummaryView()
        {
            // Builds the control from its XAML layout; without this call it shows nothing.
            InitializeComponent();
        }
    }
}
