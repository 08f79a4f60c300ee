/*
 * WCF service contract exposing two operations to add or remove a CpuIndicator setting.
 */
using System.ServiceModel;
using NucLedMgr.Models;

namespace NucLedMgr
{
    [ServiceContract]
    public interface ICpuService
    {
        [OperationContract]
        void AddSetting(CpuIndicator setting);

        [OperationContract]
        void RemoveSetting(CpuIndicator setting);
    }
}
