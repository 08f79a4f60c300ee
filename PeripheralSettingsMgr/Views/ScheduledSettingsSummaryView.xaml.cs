/*
 * Code-behind of the card placed in each NucWakeSleepSettings feature's region; it only loads its
 * markup.
 */
using System.Windows.Controls;

namespace PeripheralSettingsMgr.Views
{
    /// <summary>
    /// Interaction logic for ScheduledSettingsSummaryView.xaml
    /// </summary>
    public partial class ScheduledSettingsSummaryView : UserControl
    {
        public ScheduledSettingsSummaryView()
        {
            InitializeComponent();
        }
    }
}
