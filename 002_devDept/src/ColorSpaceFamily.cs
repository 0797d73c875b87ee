/// <summary>
/// The three families of PDF colour spaces: the device spaces, the CIE-based ones and the special
/// ones (indexed, pattern, separation, DeviceN).
/// </summary>
internal enum ColorSpaceFamily
{
	Device,
	CieBased,
	Special
}
