using devDept.Eyeshot.Control;

namespace devDept.Eyeshot
{
    public partial class ToolBar
    {
        /// <summary>
        /// Lifts the buttons left pressed or just released and redraws the workspace.
        /// </summary>
        internal void ReleaseButton(Workspace workspace)
        {
            foreach (ToolBarButton button in Buttons)
            {
                if (button.GetState() == ToolBarButton.ToolBarButtonState.Down || button.GetState() == ToolBarButton.ToolBarButtonState.Mouseup)
                    button.Release();
            }

            workspace.Invalidate();
        }
    
        /// <summary>
        /// Draws the toolbar over its viewport: the background behind the buttons, when it has a
        /// color, and the image of each visible button at its place; keeps the rectangle it covers
        /// in <see cref="Bounds"/>.
        /// </summary>
        internal void Draw(Workspace.DrawSceneParams data)
        {
            Viewport viewport = (Viewport)data.Viewport;
            Graphics.RenderContextBase renderContext = data.RenderContext;
            System.Drawing.Rectangle r = viewport.GetViewportRectangle();
            System.Drawing.Rectangle bounds = System.Drawing.Rectangle.Empty;

            for (int i = 0; i < Buttons.Count; i++)
            {
                if (Buttons[i].Visible)
                    bounds = bounds.IsEmpty ? GetButtonRectangle(viewport, i) : System.Drawing.Rectangle.Union(bounds, GetButtonRectangle(viewport, i));
            }

            if (bounds.IsEmpty)
                return;

            bounds.Inflate(Padding, Padding);
            Bounds = bounds;

            renderContext.PushMatrices();
            viewport.SetPixelProjection(0f, 0.001f);

            // Control pixels count down from the top; the pixel projection counts up from the bottom.
            if (BackgroundColor.A > 0)
            {
                renderContext.SetShader(Graphics.shaderType.NoLights);
                renderContext.SetColorWireframe(BackgroundColor);
                renderContext.DrawQuad(new System.Drawing.RectangleF(bounds.Left - r.Left, r.Bottom - bounds.Bottom, bounds.Width, bounds.Height));
            }

            for (int i = 0; i < Buttons.Count; i++)
            {
                if (!Buttons[i].Visible || Buttons[i].Image == null)
                    continue;

                System.Drawing.Rectangle b = GetButtonRectangle(viewport, i);
                OverlayImage.DrawBitmap(renderContext, Buttons[i].Image, b.Left - r.Left, r.Bottom - b.Bottom);
            }

            renderContext.PopMatrices();
        }
}
}
