using System;
using System.Collections.Generic;
using System.ComponentModel;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using static devDept.Eyeshot.Entities.Toolpath;

namespace devDept.Eyeshot.Milling
{
	/// <summary>
	/// Projects a path (given by points, in the model) onto the part: the cutter is dropped onto it
	/// along the path, never below a minimum height.
	/// </summary>
	public class Project3D : Machining3D
	{
		private readonly Point3D[] points;

		private readonly double sampling;

		private readonly double minimumZ;

		/// <summary>
		/// Projection constructor.
		/// </summary>
		/// <param name="setup">Setup which contains the operation.</param>
		/// <param name="cutter">Cutter to be used for the operation.</param>
		/// <param name="geometry">Geometry to project onto.</param>
		/// <param name="points">The path, in the model.</param>
		/// <param name="sampling">Distance between the points where the cutter is dropped; 0 for the default.</param>
		/// <param name="minimumZ">Lowest height (in the setup frame) of the projected path.</param>
		public Project3D(Setup setup, EndMill cutter, Geometry3D geometry, Point3D[] points, double sampling, double minimumZ)
			: base(setup, cutter, geometry, new Interval(minimumZ, minimumZ), 0)
		{
			this.points = points;
			this.sampling = sampling;
			this.minimumZ = minimumZ;
			zRange = new Interval(minimumZ, Math.Max(minimumZ, this.geometry.BoxMax.Z));
			EstimateSafetyHeights(setup.Stock);
		}

		/// <summary>
		/// Gets or sets whether the path is a lead being projected (then the result holds only the
		/// projected path, with no moves to and from it).
		/// </summary>
		public bool IsLeadProjection { get; set; }

		/// <summary>
		/// Drops the cutter along the path and keeps the result as one pass.
		/// </summary>
		public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			TriangleHitTester hitTester = CreateMachiningContext();
			IList<Triangle2> triangles = geometry.Triangles;
			double step = sampling > 0 ? sampling : GetSampling();

			List<Point3D> projected = new List<Point3D>();
			Point3D q = null;
			for (int i = 0; i < points.Length; i++)
			{
				Point3D p = transformMatrix * points[i];
				if (i > 0)
				{
					int n = Math.Max(1, (int)Math.Ceiling(Point2D.Distance(q, p) / step));
					for (int k = 1; k < n; k++)
					{
						double t = (double)k / n;
						projected.Add(Drop(hitTester, triangles, q.X + t * (p.X - q.X), q.Y + t * (p.Y - q.Y)));
					}
				}
				projected.Add(Drop(hitTester, triangles, p.X, p.Y));
				q = p;

				if (!UpdateProgressAndCheckCancelled(i, points.Length, ComputingPassesText, worker, doWorkEventArgs))
					return;
			}

			Point3D[][] pass = Filter(new[] { projected.ToArray() });
			if (IsLeadProjection)
			{
				List<Motion> motions = new List<Motion>();
				foreach (Point3D[] chain in pass)
					for (int i = 0; i < chain.Length - 1; i++)
						motions.Add(new LinearMotion(chain[i], chain[i + 1], motionType.G01, 0, 0, string.Empty));
				Toolpath toolpath = new Toolpath(motions, 0);
				toolpath.TransformBy(setup.Transformation);
				Result = toolpath;
				return;
			}

			List<ToolpathBase> passes = new List<ToolpathBase>();
			foreach (Point3D[] chain in pass)
				passes.Add(Machining.IsClosed(chain) ? (ToolpathBase)new ContourBoundary(chain) : new ClosedPointChain(chain));
			SetComputedMillingPasses(new[] { passes.ToArray() }, log, true);
		}

		private Point3D Drop(TriangleHitTester hitTester, IList<Triangle2> triangles, double x, double y)
		{
			double z = DropCutter(hitTester, triangles, x, y, minimumZ) + AxialStockToLeave;
			return new Point3D(x, y, z);
		}
	}
}
