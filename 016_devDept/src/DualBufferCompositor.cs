/*
 * Copies between the back buffer and a given frame buffer location on a WPF Direct3D context,
 * first pointing the context's result surface at its current surface so the base copy works on
 * that surface, then putting the old result surface back.
 */
using devDept.Graphics;

internal sealed class DualBufferCompositor : BackBufferCompositorBase
{
	#region Methods

	public DualBufferCompositor() { }

    public override void CopyBackBufferTo(ProgDrawCompositingBase.progDrawFrameBuffer aLocation, bool aIncludeDepthBuffer, bool aIncludeStencilBuffer)
    {
        var wpfCtx = (D3DRenderContextWPF)ParentRenderContext;
        FrameBufferHandle oldFrameBuffer = wpfCtx.ResultSurface;
        wpfCtx.ResultSurface = wpfCtx.CurrentSurface;
        
        base.CopyBackBufferTo(aLocation, aIncludeDepthBuffer, aIncludeStencilBuffer);

        // Restoring the saved handle leaves the context's result surface as the caller had it.
        wpfCtx.ResultSurface = oldFrameBuffer;
    }

    public override void CopyToBackBuffer(ProgDrawCompositingBase.progDrawFrameBuffer aLocation, bool aIncludeDepthBuffer, bool aIncludeStencilBuffer)
    {
        var wpfCtx = (D3DRenderContextWPF)ParentRenderContext;
        FrameBufferHandle oldFrameBuffer = wpfCtx.ResultSurface;
        wpfCtx.ResultSurface = wpfCtx.CurrentSurface;

        base.CopyToBackBuffer(aLocation, aIncludeDepthBuffer, aIncludeStencilBuffer);

        wpfCtx.ResultSurface = oldFrameBuffer;
    }

	#endregion
}
