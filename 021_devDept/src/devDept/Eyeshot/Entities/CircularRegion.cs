using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Represents a circular region: the disc bounded by a circle centred at the origin of the XY plane.
	/// </summary>
    [Serializable]
    public class CircularRegion : Region
    {
		/// <summary>
		/// Constructor requiring the radius. The sketch plane is XY.
		/// </summary>
		public CircularRegion(double radius) : base(new ICurve[] { new Circle(0, 0, 0, radius) }, Plane.XY) { }

        /// <summary>
        /// Serialization constructor: Not intended for public use.
        /// </summary>
		public CircularRegion(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
