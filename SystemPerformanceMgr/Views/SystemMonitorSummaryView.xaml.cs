/*
 * Code-behind of the system-monitor card placed in regions of any priority but 0; its constructor
 * only loads the markup.
 */
namespace SystemPerformanceMgr.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SystemMonitorSummaryView.xaml
    /// </summary>
    public partial class SystemMonitorSummaryView : UserControl
    {
        #region Constructors

        public SystemMonitorSummaryView()
        {
            InitializeComponent();
        }

        #endregion Constructors
    }
}
