/*
 * Pairs a key and a value, both held as raw native pointers.
 */
using System;

namespace GarriTra
{
    public struct ParamPair
    {
        public IntPtr Key;
        public IntPtr Value;
    }
}
