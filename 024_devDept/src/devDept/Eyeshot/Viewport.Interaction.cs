using System.Collections.Generic;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The viewport state the workspace's mouse handling sets: whether the user is driving the
    /// camera right now, the fit of the near and far planes, and the progress cancel button.
    /// </summary>
    public partial class Viewport
    {
        /// <summary>
        /// True from the first wheel notch or locked-cursor press of a camera move until its end.
        /// </summary>
        internal bool IsInteracting { get; private set; }

        internal void SetInteracting(bool interacting)
        {
            IsInteracting = interacting;
        }

        /// <summary>
        /// Fits the camera near and far planes to the depths, along the line of sight, of
        /// <paramref name="points"/> (the corners of what is to be seen); with no points the planes
        /// follow the camera distance.
        /// </summary>
        internal void SetNearAndFarPlanes(IList<Point3D> points)
        {
            if (points == null || points.Count == 0)
            {
                Camera.AdjustNearAndFarPlanes();
                return;
            }

            Point3D eye = Camera.Location;
            Vector3D sight = Camera.ViewNormal;
            double near = double.MaxValue, far = double.MinValue;

            foreach (Point3D p in points)
            {
                double depth = (p.X - eye.X) * sight.X + (p.Y - eye.Y) * sight.Y + (p.Z - eye.Z) * sight.Z;
                if (depth < near) near = depth;
                if (depth > far) far = depth;
            }

            // The near plane stays in front of the eye (a perspective projection needs it
            // positive), and the far plane behind the near one.
            double minNear = Camera.Distance * Camera.NearPlaneDistanceFactor;
            if (near < minNear) near = minNear;
            if (far <= near) far = near + minNear;

            Camera.Near = near;
            Camera.Far = far;
        }

        /// <summary>
        /// Orbits the camera by the turn that brings <paramref name="from"/> onto
        /// <paramref name="to"/>, about their common perpendicular; parallel vectors leave it as it is.
        /// </summary>
        public void RotateCamera(Vector3D from, Vector3D to, bool animate)
        {
            Vector3D axis = Vector3D.Cross(from, to);
            if (axis.IsZero)
                return;

            axis.Normalize();
            RotateCamera(axis, Vector3D.AngleBetween(from, to) * 180 / System.Math.PI, true, animate);
        }

        private Dictionary<shaderType, IShaderTechnique> reflectionShaders;

        /// <summary>
        /// Gets the shader techniques the planar reflections of this viewport are drawn with, kept
        /// apart from the workspace's so that the reflected scene goes without environment mapping;
        /// the render context makes them, at the workspace's realistic shadow quality, the first
        /// time they are needed.
        /// </summary>
        internal Dictionary<shaderType, IShaderTechnique> GetRenderingQualityShadersWithoutEnvironmentMapping()
        {
            if (reflectionShaders == null && RenderContext != null)
                RenderContext.InitStandardShaders(parent.RenderedDisplaySettings.RealisticShadowQuality, ref reflectionShaders, RenderContext.ActiveLights);
            return reflectionShaders;
        }

        /// <summary>
        /// Takes the progress bar's cancel button off the viewport toolbar, where a work started
        /// with a hidden, circular or speedometer bar put it.
        /// </summary>
        internal void RemoveProgressCancelButton()
        {
            ToolBar toolBar = GetToolBar();
            if (toolBar != null && parent?.ProgressBar != null)
                toolBar.Buttons.Remove(parent.ProgressBar.CancelButton);
        }
    }
}
