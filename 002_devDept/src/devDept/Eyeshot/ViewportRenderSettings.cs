/*
 * Adds a render size to the base render parameters, stored in one field that only SetRenderSize
 * changes.
 */
using devDept.Graphics;
using devDept.Graphics.Shaders;
using System;
using System.Diagnostics;
using System.Drawing;
namespace devDept.Eyeshot
{
    internal sealed class ViewportRenderSettings : RenderParams
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Size renderSize;

        public ViewportRenderSettings(Environment environment, Viewport viewport) : base(environment, viewport)
        {
        }

        public Size GetRenderSize()
        {
            // Zero width and height until SetRenderSize is first called.
            return renderSize;
        }

        public void SetRenderSize(Size size)
        {
            renderSize = size;
        }
    }
}
