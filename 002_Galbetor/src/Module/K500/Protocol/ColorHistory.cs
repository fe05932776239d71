using Galbetor.Database;
using System.Windows.Media;

namespace Galbetor.Module.K500.Protocol
{
    /// <summary>
    /// The colours last chosen for one lighting effect (one record per UI effect index), kept in
    /// legion_user_K500_color.db, collection ColorHistory.
    /// </summary>
    public class ColorHistory : BaseModel
    {
        public int Effect { get; set; }
        public int Channel { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public byte RAlt { get; set; }
        public byte GAlt { get; set; }
        public byte BAlt { get; set; }

        /// <summary>
        /// The primary colour, opaque.
        /// </summary>
        public Color CreateColor()
        {
            return new Color { A = 0xFF, R = R, G = G, B = B };
        }

        /// <summary>
        /// The auxiliary colour, opaque.
        /// </summary>
        public Color CreateAltColor()
        {
            return new Color { A = 0xFF, R = RAlt, G = GAlt, B = BAlt };
        }
    }
}
