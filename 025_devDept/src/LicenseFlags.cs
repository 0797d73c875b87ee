using System;

/// <summary>
/// The feature bits a licence key carries in its first code word; bit i is the i-th name of the
/// key store's flag names.
/// </summary>
[Flags]
internal enum LicenseFlags
{
    None = 0,
}
