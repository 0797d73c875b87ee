/*
 * Works out once, in the static constructor, whether this assembly accepts partially trusted
 * callers, and caches the answer for IsPartiallyTrusted. On runtime version 4 or later the
 * assembly must carry AllowPartiallyTrustedCallersAttribute, and it is rejected if it also has a
 * matching core-library attribute whose looked-up property is not 2.
 */
using System;
using System.Reflection;
using System.Security;

internal static class PartialTrustChecker
{
	private static readonly bool isPartiallyTrusted;

	static PartialTrustChecker()
	{
		isPartiallyTrusted = CheckAssemblyAttributes();
	}

	private static bool CheckAssemblyAttributes()
	{
		try
		{
			// A runtime below version 4, or any exception thrown during reflection, falls through
			// to false.
			if (Environment.Version.Major >= 4)
			{
				var ourAsm = typeof(LicenseService).Assembly;
				var coreAsm = typeof(SecurityCriticalAttribute).Assembly;

				var foundAllowPCAttr = false;
				foreach (var i in ourAsm.GetCustomAttributes(false))
				{
					if (i is AllowPartiallyTrustedCallersAttribute)
					{
						foundAllowPCAttr = true;
						continue;
					}

					var type = i.GetType();
					if (type.Assembly != coreAsm
					    || StringTable.Lookup(1542153211) != type.FullName)
						continue;

					if ((byte) type.GetProperty(StringTable.Lookup(1542153108)).GetValue(i, null) == 2)
						continue;

					return false;
				}

				return foundAllowPCAttr;
			}
		}
		catch
		{
		}

		return false;
	}

	public static bool IsPartiallyTrusted()
	{
		return isPartiallyTrusted;
	}
}
