/// <summary>
/// Bit flags for extra resource options, combined with bitwise OR; None (zero) means no option is
/// set.
/// </summary>
[System.Flags]
internal enum ResourceMiscFlags
{
	GenerateMipMaps = 0x1,
	Shared = 0x2,
	TextureCube = 0x4,
	DrawIndirectArguments = 0x10,
	BufferAllowRawViews = 0x20,
	BufferStructured = 0x40,
	ResourceClamp = 0x80,
	SharedKeyedmutex = 0x100,
	GdiCompatible = 0x200,
	SharedNthandle = 0x800,
	RestrictedContent = 0x1000,
	RestrictSharedResource = 0x2000,
	RestrictSharedResourceDriver = 0x4000,
	Guarded = 0x8000,
	TilePool = 0x20000,
	Tiled = 0x40000,
	HwProtected = 0x80000,
	/// <summary>
	/// None is declared last but equals zero, so it is also the enum's default value.
	/// </summary>
	None = 0x0
}
