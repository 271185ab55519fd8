// Stand-in for Windows Management Instrumentation (System.Management) off Windows: reads the
// WMI classes that the library queries from this machine's own sources (/etc/os-release, /sys,
// /proc and lscpu). Where the machine has no source for a value, it is empty or 0.
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    internal static class MachineClasses
    {
        public static List<ManagementObject> Read(string className)
        {
            switch (className.ToLowerInvariant())
            {
                case "win32_operatingsystem":
                    return new List<ManagementObject> { ReadOperatingSystem() };
                case "win32_processor":
                    return ReadProcessors();
                case "win32_computersystem":
                    return new List<ManagementObject> { ReadComputerSystem() };
                case "win32_videocontroller":
                    return ReadVideoControllers();
                default:
                    // An unknown class throws ArgumentException in this stub, where WMI reports an
                    // invalid class with a ManagementException.
                    throw new ArgumentException("Invalid class: " + className);
            }
        }

        private static ManagementObject ReadOperatingSystem()
        {
            var os = new ManagementObject();
            os["Caption"] = ReadKeyValue(ReadFile("/etc/os-release"), '=', "PRETTY_NAME").Trim('"');
            os["ServicePackMajorVersion"] = (ushort)0;
            os["ServicePackMinorVersion"] = (ushort)0;
            os["OSArchitecture"] = Environment.Is64BitOperatingSystem ? "64-bit" : "32-bit";
            return os;
        }

        /// <summary>
        /// One object a processor package, with the cores of that package.
        /// </summary>
        private static List<ManagementObject> ReadProcessors()
        {
            string lscpu = RunProgram("lscpu");
            string clock = ReadKeyValue(lscpu, ':', "CPU max MHz");
            if (clock.Length == 0)
            {
                clock = ReadKeyValue(lscpu, ':', "CPU MHz");
            }
            uint maxClockSpeed = 0;
            double megahertz;
            if (double.TryParse(clock, System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out megahertz))
            {
                maxClockSpeed = (uint)Math.Round(megahertz);
            }

            var processors = new List<ManagementObject>();
            foreach (int cores in ReadCoresPerPackage())
            {
                var processor = new ManagementObject();
                processor["Name"] = ReadKeyValue(lscpu, ':', "Model name");
                processor["MaxClockSpeed"] = maxClockSpeed;
                processor["NumberOfCores"] = (uint)cores;
                processors.Add(processor);
            }
            return processors;
        }

        private static ManagementObject ReadComputerSystem()
        {
            // DMI names the maker and model on PCs; a device tree's first "compatible" entry
            // names them as "maker,model" elsewhere.
            string[] compatible = ReadFile("/sys/firmware/devicetree/base/compatible").Split('\0')[0].Split(',');
            string model = ReadFile("/sys/class/dmi/id/product_name").Trim();
            string manufacturer = ReadFile("/sys/class/dmi/id/sys_vendor").Trim();
            if (model.Length == 0 && compatible.Length == 2)
            {
                manufacturer = compatible[0];
                model = compatible[1];
            }
            string domain = ReadFile("/proc/sys/kernel/domainname").Trim();
            if (domain == "(none)")
            {
                domain = "";
            }

            var computer = new ManagementObject();
            computer["NumberOfProcessors"] = (uint)ReadCoresPerPackage().Count;
            computer["Model"] = model;
            computer["Manufacturer"] = manufacturer;
            computer["SystemType"] = ReadFile("/proc/sys/kernel/arch").Trim();
            computer["PartOfDomain"] = domain.Length != 0;
            computer["Domain"] = domain;
            return computer;
        }

        private static List<ManagementObject> ReadVideoControllers()
        {
            var controllers = new List<ManagementObject>();
            foreach (var card in NumberedFolders("/sys/class/drm", "card"))
            {
                string device = Path.Combine(card, "device");
                ulong vram;
                ulong.TryParse(ReadFile(Path.Combine(device, "mem_info_vram_total")).Trim(), out vram);

                var controller = new ManagementObject();
                // AdapterCompatibility is the raw text of the device's vendor file here, not the
                // maker's name that WMI gives.
                controller["AdapterCompatibility"] = ReadFile(Path.Combine(device, "vendor")).Trim();
                // Name is the kernel driver's name here rather than the adapter's product name
                // that WMI reports.
                controller["Name"] = ReadKeyValue(ReadFile(Path.Combine(device, "uevent")), '=', "DRIVER");
                controller["AdapterRAM"] = (uint)Math.Min(vram, uint.MaxValue);
                controllers.Add(controller);
            }
            return controllers;
        }

        /// <summary>
        /// The number of cores of each processor package.
        /// </summary>
        private static List<int> ReadCoresPerPackage()
        {
            return NumberedFolders("/sys/devices/system/cpu", "cpu")
                .GroupBy(cpu => ReadFile(Path.Combine(cpu, "topology/physical_package_id")).Trim())
                .Select(package => package.Select(cpu => ReadFile(Path.Combine(cpu, "topology/core_id")).Trim()).Distinct().Count())
                .ToList();
        }

        /// <summary>
        /// The folders named prefix and a number, such as cpu0 or card1; none when the folder is
        /// missing.
        /// </summary>
        private static IEnumerable<string> NumberedFolders(string folder, string prefix)
        {
            if (!Directory.Exists(folder))
            {
                return Enumerable.Empty<string>();
            }
            return Directory.GetDirectories(folder).Where(d => Regex.IsMatch(Path.GetFileName(d), "^" + prefix + @"\d+$"));
        }

        private static string ReadKeyValue(string text, char separator, string key)
        {
            foreach (var line in text.Split('\n'))
            {
                int index = line.IndexOf(separator);
                if (index > 0 && line.Substring(0, index).Trim() == key)
                {
                    return line.Substring(index + 1).Trim();
                }
            }
            return "";
        }

        private static string ReadFile(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        private static string RunProgram(string fileName)
        {
            try
            {
                var startInfo = new ProcessStartInfo(fileName) { UseShellExecute = false, RedirectStandardOutput = true };
                startInfo.EnvironmentVariables["LC_ALL"] = "C";
                using (var process = Process.Start(startInfo))
                {
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    return output;
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return "";
            }
        }
    }
}
