namespace devDept.Geometry
{
	public partial class UtilityEx
	{
		/// <summary>
		/// Maps a value of the range [min, max] linearly onto a byte, min giving 0 and max 255;
		/// values outside the range are clamped, an empty range gives 0.
		/// </summary>
		internal static byte Remap(ushort value, ushort min, ushort max)
		{
			if (max <= min)
				return 0;
			if (value <= min)
				return 0;
			if (value >= max)
				return 255;
			return (byte)(255.0 * (value - min) / (max - min));
		}
	}
}
