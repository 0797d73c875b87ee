/*
 * Carries the state a rendering traversal needs: the text output buffer, the layer and material
 * tables, a fallback material, the target width and height, a visited flag, and the attributes of
 * the element being rendered. GetMaterial and GetColor both resolve through the current material
 * name, so Attributes must be set before they are called.
 */
using System.Text;
using devDept.Eyeshot;
using static devDept.Eyeshot.Environment;
using devDept.Geometry;
using devDept.Graphics;
using System.Diagnostics;

internal sealed class RenderTraversalParams : TraversalParams
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isVisited;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public StringBuilder Output;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public LayerKeyedCollection Layers;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public MaterialKeyedCollection Materials;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Material defaultMaterial;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Width;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Height;

    /// <summary>
    /// Each instance starts with its own attribute set rather than sharing one.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal GfxAttributesRendered Attributes = new GfxAttributesRendered();

    public RenderTraversalParams(StringBuilder output, Transformation transformation, LayerKeyedCollection layers, MaterialKeyedCollection materials, Material defaultMaterial, double width, double height, BlockKeyedCollection blocks)
      : base(transformation, blocks)
    {
        Output = output;
        Layers = layers;
        Materials = materials;
        this.defaultMaterial = defaultMaterial;
        Width = width;
        Height = height;
    }

    internal bool GetIsVisited()
    {
        return isVisited;
    }

    internal void SetIsVisited(bool value)
    {
        isVisited = value;
    }

    public Material GetMaterial()
    {
        // A non-empty material name wins and is looked up in Materials; otherwise the default
        // material given to the constructor is returned.
        if (!string.IsNullOrEmpty(Attributes.MaterialName))
        {
            return Materials[Attributes.MaterialName];
        }

        return defaultMaterial;
    }

    public System.Drawing.Color GetColor()
    {
        if (!string.IsNullOrEmpty(Attributes.MaterialName))
        {
            // The named material's diffuse color overrides the color stored in the attributes.
            return Materials[Attributes.MaterialName].Diffuse;
        }

        return Attributes.Color;
    }
}
