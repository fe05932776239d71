namespace Communication.Model
{
    /// <summary>
    /// State of one phone entry in the device list.
    /// </summary>
    public enum EmUserUIState
    {
        InConnectEstablish,
        Connected
    }
}
