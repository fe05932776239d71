/*
 * Declares LightingEffect with only an empty parameterless constructor; it holds no state and has
 * no behaviour.
 */
using Galbetor.Module.K500.Protocol.Layout;
using Galbetor.UI.KeyAction;
using Galbetor.UI.KeyLayout;
using Newtonsoft.Json;
using NLog;
using ReactiveUI;
using System.Reactive;
using System.Reactive.Linq;

namespace Galbetor.Module.K500.Protocol
{
    public class LightingEffect
    {
        public LightingEffect()
        {
        }
    }
}
