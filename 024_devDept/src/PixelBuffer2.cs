/// <summary>
/// Expands packed RGB bytes into RGBA with alpha 255, so 6 input bytes become 8. ApplyAlpha then
/// overwrites every fourth byte from an alpha array holding one byte per pixel and sets hasAlpha.
/// GetColor reads the pixel at byte index*4.
/// </summary>
internal sealed class PixelBuffer2
{
	private bool hasAlpha;
	private readonly byte[] rgbaData;
	public PixelBuffer2(byte[] rgbData)
	{
		rgbaData = new byte[rgbData.Length * 4 / 3];
		int index = 0;
		for (int i = 0; i < rgbData.Length; i += 3)
		{
			GetRgbaData()[index++] = rgbData[i];
			GetRgbaData()[index++] = rgbData[i + 1];
			GetRgbaData()[index++] = rgbData[i + 2];
			GetRgbaData()[index++] = 255;
		}
	}
	public bool GetHasAlpha()
	{
		return hasAlpha;
	}
	private void SetHasAlpha(bool value)
	{
		hasAlpha = value;
	}
	public byte[] GetRgbaData()
	{
		return rgbaData;
	}
	public void ApplyAlpha(byte[] alpha)
	{
		SetHasAlpha(true);
		for (int i = 0; i < alpha.Length; i++)
		{
			GetRgbaData()[i * 4 + 3] = alpha[i];
		}
	}
	public Color2 GetColor(int index)
	{
		int offset = index * 4;
		return new Color2(GetRgbaData()[offset], GetRgbaData()[offset + 1], GetRgbaData()[offset + 2], GetRgbaData()[offset + 3], false);
	}
}
