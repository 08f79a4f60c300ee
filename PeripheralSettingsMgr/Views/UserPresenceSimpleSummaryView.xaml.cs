/*
 * Code-behind of the user-presence card placed in priority-0 regions; its constructor only loads
 * the markup.
 */
using System.Windows.Controls;

namespace PeripheralSettingsMgr.Views
{
    /// <summary>
    /// Interaction logic for UserPresenceSimpleSummaryView.xaml
    /// </summary>
    public partial class UserPresenceSimpleSummaryView : UserControl
    {
        public UserPresenceSimpleSummaryView()
        {
            InitializeComponent();
        }
    }
}
