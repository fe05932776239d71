using System.IO;
using Galbetor.Module.M600.Protocol;

namespace Galbetor.Module.M600
{
    /// <summary>
    /// The 142-byte profile that new profiles start from, and that is stored when the database
    /// has no active profile. It parses with Protocol.Profile: default button per slot, 4 DPI
    /// steps (DPITable indexes), 1000 Hz, two zones of static red lighting.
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
            // Slots 0..10: left, right, middle, wheel up, wheel down, XButton2, XButton1, disable
            // (offset 7), disable (offset 8), DPI switch, stealth.
            foreach (var code in new byte[] { 0xb0, 0xb1, 0xb2, 0xb5, 0xb6, 0xb3, 0xb4, 0x00, 0x01, 0xc1, 0xd0 })
            {
                writer.Write(new byte[] { code, 0, 0, 0, 0 });
            }
            foreach (var dpi in new[] { 800, 1600, 3200, 6400 })
            {
                writer.Write(DPITable.DPI2Index[dpi]);
                writer.Write(DPITable.DPI2Index[dpi]);
            }
            writer.Write((byte)0);        // report rate 1000 Hz
            writer.Write((byte)1);        // current DPI level
            writer.Write((byte)1);        // default DPI level
            writer.Write((byte)3);        // DPI level count - 1
            writer.Write(new byte[6]);    // lock XY
            writer.Write(new byte[5]);    // surface, acceleration, lightness, sleep
            for (var zone = 0; zone < 2; zone++)
            {
                writer.Write(new byte[] { 0x01, 0xff, 0, 0, 0, 0, 0xff, 0, 0, 0, 0, 0 });
            }
            return stream.ToArray();
        }
    }
}
