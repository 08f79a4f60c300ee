/*
 * Holds one LED control setting as an index, a byte value and a supported flag, and is serialized
 * with Json.NET. Each write to Value raises PropertyChanged, so owners such as the colour classes
 * can subscribe to learn when a setting changes.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace NucLedMgr.Models
{
    [JsonObject]
    public class ControlItem : EventArgs
    {
        #region Fields
        private byte _value;
        #endregion

        #region Properties
        [JsonProperty]
        public byte Index { get; set; }

        [JsonProperty]
        public byte Value
        {
            get { return _value; }
            set
            {
                // The event fires on every assignment, even when the new value equals the old one,
                // because there is no equality check.
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        private void OnPropertyChanged(string v)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(v));
        }

        [JsonProperty]
        public bool Supported { get; private set; }
        #endregion
        #region Events
        /// <summary>
        /// Event for Led objects when Value changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Constructors
        /// <summary>
        /// Value is not assigned here, so it stays 0 and no event is raised.
        /// </summary>
        public ControlItem(byte index, bool supported)
        {
            Index = index;
            Supported = supported;
        }
        public ControlItem(byte index, byte value, bool supported)
        {
            Index = index;
            // This goes through the Value setter, but no handler can be attached yet, so nothing
            // is notified.
            Value = value;
            Supported = supported;
        }
        [JsonConstructor]
        public ControlItem()
        {
            //required for JsonObject
        }
        #endregion
    }
}
