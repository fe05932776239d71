using ReactiveUI;
using System.Reactive;
using System.Windows;

namespace Galbetor.UI.Macro.Actions
{
    public class MacroItemBaseViewModel : ReactiveObject
    {
        private Visibility _ShowPreviewUIElement;
        public Visibility ShowPreviewUIElement
        {
            get => _ShowPreviewUIElement;
            set => this.RaiseAndSetIfChanged(ref _ShowPreviewUIElement, value);
        }

        private Visibility _ShowNonePreviewUIElement;
        public Visibility ShowNonePreviewUIElement
        {
            get => _ShowNonePreviewUIElement;
            set => this.RaiseAndSetIfChanged(ref _ShowNonePreviewUIElement, value);
        }

        private bool _PreviewMode;

        /// <summary>
        /// The setter always rewrites both visibilities, even when the value is unchanged, so
        /// exactly one of them is Visible. Until it is first set, both stay at the default Visible.
        /// </summary>
        public bool PreviewMode
        {
            get => _PreviewMode;
            set
            {
                this.RaiseAndSetIfChanged(ref _PreviewMode, value);
                if (_PreviewMode)
                {
                    ShowPreviewUIElement = Visibility.Visible;
                    ShowNonePreviewUIElement = Visibility.Collapsed;
                }
                else
                {
                    ShowPreviewUIElement = Visibility.Collapsed;
                    ShowNonePreviewUIElement = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Derived from GetHashCode rather than stored. Item views pass it as the parameter of the
        /// move, delete and insert commands.
        /// </summary>
        public int ItemId
        {
            get => this.GetHashCode();
        }
    }
}
