/*
 * Base for graphics leaves that holds a wire attribute set, an integer level and an AssemblyLeaf;
 * only the constructor can set the leaf, while SetLevel can change the level later.
 */
using devDept.Eyeshot;
using static devDept.Eyeshot.Environment;

internal abstract class GfxLeafBase
{
    protected GfxAttributesWire Attributes;
    private int level;
    private AssemblyLeaf leaf;
    internal GfxLeafBase() { }
    internal GfxLeafBase(GfxAttributesWire attributes, AssemblyLeaf assemblyLeaf, int leafLevel)
    {
        Attributes = attributes;
        SetLevel(leafLevel);
        SetLeaf(assemblyLeaf);
    }
    public int GetLevel()
    {
        return level;
    }
    internal void SetLevel(int value)
    {
        level = value;
    }
    internal AssemblyLeaf GetLeaf()
    {
        return leaf;
    }
    private void SetLeaf(AssemblyLeaf value)
    {
        leaf = value;
    }
    public GfxAttributesWire GetAttributes()
    {
        return Attributes;
    }
}
