// Minimal shims for the names the linked mouse files use that live in WPF-bound files of the
// program (the test runs on plain net10.0). They carry only the members the linked code calls.
using System.Collections.Generic;
using System.Reactive.Disposables;
using Galbetor.Database.Macro;
using Galbetor.Database.Macro.Interface;
using Galbetor.Service;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromRgb(byte r, byte g, byte b) => new Color { A = 255, R = r, G = g, B = b };
    }
}

namespace System.Windows.Controls
{
}

namespace Galbetor.UI
{
    /// <summary>
    /// Stands in for the message dialog; counts how often one was shown.
    /// </summary>
    public class LegionMessageWindow
    {
        public static int Shown;

        public LegionMessageWindow(CompositeDisposable disposables)
        {
        }

        public object Owner { get; set; }

        public TextHolder MessageText { get; } = new TextHolder();

        public bool? ShowDialog()
        {
            Shown++;
            return true;
        }

        public class TextHolder
        {
            public string Text { get; set; }
        }
    }
}

namespace Galbetor.UI.Macro
{
    /// <summary>
    /// Stands in for an empty macro library: a decoded sequence becomes an unnamed device macro, as
    /// MacroManager does for a sequence it does not hold.
    /// </summary>
    public class MacroManager
    {
        internal MacroModel FindByMacroActionSequence(List<IMacroAction> actions)
        {
            return new MacroModel { Name = "Legion.Macro.DeviceMacro", MacroActionSequence = actions };
        }
    }
}

namespace Galbetor.Tests.Mice
{
    /// <summary>
    /// The members of a mouse DeviceClient that Protocol.Profile reads.
    /// </summary>
    public abstract class MouseClientShim
    {
        public PrimitiveDevice Device { get; set; }
        public Galbetor.UI.Macro.MacroManager CurrentMacroManager { get; } = new Galbetor.UI.Macro.MacroManager();
        public CompositeDisposable Disposables { get; } = new CompositeDisposable();
    }
}

namespace Galbetor.Module.M300
{
    public class DeviceClient : Galbetor.Tests.Mice.MouseClientShim { }
}

namespace Galbetor.Module.M500
{
    public class DeviceClient : Galbetor.Tests.Mice.MouseClientShim { }
}

namespace Galbetor.Module.M600
{
    public class DeviceClient : Galbetor.Tests.Mice.MouseClientShim { }
}
