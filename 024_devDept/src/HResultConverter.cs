/// <summary>
/// Maps an error code to an HRESULT: values at or below zero pass unchanged, and positive ones
/// become 0x80070000 with their low 16 bits, so 5 gives 0x80070005.
/// </summary>
internal sealed class HResultConverter
{

	public static ComInterface2 FromErrorCode(ErrorCode errorCode)
	{
		return HResultConverter.FromHResult((int)errorCode);
	}

	public static ComInterface2 FromHResult(int hr)
	{
		return new ComInterface2((uint)((hr <= 0) ? hr : (hr & 65535 | -2147024896)));
	}
}
