using System.IO;
using Galbetor.Service;
using Galbetor.UI.Mouse;

namespace Galbetor.Module.M300.Protocol
{
    /// <summary>
    /// The M300 lighting block: the last 12 bytes of the 129-byte profile, one zone.
    /// </summary>
    public class Lighting : MouseLighting
    {
        public Lighting(PrimitiveDevice device, BinaryReader reader, ProfileRaw profile_raw)
            : base(device, reader, 12, 0)
        {
        }
    }
}
