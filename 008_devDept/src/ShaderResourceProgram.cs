/*
 * Builds shader objects from compiled bytecode stored as embedded resources, each named by a
 * resource prefix, the shader file and one of two extensions. Compile builds VertexShader from the
 * first resource and, when processGeometryShader is set, GeometryShader from the second; both
 * properties hold GeometryShader objects. BindShader sets one of them on the geometry-shader stage
 * with the two constant buffers. Dispose releases each shader together with its bytecode.
 */
using SharpDX.D3DCompiler;
using SharpDX.Direct3D11;
using devDept.Graphics;
using System;

internal sealed class ShaderResourceProgram<T0, T1> : EffectBase<T0, T1> where T0 : struct, IItemProcessor where T1 : struct, IStateBinder
{
    public ShaderBytecode primaryBytecode;
    public ShaderBytecode secondaryBytecode;
    private IntPoint bindingInfo;
    private bool processGeometryShader;
    private string shaderFile;
    private string vertexShaderExtension;
    private string geometryShaderExtension;

    public ShaderResourceProgram(SharpDX.Direct3D11.Device device, SharpDX.Direct3D.FeatureLevel featureLevel, string shaderFile, IntPoint bindingInfo, bool processGeometryShader = true) : base(device)
    {
        vertexShaderExtension = ResourceStrings.GetString(984977345);
        geometryShaderExtension = ResourceStrings.GetString(984977399);
        this.shaderFile = shaderFile;
        SetBindingInfo(bindingInfo);
        this.processGeometryShader = processGeometryShader;
    }

    private SharpDX.Direct3D11.GeometryShader VertexShader { get; set; }

    private SharpDX.Direct3D11.GeometryShader GeometryShader { get; set; }

    public IntPoint GetBindingInfo()
    {
        return bindingInfo;
    }

    private void SetBindingInfo(IntPoint value)
    {
        bindingInfo = value;
    }

    #region Methods : Resource Members

    public override bool Compile(RenderContextBase context)
    {
        // Exceptions from the first shader's steps propagate. The try block below drops any from
        // the second, which leaves GeometryShader null while Compile still returns true.
        primaryBytecode = ShaderBytecode.FromStream(ResourceAssembly.GetManifestResourceStream(ResourceStrings.GetString(984977310) + shaderFile + vertexShaderExtension));

        var d3dDevice = ((D3DRenderContext)context).D3dDevice;
        VertexShader = new SharpDX.Direct3D11.GeometryShader(d3dDevice, (byte[])primaryBytecode, (ClassLinkage)null);
        try
        {
            if (processGeometryShader)
            {
                secondaryBytecode = ShaderBytecode.FromStream(ResourceAssembly.GetManifestResourceStream(ResourceStrings.GetString(984977310) + shaderFile + geometryShaderExtension));
                GeometryShader = new SharpDX.Direct3D11.GeometryShader(d3dDevice, (byte[])secondaryBytecode, (ClassLinkage)null);
            }
        }
        catch (Exception)
        {
        }

        return true;
    }
    #endregion

    #region Methods : Effect Members

    public override bool IsCompiled
    {
        // Depends only on VertexShader, so a missing GeometryShader does not count as uncompiled.
        get { return VertexShader != null; }
    }

    #endregion

    #region Methods : IEffect Members

    public override void BindShader(DeviceContext context, bool subdivision)
    {
        context.GeometryShader.Set(subdivision ? GeometryShader : VertexShader);

        // A negative slot in X or Y skips that constant buffer, so either binding can be turned
        // off.
        if (GetBindingInfo().X >= 0)
            context.GeometryShader.SetConstantBuffer(GetBindingInfo().X, GetConstantBuffer1());

        if (GetBindingInfo().Y >= 0)
            context.GeometryShader.SetConstantBuffer(GetBindingInfo().Y, GetConstantBuffer2());
    }

    #endregion

    #region Methods : IDisposable Members
    public override void Dispose()
    {
        base.Dispose();

        // The fields are set to null after disposal, so a second Dispose call skips them.
        if (VertexShader != null)
        {
            VertexShader.Dispose();
            VertexShader = null;

            primaryBytecode.Dispose();
            primaryBytecode = null;
        }

        if (GeometryShader != null)
        {
            GeometryShader.Dispose();
            GeometryShader = null;

            secondaryBytecode.Dispose();
            secondaryBytecode = null;
        }
    }
    #endregion
}
