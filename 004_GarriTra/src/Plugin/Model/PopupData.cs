using System.ComponentModel;

namespace GarriTra.Plugin.Model
{
    /// <summary>
    /// What a popup balloon shows.
    /// </summary>
    public class PopupData : INotifyPropertyChanged
    {
        private string content;
        private string title;
        private PopupStyleType styleId;
        private string pluginName;
        private string action;
        private string buttonText;
        private string strategyTitle;
        private string coverImage;
        private object gameBackground;
        private object scoreBackground;
        private string percentage;

        /// <summary>
        /// Raised when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Body text.
        /// </summary>
        public string Content { get => content; set => Set(ref content, value, nameof(Content)); }

        /// <summary>
        /// Title.
        /// </summary>
        public string Title { get => title; set => Set(ref title, value, nameof(Title)); }

        /// <summary>
        /// Style of the plugin popup.
        /// </summary>
        public PopupStyleType StyleId { get => styleId; set => Set(ref styleId, value, nameof(StyleId)); }

        /// <summary>
        /// Plugin that asked for the popup (its buttons call back into it).
        /// </summary>
        public string PluginName { get => pluginName; set => Set(ref pluginName, value, nameof(PluginName)); }

        /// <summary>
        /// Plugin method the OK button calls.
        /// </summary>
        public string Action { get => action; set => Set(ref action, value, nameof(Action)); }

        /// <summary>
        /// Text of the OK button.
        /// </summary>
        public string ButtonText { get => buttonText; set => Set(ref buttonText, value, nameof(ButtonText)); }

        /// <summary>
        /// Name of the push strategy (reported).
        /// </summary>
        public string StrategyTitle { get => strategyTitle; set => Set(ref strategyTitle, value, nameof(StrategyTitle)); }

        /// <summary>
        /// Address of the cover image, or null.
        /// </summary>
        public string CoverImage { get => coverImage; set => Set(ref coverImage, value, nameof(CoverImage)); }

        /// <summary>
        /// Background image of the game-end balloon.
        /// </summary>
        public object GameBackground { get => gameBackground; set => Set(ref gameBackground, value, nameof(GameBackground)); }

        /// <summary>
        /// Score badge of the game-end balloon.
        /// </summary>
        public object ScoreBackground { get => scoreBackground; set => Set(ref scoreBackground, value, nameof(ScoreBackground)); }

        /// <summary>
        /// Score percentage text.
        /// </summary>
        public string Percentage { get => percentage; set => Set(ref percentage, value, nameof(Percentage)); }

        private void Set<T>(ref T field, T value, string name)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
