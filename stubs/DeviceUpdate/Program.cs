// Stand-in for the vendor's M600 firmware tools that Galbetor starts from its DeviceUpdate folder
// (M600 ProfileView): DeviceVersion.exe (firmware check), EvritraUpdate_Fw.exe (updater) and
// M600\M600Pair.exe (receiver pairing). Built three times under those names from this one file.
// There is no firmware to offer here: the check reports "latest version" (exit code bit 0 clear),
// the updater and the pairing tool say so and end.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DeviceUpdate
{
    public static class Program
    {
        /// <summary>
        /// Arguments come as key=value pairs: device=M600 device_path=... extra=wired|wireless.
        /// </summary>
        public static int Main(string[] args)
        {
            var values = new Dictionary<string, string>();
            foreach (var arg in args)
            {
                var pair = arg.Split('=', 2);
                values[pair[0]] = pair.Length > 1 ? pair[1] : string.Empty;
            }
            values.TryGetValue("device", out var device);
            values.TryGetValue("extra", out var link);
            switch (Assembly.GetEntryAssembly().GetName().Name)
            {
                case "DeviceVersion":
                    Console.WriteLine($"{device} ({link}): firmware is up to date.");
                    return 0;
                case "EvritraUpdate_Fw":
                    Console.WriteLine($"{device} ({link}): no firmware update is available.");
                    return 0;
                default:
                    Console.WriteLine("M600 pairing: no receiver to pair with in this stand-in.");
                    return 0;
            }
        }
    }
}
