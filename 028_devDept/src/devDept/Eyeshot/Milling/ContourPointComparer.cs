using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Milling
{
	/// <summary>
	/// Orders the points of a pass by their distance (in XY) from its first point.
	/// </summary>
	internal sealed class ContourPointComparer : IComparer<TrackedPoint>
	{
		private readonly TrackedPoint anchor;

		public ContourPointComparer(TrackedPoint anchor)
		{
			this.anchor = anchor;
		}

		public int Compare(TrackedPoint a, TrackedPoint b)
		{
			double da = (a.X - anchor.X) * (a.X - anchor.X) + (a.Y - anchor.Y) * (a.Y - anchor.Y);
			double db = (b.X - anchor.X) * (b.X - anchor.X) + (b.Y - anchor.Y) * (b.Y - anchor.Y);
			return da.CompareTo(db);
		}
	}
}
