/// <summary>
/// Colour space kinds numbered 0 to 10; DeviceGray is the default.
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
