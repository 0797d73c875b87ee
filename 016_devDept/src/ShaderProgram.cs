/*
 * Loads precompiled vertex and pixel shader bytecode from resources embedded in ShaderAssembly and
 * turns it into Direct3D 11 shader objects, an input layout and constant-buffer slot settings. The
 * constructor only records names and picks resource-name suffixes by feature level; nothing
 * touches the GPU until Compile runs. An optional second shader pair can be loaded, and where it
 * is missing the extra shaders fall back to the main ones. ApplyState and ApplyFlag then switch
 * between the pairs with one flag, and Dispose releases the shaders, their bytecode and the input
 * layout.
 */
using System;
using devDept.Geometry;
using devDept.Graphics;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;

using BlendState = SharpDX.Direct3D11.BlendState;
using Buffer = SharpDX.Direct3D11.Buffer;
using DepthStencilState = SharpDX.Direct3D11.DepthStencilState;
using Device = SharpDX.Direct3D11.Device;
using D3DRenderContext = devDept.Graphics.D3DRenderContext;
using Resource = SharpDX.Direct3D11.Resource;


class ShaderProgram<BufferPerFrame, BufferPerObject> : ShaderBufferBase<BufferPerFrame, BufferPerObject> where BufferPerFrame : struct, IRenderItem where BufferPerObject : struct, IRenderTarget {
    private string vertexShaderName;
    private string pixelShaderName;
    private InputElement[] inputElements;
    /// <summary>
    /// Slot settings as passed to the constructor; Compile copies them into _apsVertex and
    /// _apsPixel, which are the ones ApplyState reads.
    /// </summary>
    private ConstantBufferSlots apsVertex;
    private ConstantBufferSlots apsPixel;
    private string VSFileExtension;
    private string PSFileExtension;
    private string VSFileExtensionExtra;
    private string PSFileExtensionExtra;
    /// <summary>
    /// When false, Compile does not try to load the extra pair.
    /// </summary>
    private bool hasExtraCompiledShaders;
    /// <summary>
    /// Bytecode stays referenced after Compile; the vertex bytecode also builds the input layout.
    /// </summary>
    public ShaderBytecode VertexBytecode;
    public ShaderBytecode PixelBytecode;
    public ShaderBytecode VertexBytecodeAlt;
    public ShaderBytecode PixelBytecodeAlt;
    private VertexShader VertexShader;
    private PixelShader PixelShader;
    private VertexShader VertexShaderExtra;
    private PixelShader PixelShaderExtra;
    /// <summary>
    /// These keep their default value until Compile runs.
    /// </summary>
    private ConstantBufferSlots _apsVertex;
    private ConstantBufferSlots _apsPixel;

    public ShaderProgram(Device device, SharpDX.Direct3D.FeatureLevel featureLevel, string shaderName, InputElement[] inputElements, ConstantBufferSlots apsVertex, ConstantBufferSlots apsPixel, bool useExtraCompiledShaders = true)
        : this(device, featureLevel, shaderName, shaderName, inputElements, apsVertex, apsPixel, useExtraCompiledShaders) {
    }

    public ShaderProgram(Device device, SharpDX.Direct3D.FeatureLevel featureLevel, string vertexShaderName, string pixelShaderName, InputElement[] inputElements, ConstantBufferSlots apsVertex, ConstantBufferSlots apsPixel, bool useExtraCompiledShaders = true)
        : base(device) {
        // Level_9_3 devices read bytecode under one pair of resource suffixes and every other
        // feature level under another; the extra pair gets its own suffixes chosen the same way.
        VSFileExtension = featureLevel == SharpDX.Direct3D.FeatureLevel.Level_9_3 ? ResourceStrings.GetString(-575140) : ResourceStrings.GetString(-575198);
        PSFileExtension = featureLevel == SharpDX.Direct3D.FeatureLevel.Level_9_3 ? ResourceStrings.GetString(-575108) : ResourceStrings.GetString(-575166);

        VSFileExtensionExtra = featureLevel == SharpDX.Direct3D.FeatureLevel.Level_9_3 ? ResourceStrings.GetString(-575095) : ResourceStrings.GetString(-575134);
        PSFileExtensionExtra = featureLevel == SharpDX.Direct3D.FeatureLevel.Level_9_3 ? ResourceStrings.GetString(-575021) : ResourceStrings.GetString(-575052);

        this.vertexShaderName = vertexShaderName;
        this.pixelShaderName = pixelShaderName;
        this.inputElements = inputElements;
        this.apsVertex = apsVertex;
        this.apsPixel = apsPixel;
        hasExtraCompiledShaders = useExtraCompiledShaders;
    }

    /// <summary>
    /// Dispose sets VertexShader back to null, so a disposed program reports that it is not
    /// compiled.
    /// </summary>
    public override bool IsCompiled {
        get { return VertexShader != null; }
    }
    public override bool Compile(RenderContextBase renderContextBase) {
        // Compile Vertex and Pixel shaders
        VertexBytecode = ShaderBytecode.FromStream(
            ShaderAssembly.GetManifestResourceStream(ResourceStrings.GetString(-579202) + vertexShaderName + VSFileExtension));

        PixelBytecode = ShaderBytecode.FromStream(
            ShaderAssembly.GetManifestResourceStream(ResourceStrings.GetString(-579202) + pixelShaderName + PSFileExtension));

        // Any exception while loading the extra pair is swallowed; the alternate bytecode stays
        // unset and the extra shaders below fall back to the main ones.
        try {
            if (hasExtraCompiledShaders) {
                VertexBytecodeAlt = ShaderBytecode.FromStream(
                ShaderAssembly.GetManifestResourceStream(ResourceStrings.GetString(-579202) + vertexShaderName + VSFileExtensionExtra));
                PixelBytecodeAlt = ShaderBytecode.FromStream(
                    ShaderAssembly.GetManifestResourceStream(ResourceStrings.GetString(-579202) + pixelShaderName + PSFileExtensionExtra));
            }
        } catch (Exception) {
        }

        // Compile expects a D3DRenderContext; any other RenderContextBase fails this cast.
        var device = ((D3DRenderContext)renderContextBase).iqg;

        VertexShader = new VertexShader(device, VertexBytecode);
        PixelShader = new PixelShader(device, PixelBytecode);

        // Without alternate bytecode, the extra fields reference the same shader objects as the
        // main ones.
        VertexShaderExtra = VertexBytecodeAlt != null ? new VertexShader(device, VertexBytecodeAlt) : VertexShader;
        PixelShaderExtra = PixelBytecodeAlt != null ? new PixelShader(device, PixelBytecodeAlt) : PixelShader;

        // Direct3D checks the input layout against the vertex shader's input signature, so
        // inputElements must match it.
        SetInputLayout(new InputLayout(device, VertexBytecode, inputElements));

        SetVertexSlots(apsVertex);
        SetPixelSlots(apsPixel);

        return (true);
    }

    /// <summary>
    /// Only switches shaders and leaves constant buffers alone, unlike ApplyState; before Compile
    /// the extra fields are null and nothing is set.
    /// </summary>
    public override void ApplyFlag(DeviceContext deviceContext, bool useExtra) {
        if (VertexShaderExtra != null) deviceContext.VertexShader.Set(useExtra ? VertexShaderExtra : VertexShader);
        if (PixelShaderExtra != null) deviceContext.PixelShader.Set(useExtra ? PixelShaderExtra : PixelShader);
    }

    public ConstantBufferSlots GetVertexSlots() {
        return _apsVertex;
    }

    private void SetVertexSlots(ConstantBufferSlots value) {
        _apsVertex = value;
    }

    public ConstantBufferSlots GetPixelSlots() {
        return _apsPixel;
    }

    private void SetPixelSlots(ConstantBufferSlots value) {
        _apsPixel = value;
    }

    public override void Dispose() {
        base.Dispose();

        // The object returned by __nf7b61130ddd30b7dbeebe46b is disposed before
        // SetInputLayout(null) is called.
        if (__nf7b61130ddd30b7dbeebe46b() != null) {
            __nf7b61130ddd30b7dbeebe46b().Dispose();
            SetInputLayout(null);
        }

        DisposeShader(VertexShader, ref VertexBytecode);
        DisposeShader(PixelShader, ref PixelBytecode);
        DisposeShader(VertexShaderExtra, ref VertexBytecodeAlt);
        DisposeShader(PixelShaderExtra, ref PixelBytecodeAlt);
        VertexShader = VertexShaderExtra = null;
        PixelShader = PixelShaderExtra = null;
    }

    /// <summary>
    /// Bytecode is released only together with a non-null shader, and the ref parameter lets the
    /// caller's field itself be set to null.
    /// </summary>
    private void DisposeShader(IDisposable shader, ref ShaderBytecode shaderByteCode) {
        if (shader != null) {
            shaderByteCode?.Dispose();
            shaderByteCode = null;
            shader.Dispose();
        }
    }

    /// <summary>
    /// Selects the main or extra shader pair, then binds the transform buffer at slot cvl and the
    /// material buffer at slot cvm for each stage. A negative slot skips that stage, and the
    /// material buffer is bound only when it exists.
    /// </summary>
    public override void ApplyState(DeviceContext deviceContext, bool useExtra) {
        deviceContext.VertexShader.Set(useExtra ? VertexShaderExtra : VertexShader);
        deviceContext.PixelShader.Set(useExtra ? PixelShaderExtra : PixelShader);

        if (GetVertexSlots().cvl >= 0) deviceContext.VertexShader.SetConstantBuffer(GetVertexSlots().cvl, GetTransformBuffer());
        if (GetPixelSlots().cvl >= 0) deviceContext.PixelShader.SetConstantBuffer(GetPixelSlots().cvl, GetTransformBuffer());

        if (GetMaterialBuffer() != null) {
            if (GetVertexSlots().cvm >= 0) deviceContext.VertexShader.SetConstantBuffer(GetVertexSlots().cvm, GetMaterialBuffer());
            if (GetPixelSlots().cvm >= 0) deviceContext.PixelShader.SetConstantBuffer(GetPixelSlots().cvm, GetMaterialBuffer());
        }
    }
}
