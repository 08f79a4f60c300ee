/*
 * Code-behind of the page registered for navigation as ScheduledSettingsMainView with
 * ScheduledSettingsSummaryViewModel; it only loads its markup.
 */
using System.Windows.Controls;

namespace PeripheralSettingsMgr.Views
{
    /// <summary>
    /// Interaction logic for ScheduledSettingsMainView.xaml
    /// </summary>
    public partial class ScheduledSettingsMainView : UserControl
    {
        public ScheduledSettingsMainView()
        {
            InitializeComponent();
        }
    }
}
