using System;

namespace devDept.Eyeshot.v2025;

/// <summary>
/// Holds the factories for point geometry and builders; values are stored as given, null included.
/// </summary>
internal sealed class ConstraintSet
{
	private Func<IPointGeometry> geometryFactory;

	private Func<bqp> builderFactory;

	public ConstraintSet()
		: this(() => StrategyFactory.zyr(), () => new bqp())
	{
	}

	public ConstraintSet(Func<IPointGeometry> geometry)
		: this(geometry, () => new bqp())
	{
	}

	public ConstraintSet(Func<IPointGeometry> geometry, Func<bqp> builder)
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

	public Func<bqp> GetBuilderFactory()
	{
		return builderFactory;
	}

	public void SetBuilderFactory(Func<bqp> value)
	{
		builderFactory = value;
	}
}
