using System.IO;
using Galbetor.Service;
using Galbetor.UI.Mouse;

namespace Galbetor.Module.M500.Protocol
{
    /// <summary>
    /// The M500 lighting block: the last 37 bytes of the 154-byte profile, one leading byte kept
    /// as read, then three zones.
    /// </summary>
    public class Lighting : MouseLighting
    {
        public Lighting(PrimitiveDevice device, BinaryReader reader, ProfileRaw profile_raw)
            : base(device, reader, 37, 1)
        {
        }
    }
}
