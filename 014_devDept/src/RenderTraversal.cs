/*
 * Carries the state used while traversing entities to write output into a StringBuilder, together
 * with the layers, materials, a fallback material and two doubles. GetMaterial and GetColor both
 * resolve from the current renderAttributes: a non-empty material name is looked up in Materials,
 * and otherwise the fallback material or the attribute colour is used.
 */
using System.Drawing;
using System.Text;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

internal sealed class RenderTraversal : TraversalParams
{
    internal Environment.GfxAttributesRendered renderAttributes = new Environment.GfxAttributesRendered();
    private bool flagged;
    public StringBuilder Output;
    public LayerKeyedCollection Layers;
    public MaterialKeyedCollection Materials;
    private Material defaultMaterial;
    public double ScaleX;
    public double ScaleY;

    public RenderTraversal(StringBuilder vrmlString, Transformation xform, LayerKeyedCollection layers, MaterialKeyedCollection materials, Material defaultMaterial, double minRadToIgnore, double maxRadToIgnore, BlockKeyedCollection blocks) : base(xform, blocks)
    {
        this.Output = vrmlString;
        this.Layers = layers;
        this.Materials = materials;
        this.defaultMaterial = defaultMaterial;
        // ScaleX receives the constructor's minRadToIgnore argument and ScaleY its maxRadToIgnore
        // argument.
        this.ScaleX = minRadToIgnore;
        this.ScaleY = maxRadToIgnore;
    }

    internal bool GetFlagged()
    {
        return this.flagged;
    }

    internal void SetFlagged(bool value)
    {
        this.flagged = value;
    }

    public Material GetMaterial()
    {
        // A non-empty material name takes precedence, and lookup is by name in Materials. Null and
        // an empty name both fall back.
        if (!string.IsNullOrEmpty(this.renderAttributes.MaterialName))
        {
            return this.Materials[this.renderAttributes.MaterialName];
        }
        return this.defaultMaterial;
    }

    public Color GetColor()
    {
        if (!string.IsNullOrEmpty(this.renderAttributes.MaterialName))
        {
            // The colour then comes from the material's Diffuse, so the attribute Color is ignored
            // whenever a material name is set.
            return this.Materials[this.renderAttributes.MaterialName].Diffuse;
        }
        return this.renderAttributes.Color;
    }
}
