/*
 * Reads and writes a CPA line holding an X, a Y and an inclination, kept as raw numbers with no
 * unit conversion. Write emits them in the order Parse reads them.
 */
using UnitsNet;

namespace Obnevex.LibCDT.Operations;

/// <summary>
/// CPA
/// </summary>

[Operation("CPA")]
public class AbsoluteCut : IOperation
{
	public double X { get; set; }
	public double Y { get; set; }
	public double Inclination { get; set; }

	public void Parse(CDTFileReader input)
	{
		var line = input.ReadLineOrThrow();
		var (xpos, ypos, inclination) = line.GetValues<double, double, double>();
		X = xpos;
		Y = ypos;
		Inclination = inclination;
	}

	public void Write(ICDTWriter writer)
	{
		writer.WriteLine("CPA", X, Y, Inclination);
	}
}
