using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Milling
{
	/// <summary>
	/// A path in XY, as segments, along which the cutter is dropped onto the part.
	/// </summary>
	internal sealed class Slice
	{
		public readonly List<Segment2D> Segments = new List<Segment2D>();

		public void Add(Segment2D segment)
		{
			Segments.Add(segment);
		}
	}
}
