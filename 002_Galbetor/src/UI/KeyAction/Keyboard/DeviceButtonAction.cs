using Galbetor.UI.KeyAction.Interface;
using ReactiveUI;

namespace Galbetor.UI.KeyAction.Keyboard
{
    /// <summary>
    /// A button of the device at a device offset, with its default action and the action it
    /// currently holds.
    /// </summary>
    public class DeviceButtonAction : ReactiveObject, IDeviceButtonAction
    {
        private IBareButtonAction _CurrentAction;

        /// <summary>
        /// Creates a button with its current and default action.
        /// </summary>
        public DeviceButtonAction(int deviceOffset, IBareButtonAction current, IBareButtonAction defaultAction)
        {
            _CurrentAction = current;
            DefaultAction = defaultAction;
        }

        /// <summary>
        /// The action the button returns to.
        /// </summary>
        public IBareButtonAction DefaultAction { get; }

        /// <summary>
        /// The action the button holds; a change is notified.
        /// </summary>
        public IBareButtonAction CurrentAction
        {
            get => _CurrentAction;
            set => this.RaiseAndSetIfChanged(ref _CurrentAction, value);
        }

        /// <summary>
        /// Sets the current action and notifies observers.
        /// </summary>
        public void SetCurrentAction(IBareButtonAction current)
        {
            CurrentAction = current;
        }

        /// <summary>
        /// Sets the current action without notifying observers.
        /// </summary>
        public void SetCurrentActionWithoutNotify(IBareButtonAction current)
        {
            _CurrentAction = current;
        }

        /// <summary>
        /// True when the current action differs from the default one.
        /// </summary>
        public bool IsModified()
        {
            if (CurrentAction == null || DefaultAction == null)
            {
                return !ReferenceEquals(CurrentAction, DefaultAction);
            }
            return !CurrentAction.Equals(DefaultAction);
        }
    }
}
