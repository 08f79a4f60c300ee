using Prism.Commands;
using Prism.Logging;
using Infrastructure.Interfaces;
using Infrastructure.ViewModels;
using Infrastructure.Enums;
using System.Diagnostics;

namespace NucLedMgr.ViewModels
{
    /// <summary>
    /// Card view model for the light bar; the initial state is read once in the constructor and
    /// every later toggle is pushed straight to the service client.
    /// </summary>
    public class AlexaLightbarViewModel : BaseSummaryViewModel
    {
        const IconType CARD_ICON_TYPE = IconType.LightBar;

        private readonly ILoggerFacade _logger;
        private readonly AlexaServiceClient _client;

        private bool _on;
        public bool On
        {
            get { return _on; }
            // The setter always calls the service, even when the value is unchanged, and a failed
            // call sets Error.
            set
            {
                SetProperty(ref _on, value, "On");
                UpdateAlexa(_on);
            }
        }

        private bool _error;
        public bool Error
        {
            get { return _error; }
            set { SetProperty(ref _error, value, "Error"); }
        }

        private bool _downloadNeeded;
        public bool DownloadNeeded
        {
            get { return _downloadNeeded; }
            set { SetProperty(ref _downloadNeeded, value, "DownloadNeeded"); }
        }

        private DelegateCommand _openMicrosoftLink;
        public DelegateCommand OpenMicrosoftLink
        {
            get { return _openMicrosoftLink; }
            set { SetProperty(ref _openMicrosoftLink, value, "OpenMicrosoftLink"); }
        }

        private bool _firstTimeInstall;
        public bool FirstTimeInstall
        {
            get { return _firstTimeInstall; }
            set { SetProperty(ref _firstTimeInstall, value, "FirstTimeInstall"); }
        }

        public AlexaLightbarViewModel(ILoggerFacade logger, ICustomResourceManager resourceManager)
            : base(resourceManager, CARD_ICON_TYPE)
        {
            _logger = logger;

            // Fields are written directly here so the On setter does not call the service during
            // construction.
            _on = false;
            _error = false;

            bool? getResponse = null;

            _openMicrosoftLink = new DelegateCommand(OpenLink);

            // Create the service client
            _client = new AlexaServiceClient(_logger);

            // Check to see if installers are needed
            if (AlexaServiceClient.DownloadNeeded())
            {
                // The download-needed flag keeps On false when it is recomputed at the end of the
                // constructor.
                _on = false;
                _downloadNeeded = true;
            }

            // Verify if SDK is installed
            if (!AlexaServiceClient.VerifyRegistryKey())
            {
                _on = false;
                _error = true;
            }

            // Check if there is an existing local setting - if not, create it
            if (AlexaServiceClient.SettingSaved() == false)
            {
                // When nothing is saved yet, the stored default becomes the initial response; a
                // null result is treated as an error below.
                getResponse = AlexaServiceClient.SaveDefaultState();
            }
            else
            {
                getResponse = _client.GetLightbarSetting();
            }

            // Verify response
            if (!getResponse.HasValue)
            {
                _error = true;
            }

            // Set the locally based on srvice response
            // Will auto disable if error is on or the app must be downloaded
            _on = !_error && !_downloadNeeded && (bool)getResponse;
        }

        private void OpenLink()
        {
            Process.Start(AlexaServiceClient.MICROSOFT_LINK);
        }

        private void UpdateAlexa(bool Enable)
        {
            // The backing field is passed rather than the parameter; both hold the same value when
            // this is called from the On setter.
            Error = !_client.EnableAlexa(_on);
        }
    }
}
