/*
 * Code-behind of the system-monitor view placed in priority-0 regions; this part adds only a
 * constructor that loads the markup.
 */
namespace SystemPerformanceMgr.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SystemMonitorButtonView.xaml
    /// </summary>
    public partial class SystemMonitorButtonView : UserControl
    {
        #region Constructors

        public SystemMonitorButtonView()
        {
            InitializeComponent();
        }

        #endregion Constructors
    }
}
