/*
 * Manages an OpenGL framebuffer object through EXT calls. It either creates its own color and
 * depth or depth-stencil renderbuffers, or attaches textures supplied by the caller, and then
 * records the completeness status. It also blits rectangles between framebuffers. Attach and
 * Detach keep the OglRenderContext's CurrentFrameBufferObjectReadOnly in step with the GL binding.
 * Create reads that value before binding and restores it afterwards. Every method that takes a
 * context casts it to OglRenderContext, so any other context type throws.
 */
using System.Diagnostics;
using devDept.Graphics;

class FrameBufferObject : FrameBufferObjectBase
{
    private const int Framebuffer = 36160;
    private const int Renderbuffer = 36161;
    private const int ReadFramebuffer = 36008;
    private const int DrawFramebuffer = 36009;
    private const int ColorAttachment0 = 36064;
    private const int DepthAttachment = 36096;
    private const int StencilAttachment = 36128;
    private const int Rgba = 6408;
    private const int DepthStencil = 34041;
    private const int DepthComponent = 6402;
    private const int Texture2D = 3553;
    private const int None = 0;
    private const int Nearest = 9728;
    private const int DepthBufferBit = 256;
    private const int FramebufferComplete = 36053;
    private const int FramebufferIncompleteAttachment = 36054;
    private const int FramebufferIncompleteMissingAttachment = 36055;
    private const int FramebufferIncompleteDimensions = 36057;
    private const int FramebufferIncompleteFormats = 36058;
    private const int FramebufferIncompleteDrawBuffer = 36059;
    private const int FramebufferIncompleteReadBuffer = 36060;
    private const int FramebufferUnsupported = 36061;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    private bool isBound = default(bool);
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    protected uint FramebufferId = default(uint);
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    protected uint ColorBufferId = default(uint);
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    protected uint DepthBufferId = default(uint);
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    protected int Status = default(int);
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    protected int Width = default(int);
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    protected int Height = default(int);
    /// <summary>
    /// Stores the size only and creates no GL objects. The public constructors call Create after
    /// this.
    /// </summary>
    protected FrameBufferObject(int width, int height)
    {
        this.Width = width;
        this.Height = height;
    }
    /// <summary>
    /// Passing 0 for both ids makes Create allocate its own renderbuffers for whichever maps are
    /// requested.
    /// </summary>
    public FrameBufferObject(RenderContextBase renCtx, int width, int height, bool hasRenderMap, bool hasDepthMap, bool hasStencilMap) : this(renCtx, width, height, hasRenderMap, hasDepthMap, hasStencilMap, 0, 0)
    {
    }
    /// <summary>
    /// isExternalRb is false here, so a supplied depth texture is attached as depth only, not as
    /// stencil.
    /// </summary>
    public FrameBufferObject(RenderContextBase renCtx, int width, int height, bool hasRenderMap, bool hasDepthMap, bool hasStencilMap, uint renderBufferId, uint depthStencilMapID) : this(width, height)
    {
        this.Create(renCtx, hasRenderMap, hasDepthMap, hasStencilMap, renderBufferId, depthStencilMapID, false);
    }
    public FrameBufferObject(RenderContextBase renCtx, int width, int height, bool hasRenderMap, bool hasDepthMap, bool hasStencilMap, uint renderBufferId, uint depthStencilMapID, bool isExternalRb) : this(width, height)
    {
        this.Create(renCtx, hasRenderMap, hasDepthMap, hasStencilMap, renderBufferId, depthStencilMapID, isExternalRb);
    }
    public void SetAttached(bool flag)
    {
        this.isBound = flag;
    }
    public bool IsAttached()
    {
        return this.isBound;
    }
    public int GetStatus()
    {
        return this.Status;
    }
    public int GetWidth()
    {
        return this.Width;
    }
    public int GetHeight()
    {
        return this.Height;
    }
    public void Reset(RenderContextBase renCtx)
    {
        Clear(renCtx);
    }
    public override void Clear(RenderContextBase renCtx)
    {
        // Detach runs first and unbinds whatever framebuffer is current, not only this one. Only
        // renderbuffers created by Create are deleted, because the ids of textures supplied by the
        // caller were never stored.
        Detach(renCtx);
        //unbind and delete render buffer
        OpenGL.gl.DeleteRenderbuffersEXT(this.ColorBufferId);
        //unbind and delete depth buffer
        OpenGL.gl.DeleteRenderbuffersEXT(this.DepthBufferId);
        //unbind and delete frame buffer
        OpenGL.gl.DeleteFramebuffersEXT(this.FramebufferId);
        // Zeroing the ids means a second Clear passes only zero ids.
        this.FramebufferId = this.ColorBufferId = this.DepthBufferId = 0;
    }
    /// <summary>
    /// Returns the completeness status, although the constructors ignore it. An incomplete
    /// framebuffer does not throw: its message goes to GraphicalIssues and the code stays in
    /// Status.
    /// </summary>
    int Create(RenderContextBase renCtx, bool hasRenderMap, bool hasDepthMap, bool hasStencilMap, uint renderBufferId, uint depthStencilMapID, bool isExternalRb)
    {
        //Create frame buffer
        this.FramebufferId = OpenGL.gl.GenFramebuffersEXT();
        //bind FrameBufferName (all further operations will be made with it)

        FrameBufferObject prevFBO = ((OglRenderContext)renCtx).CurrentFrameBufferObjectReadOnly;
        // Binding here makes the attach calls below apply to this framebuffer. Attach also marks
        // this object as the context's current FBO, which is why the previous FBO is read before
        // this call.
        this.Attach(renCtx);


        // generate and bind color buffer with the same size as given one
        if (hasRenderMap && renderBufferId == 0)
        {
            // A renderbuffer is made only when a color map is wanted and no texture id is
            // supplied. It uses RGBA storage at Width by Height.
            this.ColorBufferId = OpenGL.gl.GenRenderbuffersEXT();
            OpenGL.gl.BindRenderbufferEXT.Invoke(Renderbuffer, this.ColorBufferId);
            OpenGL.gl.RenderbufferStorageEXT.Invoke(Renderbuffer, Rgba, this.GetWidth(), this.GetHeight());
            OpenGL.gl.FramebufferRenderbufferEXT.Invoke(Framebuffer, ColorAttachment0, Renderbuffer, this.ColorBufferId);
            OpenGL.gl.BindRenderbufferEXT.Invoke(Renderbuffer, 0);
        }
        else
        {
            // The id stays 0 when no color map is requested or a texture is supplied, so Clear
            // never deletes the caller's texture.
            this.ColorBufferId = 0; // avoid deleting
        }

        // generate and bind depth and stencil buffer with the same size as given one
        if (hasDepthMap && depthStencilMapID == 0)
        {
            this.DepthBufferId = OpenGL.gl.GenRenderbuffersEXT();
            OpenGL.gl.BindRenderbufferEXT.Invoke(Renderbuffer, this.DepthBufferId);
            // The packed depth-stencil format is used only when stencil is requested and
            // EXT_packed_depth_stencil is available. In that case the same renderbuffer serves
            // both the depth and the stencil attachment. Otherwise only depth storage is made and
            // no stencil buffer is attached.
            if (hasStencilMap && ((OglRenderContext)renCtx).gl.EXT_packed_depth_stencil)
            {
                OpenGL.gl.RenderbufferStorageEXT.Invoke(Renderbuffer, DepthStencil, this.GetWidth(), this.GetHeight());
                OpenGL.gl.FramebufferRenderbufferEXT.Invoke(Framebuffer, DepthAttachment, Renderbuffer, this.DepthBufferId);
                OpenGL.gl.FramebufferRenderbufferEXT.Invoke(Framebuffer, StencilAttachment, Renderbuffer, this.DepthBufferId);
            }
            else
            {
                OpenGL.gl.RenderbufferStorageEXT.Invoke(Renderbuffer, DepthComponent, this.GetWidth(), this.GetHeight());
                OpenGL.gl.FramebufferRenderbufferEXT.Invoke(Framebuffer, DepthAttachment, Renderbuffer, this.DepthBufferId);
            }
            OpenGL.gl.BindRenderbufferEXT.Invoke(Renderbuffer, 0); //close access to avoid unwanted changes
        }
        else
        {
            this.DepthBufferId = 0; // avoid deleting
        }

        if (renderBufferId != 0)
        {
            // The supplied texture is attached at mipmap level 0.
            OpenGL.gl.FramebufferTexture2DEXT.Invoke(Framebuffer, ColorAttachment0, Texture2D,
                renderBufferId, 0); //attach render texture to FBO
        }

        if (depthStencilMapID != 0)
        {
            OpenGL.gl.FramebufferTexture2DEXT.Invoke(Framebuffer, DepthAttachment, Texture2D,
                depthStencilMapID, 0); //attach depth texture to FBO

            // With an external buffer, the same texture also fills the stencil attachment.
            if (isExternalRb)
            {
                OpenGL.gl.FramebufferTexture2DEXT.Invoke(Framebuffer, StencilAttachment, Texture2D,
                    depthStencilMapID, 0);
            }

            // With no color attachment at all, draw and read buffers are set to none. GL would
            // otherwise report the framebuffer as incomplete for its draw or read buffer. This
            // happens only on the depth-texture path.
            if (!hasRenderMap && renderBufferId == 0)
            {
                OpenGL.gl.DrawBuffer(None); //disable color buffer
                OpenGL.gl.ReadBuffer(None);
            }
        }

        //Does the GPU support current FBO configuration?
        Status = OpenGL.gl.CheckFramebufferStatusEXT.Invoke(Framebuffer);

        // The boolean result is discarded, and only the appended message and Status remain.
        FrameBufferObject.ValidateStatus(GetStatus());

        // Restores the binding from before Create. A previously current FBO is re-attached, which
        // also sets its flag to true. Otherwise the default framebuffer 0 is bound.
        if (prevFBO != null)
            prevFBO.Attach(renCtx);
        else
            Detach(renCtx);

        return GetStatus();
    }
    /// <summary>
    /// Binds to any target, for example read or draw, without updating the context's current FBO or
    /// isBound.
    /// </summary>
    public void BindTo(int target)
    {
        OpenGL.gl.BindFramebufferEXT.Invoke(target, this.FramebufferId);
    }
    public void Unbind(int target)
    {
        OpenGL.gl.BindFramebufferEXT.Invoke(target, 0u);
    }
    /// <summary>
    /// Maps each incomplete status code to a message for GraphicalIssues. Complete or unlisted
    /// codes add nothing. For example, FramebufferUnsupported appends its message and returns
    /// false, and only FramebufferComplete returns true.
    /// </summary>
    internal static bool ValidateStatus(int fboStatus)
    {
        string temp = string.Empty;
        switch (fboStatus)
        {
            case FramebufferIncompleteAttachment:
                temp = "At least one buffer is incomplete.";
                break;
            case FramebufferIncompleteMissingAttachment:
                temp = "No image attach to framebuffer.";
                break;
            case FramebufferUnsupported:
                temp = "Unsupported frame buffer rejected by the driver.";
                break;
            case FramebufferIncompleteDrawBuffer:
                temp = "Complete, except for a missing draw buffer.";
                break;
            case FramebufferIncompleteReadBuffer:
                temp = "Complete, except for a missing read buffer.";
                break;
            case FramebufferIncompleteDimensions:
                temp = "Images aren't the same size in FBO.";
                break;
            case FramebufferIncompleteFormats:
                temp = "Internal format isn't the same in FBO.";
                break;
        }
        if (!string.IsNullOrEmpty(temp))
            RenderContextBase.GraphicalIssues.AppendLine(temp);

        return fboStatus == FramebufferComplete; //FramebufferObject created successfully
    }
    internal void Attach(RenderContextBase renCtx)
    {
        this.SetAttached(true);
        this.Attach(renCtx, this.FramebufferId);
    }
    /// <summary>
    /// Records this object as the context's current FBO even when frameBufferID is not its own id.
    /// </summary>
    internal void Attach(RenderContextBase renCtx, uint frameBufferID)
    {
        ((OglRenderContext)renCtx).CurrentFrameBufferObjectReadOnly = this;
        OpenGL.gl.BindFramebufferEXT.Invoke(Framebuffer, frameBufferID);
    }
    public static void Detach(RenderContextBase renCtx)
    {
        ((OglRenderContext)renCtx).CurrentFrameBufferObjectReadOnly = null;
        OpenGL.gl.BindFramebufferEXT.Invoke(Framebuffer, 0u);
    }
    /// <summary>
    /// Copies the buffers named by mask over the full size.
    /// </summary>
    public void BlitTo(RenderContextBase renCtx, int mask, FrameBufferObject dst)
    {
        BlitTo(renCtx, 0, 0, this.GetWidth(), this.GetHeight(), mask, dst);
    }
    /// <summary>
    /// Binds this object for reading and dst for drawing. A null dst draws to the default
    /// framebuffer 0. The context's binding is saved before and restored after, because BlitBuffer
    /// leaves both targets unbound. x1 and y1 are end coordinates: for example, 10, 10, 110, 60
    /// copies a 100 by 50 region to the same place.
    /// </summary>
    public void BlitTo(RenderContextBase renCtx, int x0, int y0, int x1, int y1, int mask, FrameBufferObject dst)
    {
        renCtx.PushCurrentFBO();
        this.BindTo(ReadFramebuffer);
        if (dst != null)
            dst.BindTo(DrawFramebuffer);
        else
            OpenGL.gl.BindFramebufferEXT.Invoke(DrawFramebuffer, 0u);
        BlitBuffer(renCtx, x0, y0, x1, y1, mask);
        renCtx.RestoreFBO();
    }
    public void BlitFrom(RenderContextBase renCtx, int mask, FrameBufferObject src)
    {
        BlitFrom(renCtx, 0, 0, this.GetWidth(), this.GetHeight(), mask, src);
    }
    /// <summary>
    /// The mirror of BlitTo. This object is the draw target, and src is the read target, or
    /// framebuffer 0 when src is null.
    /// </summary>
    public void BlitFrom(RenderContextBase renCtx, int x0, int y0, int x1, int y1, int mask, FrameBufferObject src)
    {
        renCtx.PushCurrentFBO();
        this.BindTo(DrawFramebuffer);
        if (src != null)
            src.BindTo(ReadFramebuffer);
        else
            OpenGL.gl.BindFramebufferEXT.Invoke(ReadFramebuffer, 0u);
        BlitBuffer(renCtx, x0, y0, x1, y1, mask);
        renCtx.RestoreFBO();
    }

    /// <summary>
    /// The source and destination rectangles are identical, so nothing is scaled or moved. The
    /// parameters named width and height are passed as the far corner. Nearest filtering is used
    /// because GL accepts linear filtering only for color blits, and the mask may include depth or
    /// stencil.
    /// </summary>
    private static void BlitBuffer(RenderContextBase renCtx, int offsetx, int offsety, int width, int height, int mask)
    {
        OpenGL.gl.BlitFramebufferEXT.Invoke(offsetx, offsety, width, height, offsetx, offsety, width, height, mask, Nearest);
        OpenGL.gl.BindFramebufferEXT.Invoke(ReadFramebuffer, 0u);
        OpenGL.gl.BindFramebufferEXT.Invoke(DrawFramebuffer, 0u);
    }
}
