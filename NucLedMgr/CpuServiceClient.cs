/*
 * Client side of the CPU LED service over a named pipe. The constructor builds the channel at
 * once. AddLed and RemoveLed forward a CpuIndicator, log any failure and return nothing, so
 * callers cannot tell whether a call reached the service. Faults on the channel or the factory are
 * handled by aborting and rebuilding: ProxyFaulted makes a new channel from the existing factory,
 * and FactoryFaulted discards the factory first. CloseConnection closes both and clears them, and
 * the next AddLed or RemoveLed creates them again.
 */
using Infrastructure.Interfaces;
using Infrastructure.Models;
using Prism.Events;
using Prism.Logging;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace NucLedMgr
{
    public class CpuServiceClient
    {
        private readonly ILoggerFacade _logger;
        /// <summary>
        /// Declared as the interface type but always assigned a ChannelFactory, which supplies the
        /// Faulted event used by CreateProxy.
        /// </summary>
        private IChannelFactory<ICpuService> _factory;
        private readonly EndpointAddress _endpoint;
        private ICpuService _proxy;

        public CpuServiceClient(ILoggerFacade logger)
        {
            // Must match the address where the CpuService host listens.
            _endpoint = new EndpointAddress("net.pipe://localhost/CpuService/SeltezaCpuService");

            _logger = logger;
            // If this first attempt fails, it is only logged; _proxy stays null and AddLed or
            // RemoveLed tries again.
            CreateProxy();
        }

        /// <summary>
        /// Both catch blocks only log, so an unreachable service and any other error behave the
        /// same way. A null _proxy after a failed CreateProxy also ends up in the general catch.
        /// </summary>
        public void AddLed(Models.CpuIndicator setting)
        {
            if (_proxy == null)
                CreateProxy();

            try
            {
                _proxy.AddSetting(setting);
            }
            catch (EndpointNotFoundException ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
            }
        }

        /// <summary>
        /// Behaves like AddLed: the service drops the entry with the same LedType, and failures are
        /// only logged.
        /// </summary>
        public void RemoveLed(Models.CpuIndicator setting)
        {
            if (_proxy == null)
                CreateProxy();

            try
            {
                _proxy.RemoveSetting(setting);
            }
            catch (EndpointNotFoundException ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
            }
        }

        /// <summary>
        /// The factory is made when there is none and then reused; a channel fault makes only the
        /// channel again.
        /// </summary>
        private void CreateProxy()
        {
            if (_factory == null)
            {
                _factory = new ChannelFactory<ICpuService>(new NetNamedPipeBinding(), _endpoint);
                _factory.Faulted += FactoryFaulted;
            }
            try
            {
                // If CreateChannel throws, _proxy keeps its earlier value.
                _proxy = _factory.CreateChannel(_endpoint);
                ((ICommunicationObject)_proxy).Faulted += ProxyFaulted;
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
            }
        }

        /// <summary>
        /// Close is tried first, and Abort is used when Close throws. Clearing both fields makes
        /// the next call rebuild from scratch.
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
        /// Aborts the faulted channel and makes a new one from the same factory.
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
        /// A faulted factory cannot be used again, so it is aborted and cleared, and CreateProxy
        /// makes a new one.
        /// </summary>
        private void FactoryFaulted(object sender, EventArgs e)
        {
            // The channel belongs to the faulted factory, so it is aborted first.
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
