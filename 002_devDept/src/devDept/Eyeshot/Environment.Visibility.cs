using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase
    {
        /// <summary>
        /// Marks the entities visible and inside the frustum of the viewport the parameters name
        /// (with planar reflections the frustum is the reflected one).
        /// </summary>
        internal void ComputeEntitiesVisibility<T>(ComputeEntitiesVisibilityParams<T> visibilityParams, bool planarReflections) where T : Entity
        {
            UpdateEntitiesVisibility(visibilityParams, new FrustumParams(viewports[visibilityParams.viewportIndex].GetFrustum(planarReflections), this));
        }

        /// <summary>
        /// The same marking as <see cref="ComputeEntitiesVisibility{T}"/>, under the name the passes without contours call.
        /// </summary>
        internal void ComputeVisibilityByViewport<T>(ComputeEntitiesVisibilityParams<T> visibilityParams, bool planarReflections) where T : Entity
        {
            ComputeEntitiesVisibility(visibilityParams, planarReflections);
        }

        /// <summary>
        /// Draws <paramref name="entities"/> (items inside blocks come wrapped with their parents)
        /// in the sub-item pass of the current selection filter and keeps the picture as the
        /// viewport's inner selection image, which the following edge and vertex picks read.
        /// </summary>
        private void UpdateSelectionBufferForVisibleOnlyOnEntities(Viewport viewport, List<Entity> entities)
        {
            Dictionary<int, SelectedItem> items = null;
            DrawForSelectionPass(viewport, entities, viewport.DisplayMode, ToSubItemKind(GetSelectionFilterType()), ref items, true, false, false);

            viewport.Camera.ZBufferData.CaptureBackbuffer(renderContext, viewport, GetActiveViewportIndex(), InstanceId, true, items, true, viewport.Camera.GetModelViewProjectionMatrix(false), new Rectangle(viewport.Location, viewport.Size), false, out int stride, out int bpp, true);
        }
    }
}
