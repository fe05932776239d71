using System;

namespace GarriTra.Model
{
    /// <summary>
    /// Arguments of a WM_COPYDATA message without a payload struct.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Arguments of a WM_COPYDATA message carrying the decoded payload struct.
    /// </summary>
    public class MessageEventArgs<T> : MessageEventArgs
    {
        /// <summary>
        /// The payload.
        /// </summary>
        public T Data { get; set; }
    }
}
