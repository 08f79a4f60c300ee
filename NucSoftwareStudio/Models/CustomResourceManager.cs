using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Infrastructure.Enums;
using Infrastructure.Interfaces;
using Infrastructure.Models;
using Microsoft.Win32;
using Newtonsoft.Json;
using Svg;
using Prism.Logging;
using System.Globalization;
using System.Windows.Media.Imaging;

namespace NucSoftwareStudio.Models
{
    public class CustomResourceManager : ICustomResourceManager
    {
#region Read-Only Properties
        /// <summary>
        /// Path to the folder containing customized resources.
        /// </summary>
        private const string CUSTOM_RESOURCES_PATH = @"C:\Program Files (x86)\Intel Corporation\Intel(R) NUC Software Studio\";

        /// <summary>
        /// Path to the folder containing the language string files.
        /// </summary>
        private const string LANGUAGE_STRING_FOLDER = @"Languages\";

        /// <summary>
        /// Name of the application settings JSON file.
        /// </summary>
        private const string APP_SETTINGS_FILE_NAME = @"AppSettings.json";

        /// <summary>
        /// Name of the app logo file.
        /// </summary>
        private const string APP_LOGO_FILENAME = @"AppLogo";

        /// <summary>
        /// SVG extension.
        /// </summary>
        private const string SVG_EXTENSION = @".svg";

        /// <summary>
        /// Folder containing custom product icons.
        /// </summary>
        private const string CUSTOM_ICON_DIRECTORY = @"Icons";

        /// <summary>
        /// Display height of custom SVG icons in pixels.
        /// </summary>
        private const int CUSTOM_SVG_ICON_HEIGHT = 60;

        /// <summary>
        /// Display height of custom SVG logos in pixels.
        /// </summary>
        private const int CUSTOM_SVG_LOGO_HEIGHT = 36;

        /// <summary>
        /// Relative path to the directory containing style resource files.
        /// </summary>
        private const string STYLE_RESOURCE_PATH = "pack://application:,,,/Infrastructure;component/Styles/";

        /// <summary>
        /// Default Resource Path for Infrastructure.
        /// </summary>
        private const string INFRASTRUCTURE_RESOURCE_PATH = "pack://application:,,,/Infrastructure;component/";

        /// <summary>
        /// Name of Infrastrucure Assembly.
        /// </summary>
        private const string INFRASTRUCTURE_ASSEMBLY_NAME = "Infrastructure";

        /// <summary>
        /// SELTEZA Localiztion Folder Diectory Path.
        /// </summary>
        private const string SELTEZA_LOCALIZATION_FOLDER = @"i18N";

        /// <summary>
        /// Suffix for customized string resource keys.
        /// </summary>
        private const string CUSTOM_RESOURCE_TAG = "_Custom";

        /// <summary>
        /// Name of resource dictionary with converter overrides.
        /// </summary>
        private const string CONVERTERS_RESOURCE_DICTIONARY_NAME = "Converters";

        /// <summary>
        /// Name of resource dictionary with color overrides.
        /// </summary>
        private const string COLORS_RESOURCE_DICTIONARY_NAME = "Colors";

        /// <summary>
        /// Name of resource dictionary with brush overrides.
        /// </summary>
        private const string BRUSHES_RESOURCE_DICTIONARY_NAME = "Brushes";

        /// <summary>
        /// Name of resource dictionary with icon overrides.
        /// </summary>
        private const string ICONS_RESOURCE_DICTIONARY_NAME = "Icons";

        /// <summary>
        /// Name of resource dictionary with general controls overrides.
        /// </summary>
        private const string GENERAL_RESOURCE_DICTIONARY_NAME = "General";

        /// <summary>
        /// Name of resource dictionary with ScrollBar overrides.
        /// </summary>
        private const string SCROLL_BAR_RESOURCE_DICTIONARY_NAME = "ScrollbarStyle";

        /// <summary>
        /// Name of resource dictionary with slider overrides.
        /// </summary>
        private const string SLIDER_RESOURCE_DICTIONARY_NAME = "SliderStyle";

        /// <summary>
        /// Name of resource dictionary with combo box overrides.
        /// </summary>
        private const string COMBOBOX_RESOURCE_DICTIONARY_NAME = "ComboBoxStyle";

        /// <summary>
        /// Name of resource dictionary with check box overrides.
        /// </summary>
        private const string CHECKBOX_RESOURCE_DICTIONARY_NAME = "CheckBoxStyle";

        /// <summary>
        /// XAML file extension.
        /// </summary>
        private const string XAML_FILE_EXTENSION = ".xaml";

        /// <summary>
        /// Compiled XAML binary extension.
        /// </summary>
        private const string COMPILED_XAML_FILE_EXTENSION = ".baml";

        /// <summary>
        /// Default string language ID, used when no language tag is specified.
        /// </summary>
        private const string DEFAULT_LANGUAGE_ID = "en-US";

        /// <summary>
        /// Index of language ID substring in localization dictionary source string.
        /// </summary>
        private const int LANGUAGE_ID_POSITION = 2;
#endregion

#region Private Fields
        /// <summary>
        /// Prism logging utility.
        /// </summary>
        private readonly ILoggerFacade _logger;

        /// <summary>
        /// Saved application settings with set of customization elements.
        /// </summary>
        private readonly CustomAppSettings _customAppSettings;

        /// <summary>
        /// Default language for the application.
        /// </summary>
        private readonly CultureInfo _defaultCulture;

        /// <summary>
        /// Default language for the application - customized by the user.
        /// </summary>
        private readonly CultureInfo _customDefaultCulture;

        /// <summary>
        /// Currently active OS language. Changes if OS UI language is changed.
        /// </summary>
        private CultureInfo _currentUiCulture;

        /// <summary>
        /// Dictionaries of customized resources and their linked culture.
        /// </summary>
        private Dictionary<string, ResourceDictionary> _customStrings;

        /// <summary>
        /// Dictionaries of default resources and their linked culture.
        /// </summary>
        private Dictionary<string, ResourceDictionary> _defaultStrings;

        /// <summary>
        /// Collection of customized icons.
        /// </summary>
        private Dictionary<IconType, BitmapSource> _customIcons;
#endregion

#region External Calls
        // GDI Interop - Required for converting SVG to BitmapSource.
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        private static extern bool DeleteObject(IntPtr hObject);
#endregion

#region Computed Properties
        /// <summary>
        /// Gets the ID of the default language.
        /// </summary>
        private string _defaultCultureId
        {
            get
            {
                // IDs are lower-cased because the string tables are keyed by lower-cased tags,
                // such as "en-us".
                return this._defaultCulture == null ? "" : this._defaultCulture.IetfLanguageTag.ToLower();
            }
        }

        /// <summary>
        /// Gets the ID of the custom default language.
        /// </summary>
        private string _customDefaultCultureId
        {
            get
            {
                return this._customDefaultCulture == null ? "" : this._customDefaultCulture.IetfLanguageTag.ToLower();
            }
        }

        /// <summary>
        /// Gets the ID of the currently active OS language.
        /// </summary>
        private string _currentUiCultureId
        {
            get
            {
                return this._currentUiCulture == null ? "" : this._currentUiCulture.IetfLanguageTag.ToLower();
            }
        }

#endregion

#region Constructor
        /// <summary>
        /// Initializes a new instance of <see cref="CustomResourceManager"/>
        /// class.
        /// </summary>
        /// <param name="logger">Prism logger.</param>
        public CustomResourceManager(ILoggerFacade logger)
        {
            // The logger is assigned first because later steps, including the JSON error handler,
            // write to it.
            this._logger = logger;
            // Settings are read before the cultures are set. The custom default culture below
            // depends on them, and AppLogo uses them later. A null result means no vendor
            // settings, and the custom default culture then stays null.
            this._customAppSettings = this.GetSavedSettings();
            this._defaultCulture = new CultureInfo(DEFAULT_LANGUAGE_ID);
            this._currentUiCulture = CultureInfo.InstalledUICulture;

            if (this._customAppSettings != null)
            {
                this._customDefaultCulture = new CultureInfo(this._customAppSettings.DefaultLanguage);
            }

            // This must run last, because LoadStrings looks up the culture IDs set above.
            this.InitializeResources();
        }
#endregion

#region Public Methods
        /// <summary>
        /// Reads base resources, loads localization files based on pre-set
        /// language and if present loads customization files.
        /// </summary>
        public void InitializeResources()
        {
            this.LoadStrings();
            this.LoadStyles();
        }

        /// <summary>
        /// Raised when there is an error with Json string during deserialization.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="errorArgs">Error arguments.</param>
        public void JsonErrorHandler(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs errorArgs)
        {
            // Marking the error handled lets deserialization go on past the faulty value, so one
            // bad entry in a vendor file does not discard the rest.
            this._logger.Log("Error parsing custom UI data: " + errorArgs.ErrorContext.Error.Message, Category.Warn, Priority.High);
            errorArgs.ErrorContext.Handled = true;
        }
#endregion

#region Private Methods
        /// <summary>
        /// Reads saved application settings from file.
        /// </summary>
        /// <returns>Obtained settings.</returns>
        private CustomAppSettings GetSavedSettings()
        {
            return SeltezaJsonSerializer.Deserialize<CustomAppSettings>(
                Path.Combine(CUSTOM_RESOURCES_PATH, APP_SETTINGS_FILE_NAME),
                new List<Type> { typeof(CustomAppSettings) }, null);
        }

        /// <summary>
        /// Event handler for OS preferences changed event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            if (e.Category == UserPreferenceCategory.Locale)
            {
                // This only refreshes the stored culture. String dictionaries that are already
                // merged are not reloaded, so the new language shows only if InitializeResources
                // is called again.
                this._currentUiCulture = CultureInfo.InstalledUICulture;
            }
        }

        /// <summary>
        /// Initializes custom element strings.
        /// </summary>
        private void LoadStrings()
        {
            // Both tables must be filled before anything is merged, since the merge below picks
            // entries from them by culture ID.
            this.LoadDefaultStrings();
            this.LoadCustomStrings();

            // Load a string if it's present in the default resource (don't check on UiCulture display different language). Fallback to en-US otherwise.
            if (this._defaultStrings != null)
            {
                if (this._defaultStrings.ContainsKey(this._defaultCultureId))
                {
                    System.Windows.Application.Current.Resources.MergedDictionaries.Add(this._defaultStrings[this._defaultCultureId]);
                }

                if (this._defaultStrings.ContainsKey(this._currentUiCultureId))
                {
                    System.Windows.Application.Current.Resources.MergedDictionaries.Add(this._defaultStrings[this._currentUiCultureId]);
                }
            }

            // Load the custom string and fallback to custom language default.
            if (this._customStrings != null)
            {
                if (this._customStrings.ContainsKey(this._customDefaultCultureId))
                {
                    System.Windows.Application.Current.Resources.MergedDictionaries.Add(this._customStrings[this._customDefaultCultureId]);
                }

                if (this._customStrings.ContainsKey(this._currentUiCultureId))
                {
                    System.Windows.Application.Current.Resources.MergedDictionaries.Add(this._customStrings[this._currentUiCultureId]);
                }
            }
        }

        /// <summary>
        /// Loads default resources.
        /// </summary>
        private void LoadDefaultStrings()
        {
            this._defaultStrings = new Dictionary<string, ResourceDictionary>();

            // The localized strings are compiled into the Infrastructure assembly.
            Assembly myAssembly = Assembly.Load(INFRASTRUCTURE_ASSEMBLY_NAME);
            using (ResourceReader reader = new ResourceReader(myAssembly.GetManifestResourceStream(myAssembly.GetName().Name + ".g.resources")))
            {
                foreach (DictionaryEntry dictionaryEntry in reader)
                {
                    // Resource keys are split on both '.' and '/'. For example,
                    // "i18n/strings.de-de.baml" gives ["i18n", "strings", "de-de", "baml"].
                    string[] fileParts = dictionaryEntry.Key.ToString().Split(new[] { '.', '/' });

                    // Assume folder exists with a culture with 'i18N'
                    if (fileParts.First().Equals(SELTEZA_LOCALIZATION_FOLDER, StringComparison.OrdinalIgnoreCase)
                        && new FileInfo(dictionaryEntry.Key.ToString()).Extension.Equals(COMPILED_XAML_FILE_EXTENSION))
                    {
                        // The part second from the end is taken as the culture. In the example
                        // above, Count 4 minus 2 gives index 2, which is "de-de". So file names
                        // must end in ".<culture>.baml" with no extra dots. It is lower-cased to
                        // match the lower-cased culture ID properties.
                        var languageId = fileParts[fileParts.Count() - LANGUAGE_ID_POSITION].ToLower();
                        var resourceDictionary = new ResourceDictionary
                        {
                            Source = new Uri(INFRASTRUCTURE_RESOURCE_PATH + dictionaryEntry.Key.ToString().Replace(COMPILED_XAML_FILE_EXTENSION, XAML_FILE_EXTENSION))
                        };

                        // Create the language entry if it is not present yet
                        if (!this._defaultStrings.ContainsKey(languageId))
                        {
                            this._defaultStrings.Add(languageId, new ResourceDictionary());
                        }

                        this._defaultStrings[languageId].MergedDictionaries.Add(resourceDictionary);
                    }
                }
            }
        }

        /// <summary>
        /// Load custom strings.
        /// </summary>
        private void LoadCustomStrings()
        {
            // The table is created before the folder check, so LoadStrings never sees it as null
            // even when no custom folder exists.
            this._customStrings = new Dictionary<string, ResourceDictionary>();

            // Custom string does not exist
            if (!Directory.Exists(CUSTOM_RESOURCES_PATH + LANGUAGE_STRING_FOLDER))
            {
                return;
            }

            // Store customs in our dictionary
            foreach (var file in Directory.GetFiles(CUSTOM_RESOURCES_PATH + LANGUAGE_STRING_FOLDER))
            {
                // The file name decides the culture. "Strings.de-DE.json" maps to "de-de",
                // matching the lower-cased culture IDs.
                var languageTag = this.ReadLanguageTagFromFileName(file);

                // Parse errors go to JsonErrorHandler, which marks them handled, so a bad entry is
                // logged and skipped rather than stopping startup.
                var stringValues = SeltezaJsonSerializer.Deserialize<Dictionary<string, string>>(file,
                    new List<Type> { typeof(Dictionary<string, string>) }, this.JsonErrorHandler);

                // An empty or unreadable file gives no strings and is passed over.
                if (stringValues == null)
                {
                    continue;
                }

                var resourceDictionary = new ResourceDictionary();

                foreach (var stringValue in stringValues)
                {
                    resourceDictionary.Add(stringValue.Key, stringValue.Value);
                }

                if (!this._customStrings.ContainsKey(languageTag))
                {
                    this._customStrings.Add(languageTag, new ResourceDictionary());
                }

                // Files for the same tag are merged under one per-culture dictionary. As with the
                // built-in strings, a later file overrides earlier ones for a duplicated key.
                this._customStrings[languageTag].MergedDictionaries.Add(resourceDictionary);
            }
        }

        /// <summary>
        /// Extracts language tag from string file name.
        /// </summary>
        /// <param name="FileName">Source file name.</param>
        /// <returns>Extracted language tag.</returns>
        private string ReadLanguageTagFromFileName(string FileName)
        {
            // Only the last dot-separated part of the name (without its extension) is used. A file
            // with no dot uses its whole base name as the tag.
            return Path.GetFileNameWithoutExtension(FileName).Split(new[] { '.' }).Last().ToLower();
        }

        /// <summary>
        /// Loads customized styles and replaces base style elements.
        /// If custom styles does not exist continues of base style.
        /// </summary>
        private void LoadStyles()
        {
            // The built-in styles are always loaded, even when no custom folder exists, so the UI
            // has its defaults.
            this.LoadResourceDictionaries();

            // User customizations not present
            if (!Directory.Exists(Path.Combine(CUSTOM_RESOURCES_PATH)))
            {
                return;
            }

            // Custom colors are applied after the built-in dictionaries are merged. That way they
            // land in the application's own resources, which take precedence over every merged
            // dictionary.
            this.LoadCustomColors();
            this.LoadCustomIcons();
        }

        /// <summary>
        /// Loads all resource dictionaries.
        /// </summary>
        private void LoadResourceDictionaries()
        {
            // Keep this order. Later dictionaries may refer to keys from earlier ones, such as
            // brushes built from colors. Each one added later also hides earlier duplicates.
            this.LoadStyleDictionaries(CONVERTERS_RESOURCE_DICTIONARY_NAME);
            this.LoadStyleDictionaries(COLORS_RESOURCE_DICTIONARY_NAME);
            this.LoadStyleDictionaries(BRUSHES_RESOURCE_DICTIONARY_NAME);
            this.LoadStyleDictionaries(ICONS_RESOURCE_DICTIONARY_NAME);
            this.LoadStyleDictionaries(GENERAL_RESOURCE_DICTIONARY_NAME);
            this.LoadStyleDictionaries(SCROLL_BAR_RESOURCE_DICTIONARY_NAME);
            this.LoadStyleDictionaries(SLIDER_RESOURCE_DICTIONARY_NAME);
            this.LoadStyleDictionaries(COMBOBOX_RESOURCE_DICTIONARY_NAME);
            this.LoadStyleDictionaries(CHECKBOX_RESOURCE_DICTIONARY_NAME);
        }

        /// <summary>
        /// Loads given subset of style dictionaries.
        /// </summary>
        /// <param name="Name">Name of a style subset (color, icon, lang, ...).</param>
        private void LoadStyleDictionaries(string Name)
        {
            var resourceDictionary = new ResourceDictionary
            {
                Source = new System.Uri(STYLE_RESOURCE_PATH + Name + XAML_FILE_EXTENSION)
            };

            System.Windows.Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
        }

        /// <summary>
        /// Load custom colors if the are present.
        /// They override default colors.
        /// </summary>
        private void LoadCustomColors()
        {
            var colors = this.ReadColors();

            if (colors != null)
            {
                foreach (var color in colors)
                {
                    // The indexer replaces an existing top-level key and Add inserts a new one.
                    // Keys that exist only in merged dictionaries are not "contained" here, so
                    // they get added at the top level and hide the merged value.
                    if (System.Windows.Application.Current.Resources.Contains(color.Key))
                    {
                        System.Windows.Application.Current.Resources[color.Key] = color.Value;
                    }
                    else
                    {
                        System.Windows.Application.Current.Resources.Add(color.Key, color.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Tries to read Colors.json file in NUC custom resources folder.
        /// </summary>
        /// <returns>Collection of colors.</returns>
        public Dictionary<string, System.Windows.Media.Color> ReadColors()
        {
            // A missing or unreadable Colors.json gives no colors, and LoadCustomColors then
            // leaves the defaults unchanged.
            return SeltezaJsonSerializer.Deserialize<Dictionary<string, System.Windows.Media.Color>>(
                Path.Combine(CUSTOM_RESOURCES_PATH, @"Colors.json"),
                new List<Type> { typeof(Dictionary<string, System.Windows.Media.Color>) }, this.JsonErrorHandler);
        }

        /// <summary>
        /// Determines custom logo type, gets the logo type, and API friendly
        /// logo representation (null if not available), and returns it as a
        /// key value pair.
        /// </summary>
        /// <returns>Custom logo type and API-friendly representation.</returns>
        public KeyValuePair<AppLogoType, BitmapSource> AppLogo()
        {
            BitmapSource logo = null;

            if (this._customAppSettings == null)
            {
                // With no vendor settings, the caller gets None and no bitmap.
                return new KeyValuePair<AppLogoType, BitmapSource>(AppLogoType.None, logo);
            }

            // Only Custom loads a bitmap. The other types return a null image, and the caller goes
            // by the type alone. Custom can also come back with a null image when no logo file is
            // found or it cannot be read.
            switch (this._customAppSettings.LogoType)
            {
                case AppLogoType.Default:
                    break;

                case AppLogoType.Nuc:
                    break;

                case AppLogoType.Custom:
                    logo = this.LoadCustomLogo();
                    break;

                case AppLogoType.None:
                    break;
            }

            return new KeyValuePair<AppLogoType, BitmapSource>(this._customAppSettings.LogoType, logo);
        }

        /// <summary>
        /// Gets custom icon if it's present, null otherwise.
        /// </summary>
        /// <param name="type">Icon's product type.</param>
        /// <returns>Custom icon for the given type or null.</returns>
        public BitmapSource GetCustomIcon(IconType type)
        {
            // The result is null when custom icons were never loaded, for example when the custom
            // folder is absent.
            return this._customIcons != null && this._customIcons.ContainsKey(type) ? this._customIcons[type] : null;
        }

        /// <summary>
        /// Loads all custom icons.
        /// </summary>
        private void LoadCustomIcons()
        {
            // The table is created before the folder check, so GetCustomIcon finds an empty table
            // rather than null when the Icons folder is missing.
            this._customIcons = new Dictionary<IconType, BitmapSource>();
            IEnumerable<IconType> iconTypes = Enum.GetValues(typeof(IconType)).Cast<IconType>();

            if (!Directory.Exists(Path.Combine(CUSTOM_RESOURCES_PATH, CUSTOM_ICON_DIRECTORY)))
            {
                return;
            }

            foreach (var file in Directory.GetFiles(Path.Combine(CUSTOM_RESOURCES_PATH, CUSTOM_ICON_DIRECTORY)))
            {
                var typeName = Path.GetFileNameWithoutExtension(file);
                // The file's base name must match an IconType member name exactly, including case;
                // any extension is accepted. A name that matches no member gives the enum's
                // default value.
                var iconType = iconTypes.FirstOrDefault(x => x.ToString().Equals(typeName));

                if (iconType != IconType.Error)
                {
                    // SVG icons are rasterized 60 px high. Bitmap files keep their own size.
                    var logo = this.LoadBitmap(file, CUSTOM_SVG_ICON_HEIGHT);

                    if (logo != null)
                    {
                        this._customIcons.Add(iconType, logo);
                    }
                }
            }
        }

        /// <summary>
        /// Loads a custom logo.
        /// </summary>
        /// <returns>Custom logo.</returns>
        private BitmapSource LoadCustomLogo()
        {
            if (!Directory.Exists(CUSTOM_RESOURCES_PATH))
            {
                return null;
            }

            // The first file whose base name is "AppLogo", in any case and with any extension, is
            // used. The order of GetFiles is not defined, so having several such files gives no
            // fixed choice.
            foreach (var file in Directory.GetFiles(CUSTOM_RESOURCES_PATH))
            {
                if (Path.GetFileNameWithoutExtension(file).Equals(APP_LOGO_FILENAME, StringComparison.OrdinalIgnoreCase))
                {
                    // SVG logos are rasterized 36 px high.
                    return this.LoadBitmap(file, CUSTOM_SVG_LOGO_HEIGHT);
                }
            }

            // No logo present
            return null;
        }

        /// <summary>
        /// Converts file located on the disk to a bitmap supported
        /// by XAML rendering pipeline.
        /// </summary>
        /// <param name="path">Path to the file.</param>
        /// <param name="height">Height of the SVG bitmap in pixels. Applicable to SVG images only.</param>
        /// <returns>Converted bitmap or null if unsuccessful.</returns>
        private BitmapSource LoadBitmap(string path, int? height = null)
        {
            Bitmap bitmap = null;

            if (Path.GetExtension(path).Equals(SVG_EXTENSION, StringComparison.OrdinalIgnoreCase))
            {
                var svgDocument = SvgDocument.Open(path);

                if (height.HasValue)
                {
                    // A width of 0 lets the Svg library derive the width from the document's
                    // aspect ratio at the given height.
                    bitmap = svgDocument.Draw(0, height.Value);
                }
                else
                {
                    bitmap = svgDocument.Draw();
                }
            }
            else
            {
                // Only the bitmap path catches load errors. A file that cannot be decoded is
                // logged and yields null, so a bad icon or logo is skipped rather than fatal.
                try
                {
                    bitmap = new Bitmap(path);
                }
                catch (Exception ex)
                {
                    this._logger.Log("Invalid logo format.", Category.Debug, Priority.High);
                    this._logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
                }
            }

            return bitmap == null ? null : this.CreateBitmapSource(bitmap);
        }

        /// <summary>
        /// Creates a BitmapSource from GDI Bitmap.
        /// </summary>
        /// <param name="bitmap">Bitmap to be converted.</param>
        /// <returns>Converted bitmap source or null if unsuccessful.</returns>
        private BitmapSource CreateBitmapSource(Bitmap bitmap)
        {
            // GetHbitmap creates a GDI handle that the garbage collector does not free. It must be
            // released with DeleteObject, so the release sits in finally and runs even if the
            // conversion throws.
            var hBitmap = bitmap.GetHbitmap();

            BitmapSource bitmapSource = null;

            try
            {
                // The conversion copies the pixels into the BitmapSource, so the HBITMAP can be
                // deleted right after.
                bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }

            return bitmapSource;
        }
#endregion
    }
}
