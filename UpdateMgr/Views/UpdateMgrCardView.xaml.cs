using System.Windows.Controls;

namespace UpdateMgr.Views
{
    /// <summary>
    /// Interaction logic for UpdateMgrCardView.xaml
    /// </summary>
    public partial class UpdateMgrCardView : UserControl
    {
        public UpdateMgrCardView()
        {
            InitializeComponent();
        }
    }
}
