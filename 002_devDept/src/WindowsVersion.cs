/// <summary>
/// Windows release codes; the 2008, 2012 and 2016 entries are one above Vista, 8 and 10.
/// </summary>
internal enum WindowsVersion
{
	NotSet = 0,
	Windows32s = 48,
	Windows9x = 64,
	WindowsNT = 65,
	Windows2000 = 80,
	WindowsXP = 81,
	Windows2003 = 82,
	WindowsVista = 96,
	Windows2008 = 97,
	Windows7 = 112,
	Windows8 = 128,
	Windows2012 = 129,
	WindowsCE = 16,
	Windows10 = 256,
	Windows2016 = 257,
	Unknown = 4096
}
