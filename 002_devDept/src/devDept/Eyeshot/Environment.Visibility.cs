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
        /// Marks the entities by the viewport's own frustum only, for passes without contours.
        /// </summary>
        internal void ComputeVisibilityByViewport<T>(ComputeEntitiesVisibilityParams<T> visibilityParams, bool planarReflections) where T : Entity
        {
            UpdateEntitiesVisibility(visibilityParams, new FrustumParams(viewports[visibilityParams.viewportIndex].GetFrustum(planarReflections), this));
        }
    }
}
