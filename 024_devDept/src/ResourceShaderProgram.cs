/*
 * Shader program that reads its vertex and pixel bytecode from the manifest resources of
 * ownerAssembly. The constructor only records names, slots and a suffix set chosen by feature
 * level. Compile must run before drawing: it loads a primary pair and, when asked, an auxiliary
 * pair, then creates the native shaders and a record from the vertex bytecode. The drawing methods
 * choose the auxiliary or primary pair by a flag. Dispose releases everything, which makes
 * IsCompiled false again.
 */
using System;
using System.Diagnostics;
using devDept.Graphics;

internal class ResourceShaderProgram<TSegment, TCommand> : ShaderPipeline<TSegment, TCommand>
    where TSegment : struct, ISegmentSink
    where TCommand : struct, ICommandSink
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string vertexName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string pixelName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private InputElement[] inputElements;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private SharpDX.Point primarySlots;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private SharpDX.Point auxSlots;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string primaryVertexSuffix;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string primaryPixelSuffix;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string auxVertexSuffix;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string auxPixelSuffix;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool loadAux;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BinaryBlob PrimaryVertexResource;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BinaryBlob PrimaryPixelResource;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BinaryBlob AuxVertexResource;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BinaryBlob AuxPixelResource;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ComViewHandle primaryVertexShader;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ComObjectHandle2 primaryPixelShader;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ComViewHandle auxVertexShader;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ComObjectHandle2 auxPixelShader;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private SharpDX.Point primaryBinding;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private SharpDX.Point auxBinding;

    /// <summary>
    /// Overload for a vertex shader and pixel shader that share one resource base name.
    /// </summary>
    public ResourceShaderProgram(NativeSession session, ItemTag level, string name, InputElement[] inputElements, SharpDX.Point primarySlots, SharpDX.Point auxSlots, bool loadAux = true)
        : this(session, level, name, name, inputElements, primarySlots, auxSlots, loadAux)
    {
    }

    public ResourceShaderProgram(NativeSession session, ItemTag level, string vertexName, string pixelName, InputElement[] inputElements, SharpDX.Point primarySlots, SharpDX.Point auxSlots, bool loadAux = true)
        : base(session)
    {
        // Level_9_3 selects one set of four resource-name suffixes, and every other level selects
        // the other set. Compile appends each suffix to a base name.
        primaryVertexSuffix = level == ItemTag.Level_9_3 ? StringTable.lha(873640881) : StringTable.lha(873640775);
        primaryPixelSuffix = level == ItemTag.Level_9_3 ? StringTable.lha(873640849) : StringTable.lha(873640871);
        auxVertexSuffix = level == ItemTag.Level_9_3 ? StringTable.lha(873640956) : StringTable.lha(873640839);
        auxPixelSuffix = level == ItemTag.Level_9_3 ? StringTable.lha(873639990) : StringTable.lha(873640921);
        this.vertexName = vertexName;
        this.pixelName = pixelName;
        this.inputElements = inputElements;
        this.primarySlots = primarySlots;
        this.auxSlots = auxSlots;
        this.loadAux = loadAux;
    }

    /// <summary>
    /// This is true from a successful Compile until Dispose sets the primary vertex shader to null.
    /// </summary>
    public override bool IsCompiled
    {
        get { return primaryVertexShader != null; }
    }

    public override bool Compile(RenderContextBase context)
    {
        // Each resource name is the fixed prefix, then the base name, then the suffix. The primary
        // loads sit outside the try, so any exception they raise leaves Compile.
        PrimaryVertexResource = BinaryBlob.Wrap(ownerAssembly.GetManifestResourceStream(StringTable.lha(873629290) + vertexName + primaryVertexSuffix));
        PrimaryPixelResource = BinaryBlob.Wrap(ownerAssembly.GetManifestResourceStream(StringTable.lha(873629290) + pixelName + primaryPixelSuffix));

        try
        {
            // Any exception while loading the auxiliary pair is absorbed. If an auxiliary resource
            // is left null, or loadAux is false, the auxiliary shader reuses the primary one
            // below.
            if (loadAux)
            {
                AuxVertexResource = BinaryBlob.Wrap(ownerAssembly.GetManifestResourceStream(StringTable.lha(873629290) + vertexName + auxVertexSuffix));
                AuxPixelResource = BinaryBlob.Wrap(ownerAssembly.GetManifestResourceStream(StringTable.lha(873629290) + pixelName + auxPixelSuffix));
            }
        }
        catch (Exception)
        {
        }

        // The context must be a D3DRenderContext; any other type throws InvalidCastException here.
        NativeSession session = ((D3DRenderContext)context).ahoc;

        primaryVertexShader = new ComViewHandle(session, (byte[])PrimaryVertexResource, (ShaderOptions)null);
        primaryPixelShader = new ComObjectHandle2(session, (byte[])PrimaryPixelResource, (ShaderOptions)null);
        // Without auxiliary bytecode, the auxiliary fields point at the primary shaders, so useAux
        // = true still binds the primary pair.
        auxVertexShader = AuxVertexResource != null ? new ComViewHandle(session, (byte[])AuxVertexResource, (ShaderOptions)null) : primaryVertexShader;
        auxPixelShader = AuxPixelResource != null ? new ComObjectHandle2(session, (byte[])AuxPixelResource, (ShaderOptions)null) : primaryPixelShader;

        // The record is built from the primary vertex bytecode and the input elements. After that,
        // the slot points given to the constructor become the live bindings.
        SeekRecord(new NativeSessionHandle(session, (byte[])PrimaryVertexResource, inputElements));
        SetPrimaryBinding(primarySlots);
        SetAuxBinding(auxSlots);

        return true;
    }

    /// <summary>
    /// This switches shaders only and binds no buffers. After Compile the auxiliary fields are set,
    /// so the null checks skip binding only before Compile or after Dispose.
    /// </summary>
    public override void SetEnabled(DrawContext context, bool useAux)
    {
        if (auxVertexShader != null)
            context.ojf().sbv(useAux ? auxVertexShader : primaryVertexShader);

        if (auxPixelShader != null)
            context.ojh().sbv(useAux ? auxPixelShader : primaryPixelShader);
    }

    public SharpDX.Point PrimaryBinding()
    {
        return primaryBinding;
    }

    private void SetPrimaryBinding(SharpDX.Point value)
    {
        primaryBinding = value;
    }

    public SharpDX.Point AuxBinding()
    {
        return auxBinding;
    }

    private void SetAuxBinding(SharpDX.Point value)
    {
        auxBinding = value;
    }

    public override void Dispose()
    {
        base.Dispose();

        // The record is disposed and cleared first, so a second Dispose finds null and skips it.
        if (ReadRecord() != null)
        {
            ReadRecord().Dispose();
            SeekRecord(null);
        }

        // Each resource is released together with its shader, and only when that shader exists.
        ReleaseShader(primaryVertexShader, ref PrimaryVertexResource);
        ReleaseShader(primaryPixelShader, ref PrimaryPixelResource);
        ReleaseShader(auxVertexShader, ref AuxVertexResource);
        ReleaseShader(auxPixelShader, ref AuxPixelResource);

        primaryVertexShader = auxVertexShader = null;
        primaryPixelShader = auxPixelShader = null;
    }

    /// <summary>
    /// Disposes the bytecode blob and clears the caller's field through ref, then disposes the
    /// shader. Nothing happens when the shader is null.
    /// </summary>
    private void ReleaseShader(IDisposable shader, ref BinaryBlob resource)
    {
        if (shader != null)
        {
            resource?.Dispose();
            resource = null;
            shader.Dispose();
        }
    }

    /// <summary>
    /// Binds the chosen pair: the vertex shader to ojf() and the pixel shader to ojh(). X of each
    /// binding point is the slot for GetVertexBuffer() and Y is the slot for GetPixelBuffer().
    /// PrimaryBinding slots go to ojf() and AuxBinding slots go to ojh(), and a negative slot skips
    /// that bind. For example, a PrimaryBinding of (0, -1) binds only the vertex buffer, at slot 0
    /// through ojf().
    /// </summary>
    public override void __n4cc2d032d3f661c99bdec16e(DrawContext context, bool useAux)
    {
        context.ojf().sbv(useAux ? auxVertexShader : primaryVertexShader);
        context.ojh().sbv(useAux ? auxPixelShader : primaryPixelShader);

        if (PrimaryBinding().X >= 0)
            context.ojf().msk(PrimaryBinding().X, GetVertexBuffer());

        if (AuxBinding().X >= 0)
            context.ojh().msk(AuxBinding().X, GetVertexBuffer());

        if (GetPixelBuffer() != null)
        {
            if (PrimaryBinding().Y >= 0)
                context.ojf().msk(PrimaryBinding().Y, GetPixelBuffer());

            if (AuxBinding().Y >= 0)
                context.ojh().msk(AuxBinding().Y, GetPixelBuffer());
        }
    }
}
