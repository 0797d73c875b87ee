/*
 * Stores a 2D bounding box as two corner points that subclasses can read directly. The getter and
 * setter return and store the same Point2D references they are given.
 */
using devDept.Geometry;

namespace devDept.Eyeshot
{
	public class NodeBase
	{
		protected Point2D localMin = null;
		protected Point2D localMax = null;

		public NodeBase(Point2D boxMin, Point2D boxMax)
		{
			localMin = boxMin;
			localMax = boxMax;
		}

		public void GetBoudingBox(out Point2D boxMin, out Point2D boxMax) 
		{
			boxMin = localMin;
			boxMax = localMax;
		}

		public void SetBoundingBox(Point2D boxMin, Point2D boxMax)
		{
			localMin = boxMin;
			localMax = boxMax;
		}
	}
}
