/*
 * Switches an Alexa feature on or off and reads its lightbar setting through a named-pipe WCF
 * service, and falls back to a JSON settings file when the pipe endpoint cannot be found. One
 * channel factory and one proxy are kept per instance; EnableAlexa and GetLightbarSetting create
 * them on first use. Fault handlers abort and rebuild them, and CloseConnection closes both and
 * clears them so the next call starts fresh. The static helpers check for a registry key, look for
 * an installed package folder, and write or test the settings file without needing an instance.
 */
using Infrastructure.Interfaces;
using Infrastructure.Models;
using Microsoft.Win32;
using Prism.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace NucLedMgr
{
    public class AlexaServiceClient
    {
        /// <summary>
        /// Opened under HKEY_LOCAL_MACHINE by VerifyRegistryKey; the path names the WOW6432Node
        /// branch directly.
        /// </summary>
        public const string ALEXA_REGISTRY_KEY = @"SOFTWARE\WOW6432Node\Amazon\Alexa";
        public const string MICROSOFT_LINK = @"https://www.microsoft.com/en-us/p/alexa/9n12z3cctcnz?cid=intellightring";
        /// <summary>
        /// Matched as a substring of each full folder path under the Packages folder, so any path
        /// containing it counts as a match.
        /// </summary>
        const string ALEXA_FOLDER_NAME = "57540AMZNMobileLLC.AmazonAlexa_";

        private readonly ILoggerFacade _logger;
        /// <summary>
        /// The state SaveDefaultState writes, which ReadSettingFromFile also writes whenever no
        /// settings file exists.
        /// </summary>
        private const bool DEFAULT = true;
        private readonly EndpointAddress _endpoint;
        /// <summary>
        /// Created once by CreateProxy and reused; FactoryFaulted and CloseConnection set it back
        /// to null so it gets rebuilt.
        /// </summary>
        private ChannelFactory<ISeltezaService> _factory;
        private ISeltezaService _proxy;

        /// <summary>
        /// True only when the key can be opened; the value inside it is not read.
        /// </summary>
        public static bool VerifyRegistryKey()
        {
            if (Registry.LocalMachine.OpenSubKey(ALEXA_REGISTRY_KEY) != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true when no directory under LocalApplicationData\Packages contains
        /// ALEXA_FOLDER_NAME. Exceptions from GetDirectories, such as a missing Packages folder,
        /// reach the caller.
        /// </summary>
        public static bool DownloadNeeded()
        {
            string sPackageFamilySubpath = @"Packages";
            string sPackageFamilyPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), sPackageFamilySubpath);
            string[] paths = Directory.GetDirectories(sPackageFamilyPath);
            List<string> watchPaths = new List<string>();
            foreach (string path in paths)
            {
                if (path.Contains(ALEXA_FOLDER_NAME))
                {
                    watchPaths.Add(path);
                }
            }

            if (watchPaths.Count() <= 0)
            {
                return true;
            }

            return false;
        }

        public AlexaServiceClient(ILoggerFacade logger)
        {
            // Both the factory and every channel use this pipe address, so it must match the
            // address the service listens on.
            _endpoint = new EndpointAddress("net.pipe://localhost/SeltezaAlexaStateHandler/service/SeltezaAlexaService");

            _logger = logger;
        }

        /// <summary>
        /// Writes Enabled = true. It passes no logger, so a failed write only shows as a false
        /// result.
        /// </summary>
        public static bool SaveDefaultState()
        {
            return SaveSettingToFile(DEFAULT, null);
        }

        /// <summary>
        /// Returns true when the service call succeeds. If CreateProxy could not make a channel,
        /// _proxy stays null, and the call falls into the general catch and returns false.
        /// </summary>
        public bool EnableAlexa(bool Enable)
        {
            if (_proxy == null)
                CreateProxy();

            try
            {
                _proxy.EnableAlexa(Enable);
            }
            catch (EndpointNotFoundException ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
                // Only an unreachable endpoint falls back to the file. The requested state is
                // stored there, and the result is whether that write succeeded. No logger is
                // passed, so write errors go unlogged.
                return SaveSettingToFile(Enable);
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the service's value. If the endpoint is missing, it returns the file's value;
        /// after any other failure it returns null.
        /// </summary>
        public bool? GetLightbarSetting()
        {
            if (_proxy == null)
                CreateProxy();

            try
            {
                return _proxy.GetLightbarSetting();
            }
            catch(EndpointNotFoundException ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
                return ReadSettingFromFile();
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
            }

            return null;
        }

        public static bool SettingSaved()
        {
            if (File.Exists(ApplicationConstants.GetAlexaSettingsPath_Internal()))
                return true;

            return false;
        }

        /// <summary>
        /// Has three outcomes. If the file exists and parses, it returns Enabled. If there is no
        /// file, it writes the default and returns that write's success, which is true (equal to
        /// DEFAULT) unless the write failed. A parse error or a null result is logged and gives
        /// null.
        /// </summary>
        private bool? ReadSettingFromFile()
        {
            if (File.Exists(ApplicationConstants.GetAlexaSettingsPath_Internal()))
            {
                try
                {
                    AlexaSettings settings = Newtonsoft.Json.JsonConvert.DeserializeObject<AlexaSettings>(File.ReadAllText(ApplicationConstants.GetAlexaSettingsPath_Internal()));
                    if (settings != null)
                        return settings.Enabled;
                }
                catch (Exception ex)
                {
                    _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
                }
            }
            else
            {
                return SaveDefaultState();
            }

            return null;
        }

        /// <summary>
        /// Overwrites the whole file with one serialized AlexaSettings. Exceptions are swallowed
        /// and give false; they are logged only when a logger is passed.
        /// </summary>
        private static bool SaveSettingToFile(bool Enable, ILoggerFacade logger = null)
        {
            try
            {
                File.WriteAllText(ApplicationConstants.GetAlexaSettingsPath_Internal(), Newtonsoft.Json.JsonConvert.SerializeObject(new AlexaSettings() { Enabled = Enable }));
                return true;
            }
            catch(Exception ex)
            {
                if (logger != null)
                    logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
            }
            return false;
        }

        /// <summary>
        /// The factory is built only when it is null, but a new channel is made on every call, with
        /// its own Faulted handler. If CreateChannel throws, _proxy keeps whatever it held before.
        /// </summary>
        private void CreateProxy()
        {
            if (_factory == null)
            {
                _factory = new ChannelFactory<ISeltezaService>(new NetNamedPipeBinding(), _endpoint);
                _factory.Faulted += FactoryFaulted;
            }
            try
            {
                _proxy = _factory.CreateChannel(_endpoint);
                ((ICommunicationObject)_proxy).Faulted += ProxyFaulted;
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
            }
        }

        /// <summary>
        /// Close is tried first, and Abort is used when Close throws. Both fields are cleared
        /// afterwards, so the next call rebuilds the factory and channel.
        /// </summary>
        public void CloseConnection()
        {
            if (_proxy != null)
            {
                try
                {
                    ((IClientChannel)_proxy).Close();
                }
                catch (Exception ex)
                {
                    _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
                    if (_proxy != null)
                        ((IClientChannel)_proxy).Abort();
                }
            }

            if (_factory != null)
            {
                try
                {
                    _factory.Close();
                }
                catch (Exception ex)
                {
                    _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
                    if (_factory != null)
                        _factory.Abort();
                }
            }
            _proxy = null;
            _factory = null;
        }

        /// <summary>
        /// Aborts the faulted channel and makes a replacement from the same factory.
        /// </summary>
        private void ProxyFaulted(object sender, EventArgs e)
        {
            try
            {
                ((IClientChannel)_proxy).Abort();
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
            }

            CreateProxy();
        }

        /// <summary>
        /// Like CpuServiceClient, this aborts and clears the faulted factory, so CreateProxy makes a
        /// new one.
        /// </summary>
        private void FactoryFaulted(object sender, EventArgs e)
        {
            // The channel belongs to the faulted factory, so it is aborted before the factory.
            try
            {
                ((IClientChannel)_proxy).Abort();
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
            }

            try
            {
                _factory.Abort();
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
            }
            _factory = null;

            CreateProxy();
        }
    }
}
