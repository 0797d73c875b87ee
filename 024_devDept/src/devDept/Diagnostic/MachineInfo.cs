using System;
using Hardware.Info;

namespace devDept.Diagnostic
{
	/// <summary>
	/// Facts about the machine the process runs on, read once on first use.
	/// </summary>
	public static class MachineInfo
	{
		private static readonly Lazy<string> osVersion = new Lazy<string>(() =>
		{
			HardwareInfo hardwareInfo = new HardwareInfo();
			hardwareInfo.RefreshOperatingSystem();
			return hardwareInfo.OperatingSystem.VersionString;
		});

		/// <summary>Version of the operating system, as the system reports it (e.g. "10.0.19045").</summary>
		public static string OsVersion => osVersion.Value;
	}
}
