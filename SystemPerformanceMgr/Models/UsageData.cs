/*
 * Bindable sample of one device's usage and optional temperature, keyed by a SystemDataType that
 * cannot change after construction.
 */
using Infrastructure.Models;
using Prism.Mvvm;

namespace SystemPerformanceMgr.Models
{
    public class UsageData : BindableBase
    {
        public SystemDataType Type { get; private set; }

        private int? _temp;
        public int? Temp { get => _temp; set => SetProperty(ref _temp, value); }

        private int _usage;
        public int Usage { get => _usage; set => SetProperty(ref _usage, value); }

        public UsageData(SystemDataType type)
        {
            Type = type;
            // Backing fields are set directly, so construction raises no change notifications; the
            // temperature starts at 0, not null.
            _temp = 0;
            _usage = 0;
        }

        public UsageData(SystemDataType type, int? temp, int usage)
        {
            Type = type;
            _temp = temp;
            _usage = usage;
        }
    }
}
