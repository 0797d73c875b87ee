/*
 * Owns an OpenGL framebuffer object and the renderbuffers it may create, and tracks the bound
 * instance through the OglRenderContext field ahux. Construction runs Create, which generates the
 * framebuffer and binds it, then adds renderbuffers or supplied textures. Create then records the
 * completeness status and rebinds the instance that was current before. Attach and Detach keep
 * ahux and the actual binding in step, and Clear detaches the buffer and deletes its objects. The
 * blit methods save the context's framebuffer state, bind two framebuffers to the two blit
 * targets, copy a rectangle and restore the saved state.
 */
using System.Diagnostics;
using devDept.Graphics;
using OpenGL;

internal class OglFrameBuffer : FrameBufferObjectBase
{
    /// <summary>
    /// The public Attach sets this to true, and nothing in this class sets it back to false.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool owned;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected uint FramebufferId;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected uint DepthBufferId;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected uint StencilBufferId;

    /// <summary>
    /// Holds the result of the check in Create. Callers read it through GetFramebufferStatus,
    /// because the constructors discard Create's return value.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected int FramebufferStatus;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected int Width;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected int Height;

    /// <summary>
    /// Stores the size only and creates no GL objects; the public constructors call Create
    /// afterwards.
    /// </summary>
    protected OglFrameBuffer(int width, int height)
    {
        Width = width;
        Height = height;
    }

    public OglFrameBuffer(RenderContextBase context, int width, int height, bool useColor, bool useDepth, bool useStencil)
        : this(context, width, height, useColor, useDepth, useStencil, 0u, 0u)
    {
    }

    public OglFrameBuffer(RenderContextBase context, int width, int height, bool useColor, bool useDepth, bool useStencil, uint colorTexture, uint depthTexture)
        : this(width, height)
    {
        Create(context, useColor, useDepth, useStencil, colorTexture, depthTexture, false);
    }

    public OglFrameBuffer(RenderContextBase context, int width, int height, bool useColor, bool useDepth, bool useStencil, uint colorTexture, uint depthTexture, bool attachStencilTexture)
        : this(width, height)
    {
        Create(context, useColor, useDepth, useStencil, colorTexture, depthTexture, attachStencilTexture);
    }

    public void SetOwned(bool value)
    {
        owned = value;
    }

    public bool IsOwned()
    {
        return owned;
    }

    public int GetFramebufferStatus()
    {
        return FramebufferStatus;
    }

    public int GetWidth()
    {
        return Width;
    }

    public int GetHeight()
    {
        return Height;
    }

    public void Release(RenderContextBase context)
    {
        Clear(context);
    }

    /// <summary>
    /// Detach runs first so that the context stops pointing at this instance; it binds framebuffer
    /// 0 even when another instance was current. The ids are zeroed afterwards, and any id that was
    /// never created is passed to its delete call as 0.
    /// </summary>
    public override void Clear(RenderContextBase context)
    {
        Detach(context);
        gl.DeleteRenderbuffersEXT(DepthBufferId);
        gl.DeleteRenderbuffersEXT(StencilBufferId);
        gl.DeleteFramebuffersEXT(FramebufferId);
        FramebufferId = (DepthBufferId = (StencilBufferId = 0u));
    }

    private int Create(RenderContextBase context, bool useColor, bool useDepth, bool useStencil, uint colorTexture, uint depthTexture, bool attachStencilTexture)
    {
        FramebufferId = gl.GenFramebuffersEXT();
        // Read before Attach overwrites ahux, so the buffer that was current can be rebound at the
        // end. For example, creating B while A is attached leaves A bound afterwards. With nothing
        // attached, the default framebuffer 0 ends up bound.
        OglFrameBuffer previous = ((OglRenderContext)context).ahux;
        Attach(context);
        // The renderbuffer made here, when color is wanted and no color texture is given, is
        // stored in DepthBufferId. The renderbuffer from the next block is stored in
        // StencilBufferId, and Clear deletes both through those fields.
        if (useColor && colorTexture == 0)
        {
            DepthBufferId = gl.GenRenderbuffersEXT();
            gl.BindRenderbufferEXT(36161, DepthBufferId);
            gl.RenderbufferStorageEXT(36161, 6408, GetWidth(), GetHeight());
            gl.FramebufferRenderbufferEXT(36160, 36064, 36161, DepthBufferId);
            gl.BindRenderbufferEXT(36161, 0u);
        }
        else
        {
            DepthBufferId = 0u;
        }
        if (useDepth && depthTexture == 0)
        {
            StencilBufferId = gl.GenRenderbuffersEXT();
            gl.BindRenderbufferEXT(36161, StencilBufferId);
            // When stencil is requested and the packed extension is present, one renderbuffer is
            // attached at two attachment points. Otherwise only one attachment is made, so a
            // stencil request without the extension gets no stencil renderbuffer.
            if (useStencil && ((OglRenderContext)context).gl.EXT_packed_depth_stencil)
            {
                gl.RenderbufferStorageEXT(36161, 34041, GetWidth(), GetHeight());
                gl.FramebufferRenderbufferEXT(36160, 36096, 36161, StencilBufferId);
                gl.FramebufferRenderbufferEXT(36160, 36128, 36161, StencilBufferId);
            }
            else
            {
                gl.RenderbufferStorageEXT(36161, 6402, GetWidth(), GetHeight());
                gl.FramebufferRenderbufferEXT(36160, 36096, 36161, StencilBufferId);
            }
            gl.BindRenderbufferEXT(36161, 0u);
        }
        else
        {
            StencilBufferId = 0u;
        }
        if (colorTexture != 0)
        {
            gl.FramebufferTexture2DEXT(36160, 36064, 3553, colorTexture, 0);
        }
        if (depthTexture != 0)
        {
            gl.FramebufferTexture2DEXT(36160, 36096, 3553, depthTexture, 0);
            if (attachStencilTexture)
            {
                gl.FramebufferTexture2DEXT(36160, 36128, 3553, depthTexture, 0);
            }
            // When there is a depth texture and no color source of either kind, draw buffer and
            // read buffer selection are both set to 0.
            if (!useColor && colorTexture == 0)
            {
                gl.DrawBuffer(0);
                gl.ReadBuffer(0);
            }
        }
        FramebufferStatus = gl.CheckFramebufferStatusEXT(36160);
        // The boolean result is ignored; the call only appends a message to the shared issues log
        // for a listed status code.
        IsFramebufferComplete(GetFramebufferStatus());
        if (previous != null)
        {
            previous.Attach(context);
        }
        else
        {
            Detach(context);
        }
        return GetFramebufferStatus();
    }

    public void BindFramebuffer(int target)
    {
        gl.BindFramebufferEXT(target, FramebufferId);
    }

    public void UnbindFramebuffer(int target)
    {
        gl.BindFramebufferEXT(target, 0u);
    }

    /// <summary>
    /// A status code that is not listed produces no message. The method returns true only for
    /// 36053, so a listed code logs a message and returns false, and any other unlisted code
    /// returns false without a message.
    /// </summary>
    internal static bool IsFramebufferComplete(int status)
    {
        string text = string.Empty;
        switch (status)
        {
            case 36054:
                text = StringTable.lha(873645540);
                break;
            case 36055:
                text = StringTable.lha(873658930);
                break;
            case 36057:
                text = StringTable.lha(873658880);
                break;
            case 36058:
                text = StringTable.lha(873658990);
                break;
            case 36059:
                text = StringTable.lha(873659057);
                break;
            case 36060:
                text = StringTable.lha(873659036);
                break;
            case 36061:
                text = StringTable.lha(873659115);
                break;
        }
        if (!string.IsNullOrEmpty(text))
        {
            RenderContextBase.GraphicalIssues.AppendLine(text);
        }
        return status == 36053;
    }

    public void Attach(RenderContextBase context)
    {
        SetOwned(true);
        Attach(context, FramebufferId);
    }

    /// <summary>
    /// Stores this instance in ahux before binding. Create reads this field back as the previous
    /// buffer.
    /// </summary>
    private void Attach(RenderContextBase context, uint framebuffer)
    {
        ((OglRenderContext)context).ahux = this;
        gl.BindFramebufferEXT(36160, framebuffer);
    }

    public static void Detach(RenderContextBase context)
    {
        ((OglRenderContext)context).ahux = null;
        gl.BindFramebufferEXT(36160, 0u);
    }

    public void BlitFrom(RenderContextBase context, int mask, OglFrameBuffer other)
    {
        BlitFrom(context, 0, 0, GetWidth(), GetHeight(), mask, other);
    }

    /// <summary>
    /// This instance is bound to target 36009, and the other buffer is bound to 36008; when other
    /// is null, the default framebuffer 0 takes 36008. BlitTo runs the same steps with the two
    /// targets swapped. The overloads without coordinates copy from (0, 0) to this instance's
    /// (width, height), for example (0, 0) to (640, 480) for a 640 by 480 buffer.
    /// </summary>
    public void BlitFrom(RenderContextBase context, int x0, int y0, int x1, int y1, int mask, OglFrameBuffer other)
    {
        context.PushCurrentFBO();
        BindFramebuffer(36009);
        if (other != null)
        {
            other.BindFramebuffer(36008);
        }
        else
        {
            gl.BindFramebufferEXT(36008, 0u);
        }
        Blit(context, x0, y0, x1, y1, mask);
        context.RestoreFBO();
    }

    public void BlitTo(RenderContextBase context, int mask, OglFrameBuffer other)
    {
        BlitTo(context, 0, 0, GetWidth(), GetHeight(), mask, other);
    }

    public void BlitTo(RenderContextBase context, int x0, int y0, int x1, int y1, int mask, OglFrameBuffer other)
    {
        context.PushCurrentFBO();
        BindFramebuffer(36008);
        if (other != null)
        {
            other.BindFramebuffer(36009);
        }
        else
        {
            gl.BindFramebufferEXT(36009, 0u);
        }
        Blit(context, x0, y0, x1, y1, mask);
        context.RestoreFBO();
    }

    /// <summary>
    /// The source and destination rectangles are identical, so no scaling happens. Both targets are
    /// set back to 0 before the caller's RestoreFBO runs.
    /// </summary>
    private static void Blit(RenderContextBase context, int x0, int y0, int x1, int y1, int mask)
    {
        gl.BlitFramebufferEXT(x0, y0, x1, y1, x0, y0, x1, y1, mask, 9728);
        gl.BindFramebufferEXT(36008, 0u);
        gl.BindFramebufferEXT(36009, 0u);
    }
}
