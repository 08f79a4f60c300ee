using System.Windows.Controls;

namespace PeripheralSettingsMgr.Views
{
    /// <summary>
    /// Interaction logic for UserPresenceView.xaml
    /// </summary>
    public partial class UserPresenceView : UserControl
    {
        public UserPresenceView()
        {
            InitializeComponent();
        }
    }
}
