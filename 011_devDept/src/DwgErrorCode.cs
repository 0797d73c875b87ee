/// <summary>
/// DWG error codes as distinct single-bit values above zero, so several failures can be OR-ed into
/// one int, and zero means none.
/// </summary>
internal enum DwgErrorCode : int
{
	DWG_NOERR = 0,
	DWG_ERR_WRONGCRC = 1,
	DWG_ERR_NOTYETSUPPORTED = 2,
	DWG_ERR_UNHANDLEDCLASS = 4,
	DWG_ERR_INVALIDTYPE = 8,
	DWG_ERR_INVALIDHANDLE = 16,
	DWG_ERR_INVALIDEED = 32,
	DWG_ERR_VALUEOUTOFBOUNDS = 64,
	DWG_ERR_CLASSESNOTFOUND = 128,
	DWG_ERR_SECTIONNOTFOUND = 256,
	DWG_ERR_PAGENOTFOUND = 512,
	DWG_ERR_INTERNALERROR = 1024,
	DWG_ERR_INVALIDDWG = 2048,
	DWG_ERR_IOERROR = 4096,
	DWG_ERR_OUTOFMEM = 8192,
}
