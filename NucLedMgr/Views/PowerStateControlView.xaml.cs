using System.Windows.Controls;

namespace NucLedMgr.Views
{
	/// <summary>
	/// Interaction logic for PowerStateControlView.xaml
	/// </summary>
	public partial class PowerStateControlView: UserControl
	{
		public PowerStateControlView()
		{
			// Builds the radio buttons declared in PowerStateControlView.xaml.
			InitializeComponent();
		}
	}
}
