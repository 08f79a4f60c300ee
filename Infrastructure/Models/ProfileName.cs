/*
 * Bindable profile-name item for a selectable list. Name and Selected raise change notifications,
 * and OldName starts as the constructor's name. The SelectItem command only ever sets Selected to
 * true, never back to false.
 */
using System.ComponentModel;
using Prism.Commands;
using Prism.Mvvm;

namespace Infrastructure.Models {

	public class ProfileName : BindableBase, INotifyPropertyChanged {
		bool _selected;
		string _name;
		DelegateCommand _selectItem;

		public bool Selected {
			get {
				return _selected;
			}
			set {
				SetProperty(ref _selected, value);
			}
		}

		//holds old profile name, applies change when radio button deselected
		public string OldName { get; set; }

		public string Name {
			get {
				return _name;
			}
			set {
				SetProperty(ref _name, value);
			}
		}

		public DelegateCommand SelectItem {
			get {
				return _selectItem;
			}
			set {
				SetProperty(ref _selectItem, value);
			}
		}

		/// <summary>
		/// The fields are set directly, so construction raises no change notifications.
		/// </summary>
		public ProfileName(string name = "", bool selected = false) {
			_name = name;
			OldName = name;
			_selected = selected;
			_selectItem = new DelegateCommand(() => {
				Selected = true;
			});
		}
	}
}
