/// <summary>
/// Abstract disposable base exposing a reader, a length and a point per value; Dispose does nothing
/// by default.
/// </summary>
internal abstract class ResourceBase : System.IDisposable
{
    public abstract LineCap2 GetReader();

    public abstract double GetLength();

    public abstract Distance GetPointAt(double value);

    protected ResourceBase()
    {
    }

    public virtual void Dispose()
    {
    }
}
