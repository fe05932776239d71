/*
 * Generic message envelope whose header, timestamp, type, code and action are fixed, while extra's
 * type varies.
 */
using System;

namespace GarriTra.LOE.Model
{
    public class EvritraOneMessageInfo<T>
    {
        public Object header { get; set; }

        public long timestamp { get; set; }

        public string type { get; set; }

        public int code { get; set; }

        public string action { get; set; }

        public T extra { get; set; }
    }
}
