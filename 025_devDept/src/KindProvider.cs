/*
 * LicenseGuard subclass whose CreateHandler always returns LicenseHandle.ROW_MAJOR.
 */
using System.Runtime.CompilerServices;

internal sealed class KindProvider : LicenseGuard
{
	[SpecialName]
	internal override LicenseHandle CreateHandler()
	{
		return LicenseHandle.ROW_MAJOR;
	}
}
