/*
 * Draws the manipulator for one viewport. It binds the manipulator to the viewport and draws it
 * with fully opaque selection colors. When ShowPreviewOnTop is set, it first draws the preview,
 * then refreshes the screen-to-world mapping. It renders into the smooth UI compositing target
 * when one is available and resets the target afterwards.
 */
using static devDept.Eyeshot.Environment;
namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace
    {
        protected internal virtual void DrawOMWithPreview(DrawSceneParams data)
        {
            Manipulator.ParentViewport = (Viewport)(object)data.Viewport;
            ((Viewport)(object)data.Viewport).ghq(0.001f, 1f);
            var color = Selection.Color;
            var colorDynamic = Selection.ColorDynamic;
            // Only alpha is forced to 255. A half-transparent selection color is drawn opaque
            // here, and the saved colors are put back after DrawInternal.
            Selection.Color = System.Drawing.Color.FromArgb(255, color);
            Selection.ColorDynamic = System.Drawing.Color.FromArgb(255, colorDynamic);
            if (Manipulator.ShowPreviewOnTop)
            {
                Manipulator.ezq(data);
            }
            Manipulator.UpdateScreenToWorld((Viewport)(object)data.Viewport, data.ViewFrame);
            bool key = false;
            if (IsSmoothUICompositingAvailable())
            {
                ActiveRenderContext.smoothUICompositing.SetMSTarget();
                key = true;
            }
            Manipulator.DrawInternal(data);
            Selection.Color = color;
            Selection.ColorDynamic = colorDynamic;
            if (key)
            {
                ActiveRenderContext.smoothUICompositing.ResetTarget();
            }
        }
	}
}
