/*
 * Code-behind for the system monitor card. The constructor only loads its XAML, and the view is
 * registered for navigation under its type name.
 */
namespace SystemPerformanceMgr.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SystemMonitorCardView.xaml
    /// </summary>
    public partial class SystemMonitorCardView : UserControl
    {
        #region Constructors

        public SystemMonitorCardView()
        {
            InitializeComponent();
        }

        #endregion Constructors
    }
}
