using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Milling
{
	/// <summary>
	/// The raw material of a setup: a flat outline (in the model) raised between two heights.
	/// </summary>
	public class Stock : Region
	{
		/// <summary>
		/// Constructor requiring the outline and its bottom and top heights.
		/// </summary>
		public Stock(ICurve outline, double bottomZ, double topZ) : base(outline, Plane.XY)
		{
			RangeZ = new Interval(bottomZ, topZ);
		}

		/// <summary>
		/// Constructor of a box-shaped stock between two corners.
		/// </summary>
		public Stock(Point3D boxMin, Point3D boxMax)
			: this(new LinearPath(new Point3D(boxMin.X, boxMin.Y, boxMin.Z), new Point3D(boxMax.X, boxMin.Y, boxMin.Z), new Point3D(boxMax.X, boxMax.Y, boxMin.Z), new Point3D(boxMin.X, boxMax.Y, boxMin.Z), new Point3D(boxMin.X, boxMin.Y, boxMin.Z)), boxMin.Z, boxMax.Z)
		{
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		public Stock(Stock another) : base(another)
		{
			RangeZ = (Interval)another.RangeZ.Clone();
		}

		/// <summary>
		/// Gets the heights of the bottom and top of the stock.
		/// </summary>
		public Interval RangeZ { get; private set; }

		/// <summary>
		/// Gets the corners of the box of the stock (outline at the bottom and top heights) on a
		/// plane, in the plane's coordinates.
		/// </summary>
		public void GetSizeOnPlane(Plane plane, out Point2D min, out Point2D max)
		{
			min = new Point2D(double.MaxValue, double.MaxValue);
			max = new Point2D(double.MinValue, double.MinValue);
			foreach (Point3D p in GetOutlinePoints())
			{
				foreach (double z in new[] { RangeZ.Low, RangeZ.High })
				{
					Point2D q = plane.Project(new Point3D(p.X, p.Y, z));
					min.X = Math.Min(min.X, q.X);
					min.Y = Math.Min(min.Y, q.Y);
					max.X = Math.Max(max.X, q.X);
					max.Y = Math.Max(max.Y, q.Y);
				}
			}
		}

		private IEnumerable<Point3D> GetOutlinePoints()
		{
			foreach (ICurve c in ContourList)
			{
				Entity e = (Entity)c;
				if (e.Vertices == null)
					e.Regen(0.01);
				foreach (Point3D p in e.Vertices)
					yield return p;
			}
		}

		public override object Clone()
		{
			return new Stock(this);
		}
	}
}
