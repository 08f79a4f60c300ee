/*
 * Color-picker data whose SelectedColor setter also pushes the color to the color manager and
 * calls a caller-supplied delegate. PlaceholderColor writes the same backing field without either
 * side effect. The UpdateColor override sends each non-null color through SelectedColor and then
 * notifies RecentColors.
 */
using System.Windows.Media;
using Infrastructure.Interfaces;

namespace Infrastructure.Models {

	public class WmiColorPickerData : ColorPickerData {
		public delegate void ColorChangeDelegate(Color color);
		private readonly ColorChangeDelegate colorChangeDelegate;

		public override Color SelectedColor {
			get {
				return _selectedColor;
			}
			set {
				SetProperty(ref _selectedColor, value);
				_colorMgr.CurrentColor = value;
				// SetProperty notifies only when the value changed, but this raise fires every
				// time, even when the color is unchanged.
				RaisePropertyChanged("SelectedColor");
				//this is the hook that allows us to make static colors actually change
				colorChangeDelegate(value);
			}
		}

		public Color PlaceholderColor {
			get {
				return _selectedColor;
			}
			set {
				SetProperty(ref _selectedColor, value);
			}
		}
		public WmiColorPickerData(int index, bool enabled, bool rainbow, IColorManager colorMgr, Color selectedColor, ColorChangeDelegate delegateFunction)
			: base(index, rainbow, colorMgr, selectedColor) {
			_selectedColor = selectedColor;
			colorChangeDelegate = delegateFunction;
		}

		protected override void UpdateColor(Color? newColor) {
			if (newColor == null) {
				return;
			}
			SelectedColor = (Color)newColor;
			RaisePropertyChanged("RecentColors");
		}
	}
}
