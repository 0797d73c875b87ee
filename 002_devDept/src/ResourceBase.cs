/// <summary>
/// Base for disposable resources. Dispose does nothing by default.
/// </summary>
internal abstract class ResourceBase : System.IDisposable
{
    public abstract LineCap GetReader();

    public abstract double GetLength();

    public abstract Distance __n60d633a06166573faa73bdde(double value);

    protected ResourceBase()
    {
    }

    public virtual void Dispose()
    {
    }
}
