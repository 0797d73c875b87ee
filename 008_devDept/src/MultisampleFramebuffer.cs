/// <summary>
/// Builds a multisampled framebuffer at construction. A color renderbuffer and a depth renderbuffer
/// of the base size and given sample count are attached to a new framebuffer, whose status is then
/// validated. The context's aqaa value is captured first and attached again afterwards; when it is
/// null, the new framebuffer is detached instead. Either way, the binding the caller had is left in
/// place.
/// </summary>
sealed class MultisampleFramebuffer : FrameBufferObject
{
	const int RenderbufferExt = 36161;
	const int Rgba = 6408;
	const int DepthStencilExt = 34041;
	const int DepthComponent = 6402;
	const int FramebufferExt = 36160;
	const int ColorAttachment0Ext = 36064;
	const int DepthAttachmentExt = 36096;
	const int StencilAttachmentExt = 36128;

	public MultisampleFramebuffer(devDept.Graphics.RenderContextBase context, int width, int height, int samples) : base(width, height)
	{
		Create(context, samples);
	}

	int Create(devDept.Graphics.RenderContextBase context, int samples)
	{
		var previous = ((devDept.Graphics.OglRenderContext)context).aqaa;

		ColorBufferId = OpenGL.gl.GenRenderbuffersEXT();
		OpenGL.gl.BindRenderbufferEXT(RenderbufferExt, ColorBufferId);
		OpenGL.gl.RenderbufferStorageMultisampleEXT(RenderbufferExt, samples, Rgba, GetWidth(), GetHeight());

		DepthBufferId = OpenGL.gl.GenRenderbuffersEXT();
		OpenGL.gl.BindRenderbufferEXT(RenderbufferExt, DepthBufferId);

		var packedDepthStencil = false;

		// With packed depth-stencil support the depth renderbuffer also serves as the stencil
		// attachment below; without it there is no stencil buffer.
		if (((devDept.Graphics.OglRenderContext)context).gl.EXT_packed_depth_stencil)
		{
			packedDepthStencil = true;
			OpenGL.gl.RenderbufferStorageMultisampleEXT(RenderbufferExt, samples, DepthStencilExt, GetWidth(), GetHeight());
		}
		else
		{
			OpenGL.gl.RenderbufferStorageMultisampleEXT(RenderbufferExt, samples, DepthComponent, GetWidth(), GetHeight());
		}

		FramebufferId = OpenGL.gl.GenFramebuffersEXT();
		// Binding must come before the attach calls, which act on the currently bound framebuffer.
		Attach(context);

		OpenGL.gl.FramebufferRenderbufferEXT(FramebufferExt, ColorAttachment0Ext, RenderbufferExt, ColorBufferId);
		OpenGL.gl.FramebufferRenderbufferEXT(FramebufferExt, DepthAttachmentExt, RenderbufferExt, DepthBufferId);

		if (packedDepthStencil)
		{
			OpenGL.gl.FramebufferRenderbufferEXT(FramebufferExt, StencilAttachmentExt, RenderbufferExt, DepthBufferId);
		}

		Status = OpenGL.gl.CheckFramebufferStatusEXT(FramebufferExt);
		ValidateStatus(GetStatus());

		if (previous != null)
		{
			previous.Attach(context);
		}
		else
		{
			Detach(context);
		}

		return GetStatus();
	}
}
