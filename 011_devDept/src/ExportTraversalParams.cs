internal sealed class ExportTraversalParams : devDept.Eyeshot.TraversalParams {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool busy;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public System.Text.StringBuilder output;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public devDept.Eyeshot.LayerKeyedCollection layers;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public devDept.Eyeshot.MaterialKeyedCollection materials;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public double tolerance;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public double scaleFactor;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public System.Collections.Generic.Dictionary<devDept.Eyeshot.Material, int> materialIndex;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal devDept.Eyeshot.Environment.GfxAttributesRendered attributes = new devDept.Eyeshot.Environment.GfxAttributesRendered();
    public ExportTraversalParams(System.Text.StringBuilder output, devDept.Geometry.Transformation transformation, devDept.Eyeshot.LayerKeyedCollection layers, devDept.Eyeshot.MaterialKeyedCollection materials, double tolerance, double scaleFactor, devDept.Eyeshot.BlockKeyedCollection blocks, System.Collections.Generic.Dictionary<devDept.Eyeshot.Material, int> materialIndex) : base(transformation, blocks) {
        this.output = output;
        this.layers = layers;
        this.materials = materials;
        this.tolerance = tolerance;
        this.scaleFactor = scaleFactor;
        this.materialIndex = materialIndex;
    }
    internal bool IsBusy() {
        return busy;
    }
    internal void SetBusy(bool value) {
        busy = value;
    }
    /// <summary>
    /// A named material is looked up in the collection. Otherwise the shaded default is used.
    /// </summary>
    /// <summary>
    /// The material of what has none of its own; the shaded default when not set.
    /// </summary>
    internal devDept.Eyeshot.Material DefaultMaterial;
    public devDept.Eyeshot.Material GetMaterial() {
        if (!string.IsNullOrEmpty(attributes.MaterialName)) {
            return materials[attributes.MaterialName];
        }
        return DefaultMaterial ?? devDept.Graphics.ControlData.DefaultMaterialShaded;
    }
    public System.Drawing.Color GetColor() {
        if (!string.IsNullOrEmpty(attributes.MaterialName)) {
            return materials[attributes.MaterialName].Diffuse;
        }
        return attributes.Color;
    }
}
