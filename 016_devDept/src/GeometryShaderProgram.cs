/// <summary>
/// Loads precompiled geometry-shader bytecode from manifest resources in ShaderAssembly and binds
/// it, with its constant buffers, when a draw applies state. Compile forms each resource name from
/// a prefix, the path and a suffix. It creates the main shader and, when requested, a wireframe
/// variant from a second suffix; failures in the wireframe part are swallowed. ApplyState picks the
/// shader by the wireframe flag and binds the transform and material buffers to the slots in the
/// ConstantBufferSlots value, skipping negative slots. Dispose releases the shaders and their
/// bytecode.
/// </summary>
internal sealed class GeometryShaderProgram<T0, T1> : ShaderBufferBase<T0, T1> where T0 : struct, IRenderItem where T1 : struct, IRenderTarget
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public SharpDX.D3DCompiler.ShaderBytecode shaderBytecode;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public SharpDX.D3DCompiler.ShaderBytecode fallbackBytecode;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private SharpDX.Direct3D11.GeometryShader shader;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private SharpDX.Direct3D11.GeometryShader wireframeShader;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ConstantBufferSlots bindings;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool hasWireframeShader;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string path;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string shaderSuffix;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string wireframeSuffix;

    /// <summary>
    /// With the default true, Compile also attempts the wireframe variant. Passing false leaves
    /// wireframeShader null.
    /// </summary>
    public GeometryShaderProgram(SharpDX.Direct3D11.Device device, SharpDX.Direct3D.FeatureLevel featureLevel, string path, ConstantBufferSlots shaderParameters, bool hasWireframeLineShader = true) : base(device)
    {
        this.shaderSuffix = ResourceStrings.GetString(-579291);
        this.wireframeSuffix = ResourceStrings.GetString(-579241);
        this.path = path;
        this.SetBindings(shaderParameters);
        this.hasWireframeShader = hasWireframeLineShader;
    }

    private SharpDX.Direct3D11.GeometryShader GetShader()
    {
        return this.shader;
    }

    private void SetShader(SharpDX.Direct3D11.GeometryShader value)
    {
        this.shader = value;
    }

    private SharpDX.Direct3D11.GeometryShader GetWireframeShader()
    {
        return this.wireframeShader;
    }

    private void SetWireframeShader(SharpDX.Direct3D11.GeometryShader value)
    {
        this.wireframeShader = value;
    }

    public ConstantBufferSlots GetBindings()
    {
        return this.bindings;
    }

    private void SetBindings(ConstantBufferSlots value)
    {
        this.bindings = value;
    }

    public override bool Compile(devDept.Graphics.RenderContextBase renderContext)
    {
        // The resource name is a fixed prefix, then path, then shaderSuffix. This step is outside
        // the try, so any failure loading or creating the main shader propagates to the caller.
        this.shaderBytecode = SharpDX.D3DCompiler.ShaderBytecode.FromStream(ShaderBufferBase<T0, T1>.ShaderAssembly.GetManifestResourceStream(ResourceStrings.GetString(-579202) + this.path + this.shaderSuffix));
        // The cast requires a D3DRenderContext. Any other render context throws
        // InvalidCastException here.
        SharpDX.Direct3D11.Device device = ((devDept.Graphics.D3DRenderContext)renderContext).iqg;
        this.SetShader(new SharpDX.Direct3D11.GeometryShader(device, this.shaderBytecode, null));
        try
        {
            // Errors here are caught and ignored. The main shader is already created, so the
            // program still reports as compiled and wireframe drawing just lacks its variant.
            if (this.hasWireframeShader)
            {
                this.fallbackBytecode = SharpDX.D3DCompiler.ShaderBytecode.FromStream(ShaderBufferBase<T0, T1>.ShaderAssembly.GetManifestResourceStream(ResourceStrings.GetString(-579202) + this.path + this.wireframeSuffix));
                this.SetWireframeShader(new SharpDX.Direct3D11.GeometryShader(device, this.fallbackBytecode, null));
            }
        }
        catch (System.Exception)
        {
        }
        // The return value is true on every path that reaches it; IsCompiled reflects whether the
        // main shader actually exists.
        return true;
    }

    public override bool IsCompiled
    {
        get
        {
            return this.GetShader() != null;
        }
    }

    public override void ApplyState(SharpDX.Direct3D11.DeviceContext deviceContext, bool wireframe)
    {
        // When wireframe is requested but no wireframe shader exists, this sets null, which
        // unbinds the geometry stage for that draw.
        deviceContext.GeometryShader.Set((!wireframe) ? this.GetShader() : this.GetWireframeShader());
        // A negative slot means this shader takes no such buffer, so binding is skipped.
        if (this.GetBindings().cvl >= 0)
        {
            deviceContext.GeometryShader.SetConstantBuffer(this.GetBindings().cvl, this.GetTransformBuffer());
        }
        if (this.GetBindings().cvm >= 0)
        {
            deviceContext.GeometryShader.SetConstantBuffer(this.GetBindings().cvm, this.GetMaterialBuffer());
        }
    }

    public override void Dispose()
    {
        // The base resources are released first, then this class's shaders.
        base.Dispose();
        if (this.GetShader() != null)
        {
            this.GetShader().Dispose();
            this.SetShader(null);
            // The bytecode is released together with the shader, since Compile creates both.
            this.shaderBytecode.Dispose();
            this.shaderBytecode = null;
        }
        if (this.GetWireframeShader() != null)
        {
            this.GetWireframeShader().Dispose();
            this.SetWireframeShader(null);
            this.fallbackBytecode.Dispose();
            this.fallbackBytecode = null;
        }
    }
}
