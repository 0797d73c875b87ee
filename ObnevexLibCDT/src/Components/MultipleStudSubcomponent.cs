/*
 * Parses a multi-stud block: a header line with size, position and designation, then nested stud
 * lines up to the multi-stud end marker. Write emits the same header, children and marker, so its
 * output reads back into the same shape.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Obnevex.LibCDT.Operations;

namespace Obnevex.LibCDT.Components;

[Component("MSB")]
public class MultipleStudSubcomponent : ISubComponent, IComponent, IComponentWithPositionDimensions
{
	public Dimension Dimensions { get; set; }

	public Position Position { get; set; }

	public string Designation { get; set; }

	public IEnumerable<IOperation> Operations { get; } = new List<IOperation>();

	public CDTList<IComponent> Components { get; } = new();

	[MemberNotNull(nameof(Designation))]
	public void Parse(CDTFileReader reader)
	{
		string line = reader.ReadLineOrThrow();

		var (height, depth, width, x, y, z, designation) = line.GetValues<double, double, double, double, double, double, string>();

		Position = new(x, y, z);
		Dimensions = new(height.ToMillimeters(), depth.ToMillimeters(), width.ToMillimeters());
		Designation = designation;

		// Peeking leaves each line for Stud.Parse to consume. Every line before the end marker is
		// treated as a stud, whatever its function ID.
		while ((line = reader.PeekLine()) != FunctionEnds.MULTISTUD_END)
		{
			Stud stud = new();
			stud.Parse(reader);
			Components.Add(stud);
		}

		// Consumes the end marker so the caller resumes after the block.
		if (line == FunctionEnds.MULTISTUD_END)
			line = reader.ReadLine();
	}

	public void Write(ICDTWriter builder)
	{
		builder.WriteLine("MSB", Dimensions, Position, Designation);
		foreach (var component in Components)
			component.Write(builder);

		builder.WriteLine(FunctionEnds.MULTISTUD_END);
	}
}
