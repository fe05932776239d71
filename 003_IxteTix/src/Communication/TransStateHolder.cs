using Communication.Model;

namespace Communication
{
    /// <summary>
    /// Holds the work state of the phone link.
    /// </summary>
    public class TransStateHolder
    {
        private static readonly TransStateHolder instance = new TransStateHolder();

        /// <summary>
        /// The single holder.
        /// </summary>
        public static TransStateHolder Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Current work state.
        /// </summary>
        public EmWorkState WorkState { get; set; } = EmWorkState.Idle;
    }
}
