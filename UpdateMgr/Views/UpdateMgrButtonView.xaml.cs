using System.Windows.Controls;

namespace UpdateMgr.Views
{
    /// <summary>
    /// Interaction logic for UpdateMgrButtonView.xaml
    /// </summary>
    public partial class UpdateMgrButtonView : UserControl
    {
        public UpdateMgrButtonView()
        {
            InitializeComponent();
        }
    }
}
