using System.Collections.Generic;
using System.Drawing;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Setting the camera matrices on the render context of the viewport the camera was last set
    /// up for, with the eye offsets of the red/cyan stereo passes.
    /// </summary>
    public partial class Camera
    {
        /// <summary>
        /// The viewport that last set the camera up (see <see cref="Viewport.SetupViewportCamera"/>).
        /// </summary>
        internal Viewport viewport;

        private readonly Stack<double[]> projectionStack = new Stack<double[]>();

        private double convergenceDistance;

        /// <summary>
        /// Puts the plane where the two eyes' views meet at the target.
        /// </summary>
        internal void UpdateConvergenceDistance()
        {
            convergenceDistance = Distance;
        }

        /// <summary>
        /// Sets the projection for the viewport (narrowed to <paramref name="zoomRect"/> when not
        /// empty, shifted for the left or right eye unless <paramref name="pickMatrixOnly"/>) and, with <paramref name="setModelView"/>, the
        /// model view too. The projection in force before is kept, for
        /// <see cref="ResetProjectionMatrixStack"/> to put back.
        /// </summary>
        internal void SetupModelViewProjection(RectangleF zoomRect, bool setModelView, bool pickMatrixOnly, bool planarReflections, Environment.CameraEyePosType eyePos, bool updateMatrices)
        {
            if (viewport == null)
                return;

            RenderContextBase renderContext = viewport.ParentWorkspace?.RenderContext;
            double[] projection = viewport.GetProjectionMatrix();

            if (renderContext != null && !zoomRect.IsEmpty)
                projection = ApplyPickMatrix(renderContext.ComputePickMatrix(zoomRect, viewport.Size, new int[] { 0, 0, viewport.Size.Width, viewport.Size.Height }), projection);

            if (!pickMatrixOnly)
                projection = ApplyEyeShift(projection, eyePos);

            projectionStack.Push(ProjectionMatrix);
            ProjectionMatrix = projection;

            if (setModelView)
                SetupModelView(updateMatrices, planarReflections, eyePos, false);
            else
                renderContext?.SetProjectionMatrix(projection);
        }

        /// <summary>
        /// Sets the projection and the model view of the camera on the render context;
        /// <paramref name="updateMatrices"/> recomputes the model view first, except in the
        /// reflection pass (<paramref name="planarReflections"/>), where the mirrored model view
        /// <see cref="Reflect"/> made is kept.
        /// </summary>
        internal void SetupModelView(bool updateMatrices, bool planarReflections, Environment.CameraEyePosType eyePos, bool forSelectionBox)
        {
            if ((updateMatrices && !planarReflections) || ModelViewMatrix == null)
                UpdateMatrices();

            viewport?.ParentWorkspace?.RenderContext?.SetMatrices(ProjectionMatrix, ModelViewMatrix);
        }

        /// <summary>
        /// Puts back the projection in force before the first <see cref="SetupModelViewProjection"/>
        /// since the last reset.
        /// </summary>
        internal void ResetProjectionMatrixStack()
        {
            double[] first = null;
            while (projectionStack.Count > 0)
                first = projectionStack.Pop();

            if (first != null)
                ProjectionMatrix = first;
        }

        /// <summary>
        /// Shifts a perspective projection sideways for one eye, so that the two views meet at the
        /// convergence distance; the eyes stand a thirtieth of that distance apart.
        /// </summary>
        private double[] ApplyEyeShift(double[] projection, Environment.CameraEyePosType eyePos)
        {
            if (ProjectionMode != projectionType.Perspective || (eyePos != Environment.CameraEyePosType.Left && eyePos != Environment.CameraEyePosType.Right))
                return projection;

            double convergence = convergenceDistance > 0 ? convergenceDistance : Distance;
            double halfSeparation = (eyePos == Environment.CameraEyePosType.Left ? -1 : 1) * convergence / 60;
            double[] shifted = (double[])projection.Clone();

            // Moving the eye by e along x and skewing the frustum so that points at the convergence
            // distance stay put.
            shifted[8] -= projection[0] * halfSeparation / convergence;
            shifted[12] -= projection[0] * halfSeparation;

            return shifted;
        }
    }
}
