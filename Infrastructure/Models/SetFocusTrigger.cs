/*
 * XAML trigger action that asks its target control to take focus, doing nothing when no target is
 * set.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Infrastructure.Models {

    public class SetFocusTrigger : TargetedTriggerAction<Control> {

		protected override void Invoke(object parameter) {
			if (Target == null) {
				return;
			}
			Target.Focus();
		}

	}
}
