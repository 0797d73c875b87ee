/// <summary>
/// The sized constructor passes an su built from width and height, along with width/2, height and
/// 0, to lrj, then stores height in glg.
/// </summary>
internal sealed class PlotFrame : akh
{
	public PlotFrame()
	{
	}

	public PlotFrame(double width, double height)
	{
		Material4 shape = new su(width, height);
		lrj(shape, width / 2.0, height, 0.0);
		glg = height;
	}
}
