/*
 * Fixed single-colour LED model with no adjustable control items. GetControlItems returns an empty
 * list and SetColor does nothing, so the colour comes only from the constructor or
 * InitializeColor.
 */
using NucLedMgr.Interfaces;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Windows.Media;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace NucLedMgr.Models
{
    [JsonObject]
    public class SingleColor : BindableBase, IColor
    {
        #region Color fields
        private Color _color;

        public Color CurrentColor 
        { 
            get
            {
                return _color;
            }
            // The setter discards any value. Neither the constructor nor InitializeColor raises
            // PropertyChanged when it changes _color.
            set { }//needed for serialization because object is not full 
        }


        /// <summary>
        /// This stays null until InitializeColor runs, because the constructor does not set it.
        /// </summary>
        public List<Color> SupportedColors { get; private set; }
        #endregion
        #region Constructors
        public SingleColor(Color color)
        {
            _color = color;
        }
        #endregion
        #region Methods
        public List<ControlItem> GetControlItems()
        {
            // A new empty list is returned on each call, so callers find nothing to send for this
            // LED.
            return new List<ControlItem>();
        }

        public void InitializeColor(List<ControlItem> controlItems, Color color)
        {
            // Replaces the colour and makes it the only entry in the supported list.
            _color = color;
            SupportedColors = new List<Color>
            {
                _color
            };
        }
        /// <summary>
        /// <para>Public method SetColor.</para>
        /// <para>Empty.</para>
        /// </summary>
        /// <param name="controlItems">Ignored.</param>

        public void SetColor(List<ControlItem> controlItems)
        {

        }

        #endregion

    }
}
