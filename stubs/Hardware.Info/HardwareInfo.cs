// Stand-in for Hardware.Info: the members the CAD library calls, reading this machine (/proc, /sys, /etc on Linux; Environment elsewhere).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Hardware.Info
{
    public interface IHardwareInfo
    {
        OS OperatingSystem { get; }
        MemoryStatus MemoryStatus { get; }
        List<BIOS> BiosList { get; }
        List<CPU> CpuList { get; }
        List<Drive> DriveList { get; }
        List<VideoController> VideoControllerList { get; }

        void RefreshOperatingSystem();
        void RefreshMemoryStatus();
        void RefreshBIOSList();
        void RefreshCPUList(bool includePercentProcessorTime = true, int millisecondsDelayBetweenTwoMeasurements = 500, bool includeCoreInfo = true);
        void RefreshDriveList();
        void RefreshVideoControllerList();
    }

    public class OS
    {
        public string Name { get; set; } = string.Empty;
        public string VersionString { get; set; } = string.Empty;
    }

    public class MemoryStatus
    {
        public ulong TotalPhysical { get; set; }
    }

    public class BIOS
    {
        public string Manufacturer { get; set; } = string.Empty;
        public string SerialNumber { get; set; } = string.Empty;
    }

    public class CPU
    {
        public string Name { get; set; } = string.Empty;
        public string ProcessorId { get; set; } = string.Empty;
        public uint NumberOfLogicalProcessors { get; set; }
        /// <summary>Clock in MHz.</summary>
        public uint MaxClockSpeed { get; set; }
    }

    public class Partition
    {
        public bool BootPartition { get; set; }
    }

    public class Drive
    {
        public string Caption { get; set; } = string.Empty;
        public string Model { get; set; } = string.Empty;
        public string SerialNumber { get; set; } = string.Empty;
        public List<Partition> PartitionList { get; set; } = new List<Partition>();
    }

    public class VideoController
    {
        public ulong AdapterRAM { get; set; }
        public uint CurrentBitsPerPixel { get; set; }
        public uint CurrentHorizontalResolution { get; set; }
        public uint CurrentVerticalResolution { get; set; }
        public uint CurrentRefreshRate { get; set; }
        public string Description { get; set; } = string.Empty;
        public string DriverDate { get; set; } = string.Empty;
        public string DriverVersion { get; set; } = string.Empty;
        public string Manufacturer { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string VideoProcessor { get; set; } = string.Empty;
    }

    /// <summary>
    /// Reads the hardware of the machine it runs on. Each Refresh call re-reads its part; nothing is
    /// made up: a fact the machine does not show stays empty.
    /// </summary>
    public class HardwareInfo : IHardwareInfo
    {
        public OS OperatingSystem { get; private set; } = new OS();
        public MemoryStatus MemoryStatus { get; private set; } = new MemoryStatus();
        public List<BIOS> BiosList { get; private set; } = new List<BIOS>();
        public List<CPU> CpuList { get; private set; } = new List<CPU>();
        public List<Drive> DriveList { get; private set; } = new List<Drive>();
        public List<VideoController> VideoControllerList { get; private set; } = new List<VideoController>();

        public void RefreshOperatingSystem()
        {
            var os = new OS { Name = Environment.OSVersion.Platform.ToString(), VersionString = Environment.OSVersion.VersionString };
            Dictionary<string, string> release = ReadKeyValues("/etc/os-release", '=');
            if (release.TryGetValue("NAME", out string name))
                os.Name = name.Trim('"');
            if (release.TryGetValue("VERSION_ID", out string version))
                os.VersionString = version.Trim('"');
            OperatingSystem = os;
        }

        public void RefreshMemoryStatus()
        {
            var status = new MemoryStatus();
            Dictionary<string, string> mem = ReadKeyValues("/proc/meminfo", ':');
            // /proc/meminfo gives kB.
            if (mem.TryGetValue("MemTotal", out string total) && ulong.TryParse(total.Split(' ')[0], out ulong kb))
                status.TotalPhysical = kb * 1024;
            MemoryStatus = status;
        }

        public void RefreshBIOSList()
        {
            var list = new List<BIOS>();
            string vendor = ReadLine("/sys/class/dmi/id/bios_vendor");
            string serial = ReadLine("/sys/class/dmi/id/product_serial");
            if (vendor.Length > 0 || serial.Length > 0)
                list.Add(new BIOS { Manufacturer = vendor, SerialNumber = serial });
            BiosList = list;
        }

        public void RefreshCPUList(bool includePercentProcessorTime = true, int millisecondsDelayBetweenTwoMeasurements = 500, bool includeCoreInfo = true)
        {
            var list = new List<CPU>();
            string[] lines = ReadLines("/proc/cpuinfo");
            if (lines.Length > 0)
            {
                var cpu = new CPU { NumberOfLogicalProcessors = (uint)Environment.ProcessorCount };
                foreach (string line in lines)
                {
                    int colon = line.IndexOf(':');
                    if (colon < 0)
                        continue;
                    string key = line.Substring(0, colon).Trim();
                    string value = line.Substring(colon + 1).Trim();
                    if (cpu.Name.Length == 0 && (key == "model name" || key == "Model" || key == "Hardware"))
                        cpu.Name = value;
                    else if (cpu.ProcessorId.Length == 0 && (key == "cpuid" || key == "CPU part" || key == "Serial"))
                        cpu.ProcessorId = value;
                }
                string maxFreq = ReadLine("/sys/devices/system/cpu/cpu0/cpufreq/cpuinfo_max_freq");
                // cpufreq gives kHz.
                if (uint.TryParse(maxFreq, out uint khz))
                    cpu.MaxClockSpeed = khz / 1000;
                else
                {
                    string mhz = lines.Where(l => l.StartsWith("cpu MHz")).Select(l => l.Substring(l.IndexOf(':') + 1).Trim()).FirstOrDefault();
                    if (mhz != null && double.TryParse(mhz, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double m))
                        cpu.MaxClockSpeed = (uint)Math.Round(m);
                }
                list.Add(cpu);
            }
            CpuList = list;
        }

        public void RefreshDriveList()
        {
            var list = new List<Drive>();
            const string blockDir = "/sys/block";
            if (Directory.Exists(blockDir))
            {
                string rootDevice = RootDevice();
                foreach (string dir in Directory.GetDirectories(blockDir))
                {
                    string name = Path.GetFileName(dir);
                    if (name.StartsWith("loop") || name.StartsWith("ram"))
                        continue;
                    var drive = new Drive
                    {
                        Caption = name,
                        Model = ReadLine(Path.Combine(dir, "device", "model")),
                        SerialNumber = ReadLine(Path.Combine(dir, "device", "serial"))
                    };
                    if (drive.SerialNumber.Length == 0)
                        drive.SerialNumber = ReadLine(Path.Combine(dir, "serial"));
                    foreach (string part in Directory.GetDirectories(dir).Where(d => File.Exists(Path.Combine(d, "partition"))))
                        drive.PartitionList.Add(new Partition { BootPartition = Path.GetFileName(part) == rootDevice });
                    if (drive.PartitionList.Count == 0)
                        drive.PartitionList.Add(new Partition { BootPartition = name == rootDevice });
                    list.Add(drive);
                }
            }
            DriveList = list;
        }

        public void RefreshVideoControllerList()
        {
            var list = new List<VideoController>();
            const string drmDir = "/sys/class/drm";
            if (Directory.Exists(drmDir))
            {
                foreach (string dir in Directory.GetDirectories(drmDir).Where(d => System.Text.RegularExpressions.Regex.IsMatch(Path.GetFileName(d), "^card[0-9]+$")))
                {
                    Dictionary<string, string> uevent = ReadKeyValues(Path.Combine(dir, "device", "uevent"), '=');
                    uevent.TryGetValue("DRIVER", out string driver);
                    uevent.TryGetValue("PCI_ID", out string pciId);
                    var vc = new VideoController
                    {
                        Name = Path.GetFileName(dir),
                        Description = driver ?? string.Empty,
                        VideoProcessor = pciId ?? string.Empty,
                        Manufacturer = ReadLine(Path.Combine(dir, "device", "vendor")),
                        DriverVersion = ReadLine(Path.Combine(dir, "device", "driver", "module", "version"))
                    };
                    list.Add(vc);
                }
            }
            VideoControllerList = list;
        }

        static string RootDevice()
        {
            foreach (string line in ReadLines("/proc/mounts"))
            {
                string[] parts = line.Split(' ');
                if (parts.Length > 1 && parts[1] == "/" && parts[0].StartsWith("/dev/"))
                    return Path.GetFileName(parts[0]);
            }
            return string.Empty;
        }

        static string[] ReadLines(string path)
        {
            try
            {
                return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
            }
            catch (Exception)
            {
                return new string[0];
            }
        }

        static string ReadLine(string path)
        {
            string[] lines = ReadLines(path);
            return lines.Length > 0 ? lines[0].Trim() : string.Empty;
        }

        static Dictionary<string, string> ReadKeyValues(string path, char separator)
        {
            var values = new Dictionary<string, string>();
            foreach (string line in ReadLines(path))
            {
                int at = line.IndexOf(separator);
                if (at > 0 && !values.ContainsKey(line.Substring(0, at).Trim()))
                    values[line.Substring(0, at).Trim()] = line.Substring(at + 1).Trim();
            }
            return values;
        }
    }
}
