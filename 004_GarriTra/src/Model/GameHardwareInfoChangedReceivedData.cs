using GarriTra.LOE.Model;

namespace GarriTra.Model
{
    /// <summary>
    /// 实时硬件数据: the stream StartEvritraOneData starts, in the shape sent on to the EvritraOne device.
    /// </summary>
    public class GameHardwareInfoChangedReceivedData : HardwareDataSendExtraData
    {
    }
}
