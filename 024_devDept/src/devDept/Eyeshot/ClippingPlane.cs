using System.Drawing;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// A clipping plane of a workspace, given by its normal and its distance from the origin along
    /// it; the cut may be capped with a color and the plane itself shown.
    /// </summary>
    public class ClippingPlane : ClippingPlaneBase
    {
        public ClippingPlane()
            : this(Vector3D.AxisZ, 0, false, false, Color.Red, false)
        {
        }

        public ClippingPlane(Vector3D normal, double distance, bool active, bool capping, Color cappingColor, bool showPlane)
            : base(new Plane(new Point3D(normal.X * distance, normal.Y * distance, normal.Z * distance), normal), active)
        {
            Capping = capping;
            CappingColor = cappingColor;
            ShowPlane = showPlane;
        }

        /// <summary>Normal of the plane.</summary>
        public Vector3D Normal
        {
            get { return Plane.AxisZ; }
            set { Plane = new Plane(new Point3D(value.X * Distance, value.Y * Distance, value.Z * Distance), value); }
        }

        /// <summary>Signed distance of the plane from the origin along its normal.</summary>
        public double Distance
        {
            get { return Plane.AxisZ.X * Plane.Origin.X + Plane.AxisZ.Y * Plane.Origin.Y + Plane.AxisZ.Z * Plane.Origin.Z; }
            set { Vector3D n = Plane.AxisZ; Plane = new Plane(new Point3D(n.X * value, n.Y * value, n.Z * value), n); }
        }

        /// <summary>Fill the section of closed solids the plane cuts.</summary>
        public bool Capping { get; set; }

        public Color CappingColor { get; set; }

        /// <summary>Draw the plane itself.</summary>
        public bool ShowPlane { get; set; }

        /// <summary>Workspace the plane belongs to.</summary>
        internal IWorkspace workspace;

        /// <summary>The mesh that caps the section of closed solids the plane cuts; null while there is none.</summary>
        internal devDept.Eyeshot.Entities.Mesh clippingPlaneMesh;

        /// <summary>
        /// Frees the capping mesh; a new one is made when the plane cuts again.
        /// </summary>
        public void Dispose()
        {
            clippingPlaneMesh?.Dispose();
            clippingPlaneMesh = null;
        }

        /// <summary>
        /// Puts the cap mesh, when there is one, on the workspace's layer of internal elements.
        /// </summary>
        internal void CheckAndFixDefaultLayerName()
        {
            LayerKeyedCollection.UpdateEntitiesLayerName(clippingPlaneMesh, workspace.Document.internalElementsLayerName);
        }
    }
}
