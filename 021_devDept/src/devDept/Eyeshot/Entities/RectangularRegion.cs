using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Represents a rectangular region in the XY plane.
	/// </summary>
    [Serializable]
    public class RectangularRegion : Region
    {
		/// <summary>
		/// Constructor requiring width and height; with centered the rectangle is centred at the origin,
		/// else its lower left corner is there. The sketch plane is XY.
		/// </summary>
		public RectangularRegion(double width, double height, bool centered) : base(new ICurve[] { CompositeCurve.CreateRectangle(width, height, centered) }, Plane.XY) { }

        /// <summary>
        /// Serialization constructor: Not intended for public use.
        /// </summary>
		public RectangularRegion(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
