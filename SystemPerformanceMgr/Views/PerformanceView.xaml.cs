/*
 * Code-behind of PerformanceView.xaml; this part adds only a constructor, which loads the markup
 * and nothing more.
 */
namespace SystemPerformanceMgr.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for PerformanceView.xaml
    /// </summary>
    public partial class PerformanceView : UserControl
    {
        #region Constructors

        public PerformanceView()
        {
            InitializeComponent();
        }

        #endregion Constructors
    }
}
