using ReactiveUI;

namespace Galbetor.UI.Indicator
{
    /// <summary>
    /// The state of one round marker next to a mouse button or lighting zone.
    /// </summary>
    public class CircularIndicatorViewModel : ReactiveObject
    {
        private bool _IsHighlight;

        /// <summary>
        /// True while the pointer is over the button or zone the marker stands for.
        /// </summary>
        public bool IsHighlight
        {
            get => _IsHighlight;
            set => this.RaiseAndSetIfChanged(ref _IsHighlight, value);
        }
    }
}
