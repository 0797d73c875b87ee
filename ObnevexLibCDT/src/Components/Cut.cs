/*
 * Holds the corner positions of a cut, read from nine numeric values of one line. The values
 * arrive grouped by axis, and the constructor regroups them into points.
 */
namespace Obnevex.LibCDT.Components;

public class Cut
{
	public Position Position1 { get; set; }
	public Position Position2 { get; set; }
	public Position Position3 { get; set; }
	public Position? Position4 { get; set; }

	internal Cut(string input)
	{
		var (x1, x2, x3, z1, z2, z3, y1, x4, y4) = input.GetValues<double, double, double, double, double, double, double, double, double>();
		Position1 = new(x1, z1, y1);
		Position2 = new(x2, z2, x4);
		Position3 = new(x3, z3, y4);
	}
}
