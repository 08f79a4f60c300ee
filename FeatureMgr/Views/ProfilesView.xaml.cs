using System.Windows.Controls;

namespace FeatureMgr.Views
{
    /// <summary>
    /// Home view: one content region per name in the view model's button, primary and secondary lists.
    /// </summary>
    public partial class ProfilesView : UserControl
    {
        public ProfilesView()
        {
            InitializeComponent();
        }
    }
}
