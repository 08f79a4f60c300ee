using System.Windows.Controls;

namespace UpdateMgr.Views
{
    /// <summary>
    /// Interaction logic for UpdateMgrSummaryView.xaml
    /// </summary>
    public partial class UpdateMgrSummaryView : UserControl
    {
        public UpdateMgrSummaryView()
        {
            InitializeComponent();
        }
    }
}
