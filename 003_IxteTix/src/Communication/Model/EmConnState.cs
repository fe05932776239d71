namespace Communication.Model
{
    /// <summary>
    /// Connection state of a phone connection task.
    /// </summary>
    public enum EmConnState
    {
        Disconnected,
        Connecting,
        Connected
    }
}
