/*
 * Receives hooked input events: key down and up, mouse button down and up, and roller up and down.
 */
using Splat;

namespace Galbetor.UI.Macro.Hook
{
    public interface IHookaware
    {
        //键盘事件
        void KeyDown(HookKeyEventArgs k);
        void KeyUp(HookKeyEventArgs k);

        void MouseButtonDown(HookMouseEventArgs m);
        void MouseButtonUp(HookMouseEventArgs m);
        void MouseRollerUp (HookMouseEventArgs m);
        void MouseRollerDown(HookMouseEventArgs m);
    }
}
