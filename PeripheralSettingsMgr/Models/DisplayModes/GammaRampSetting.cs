/*
 * View model for one device context's red, green and blue gamma weights; every change to a color
 * is written straight through GammaRampControl. Both constructors read the device's current
 * setting into InitialGammaSetting, and the second also seeds the three weights from that reading.
 */
using System;
using Prism.Mvvm;

namespace PeripheralSettingsMgr.Models.DisplayModes
{
    public class GammaRampSetting: BindableBase
    {
        #region Fields
        private readonly IntPtr _hdc;

        private bool _gammaRampSupported;

        private double _red;
        private double _green;
        private double _blue;
        #endregion

        #region ViewModelFields
        public DisplaySetting.RGB InitialGammaSetting { get; private set; }

        public bool GammaRampSupported
        {
            get => _gammaRampSupported;
            set => SetProperty(ref _gammaRampSupported, value);
        }

        /// <summary>
        /// These are bounds for the UI only; the color setters do not clamp to them.
        /// </summary>
        public double ColorMin => 0;
        public double ColorMax => 255;

        public double Red
        {
            get => _red;
            set
            {
                // Setting any one color re-sends all three current values, even when the value has
                // not changed.
                SetProperty(ref _red, value);
                GammaRampControl.SetGammaSetting(Red, Green, Blue, _hdc);
            }
        }

        public double Green
        {
            get => _green;
            set
            {
                SetProperty(ref _green, value);
                GammaRampControl.SetGammaSetting(Red, Green, Blue, _hdc);
            }
        }

        public double Blue
        {
            get => _blue;
            set
            {
                SetProperty(ref _blue, value);
                GammaRampControl.SetGammaSetting(Red, Green, Blue, _hdc);
            }
        }
        #endregion

        #region Constructor\Destructor
        /// <summary>
        /// Takes the weights and the support flag as given and does not write them to the device.
        /// The device's current setting is still read into InitialGammaSetting.
        /// </summary>
        public GammaRampSetting(IntPtr hdc, double red, double green, double blue, bool supported)
        {
            _hdc = hdc;
            _red = red;
            _green = green;
            _blue = blue;
            _gammaRampSupported = supported;

            InitialGammaSetting = GammaRampControl.GetGammaSetting(_hdc);
        }
        #endregion

        /// <summary>
        /// GammaRampSupported keeps its default of false on this path.
        /// </summary>
        public GammaRampSetting(IntPtr hdc)
        {
            _hdc = hdc;
            InitialGammaSetting = GammaRampControl.GetGammaSetting(_hdc);
            _red = InitialGammaSetting.Red;
            _green = InitialGammaSetting.Green;
            _blue = InitialGammaSetting.Blue;
        }
    }
}
