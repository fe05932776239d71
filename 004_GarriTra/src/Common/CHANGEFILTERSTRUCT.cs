/*
 * Holds two unsigned 32-bit fields in order: size, then info.
 */
namespace GarriTra.Common
{
    public struct CHANGEFILTERSTRUCT
    {
        public uint size;
        public uint info;
    }
}
