/*
 * Central set of string keys: LED identifiers, their display names read from the application's
 * resources, and names used for model properties, views and regions. The display-name fields are
 * static rather than const because their values come from resources at run time. Their
 * initializers run when the class is first used. Application.Current must exist by then, or the
 * lookup throws.
 */
using System.Windows;

namespace Infrastructure.Models {

	public static class LedConstants {

        //Leds
		public const string POWERBUTTON = "PowerButton";
		public const string SKULL = "Skull";
		public const string EYES = "Eyes";
		public const string FRONT1 = "Front1";
		public const string FRONT2 = "Front2";
		public const string FRONT3 = "Front3";
		public const string HDD = "Hdd";
		/// <summary>
		/// These reads happen once, when the class is initialized. A key absent from the resources
		/// leaves the field null. Resources changed later are not picked up.
		/// </summary>
		public static string POWER_BUTTON_NAME = (string)Application.Current.Resources["PowerButtonString"];
		public static string SKULL_NAME = (string)Application.Current.Resources["SkullString"];
		public static string EYES_NAME = (string)Application.Current.Resources["EyesString"];
		public static string FRONT1_NAME = (string)Application.Current.Resources["Front1String"];
		public static string FRONT2_NAME = (string)Application.Current.Resources["Front2String"];
		public static string FRONT3_NAME = (string)Application.Current.Resources["Front3String"];
		public static string HDD_NAME = (string)Application.Current.Resources["HddString"];

		//models
		public const string LEDS_AVAILABLE = "LedsAvailable";
		public const string SELECTED_LED = "SelectedLed";
		public const string LEDS = "Leds";
		public const string PROFILES = "Profiles";
		public const string SELECTED_PROFILE = "SelectedProfile";
		public const string CURRENT_PROFILE = "CurrentProfile";
		public const string SELECTED_COLOR = "SelectedColor";//this is the color that is given to the colorpicker
		public const string SELECTED_COLORS = "SelectedColors";//this is the color that a led will update after it is selected and the thumb is changed
		public const string ON = "On";

		public const string DEFAULT = "Default";
		public const string PROFILE_NAME = "ProfileName";
		public const string LEDS_LOADED = "LedsLoaded";

		public const string NUCTYPE = "NucType";
		public const string OPEN_DETAIL_VIEW = "OpenDetailView";
		public const string CARD_TITLE = "CardTitle";
		public const string CHASSIS_LED_CARD_TITLE_STRING = "ChassisLedCardTitleString";

		//non led views
		public const string MAIN_CONTENT_VIEW = "MainContentRegion";
		public const string DETAIL_VIEW = "DetailView";
		public const string DETAIL_CONTENT_REGION = "DetailContentRegion";
		public const string NUC_LED_VIEW = "NucLedView";
		public const string SELECTED_FREQUENCY = "SelectedFrequency";
		public const string SELECTED_BEHAVIOR = "SelectedBehavior";
		public const string SELECTED_INDICATOR = "SelectedIndicator";
		public const string LIGHTUP = "Lightup";

		public const string INDICATOR_NAME = "IndicatorName";
		/// <summary>
		/// The value is CurrentPowerOption, not CurrentPowerState; string lookups must use that
		/// value.
		/// </summary>
		public const string CURRENT_POWER_STATE = "CurrentPowerOption";
		public const string SUPPORTED_INDICATORS = "SupportedIndicators";
	}
}
