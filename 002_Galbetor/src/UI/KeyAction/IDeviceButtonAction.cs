using System.Linq;
namespace Galbetor.UI.KeyAction
{
    /// <summary>
    /// A device button with a default action and a current action that can differ from it.
    /// </summary>
    public interface IDeviceButtonAction
    {
        /// <summary>
        /// The action the button returns to. IsModified compares against it.
        /// </summary>
        Galbetor.UI.KeyAction.Interface.IBareButtonAction DefaultAction { get; }

        /// <summary>
        /// 当前按键指令
        /// </summary>
        Galbetor.UI.KeyAction.Interface.IBareButtonAction CurrentAction { get; set; }
        /// <summary>
        /// Unlike SetCurrentActionWithoutNotify, this change is visible to observers.
        /// </summary>
        void SetCurrentAction(Galbetor.UI.KeyAction.Interface.IBareButtonAction current);

        /// <summary>
        /// Change value without notifycation.
        /// </summary>
        void SetCurrentActionWithoutNotify(Galbetor.UI.KeyAction.Interface.IBareButtonAction current);

        /// <summary>
        /// Do action should be different from default value.
        /// </summary>
        /// <returns>is Modified</returns>
        bool IsModified();
    }

}
