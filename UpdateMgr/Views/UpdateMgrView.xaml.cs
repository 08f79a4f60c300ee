using System.Windows.Controls;

namespace UpdateMgr.Views
{
    /// <summary>
    /// Interaction logic for UpdateMgrView.xaml
    /// </summary>
    public partial class UpdateMgrView : UserControl
    {
        public UpdateMgrView()
        {
            InitializeComponent();
        }
    }
}
