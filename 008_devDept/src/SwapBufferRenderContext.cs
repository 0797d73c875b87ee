/// <summary>
/// Render context whose two copy operations run the base copy against the parent's swap target.
/// Each operation casts the parent to D3DRenderContextWPF, so any other parent type throws
/// InvalidCastException. It then saves the active target, switches to the swap target, calls the
/// base method and puts the saved target back.
/// </summary>
internal sealed class SwapBufferRenderContext : CompositingRenderContext
{
    public SwapBufferRenderContext()
    {
    }

    public override void CopyBackBufferTo(devDept.Graphics.ProgDrawCompositingBase.progDrawFrameBuffer frameBuffer, bool copyColor, bool copyDepth)
    {
        devDept.Graphics.D3DRenderContextWPF context = (devDept.Graphics.D3DRenderContextWPF)ParentRenderContext;
        RenderTarget previous = context.ActiveTarget;
        context.ActiveTarget = context.SwapTarget;
        base.CopyBackBufferTo(frameBuffer, copyColor, copyDepth);
        context.ActiveTarget = previous;
    }

    public override void CopyToBackBuffer(devDept.Graphics.ProgDrawCompositingBase.progDrawFrameBuffer frameBuffer, bool copyColor, bool copyDepth)
    {
        devDept.Graphics.D3DRenderContextWPF context = (devDept.Graphics.D3DRenderContextWPF)ParentRenderContext;
        RenderTarget previous = context.ActiveTarget;
        context.ActiveTarget = context.SwapTarget;
        base.CopyToBackBuffer(frameBuffer, copyColor, copyDepth);
        context.ActiveTarget = previous;
    }
}
