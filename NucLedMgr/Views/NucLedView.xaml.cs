using System.Windows;
using System.Windows.Controls;
using NucLedMgr.Models;
using NucLedMgr.ViewModels;

namespace NucLedMgr.Views
{
	/// <summary>
	/// Interaction logic for NucLedView.xaml
	/// </summary>
	public partial class NucLedView: UserControl
	{
		public NucLedView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// A profile ticked or cleared in the editor updates the view model's selection flag, which
		/// enables the editor's delete button.
		/// </summary>
		private void ProfileEditorClick(object sender, RoutedEventArgs e)
		{
			if (e.OriginalSource is CheckBox)
			{
				((NucLedViewModel)DataContext).UpdateSelection.Execute(null);
			}
		}

		/// <summary>
		/// A behaviour button hands its control item to the selected LED, which writes it to the
		/// device.
		/// </summary>
		private void BehaviorClick(object sender, RoutedEventArgs e)
		{
			Button button = (Button)sender;
			((Led)button.DataContext).SelectedBehavior = (ControlItem)button.Tag;
		}
	}
}
