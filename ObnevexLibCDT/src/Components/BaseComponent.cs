/*
 * Abstract base for components that hold an operation list, a position and dimensions. Subclasses
 * supply Parse and Write, and ToString renders the component by running Write into a
 * CDTStringWriter.
 */
using System.Collections.Generic;
using Obnevex.LibCDT.Operations;

namespace Obnevex.LibCDT.Components;

public abstract class BaseComponent : IComponent, IComponentWithPositionDimensions
{
	public IEnumerable<IOperation> Operations => operations;
	public Dimension Dimensions { get; set; }
	public Position Position { get; set; }

	/// <summary>
	/// Subclasses fill this list, while callers reach it only through the Operations enumeration.
	/// </summary>
	protected List<IOperation> operations = new();

	public abstract void Parse(CDTFileReader reader);
	public abstract void Write(ICDTWriter builder);

	public override string ToString()
	{
		var builder = new CDTStringWriter();
		Write(builder);
		return builder.ToString().Trim();
	}
}
