/// <summary>
/// An attribute type with no data, marked with itself.
/// </summary>
[global::MarkerAttribute2]
internal sealed class MarkerAttribute2 : global::System.Attribute
{
    public MarkerAttribute2()
    {
    }
}
