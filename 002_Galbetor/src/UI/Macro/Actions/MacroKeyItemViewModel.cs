using Galbetor.Scancode;
using ReactiveUI;
using System.Reactive;

namespace Galbetor.UI.Macro.Actions
{
    public class MacroKeyItemViewModel : MacroItemButtonBaseViewModel
    {
        /// <summary>
        /// Status_Press takes the value 11 from its position after Status_Release.
        /// </summary>
        public enum KeyStatusEnum : int
        {
            Status_Release = 10,
            Status_Press
        };
        private KeyStatusEnum _KeyStatus;
        public KeyStatusEnum KeyStatus
        {
            get => _KeyStatus;
            set => this.RaiseAndSetIfChanged(ref _KeyStatus, value);
        }

        public byte[] Scancode
        {
            get;
        }

        private string _KeyName;
        public string KeyName
        {
            get => _KeyName;
            set => this.RaiseAndSetIfChanged(ref _KeyName, value);
        }

        protected string GetKeyName(byte[] scancode)
        {
            return KeyNameUtil.GetKeyNameByScancodePS2Set1(scancode);
        }

        /// <summary>
        /// KeyName is computed once here from the parameter; Scancode has no setter, so a different
        /// key needs a new item.
        /// </summary>
        public MacroKeyItemViewModel(KeyStatusEnum status, byte[] scancode_ps2set1, bool preview_mode = false) : base()
        {
            KeyName = GetKeyName(scancode_ps2set1);
            this.KeyStatus = status;
            this.Scancode = scancode_ps2set1;
            this.PreviewMode = preview_mode;
        }
    }
}
