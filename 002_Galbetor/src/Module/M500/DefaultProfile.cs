using System.IO;

namespace Galbetor.Module.M500
{
    /// <summary>
    /// The 154-byte profile that new profiles start from. It parses with Protocol.Profile: default
    /// button per slot, 5 DPI steps (×50 DPI), 1000 Hz, three zones of static red lighting.
    /// </summary>
    public static class DefaultProfile
    {
        static readonly byte[] Data = Build();

        /// <summary>
        /// A fresh copy on every read, because callers keep and edit it.
        /// </summary>
        public static byte[] Raw => (byte[])Data.Clone();

        static byte[] Build()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(new byte[2]);   // reserved
            writer.Write(new byte[30]);  // name
            // Slots 0..9: left, right, middle, wheel up, wheel down, XButton2, XButton1, DPI up,
            // DPI down, profile button.
            foreach (var code in new byte[] { 0xb0, 0xb1, 0xb2, 0xb5, 0xb6, 0xb3, 0xb4, 0xc4, 0xc5, 0xca })
            {
                writer.Write(new byte[] { code, 0, 0, 0, 0 });
            }
            foreach (ushort step in new ushort[] { 8, 16, 32, 64, 96 })
            {
                writer.Write(step);
                writer.Write(step);
            }
            writer.Write((byte)0);        // report rate 1000 Hz
            writer.Write((byte)1);        // current DPI level
            writer.Write((byte)1);        // default DPI level
            writer.Write((byte)4);        // DPI level count - 1
            writer.Write(new byte[6]);    // lock XY
            writer.Write(new byte[5]);    // surface, acceleration, lightness, sleep
            writer.Write((byte)0);        // lighting header
            for (var zone = 0; zone < 3; zone++)
            {
                writer.Write(new byte[] { 0x01, 0xff, 0, 0, 0, 0, 0xff, 0, 0, 0, 0, 0 });
            }
            return stream.ToArray();
        }
    }
}
