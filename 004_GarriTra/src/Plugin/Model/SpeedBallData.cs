using System.ComponentModel;

namespace GarriTra.Plugin.Model
{
    /// <summary>
    /// What the speed ball shows; updated while it is open.
    /// </summary>
    public class SpeedBallData : INotifyPropertyChanged
    {
        private string title;
        private string delay;
        private string drop;
        private string flowsum;
        private int progress;

        /// <summary>
        /// Raised when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Title text.
        /// </summary>
        public string Title { get => title; set => Set(ref title, value, nameof(Title)); }

        /// <summary>
        /// Delay.
        /// </summary>
        public string Delay { get => delay; set => Set(ref delay, value, nameof(Delay)); }

        /// <summary>
        /// Packet loss.
        /// </summary>
        public string Drop { get => drop; set => Set(ref drop, value, nameof(Drop)); }

        /// <summary>
        /// Traffic saved.
        /// </summary>
        public string Flowsum { get => flowsum; set => Set(ref flowsum, value, nameof(Flowsum)); }

        /// <summary>
        /// Progress 0-100.
        /// </summary>
        public int Progress { get => progress; set => Set(ref progress, value, nameof(Progress)); }

        private void Set<T>(ref T field, T value, string name)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
