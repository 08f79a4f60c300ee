using System.Windows.Controls;

namespace NucLedMgr.Views
{
	/// <summary>
	/// Interaction logic for ChassisLedView.xaml
	/// </summary>
	public partial class ChassisLedView: UserControl
	{
		public ChassisLedView()
		{
			InitializeComponent();
		}
	}
}
