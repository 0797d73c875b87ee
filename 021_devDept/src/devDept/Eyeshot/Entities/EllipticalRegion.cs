using System;
using System.Drawing;
using devDept.Geometry;
using devDept.Serialization;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Represents an EllipticalRegion Entity in a 2D/3D space.
	/// </summary>
    [Serializable]
    [System.Obsolete("Use Region.CreateEllipse instead.")]
    public class EllipticalRegion : Region
    {
		/// <summary>
		/// Default constructor. 
		/// </summary>
		public EllipticalRegion() {}

		/// <summary>
		/// Constructor requiring a rx and ry. rx and ry define the horizontal and vertical radius of the ellipse.
		/// The sketch plane is XY.
		/// </summary>
		public EllipticalRegion(double rx, double ry) : base(new ICurve[] { new Ellipse(0,0,0,rx,ry)}, Plane.XY) {}

		/// <summary>
		/// Constructor requiring point(x,y), rx and ry. (x,y) is position for elliptical region's center of ellipse. rx and ry define the horizontal and vertical radius of the ellipse.
		/// The sketch plane is XY.
		/// </summary>
		public EllipticalRegion(double x, double y, double rx, double ry) : base(new ICurve[] { new Ellipse(x,y,0,rx,ry)}, Plane.XY) {}

        /// <summary>
        /// Constructor requiring a sketch plane, rx and ry. rx and ry define the horizontal and vertical radius of the ellipse.
        /// </summary>
        public EllipticalRegion(Plane sketchPlane, double rx, double ry) : base(new ICurve[] { new Ellipse(sketchPlane, Point2D.Origin, rx, ry) }, sketchPlane) { }
		
		/// <summary>
		/// Constructor requiring a sketch plane, point(x,y) for the center of ellipse and rx, ry.
		/// </summary>
		public EllipticalRegion(Plane sketchPlane, double x, double y, double rx, double ry) : base(new ICurve[] { new Ellipse(sketchPlane, new Point2D(x, y), rx, ry)}, sketchPlane) { }

        /// <summary>
        /// Constructor requiring point(x,y) for center of region's ellipse, and rx and ry.
        /// The sketch plane is XY.
        /// Depracated: Use the constructor that accepts the Plane parameter instead.
        /// </summary>
        [System.Obsolete("Use the constructor that accepts the Plane parameter instead.")]
        public EllipticalRegion(Point2D center, double rx, double ry) : base(new ICurve[] { new Ellipse(center.X, center.Y, 0, rx, ry) }, Plane.XY) { }
				
		////////////////
		// Serializable
        /// <summary>
        /// Serialization constructor: Not intended for public use.
        /// </summary>
		public EllipticalRegion (System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}

        /// <summary>
        /// Constructor requiring a sketch plane, point(x,y) for the center and rx, ry.
        /// </summary>
        public EllipticalRegion(Plane sketchPlane, Point2D center, double rx, double ry) : base(new ICurve[] { new Ellipse(sketchPlane, center, rx, ry) }, sketchPlane) { }
        
    }
}        
