using System.Drawing;

namespace devDept.Eyeshot
{
	/// <summary>
	/// A legend whose colour palette maps plotted result values to colours.
	/// </summary>
	public interface ILegend
	{
		/// <summary>
		/// Returns the palette's colours, or null when the legend has none.
		/// </summary>
		Color[] GetColorTable();
	}
}
