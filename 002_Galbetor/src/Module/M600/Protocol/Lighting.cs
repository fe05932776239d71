using System.IO;
using Galbetor.Service;
using Galbetor.UI.Mouse;

namespace Galbetor.Module.M600.Protocol
{
    /// <summary>
    /// The M600 lighting block: the last 24 bytes of the 142-byte profile, two zones.
    /// </summary>
    public class Lighting : MouseLighting
    {
        public Lighting(PrimitiveDevice device, BinaryReader reader, ProfileRaw profile_raw)
            : base(device, reader, 24, 0)
        {
        }
    }
}
