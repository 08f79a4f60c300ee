using System.Windows.Controls;

namespace NucLedMgr.Views
{
	/// <summary>
	/// Interaction logic for AlexaLightbarView.xaml
	/// </summary>
	public partial class AlexaLightbarView: UserControl
	{
		public AlexaLightbarView()
		{
			InitializeComponent();
		}
	}
}
