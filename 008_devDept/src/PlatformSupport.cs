/*
 * Decides once, in the static constructor, whether the OS is Windows NT 6.0 or later and whether
 * sessions are supported. On versions before 6.2.9200, a process in session 0 gets false, as does
 * any exception during the check. Before 6.0 the session flag stays false.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

internal static class PlatformSupport
{
	private static readonly bool isVistaOrLater;

	private static readonly bool sessionSupported;

	static PlatformSupport()
	{
		OperatingSystem oSVersion = Environment.OSVersion;
		isVistaOrLater = oSVersion.Platform == PlatformID.Win32NT && oSVersion.Version >= new Version(6, 0);
		if (!IsWindowsVistaOrLater())
		{
			return;
		}
		try
		{
			sessionSupported = CheckSession(oSVersion);
		}
		catch
		{
			sessionSupported = false;
		}
	}

	public static bool IsWindowsVistaOrLater()
	{
		return isVistaOrLater;
	}

	public static bool IsSessionSupported()
	{
		return sessionSupported;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static bool CheckSession(OperatingSystem os)
	{
		if (os.Platform == PlatformID.Win32NT && os.Version < new Version(6, 2, 9200) && Process.GetCurrentProcess().SessionId == 0)
		{
			return false;
		}
		return true;
	}
}
