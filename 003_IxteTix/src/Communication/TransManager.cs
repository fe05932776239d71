namespace Communication
{
    /// <summary>
    /// Connection flags of the phone link.
    /// </summary>
    public class TransManager
    {
        private static readonly TransManager instance = new TransManager();

        /// <summary>
        /// The single manager.
        /// </summary>
        public static TransManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// True after the phone disconnected, false once a phone asks to connect.
        /// </summary>
        public bool isDisConnect = true;

        /// <summary>
        /// Whether the phone is reconnected by itself.
        /// </summary>
        public bool isAutoConnect;
    }
}
