using System;
using System.Collections.Generic;
using ClipperLib;

namespace devDept.Geometry
{
	#region Clipper utility

	/// <summary>
	/// Useful wrapper for Clipper library
	/// </summary>
	public class ClipperUtility
	{
		PathOffsetter clipper;
		List<List<IntPoint>> subj;
		
		public ClipperUtility(double miterLimit = 2, double arcTolerance = 0.25) 
		{
			clipper = new PathOffsetter(miterLimit, arcTolerance);
			subj = new List<List<IntPoint>>();
		}

		void AddSubjectPaths(List<List<IntPoint>> polys)
		{
			clipper.AddPaths(polys, JoinType.Round, EndType.ClosedPolygon);
		}

		/// <summary>
		/// Adds a contour, snapped to the grid, to the subject contours
		/// </summary>
		/// <param name="grid">Grid reference</param>
		/// <param name="stroke">Contour points to add</param>
		public void AddContour(IntegerGrid grid, Point2D[] stroke)
		{
			Outlines.OutlineGenerator rc = new Outlines.OutlineGenerator(stroke, grid);

			// Capacity is an upper bound, since repeated grid vertices are dropped below.
			List<IntPoint> n = new List<IntPoint>(rc.GetVertices().Count);

			LinkedListNode<Outlines.OutlineNode> v = rc.GetVertices().First;

			IntPoint prev;

			while (v != null)
			{
				prev = new IntPoint((long)v.Value.GridX, (long)v.Value.GridY);

				n.Add(prev);
				// Skips consecutive vertices that snap to the same grid cell, so the path never
				// holds repeated adjacent points.
				while (v != null && v.Value.GridX == prev.X && v.Value.GridY == prev.Y)
					v = v.Next;
			}

			subj.Add(n);
		}


		/// <summary>
		/// Execute the offset using subj contours
		/// </summary>
		/// <param name="delta">offset of a contour</param>
		/// <param name="grid">the grid reference</param>
		/// <param name="zh">z coordinate of the resulting points</param>
		/// <param name="reverse">reverse the order of the resulting points</param>
		/// <returns></returns>
		public Point3D[][] Execute(double delta, IntegerGrid grid, double zh, bool reverse)
		{
			// All contours gathered by AddContour are handed to the engine only now, as one
			// even-odd union set.
			AddSubjectPaths(subj);
			int i, j, s;
			double x, y;
			Point3D[] pts;

			List<List<IntPoint>> poly = new List<List<IntPoint>>();

			clipper.Execute(ref poly, delta);

			int cont = poly.Count;

			Point3D[][] res = new Point3D[cont][];

			for (i = 0; i < cont; i++)
			{
				List<IntPoint> pn = poly[i];

				s = pn.Count;

				// One extra slot for a closing point equal to the first.
				pts = new Point3D[s + 1];

				for ( j = 0; j < s; j++)
				{
					IntPoint p = pn[j];
					grid.ScaleToWorld((int)p.X, (int)p.Y, out x, out y);
					pts[j] = new Point3D(x, y, zh);
				}
				
				// A clone is used so the closing point is a separate object from the first one.
				pts[s] = (Point3D)pts[0].Clone();

				if (reverse)
				{
					// Reversal includes the closing point, so the outline stays closed.
					Array.Reverse(pts);
				}
				res[i] = pts;
			}

			// Clears the gathered contours so the next AddContour and Execute sequence begins from
			// an empty set.
			subj = new List<List<IntPoint>>(); //reset sibj path

			return res;
		}

		public static Point2D[] RemoveDuplicates(IList<Point3D> intersectionPoints, Point2D min, Point2D max) 
		{
			int i,s;
			PointSection p;

			// Points are compared on a 2048-cell grid spanning min..max, so points in the same
			// cell count as duplicates.
			IntegerGrid grid = new IntegerGrid(2048, min, max);

			int x, y;
			List<Point2D> ret;

			HashSet<IntPoint> h = new HashSet<IntPoint>();
			
			s = intersectionPoints.Count;
			ret = new  List<Point2D>();

			for (i = 0; i < s; i++) 
			{
				// Every element must actually be a PointSection, otherwise this cast throws
				// InvalidCastException.
				p = (PointSection)(object)intersectionPoints[i];
				grid.ScaleToGrid(p.X, p.Y, out x, out y);

				// The first point reaching a cell is kept; later points in that cell are dropped
				// along with their plotValue.
				if (h.Add(new IntPoint(x, y)))
				{

					double xWorld, yWorld;
					grid.ScaleToWorld(x, y, out xWorld, out yWorld);
					// The kept point takes the snapped grid position, not its original
					// coordinates, and its Z is set to 0.
					ret.Add(new PointSection(xWorld, yWorld, 0, p.plotValue));
				}
			}

			return ret.ToArray();
		}
	}
	#endregion
}
