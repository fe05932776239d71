using Galbetor.UI.Macro.Hook;
using ReactiveUI;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Windows.Input;

namespace Galbetor.UI.Macro.Actions
{
    /// <summary>
    /// The steps of one macro while it is recorded or edited. It records through a Hook, as its
    /// IHookaware: every reported event after the first is preceded by an interval step, so steps
    /// alternate action, interval, action, as the device encoders expect.
    /// </summary>
    public class MacroListBoxViewModel : ReactiveObject, IHookaware
    {
        private Hook.Hook hook;
        private int insertIndex = -1;
        private ObservableCollection<MacroItemBaseViewModel> _MacroItems = new ObservableCollection<MacroItemBaseViewModel>();
        private bool _PreviewMode;

        /// <summary>
        /// Creates an empty list. Recording stops when the disposables are disposed.
        /// </summary>
        public MacroListBoxViewModel(CompositeDisposable disposables, int mode, object extra)
        {
            CommandDelete = ReactiveCommand.Create<int>(Delete);
            CommandInsertMacro = ReactiveCommand.Create<int>(Insert);
            CommandMoveUp = ReactiveCommand.Create<int>(id => Move(id, -1));
            CommandMoveDown = ReactiveCommand.Create<int>(id => Move(id, 1));
            disposables?.Add(Disposable.Create(StopRecord));
        }

        /// <summary>
        /// The steps; replacing the collection is notified.
        /// </summary>
        public ObservableCollection<MacroItemBaseViewModel> MacroItems
        {
            get => _MacroItems;
            set => this.RaiseAndSetIfChanged(ref _MacroItems, value);
        }

        /// <summary>
        /// Preview mode hides the editing controls of every step.
        /// </summary>
        public bool PreviewMode
        {
            get => _PreviewMode;
            set
            {
                this.RaiseAndSetIfChanged(ref _PreviewMode, value);
                foreach (var item in MacroItems)
                {
                    item.PreviewMode = value;
                }
            }
        }

        /// <summary>
        /// Whether mouse button events are recorded.
        /// </summary>
        public bool IsRecordMouse { get; set; }

        /// <summary>
        /// Whether wheel events are recorded.
        /// </summary>
        public bool IsRecordWheel { get; set; }

        /// <summary>
        /// Removes the step with this ItemId together with its interval.
        /// </summary>
        public ReactiveCommand<int, Unit> CommandDelete { get; }

        /// <summary>
        /// Starts recording new steps after the step with this ItemId; a second use stops it.
        /// </summary>
        public ReactiveCommand<int, Unit> CommandInsertMacro { get; }

        /// <summary>
        /// Swaps the step with the action step before it.
        /// </summary>
        public ReactiveCommand<int, Unit> CommandMoveUp { get; }

        /// <summary>
        /// Swaps the step with the action step after it.
        /// </summary>
        public ReactiveCommand<int, Unit> CommandMoveDown { get; }

        /// <summary>
        /// Installs the hooks; new steps are appended at the end.
        /// </summary>
        public void StartRecord(object param)
        {
            StopRecord();
            insertIndex = -1;
            hook = new Hook.Hook(this, IsRecordMouse, IsRecordWheel);
            hook.Start();
        }

        /// <summary>
        /// Lets mouse events through to the recording.
        /// </summary>
        public void RunMouseHook()
        {
            hook?.RunMouseHook();
        }

        /// <summary>
        /// Keeps mouse events out of the recording (e.g. while the pointer is on the dialog's
        /// buttons).
        /// </summary>
        public void PauseMouseHook()
        {
            hook?.PauseMouseHook();
        }

        /// <summary>
        /// Removes the hooks.
        /// </summary>
        public void StopRecord()
        {
            hook?.Stop();
            hook = null;
        }

        private int IndexOf(int itemId)
        {
            for (int i = 0; i < MacroItems.Count; i++)
            {
                if (MacroItems[i].ItemId == itemId)
                {
                    return i;
                }
            }
            return -1;
        }

        private void Delete(int itemId)
        {
            int index = IndexOf(itemId);
            if (index < 0)
            {
                return;
            }
            MacroItems.RemoveAt(index);
            // The interval that led to the step goes with it; the first step takes the one after.
            if (index > 0 && MacroItems[index - 1] is MacroIntervalItemViewModel)
            {
                MacroItems.RemoveAt(index - 1);
            }
            else if (index < MacroItems.Count && MacroItems[index] is MacroIntervalItemViewModel)
            {
                MacroItems.RemoveAt(index);
            }
        }

        private void Insert(int itemId)
        {
            if (hook != null)
            {
                StopRecord();
                return;
            }
            int index = IndexOf(itemId);
            if (index < 0)
            {
                return;
            }
            hook = new Hook.Hook(this, IsRecordMouse, IsRecordWheel);
            hook.Start();
            hook.RunMouseHook();
            insertIndex = index + 1;
        }

        private void Move(int itemId, int direction)
        {
            int index = IndexOf(itemId);
            if (index < 0)
            {
                return;
            }
            for (int other = index + direction; other >= 0 && other < MacroItems.Count; other += direction)
            {
                if (!(MacroItems[other] is MacroIntervalItemViewModel))
                {
                    var item = MacroItems[index];
                    MacroItems[index] = MacroItems[other];
                    MacroItems[other] = item;
                    return;
                }
            }
        }

        private void Add(int interval, MacroItemButtonBaseViewModel item)
        {
            item.PreviewMode = PreviewMode;
            item.CommandDelete = CommandDelete;
            item.CommandInsertMacro = CommandInsertMacro;
            item.CommandMoveUp = CommandMoveUp;
            item.CommandMoveDown = CommandMoveDown;
            if (insertIndex < 0 || insertIndex > MacroItems.Count)
            {
                if (MacroItems.Count > 0)
                {
                    MacroItems.Add(new MacroIntervalItemViewModel((uint)interval) { PreviewMode = PreviewMode });
                }
                MacroItems.Add(item);
            }
            else
            {
                // Inserted after an action step: the new interval comes first, then the action.
                MacroItems.Insert(insertIndex++, new MacroIntervalItemViewModel((uint)interval) { PreviewMode = PreviewMode });
                MacroItems.Insert(insertIndex++, item);
            }
        }

        private static byte[] ToScancode(HookKeyEventArgs k)
        {
            // LLKHF_EXTENDED marks the E0-prefixed keys of scan code set 1.
            return (k.Flags & 0x01) != 0 ? new byte[] { 0xE0, (byte)k.ScanCode } : new byte[] { (byte)k.ScanCode };
        }

        private static MouseButton ToButton(HookMouseEventArgs m)
        {
            switch (m.Message)
            {
                case Win32HookAPI.WM_RBUTTONDOWN:
                case Win32HookAPI.WM_RBUTTONUP:
                    return MouseButton.Right;
                case Win32HookAPI.WM_MBUTTONDOWN:
                case Win32HookAPI.WM_MBUTTONUP:
                    return MouseButton.Middle;
                case Win32HookAPI.WM_XBUTTONDOWN:
                case Win32HookAPI.WM_XBUTTONUP:
                    // The high word of mouseData tells XBUTTON1 (1) from XBUTTON2 (2).
                    return ((m.MouseData >> 16) & 0xFFFF) == 2 ? MouseButton.XButton2 : MouseButton.XButton1;
                default:
                    return MouseButton.Left;
            }
        }

        public void KeyDown(HookKeyEventArgs k)
        {
            Add(k.Interval, new MacroKeyItemViewModel(MacroKeyItemViewModel.KeyStatusEnum.Status_Press, ToScancode(k)));
        }

        public void KeyUp(HookKeyEventArgs k)
        {
            Add(k.Interval, new MacroKeyItemViewModel(MacroKeyItemViewModel.KeyStatusEnum.Status_Release, ToScancode(k)));
        }

        public void MouseButtonDown(HookMouseEventArgs m)
        {
            Add(m.Interval, new MacroMouseItemViewModel(MacroMouseItemViewModel.MouseStatusEnum.Status_Press, ToButton(m)));
        }

        public void MouseButtonUp(HookMouseEventArgs m)
        {
            Add(m.Interval, new MacroMouseItemViewModel(MacroMouseItemViewModel.MouseStatusEnum.Status_Release, ToButton(m)));
        }

        public void MouseRollerUp(HookMouseEventArgs m)
        {
            Add(m.Interval, new MacroMouseRollerItemViewModel(true));
        }

        public void MouseRollerDown(HookMouseEventArgs m)
        {
            Add(m.Interval, new MacroMouseRollerItemViewModel(false));
        }
    }
}
