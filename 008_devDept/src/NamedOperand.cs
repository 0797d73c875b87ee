/// <summary>
/// A text-context scene layer that also carries a fixed name, set once at construction.
/// </summary>
internal sealed class NamedOperand : SceneLayerBase
{
    private readonly string name;


    public NamedOperand(LayerOptions options, string name) : base(DataContext.Text, options)
    {
        this.name = name;
    }

    public string GetName()
    {
        return this.name;
    }
}
