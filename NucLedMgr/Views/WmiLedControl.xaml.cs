using System.Windows.Controls;

namespace NucLedMgr.Views
{
	/// <summary>
	///     Interaction logic for WmiLedControl.xaml
	/// </summary>
	public partial class WmiLedControl: UserControl
	{
		public WmiLedControl()
		{
			// Loads WmiLedControl.xaml, which declares only an empty Grid.
			InitializeComponent();
		}
	}
}
