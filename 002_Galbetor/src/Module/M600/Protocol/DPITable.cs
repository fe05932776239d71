using System.Collections.Generic;

namespace Galbetor.Module.M600.Protocol
{
    /// <summary>
    /// The M600 stores each DPI level as a step index. Index n stands for (n + 1) × 100 DPI, from
    /// 100 up to 16000 DPI.
    /// </summary>
    public static class DPITable
    {
        public const int Step = 100;
        public const int Max = 16000;

        public static readonly Dictionary<ushort, int> Index2DPI = new Dictionary<ushort, int>();
        public static readonly Dictionary<int, ushort> DPI2Index = new Dictionary<int, ushort>();

        static DPITable()
        {
            for (ushort index = 0; (index + 1) * Step <= Max; index++)
            {
                Index2DPI.Add(index, (index + 1) * Step);
                DPI2Index.Add((index + 1) * Step, index);
            }
        }

        /// <summary>
        /// The table entry nearest to a DPI value, clamped to 100..16000.
        /// </summary>
        public static int Nearest(int dpi)
        {
            var index = (dpi + Step / 2) / Step - 1;
            if (index < 0) index = 0;
            if (index >= Index2DPI.Count) index = Index2DPI.Count - 1;
            return Index2DPI[(ushort)index];
        }
    }
}
