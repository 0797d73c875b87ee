/// <summary>
/// Bit flags selecting colour channels; All equals Red|Green|Blue|Alpha, 0xF.
/// </summary>
[System.Flags]
internal enum ColorChannels : byte
{
	Red = 0x1,
	Green = 0x2,
	Blue = 0x4,
	Alpha = 0x8,
	All = 0xf
}
