using System.Windows.Controls;

namespace FeatureMgr.Views
{
    /// <summary>
    /// Shell of a single card: its title, the way home, and the DetailContentRegion the card is shown in.
    /// </summary>
    public partial class DetailView : UserControl
    {
        public DetailView()
        {
            InitializeComponent();
        }
    }
}
