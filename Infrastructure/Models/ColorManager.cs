/*
 * Colour-picker model built around a shared IColorManager. ColorManager holds the current colour,
 * a fixed standard palette and a capped list of recently used colours, which every picker feeds
 * through CurrentColor. ColorPickerData is one numbered picker slot: its commands set a colour
 * from a palette or from the system colour dialog, and each pick passes through to the manager.
 * ArduinoColorPickerData also keeps a 0–255 hue value in step with the colour, and after changes
 * it calls a delegate supplied by the owner.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Infrastructure.Interfaces;
using Prism.Commands;
using Prism.Mvvm;

namespace Infrastructure.Models
{
    public class ColorManager : BindableBase, IColorManager
    {
        /// <summary>
        /// Maximum length of RecentColors.
        /// </summary>
        private const int NUM_COLOR = 7;

        private Color _currentColor;
        private Color _first;
        private Color _second;
        private Color _third;
        public Color CurrentColor
        {
            get { return _currentColor; }
            // Has no change notification. A colour not yet in RecentColors is appended, and the
            // oldest entry is dropped first when the list is full; a colour already present keeps
            // its place. With the seven startup colours, setting Purple removes Red and appends
            // Purple. Any exception from the collection update is swallowed.
            set
            {
                _currentColor = value;
                try
                {
                    if (!RecentColors.Contains(_currentColor))
                    {
                        if(RecentColors.Count >= NUM_COLOR) RecentColors.Remove(RecentColors.First()); ;
                        RecentColors.Add(_currentColor);
                    }
                }
                catch (Exception) { // Do Nothing }
                }
            }
        }

        public Color First
        {
            get { return _first; }
            set { SetProperty(ref _first, value); }
        }
        public Color Second
        {
            get { return _second; }
            set { SetProperty(ref _second, value); }
        }
        public Color Third
        {
            get { return _third; }
            set { SetProperty(ref _third, value); }
        }

        public ObservableCollection<Color> StandardColors { get; set; }
        public ObservableCollection<Color> RecentColors { get; set; }

        /// <summary>
        /// The field is set directly, so the initial Purple skips the setter and is not added to
        /// RecentColors, which starts full with the seven standard colours.
        /// </summary>
        public ColorManager()
        {
            _currentColor = Colors.Purple;
            StandardColors = new ObservableCollection<Color>()
            {
                Colors.Red,
                Colors.Orange,
                Colors.Yellow,
                Colors.Green,
                Colors.Blue,
                Colors.Indigo,
                Colors.Violet
            };

            RecentColors = new ObservableCollection<Color>()
            {
                Colors.Red,
                Colors.Orange,
                Colors.Yellow,
                Colors.Green,
                Colors.Blue,
                Colors.Indigo,
                Colors.Violet
            };
        }       

    }

    public class ArduinoColorPickerData : ColorPickerData
    {
        /// <summary>
        /// The property setters pass true; the slider handler and the UpdateColor override pass
        /// false.
        /// </summary>
        public delegate void ColorChangeDelegate(bool SetOnly);
        private readonly ColorChangeDelegate _colorChangeDelegate;

        private int _selectedColorValue = 0;
        /// <summary>
        /// The rest runs even when SetProperty finds no change. The colour is rebuilt at full
        /// saturation and brightness, pushed to the manager, announced, and the delegate is called.
        /// </summary>
        public int SelectedColorValue
        {
            get => _selectedColorValue;
            set
            {
                SetProperty(ref _selectedColorValue, value);
                _selectedColor = ColorFromFastLedHsv(value);
                _colorMgr.CurrentColor = _selectedColor;
                RaisePropertyChanged("SelectedColor");
                _colorChangeDelegate.Invoke(true);
            }
        }

        /// <summary>
        /// The colour is kept exactly as given, but its hue value is truncated, so reading
        /// SelectedColorValue back and converting it may give a slightly different colour.
        /// </summary>
        public override Color SelectedColor
        {
            get => _selectedColor;
            set
            {
                SetProperty(ref _selectedColor, value);
                _colorMgr.CurrentColor = value;
                _selectedColorValue = FastLedHueFromColor(value);
                RaisePropertyChanged("SelectedColorValue");
                _colorChangeDelegate.Invoke(true);
            }
        }

        /// <summary>
        /// The delegate is called with no null check by the setters and update methods, so it must
        /// be non-null.
        /// </summary>
        public ArduinoColorPickerData(int index, bool rainbow, IColorManager colorMgr, Color selectedColor, ColorChangeDelegate delegateFunction) : base(index, rainbow, colorMgr, selectedColor)
        {
            _selectedColorValue = FastLedHueFromColor(selectedColor);
            _colorChangeDelegate = delegateFunction;
        }

        public void SelectedColorValueChanged(object sender, EventArgs args)
        {
            // The arguments must be MouseButtonEventArgs raised by a Slider, or the casts throw
            // InvalidCastException.
            double colorValue = ((System.Windows.Controls.Slider)((System.Windows.Input.MouseButtonEventArgs)args).Source).Value;
            // The slider value is truncated to an int; no property change is raised here, and the
            // stored hue value is left as it is.
            _selectedColor = ColorFromFastLedHsv((int)colorValue);
            _colorMgr.CurrentColor = _selectedColor;
            _colorChangeDelegate.Invoke(false);
        }

        /// <summary>
        /// Updates hue, colour and manager and notifies the UI, but does not call the delegate,
        /// unlike the property setters.
        /// </summary>
        public void UpdateUiColorHsv(int ColorValue)
        {
            _selectedColorValue = ColorValue;
            _selectedColor = ColorFromFastLedHsv(ColorValue);
            _colorMgr.CurrentColor = _selectedColor;
            RaisePropertyChanged("SelectedColorValue");
            RaisePropertyChanged("SelectedColor");
        }

        /// <summary>
        /// Keeps the given colour unchanged and derives the truncated hue from it.
        /// </summary>
        public void UpdateUiColor(Color newColor)
        {
            _selectedColorValue = FastLedHueFromColor(newColor);
            _selectedColor = newColor;
            _colorMgr.CurrentColor = _selectedColor;
            RaisePropertyChanged("SelectedColorValue");
            RaisePropertyChanged("SelectedColor");
        }

        /// <summary>
        /// Snaps the chosen colour to its full-saturation hue. Orange (255,165,0) has a hue of
        /// about 38.8°, which gives value 27, and 27 comes back as (255,162,0).
        /// </summary>
        protected override void UpdateColor(Color? newColor)
        {
            if (!newColor.HasValue) return;
            _selectedColorValue = FastLedHueFromColor(newColor.Value);
            _selectedColor = ColorFromFastLedHsv(_selectedColorValue);
            _colorMgr.CurrentColor = _selectedColor;                    
            _colorChangeDelegate.Invoke(false);
            RaisePropertyChanged("SelectedColor");
            RaisePropertyChanged("RecentColors");
        }

        //FastLed color conversions, see http://www.rapidtables.com/convert/color/hsv-to-rgb.htm
        public static System.Windows.Media.Color ColorFromFastLedHsv(int FastLedHue)
        {
            // The 0–255 hue is scaled to degrees and split into six 60° sectors. With s and v
            // fixed at 1, q is always 0 and p 255. Value 0 gives sector 0 with f 0, which is red
            // (255,0,0). Value 255 gives 360°, which wraps through % 6 to sector 0 and is red
            // again.
            var h = (FastLedHue / 255d) * 360d;
            var s = 1d;
            var v = 1d;
            var Hi = System.Convert.ToInt32(System.Math.Floor(h / 60)) % 6;
            var f = (h / 60) - System.Math.Floor(h / 60);
            var value = v * 255;
            var p = System.Convert.ToInt32(value);
            var q = System.Convert.ToInt32(value * (1 - s));
            var r = System.Convert.ToInt32(value * (1 - (f * s)));
            var t = System.Convert.ToInt32(value * (1 - (1 - f) * s));

            if (Hi == 0) return System.Windows.Media.Color.FromArgb(255, (byte)p, (byte)t, (byte)q);
            else if (Hi == 1) return System.Windows.Media.Color.FromArgb(255, (byte)r, (byte)p, (byte)q);
            else if (Hi == 2) return System.Windows.Media.Color.FromArgb(255, (byte)q, (byte)p, (byte)t);
            else if (Hi == 3) return System.Windows.Media.Color.FromArgb(255, (byte)q, (byte)r, (byte)p);
            else if (Hi == 4) return System.Windows.Media.Color.FromArgb(255, (byte)t, (byte)q, (byte)p);
            else return System.Windows.Media.Color.FromArgb(255, (byte)p, (byte)q, (byte)r);
        }

        public static int FastLedHueFromColor(System.Windows.Media.Color color)
        {
            // GetHue ignores saturation and brightness and returns 0 for greys. The 0–360° result
            // is scaled to 0–255 and truncated, so orange at about 38.8° becomes 27.
            var val = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B).GetHue() / 360f * 255f;
            return (int)val;
        }
    }

    public class ColorPickerData : BindableBase
    {
        protected IColorManager _colorMgr;

        private const string COLOR_RESOURCE_KEY = "Color";
        private string _currentColorString;
        protected Color _selectedColor;

        public int Index { get; private set; }
        public string CurrentColorString
        {
            get => _currentColorString;
            set => SetProperty(ref _currentColorString, value);
        }

        public virtual Color SelectedColor
        {
            get => _selectedColor;
            set
            {
                SetProperty(ref _selectedColor, value);
                _colorMgr.CurrentColor = value;
            }
        }

        private bool _rainbow;
        public bool Rainbow
        {
            get => _rainbow;
            set => SetProperty(ref _rainbow, value);
        }

        public ObservableCollection<Color> StandardColors => _colorMgr.StandardColors;
        public ObservableCollection<Color> RecentColors => _colorMgr.RecentColors;

        private DelegateCommand<Color?> _selectColor;
        public DelegateCommand<Color?> SelectColor
        {
            get => _selectColor;
            set => SetProperty(ref _selectColor, value);
        }
        private DelegateCommand _openColorPicker;
        public DelegateCommand OpenColorPicker
        {
            get => _openColorPicker;
            set => SetProperty(ref _openColorPicker, value);
        }
        public ColorPickerData(int index, bool rainbow, IColorManager colorMgr, Color selectedColor)
        {
            Index = index;
            // Label from the localized "Color" resource plus the one-based index, so index 0 reads
            // "<Color> 1".
            _currentColorString = ResourceDictionaryConverter.GetString(COLOR_RESOURCE_KEY) + " " + (index + 1);
            _colorMgr = colorMgr;
            _selectedColor = selectedColor;
            _selectColor = new DelegateCommand<Color?>(UpdateColor);
            _openColorPicker = new DelegateCommand(SelectFromColorPicker);
            _rainbow = rainbow;
        }

        /// <summary>
        /// Goes through SelectedColor so the manager records the pick. RecentColors is forwarded
        /// from the manager, so it is announced by name here.
        /// </summary>
        protected virtual void UpdateColor(Color? newColor)
        {
            if (!newColor.HasValue) return;
            SelectedColor = newColor.Value;
            RaisePropertyChanged("RecentColors");
        }

        private void SelectFromColorPicker()
        {
            using (System.Windows.Forms.ColorDialog colorDlg = new System.Windows.Forms.ColorDialog() 
            { 
                FullOpen = true,
                Color = System.Drawing.Color.FromArgb(SelectedColor.A, SelectedColor.R, SelectedColor.G, SelectedColor.B)
            })
            {
                // The dialog result is not checked; after a cancel, Color still holds the starting
                // colour, so UpdateColor runs with the current colour.
                colorDlg.ShowDialog();
                System.Drawing.Color color = colorDlg.Color;
                UpdateColor(Color.FromArgb(color.A, color.R, color.G, color.B));
            }
        }

        public void ShowRainbow(bool show)
        {
            // Goes through the property so bindings are notified.
            Rainbow = show;
        }
    }
}
