using System;

internal abstract class ModelBase : IDisposable
{
    public abstract Transform2 GetTransform();
	public abstract double GetTolerance();
	public abstract Coord3 CreateMatrix(double depth);

	protected ModelBase()
	{
	}

	public virtual void Dispose()
	{
	}
}
