/*
 * Code-behind for the full system monitor page that the monitor button shows in
 * DetailContentRegion. The constructor only loads its XAML.
 */
namespace SystemPerformanceMgr.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SystemMonitorView.xaml
    /// </summary>
    public partial class SystemMonitorView : UserControl
    {
        #region Constructors

        public SystemMonitorView()
        {
            InitializeComponent();
        }

        #endregion Constructors
    }
}
