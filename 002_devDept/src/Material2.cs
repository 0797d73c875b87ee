/// <summary>
/// Wraps a MeshData and forwards its size queries to it. CloneUnder builds a new node from a value
/// the mesh returns, copies dependencies and mappings, and passes the given parent to it. It then
/// clones each child with the new node as parent, so the whole subtree is repeated. Wrap builds one
/// from a DataSource through MeshData.lar.
/// </summary>
sealed class Material2 : ElementNode
{
    MeshData mesh;

    public Material2(MeshData a)
    {
        mesh = a;
    }

    public override int __nceea74903f47e916cd254066() => mesh.__nceea74903f47e916cd254066();

    public override int[] GetSizes() => mesh.__nb0e2c965ad102c5a3155e963();

    public override int[] __n6fa2446db74ac40f256feab7() => mesh.__n6fa2446db74ac40f256feab7();

    public override ElementNode CloneUnder(ElementNode a)
    {
        var b = new Material2(mesh.__n238cba3ca4bf0a51f65e695a());
        b.SetDependencies(__n888a3f4e2abfd5b771d994da());
        b.SetMappings(GetMappings());
        b.__nd38bcc2a5488baeca05165db(a);
        foreach (ElementNode d in GetChildren())
        {
            b.__n7a04a51609de28cedb50aff6(d.CloneUnder(b));
        }
        return b;
    }

    public static Material2 Wrap(DataSource a)
    {
        return new Material2(MeshData.lar(a));
    }
}
