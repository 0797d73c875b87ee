/// <summary>
/// Lists eleven color space kinds matching the color space families that PDF defines.
/// </summary>
internal enum ColorSpaceKind
{
	DeviceGray,
	DeviceRGB,
	DeviceCMYK,
	CalGray,
	CalRGB,
	Lab,
	ICCBased,
	Indexed,
	Pattern,
	Separation,
	DeviceN
}
