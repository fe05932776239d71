// Stand-in for the vendor's M600 firmware tools that Galbetor starts from its DeviceUpdate folder
// (M600 ProfileView): DeviceVersion.exe (firmware check), EvritraUpdate_Fw.exe (updater) and
// M600\M600Pair.exe (receiver pairing). Built three times under those names from this one file.
// There is no firmware here: firmware.txt beside the tools holds the version the mouse runs
// (device=) and the newest one offered (offered=). The check exits with bit 0 set when the offered
// one is newer; the updater then writes it as the mouse's. The pairing tool says so and ends.
using System;
using System.Collections.Generic;
using System.IO;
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
            var file = Path.Combine(AppContext.BaseDirectory, "firmware.txt");
            var firmware = new Dictionary<string, string>();
            if (File.Exists(file))
            {
                foreach (var line in File.ReadAllLines(file))
                {
                    var pair = line.Split('=', 2);
                    if (pair.Length == 2)
                    {
                        firmware[pair[0].Trim()] = pair[1].Trim();
                    }
                }
            }
            firmware.TryGetValue("device", out var current);
            firmware.TryGetValue("offered", out var offered);
            bool newer = Version.TryParse(offered, out var offeredVersion)
                && (!Version.TryParse(current, out var currentVersion) || offeredVersion > currentVersion);
            switch (Assembly.GetEntryAssembly().GetName().Name)
            {
                case "DeviceVersion":
                    Console.WriteLine(newer ? $"{device} ({link}): firmware {current} can be updated to {offered}."
                        : $"{device} ({link}): firmware {current} is up to date.");
                    return newer ? 1 : 0;
                case "EvritraUpdate_Fw":
                    if (!newer)
                    {
                        Console.WriteLine($"{device} ({link}): no firmware update is available.");
                        return 0;
                    }
                    File.WriteAllText(file, $"device={offered}{Environment.NewLine}offered={offered}{Environment.NewLine}");
                    Console.WriteLine($"{device} ({link}): firmware updated from {current} to {offered}.");
                    return 0;
                default:
                    Console.WriteLine("M600 pairing: no receiver to pair with in this stand-in.");
                    return 0;
            }
        }
    }
}
