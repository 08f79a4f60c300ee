using System.Windows.Controls;

namespace Infrastructure.Controls
{
    /// <summary>
    /// Interaction logic for FanDataControl.xaml
    /// </summary>
    public partial class FanDataControl : UserControl
    {
        public FanDataControl()
        {
            // The fan glyph rotates about its centre through a RotateTransform on the Viewbox.
            InitializeComponent();
        }
    }
}
