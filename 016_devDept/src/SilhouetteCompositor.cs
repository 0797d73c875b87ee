/*
 * Builds and manages the OpenGL off-screen targets and shaders used for silhouette compositing: a
 * single-channel clean-depth texture, two color textures and a 2x2 white texture, with the first
 * three each wired to a render target. InitTargets recreates all of them for a given size, and
 * FreeTargets releases the targets. InitShaders creates four shaders, registers them with the
 * context and compiles them, and SetTarget binds one of the three targets by type. Both init
 * methods return false instead of throwing when the context lacks the needed support.
 */
using System;
using System.Drawing;
using System.Text;
using devDept;
using devDept.Graphics;

internal sealed class SilhouetteCompositor : SilhoCompositingBase
{
    private RenderTarget CleanDepthTarget;
    private RenderTarget SilhoColorTarget0;
    private RenderTarget SilhoColorTarget1;

    public SilhouetteCompositor()
    {
    }

    /// <returns>true if the function succeeds, false otherwise.</returns>

    protected override bool InitTargets(Size size)
    {
        var ret = true;

        var ctx = (OglRenderContext)this.ParentRenderContext;

        // Without framebuffer objects and framebuffer blit support, nothing is created and the
        // caller gets false.
        if (!ctx.HasFBO() || !ctx.HasFBBlit()) return false;

        // Earlier textures and targets are released first, so calling this again for a new size
        // replaces them instead of keeping the old GPU objects.
        _cleanDepthTexture?.Dispose();
        _silhoColorTexture0?.Dispose();
        _silhoColorTexture1?.Dispose();
        _solidWhiteTexture?.Dispose();

        CleanDepthTarget?.czl(ctx);
        SilhoColorTarget0?.czl(ctx);
        SilhoColorTarget1?.czl(ctx);

        // GL_R32F, GL_RED, GL_FLOAT
        _cleanDepthTexture = new OGLTexture(ctx, (uint)size.Width, (uint)size.Height, textureFilteringFunctionType.Linear, textureFilteringFunctionType.Linear, false, false, 33326, 6403, 5126, IntPtr.Zero);

        CreateTexture(ref _silhoColorTexture0, size);
        CreateTexture(ref _silhoColorTexture1, size);

        //For the final silhouette texture we use a blank 2x2 texture...
        // GL_RGBA8, GL_RGBA, GL_UNSIGNED_INT
        _solidWhiteTexture = new OGLTexture(ctx, 2, 2, textureFilteringFunctionType.Linear, textureFilteringFunctionType.Linear, false, false, 32856, 6408, 5125, IntPtr.Zero);

        // The bitmap only feeds the texture upload; the finally block disposes it even if Load
        // throws.
        var b = new Bitmap(2, 2, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

        try
        {
            // ...Loaded with all white pixels (using the upside rect coordinates thing!)
#pragma warning disable CS0618
            b.SetPixel(0, 1, System.Drawing.Color.White);
            b.SetPixel(1, 1, System.Drawing.Color.White);
            b.SetPixel(0, 0, System.Drawing.Color.White);
            b.SetPixel(1, 0, System.Drawing.Color.White);
#pragma warning restore CS0618

            ((Texture)_solidWhiteTexture).Load(this.ParentRenderContext, b, textureFilteringFunctionType.Linear, textureFilteringFunctionType.Linear, false, false, false, false, false);
        }
        finally
        {
            b.Dispose();
        }

        // Create Offscreen Buffers...
        CleanDepthTarget = new RenderTarget(this.ParentRenderContext, size.Width, size.Height, false, false, false, ((OGLTexture)_cleanDepthTexture).Name, 0, false);
        SilhoColorTarget0 = new RenderTarget(this.ParentRenderContext, size.Width, size.Height, false, false, false, ((OGLTexture)_silhoColorTexture0).Name, 0, false);
        SilhoColorTarget1 = new RenderTarget(this.ParentRenderContext, size.Width, size.Height, false, false, false, ((OGLTexture)_silhoColorTexture1).Name, 0, false);

        // Uses & rather than &&, so each target's czp check runs even after one fails; any single
        // false makes the whole result false.
        ret = ret & RenderTarget.czp(CleanDepthTarget.czi()) & RenderTarget.czp(SilhoColorTarget0.czi()) & RenderTarget.czp(SilhoColorTarget1.czi());

        if (ret)
        {
            //Clear newly created FBOs
            Clear(ctx, CleanDepthTarget, true, true);
            Clear(ctx, SilhoColorTarget0, true, true);
            Clear(ctx, SilhoColorTarget1, true, true);
        }

        return ret;
    }

    private void Clear(OglRenderContext ctx, RenderTarget fbo, bool clearColor, bool clearDepth)
    {
        // Binds the target with izt, clears color to Color.Empty (all ARGB components zero) and
        // depth as requested, then calls RestoreFBO.
        ctx.izt(fbo);
        if (clearColor) ctx.ClearColor(System.Drawing.Color.Empty);
        if (clearDepth) ctx.ClearDepthStencil(true, false, 0);
        ctx.RestoreFBO();
    }

    protected override void FreeTargets()
    {
        base.FreeTargets();

        var ctx = (OglRenderContext)this.ParentRenderContext;

        var fboManager = ctx.ixo;

        // Each target is released and then set to null, so the ?. calls in InitTargets and any
        // second FreeTargets skip it.
        CleanDepthTarget?.czl(this.ParentRenderContext);
        CleanDepthTarget = null;

        SilhoColorTarget0?.czl(this.ParentRenderContext);
        SilhoColorTarget0 = null;

        SilhoColorTarget1?.czl(this.ParentRenderContext);
        SilhoColorTarget1 = null;

        // Runs after all three targets are released, and is skipped when the context's ixo is
        // null.
        fboManager?.czq(this.ParentRenderContext);
    }

    /// <summary>
    /// Takes the field by ref, so both color textures are created through one path with the same
    /// size and format.
    /// </summary>
    private void CreateTexture(ref TextureBase texture, Size size)
    {
        // GL_RGBA16F, GL_RGBA, GL_FLOAT
        texture = new OGLTexture(this.ParentRenderContext, (uint)size.Width, (uint)size.Height, textureFilteringFunctionType.Linear, textureFilteringFunctionType.Linear, false, false, 34842, 6408, 5126, IntPtr.Zero);
    }

    #region Shaders (GLSL)

    protected override bool InitShaders()
    {
        // The shaders here are GLSL, so any context that is not OpenGL returns false before
        // anything is created.
        if (!(this.ParentRenderContext is OglRenderContext)) return false;

        var ctx = (OglRenderContext)this.ParentRenderContext;

        // GLSL 3.30 is required, so a version below 3 or a 3.x with minor below 3 is rejected by
        // this check.
        if (ctx.RendererVersion.Major < 3) return false;
        // For example, a 3.20 language version fails on the minor check, while 4.10 passes because
        // the minor is checked only when the major is 3.
        if (!ctx.ShadersSupported || ctx.ShadingLanguageVersion.Major < 3 || (ctx.ShadingLanguageVersion.Major == 3 && ctx.ShadingLanguageVersion.Minor < 3)) return false; // min 3.30

        var ret = true;

        var shaderFactory = new ShaderFactory2();

        // Inflate shader
        this.InflateSilho = shaderFactory.cpo(shaderType.Inflate);
        ctx.Shaders.Add(shaderType.Inflate, this.InflateSilho);

        // Silhouette computation shader
        this.ComputeSilho = shaderFactory.cpo(shaderType.Silho);
        ctx.Shaders.Add(shaderType.Silho, this.ComputeSilho);

        // Clean Depth buffer shader
        this.CleanDepth = shaderFactory.cpo(shaderType.CleanDepth);
        ctx.Shaders.Add(shaderType.CleanDepth, this.CleanDepth);

        // FXAA shader
        this.FXAA = shaderFactory.cpo(shaderType.Fxaa);
        ctx.Shaders.Add(shaderType.Fxaa, this.FXAA);

        // Uses & so all four shaders compile and report even when an earlier one fails; the result
        // is true only if every compile succeeds.
        return ret &
            this.InflateSilho.Compile(ctx) &
            this.ComputeSilho.Compile(ctx) &
            this.CleanDepth.Compile(ctx) &
            this.FXAA.Compile(ctx);
    }

    #endregion

    protected internal override void SetTarget(silhoTargetType targetType)
    {
        var ctx = (OglRenderContext)this.ParentRenderContext;

        RenderTarget fbo = null;
        // Maps the target type to its render target; any other type throws GraphicsException
        // instead of binding nothing.
        switch (targetType)
        {
            case silhoTargetType.CleanDepth:
                {
                    fbo = CleanDepthTarget;
                    break;
                }
            case silhoTargetType.Image0:
                {
                    fbo = SilhoColorTarget0;
                    break;
                }
            case silhoTargetType.Image1:
                {
                    fbo = SilhoColorTarget1;
                    break;
                }
            default:
                {
                    throw new GraphicsException(ResourceStrings.GetString(-579277));
                }
        }

        ctx.izt(fbo);
    }
}
