namespace Communication.Model
{
    /// <summary>
    /// Work state of the phone link.
    /// </summary>
    public enum EmWorkState
    {
        Idle
    }
}
