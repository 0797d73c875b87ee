internal sealed class ValidVertexFilter : ElementFilter
{
    private readonly UIntVector vector;

    public ValidVertexFilter(UIntVector a)
    {
        vector = a;
    }

    public bool IsVertexValid(uint a)
    {
        // An index is valid when it is inside the vector and its entry is not uint.MaxValue, which
        // marks a removed vertex; any index past the end is rejected.
        return a < vector.GetLength() && vector.GetValueAt(a) != uint.MaxValue;
    }

    public override bool Accepts(uint a)
    {
        return IsVertexValid(a);
    }
}
