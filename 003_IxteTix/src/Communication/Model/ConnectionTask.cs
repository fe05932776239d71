namespace Communication.Model
{
    /// <summary>
    /// One phone's request to connect, and the state of that connection.
    /// </summary>
    public class ConnectionTask
    {
        /// <summary>
        /// Name of the phone that asked.
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// State of the connection.
        /// </summary>
        public EmConnState ConnectState { get; set; }

        public override string ToString()
        {
            return $"{DeviceName} ({ConnectState})";
        }
    }
}
