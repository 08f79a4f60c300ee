/*
 * Drives the main window. It builds the version label, opens and closes the settings pane, and
 * gates the app on EULA acceptance, which is kept in the packaged app's local settings. It also
 * picks which logo to show. The constructor creates the commands first, then reads the stored EULA
 * state, then asks the resource manager for the logo. Settings cannot open while the EULA is
 * showing, and declining the EULA shuts the app down.
 */
using Infrastructure;
using Infrastructure.Enums;
using Infrastructure.Interfaces;
using Infrastructure.Models;

using NucSoftwareStudio.Models;

using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Logging;
using Prism.Mvvm;

using System;
using System.Windows;
using System.Windows.Media.Imaging;

using Windows.ApplicationModel;
using Windows.Storage;

namespace NucSoftwareStudio.ViewModels
{
    public class MainWindowViewModel : BindableBase
    {
        readonly ILoggerFacade _logger;
        private const string EULA_KEY = "EULA";
        /// <summary>
        /// CheckEulaState compares the stored value with this string exactly, so any other stored
        /// value shows the EULA again.
        /// </summary>
        private const string EULA_ACCEPTED_VALUE = "Accepted";

        private DelegateCommand _showSettings;
        public DelegateCommand ShowSettings
        {
            get { return _showSettings; }
            set { SetProperty(ref _showSettings, value); }
        }

        private DelegateCommand _closeSettings;
        public DelegateCommand CloseSettings
        {
            get { return _closeSettings; }
            set { SetProperty(ref _closeSettings, value); }
        }

        private const string VERSION_KEY = "Version";
        public string Version
        {
            get { return _version; }
            set { SetProperty(ref _version, value); }
        }
        private string _version;

        public bool SettingsVisible
        {
            get { return _settingsVisible; }
            set { SetProperty(ref _settingsVisible, value); }
        }
        private bool _settingsVisible;

        /// <summary>
        /// These two are plain properties that raise no change notification. They are assigned only
        /// in the constructor.
        /// </summary>
        public bool ShowIntelLogo { get; private set; }
        public BitmapSource AppLogo { get; private set; }

        public bool ShowEula
        {
            get { return _showEula; }
            set { SetProperty(ref _showEula, value); }
        }
        private bool _showEula;

        public DelegateCommand CloseEula
        {
            get { return _closeEula; }
            set { SetProperty(ref _closeEula, value); }
        }
        private DelegateCommand _closeEula;

        public DelegateCommand AcceptEula
        {
            get { return _acceptEula; }
            set { SetProperty(ref _acceptEula, value); }
        }
        private DelegateCommand _acceptEula;

        public MainWindowViewModel(ILoggerFacade logger,
            ICustomResourceManager resourceManager)
        {
            _logger = logger;

            // If AppVersion returns an empty string, the label ends in a trailing space and shows
            // no number.
            Version = ResourceDictionaryConverter.GetString(VERSION_KEY) + " " + AppVersion();
            SettingsVisible = false;

            ShowSettings = new DelegateCommand(() =>
            {
                // Settings stay closed while the EULA is showing, so the EULA must be dealt with
                // first.
                if (!ShowEula)
                {
                    SettingsVisible = true;
                }
            });

            CloseSettings = new DelegateCommand(() =>
            {
                SettingsVisible = false;
            });

            CloseEula = new DelegateCommand(() =>
            {
                // Declining the EULA ends the whole application.
                Application.Current.Shutdown();
            });

            AcceptEula = new DelegateCommand(EulaAccepted);

            // True unless "Accepted" is already stored, so a first run, or a failed read, shows
            // the EULA.
            ShowEula = CheckEulaState();
            ApplicationConstants.CreateOptimizationsFolderWithMulticoreJIT();

            var logo = resourceManager.AppLogo();

            // Default shows the built-in logo. Custom shows the bitmap supplied by the resource
            // manager. Any other key hides the built-in logo and leaves AppLogo null.
            if(logo.Key == AppLogoType.Default)
            {
                ShowIntelLogo = true;
            }
            else
            {
                ShowIntelLogo = false;

                if (logo.Key == AppLogoType.Custom)
                {
                    AppLogo = logo.Value;
                }
            }
        }

        /// <summary>
        /// Get the App Version from the UWP infrastructure.
        /// </summary>
        private string AppVersion()
        {
            var appVer = "";
            PackageVersion version;
            try
            {
                version = Package.Current.Id.Version;
                appVer = $"{version.Major}.{version.Minor}.{version.Build}.{version.Revision}";
                return appVer;
            }
            catch { }

            return appVer;
        }

        /// <summary>
        /// Returns true when the EULA must be shown. A failure to read local settings is logged and
        /// counts as not accepted.
        /// </summary>
        private bool CheckEulaState()
        {
            object eulaValue = null;
            try
            {
                eulaValue = ApplicationData.Current.LocalSettings.Values[EULA_KEY];
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
            }

            if(eulaValue != null && ((string)eulaValue).Equals(EULA_ACCEPTED_VALUE))
            {
                return false;
            }

            return true;
        }

        private void EulaAccepted()
        {
            // The EULA is hidden before the value is saved, so this session goes on even if saving
            // fails. In that case the next launch asks again.
            ShowEula = false;

            try
            {
                ApplicationData.Current.LocalSettings.Values[EULA_KEY] = EULA_ACCEPTED_VALUE;
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
            }
        }
    }
}
