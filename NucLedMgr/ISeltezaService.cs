using System.ServiceModel;

namespace NucLedMgr
{
    /// <summary>
    /// WCF contract for general service settings; two of the operations are marked in the source as
    /// examples.
    /// </summary>
    [ServiceContract]
    public interface ISeltezaService
    {
        [OperationContract]
        void EnableAlexa(bool enable);

        // Added as an Example
        [OperationContract]
        bool GetLightbarSetting();

        // Added as an Example
        [OperationContract]
        void TuneEffect(byte Speed, byte Brightness, byte Direction);
    }
}
