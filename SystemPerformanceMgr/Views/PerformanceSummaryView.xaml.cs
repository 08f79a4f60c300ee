/*
 * Code-behind for the performance summary card. The constructor only loads its XAML, and the
 * locator mapping supplies its view model.
 */
namespace SystemPerformanceMgr.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for PerformanceSummaryView.xaml
    /// </summary>
    public partial class PerformanceSummaryView : UserControl
    {
        #region Constructors

        public PerformanceSummaryView()
        {
            InitializeComponent();
        }

        #endregion Constructors
    }
}
