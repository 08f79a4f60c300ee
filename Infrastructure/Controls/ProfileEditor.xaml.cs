using System.Windows.Controls;

namespace Infrastructure.Controls
{
    /// <summary>
    /// Interaction logic for ProfileEditor.xaml
    /// </summary>
    public partial class ProfileEditor : UserControl
    {
        public ProfileEditor()
        {
            // No DataContext is set here, so the host has to supply an IProfileEditor-shaped view
            // model.
            InitializeComponent();
        }
    }
}
