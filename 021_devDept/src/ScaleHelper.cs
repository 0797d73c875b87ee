using System;
using System.Drawing;

/// <summary>
/// Screen scaling of the licensing dialogs: the desktop DPI over the 96 DPI the layouts were
/// designed at (1.5 x 1.5 at 144 DPI).
/// </summary>
internal static class ScaleHelper
{
	internal static readonly SizeF ScalingLevel = MeasureScalingLevel();

	private static SizeF MeasureScalingLevel()
	{
		using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
		{
			return new SizeF(g.DpiX / 96f, g.DpiY / 96f);
		}
	}
}
