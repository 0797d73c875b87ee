/*
 * Reads and writes one board layer line. Its function ID encodes the face (inner or outer) and an
 * optional layer digit, and its values give size, position and designation. Unless a reader
 * setting says to ignore it, parsing also expects the board end marker straight after the layer.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Obnevex.LibCDT.Operations;

namespace Obnevex.LibCDT.Components;

/// <summary>
/// Each ID here is registered separately, so all fourteen variants construct this class.
/// </summary>
[Component("BOI")]
[Component("BOI1")]
[Component("BOI2")]
[Component("BOI3")]
[Component("BOI4")]
[Component("BOI5")]
[Component("BOI6")]
[Component("BOO")]
[Component("BOO1")]
[Component("BOO2")]
[Component("BOO3")]
[Component("BOO4")]
[Component("BOO5")]
[Component("BOO6")]
public class BoardLayer : IComponent, IComponentWithPositionDimensions
{
	public IEnumerable<IOperation> Operations => operations;
	protected List<IOperation> operations = new();
	public Position Position { get; set; }
	public Dimension Dimensions { get; set; }
	public string Designation { get; set; }
	public int Layer { get; set; }
	public BoardLayerFace Face { get; set; }

	public void Write(ICDTWriter builder)
	{
		// The layer digit follows the three-letter prefix, as Parse reads it at index 3; layer 0 is
		// the plain prefix.
		builder.WriteLine((Face == BoardLayerFace.Inner ? "BOI" : "BOO") + (Layer == 0 ? "" : Layer.ToString()), Dimensions, Position, Designation);
	}

	[MemberNotNull(nameof(Designation))]
	public void Parse(CDTFileReader reader)
	{
		var line = reader.ReadLineOrThrow();
		var functionId = line.GetFunctionId();
		// Reads the digit after the three-letter prefix; plain "BOI" or "BOO" has none and is
		// layer 0.
		Layer = functionId.Length > 3 ? int.Parse(functionId[3].ToString()) : 0;
		// Index 2 is the face letter, so "BOO3" gives Outer with layer 3 and "BOI" gives Inner
		// with layer 0.
		Face = functionId[2] == 'I' ? BoardLayerFace.Inner : BoardLayerFace.Outer;

		// Sizes become millimeter Lengths, while the coordinates stay raw doubles.
		var (height, depth, width, x, y, z, designation) = line.GetValues<double, double, double, double, double, double, string>();
		Position = new(x, y, z);
		Dimensions = new(height.ToMillimeters(), depth.ToMillimeters(), width.ToMillimeters());
		Designation = designation;

		// With the setting off, any line other than the board end right after the layer throws, so
		// the loop body runs at most once.
		if (!ReaderSettings.IGNORE_ENDOFBOARD)
		{
			line = reader.PeekLine();
			while (line != FunctionEnds.BOARD_END)
			{
				throw new Exception("No commands are valid inside of board layers at this time.");
			}

			// Consumes the end marker so the caller's next read starts after this layer.
			if (line == FunctionEnds.BOARD_END)
				line = reader.ReadLine();
		}
	}
}
