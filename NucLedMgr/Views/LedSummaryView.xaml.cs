using System.Windows.Controls;

namespace NucLedMgr.Views
{
	/// <summary>
	/// Interaction logic for LedSummaryView.xaml
	/// </summary>
	public partial class LedSummaryView: UserControl
	{
		public LedSummaryView()
		{
			InitializeComponent();
		}
	}
}
