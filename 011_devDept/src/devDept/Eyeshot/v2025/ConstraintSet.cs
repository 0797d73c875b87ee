/*
 * Holds two replaceable factory delegates, one yielding IPointGeometry objects and one yielding
 * CellPool objects. The shorter constructors fill in defaults, and the getters return the
 * delegates without invoking them.
 */
using System;

namespace devDept.Eyeshot.v2025;

internal sealed class ConstraintSet
{
	private Func<IPointGeometry> geometryFactory;

	private Func<CellPool> builderFactory;

	/// <summary>
	/// The default builder factory creates a fresh CellPool each time it is invoked.
	/// </summary>
	public ConstraintSet()
		: this(() => StrategyFactory.Create(), () => new CellPool())
	{
	}

	public ConstraintSet(Func<IPointGeometry> geometry)
		: this(geometry, () => new CellPool())
	{
	}

	public ConstraintSet(Func<IPointGeometry> geometry, Func<CellPool> builder)
	{
		SetGeometryFactory(geometry);
		SetBuilderFactory(builder);
	}

	public Func<IPointGeometry> GetGeometryFactory()
	{
		return geometryFactory;
	}

	public void SetGeometryFactory(Func<IPointGeometry> value)
	{
		geometryFactory = value;
	}

	public Func<CellPool> GetBuilderFactory()
	{
		return builderFactory;
	}

	public void SetBuilderFactory(Func<CellPool> value)
	{
		builderFactory = value;
	}
}
