/*
 * View model for one monitored device: it holds a usage gauge, an optional fan reading and
 * key/value detail collections for a single SystemDataType. The gauge is created lazily from the
 * first usage update of the matching type. After that, this object unsubscribes and the gauge
 * handles later updates itself. Fan updates are filtered by a fan type chosen from the device
 * type.
 */
using Infrastructure.Models;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;

namespace SystemPerformanceMgr.Models
{
    public class SystemMonitorData : BindableBase
    {
        private readonly FanType _fanType;
        private UsageGaugeData _gauge;
        private readonly PubSubEvent<UsageData> _usageChangeEvent;
        private readonly SubscriptionToken _subscriptionToken;

        public SystemDataType Type { get; private set; }

        public UsageGaugeData Gauge { get => _gauge; set => SetProperty(ref _gauge, value); }
        public ObservableCollection<OrderedKeyValuePair> Data { get; set; }
        public ObservableCollection<OrderedKeyValuePair> SummaryData { get; set; }

        private FanData _fan;
        public FanData Fan { get => _fan; set => SetProperty(ref _fan, value); }


        public SystemMonitorData(SystemDataType type, PubSubEvent<UsageData> usageChangeEvent, PubSubEvent<FanData> fanEvent = null, ObservableCollection<OrderedKeyValuePair> data = null)
        {
            Type = type;
            Gauge = null;
            _usageChangeEvent = usageChangeEvent;
            // The token is kept so that UpdateUsage can remove this handler once the gauge exists.
            _subscriptionToken = usageChangeEvent.Subscribe(UpdateUsage);

            if (fanEvent == null) {
                Fan = null;
            }
            else {
                // Types other than Cpu and dGpu leave _fanType at its default value, so they
                // match fan updates of that type.
                switch (type) {
                    case SystemDataType.Cpu:
                        _fanType = FanType.CPUFan;
                        break;
                    case SystemDataType.dGpu:
                        _fanType = FanType.dGPUFan;
                        break;
                    default:
                        break;
                }
                // Starts at 0 rpm; FanChange later changes this same instance instead of replacing
                // it, so the Fan property raises no change notification for rpm updates.
                Fan = new FanData(_fanType, 0);
                fanEvent.Subscribe(FanChange);
            }


            // A caller-supplied collection is used as given; otherwise an empty one is created.
            Data = data ?? new ObservableCollection<OrderedKeyValuePair>();
            SummaryData = new ObservableCollection<OrderedKeyValuePair>();
        }

        private void UpdateUsage(UsageData data)
        {
            if (data.Type == Type) {
                // The gauge subscribes to the same event in its own constructor, so once this
                // handler unsubscribes, later updates of this type reach the gauge directly; the
                // first reading is applied here by hand.
                Gauge = new UsageGaugeData(Type, _usageChangeEvent);
                _usageChangeEvent.Unsubscribe(_subscriptionToken);
                Gauge.RenderArc(data.Usage);
                Gauge.Temp = data.Temp;
            }
        }

        private void FanChange(FanData data)
        {
            if (data.Type == _fanType) {
                Fan.Rpm = data.Rpm;
            }
        }
    }
}
