using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Control.Labels;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    public partial class Viewport
    {
        /// <summary>
        /// The lasso drawn with the mouse over this viewport, which the selection pass by lasso
        /// writes into the stencil; null while there is none.
        /// </summary>
        internal LassoSelector MouseHelper { get; set; }

        /// <summary>
        /// Draws the visible labels, each as a rectangle of its image's size in its own false
        /// color, where <see cref="DrawLabels"/> puts them; only the selectable ones when
        /// <paramref name="selectableOnly"/>. Returns the label of each color id.
        /// </summary>
        internal Dictionary<int, SelectedItem> DrawLabelsForSelection(int viewportIndex, bool selectableOnly)
        {
            Dictionary<int, SelectedItem> idItemsMap = new Dictionary<int, SelectedItem>();
            RenderContextBase renderContext = RenderContext;
            if (renderContext == null)
                return idItemsMap;

            renderContext.PushMatrices();
            SetPixelProjection(0f, 0.001f);
            renderContext.SetShader(shaderType.NoLights);

            int id = 0;
            foreach (KeyValuePair<Label, PointF> pair in labelsScreenPosition)
            {
                Label label = pair.Key;
                Bitmap image = (label as TextOnly)?.Image;
                if (!label.Visible || selectableOnly && !label.Selectable || image == null)
                    continue;

                renderContext.GetRGBForSelection(id, out byte red, out byte green, out byte blue);
                renderContext.SetColorWireframe(Color.FromArgb(red, green, blue), false);
                renderContext.DrawQuad(new RectangleF(pair.Value.X, pair.Value.Y, image.Width, image.Height));
                idItemsMap.Add(id, new SelectedItem(label));
                id++;
            }

            renderContext.PopMatrices();
            return idItemsMap;
        }
    }
}
