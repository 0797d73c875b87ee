using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Resources;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot
{
	/// <summary>This class finds for each point of a <see cref="PointCloud">point cloud</see> the shortest distance from the surfaces of a <see cref="Brep">model</see>.</summary>
	public class ComputeDistances : WorkUnit
	{
		/// <summary>
		/// Shown as the progress text while DoWork runs. It can be changed through ComputingText.
		/// </summary>
		string computingText = "Computing";
		readonly Surface[] surfaces;
		readonly PointCloud pc;
		double max;
		double min;
		double[] result;
		/// <summary>
		/// Every public constructor chains here, so the license check runs before any surface or
		/// point data is prepared.
		/// </summary>
		ComputeDistances()
		{
			PlatformMethods.RequireLicense((byte)3, this);
		}
		/// <summary>Initializes a new instance of the Eyeshot.ComputeDistances class.</summary>
		/// <returns>An instance of the Eyeshot.ComputeDistances class.</returns>
		/// <param name="surfaces">Collection of <see cref="Surface">Surface</see>to find the shortest distance from.</param>
		/// <param name="fpc"><see cref="PointCloud">Point cloud</see> whose vertices need to maintain the shortest distance from.</param>
		/// <exception cref="T:System.ArgumentException">Exception thrown when surfaces.Count == 0.</exception>
		public ComputeDistances(IList<Surface> surfaces, FastPointCloud fpc) : this()
		{
			// An empty surface list is rejected. Otherwise every point's distance would stay at
			// double.MaxValue.
			if (surfaces.Count == 0)
				throw new ArgumentException("Cannot be zero.", "surfaces");

			// The array copy keeps later changes to the caller's list from affecting the
			// computation.
			this.surfaces = surfaces.ToArray();
			pc = fpc.ConvertToPointCloud();
		}

		/// <summary>Initializes a new instance of the Eyeshot.ComputeDistances class.</summary>
		/// <returns>An instance of the Eyeshot.ComputeDistances class.</returns>
		/// <param name="brep"><see cref="Brep">Model</see> to find the shortest distance from.</param>
		/// <param name="pc"><see cref="PointCloud">Point cloud</see> whose vertices need to maintain the shortest distance from.</param>
		public ComputeDistances(Brep brep, PointCloud pc) : this()
		{
			// The brep is rebuilt before its faces are converted, so the surfaces reflect its
			// current state. This changes the brep passed in.
			brep.Rebuild(0, true);
			this.surfaces = brep.ConvertToSurfaces(0);
			this.pc = pc;
		}


		/// <summary>Initializes a new instance of the Eyeshot.ComputeDistances class.</summary>
		/// <returns>An instance of the Eyeshot.ComputeDistances class.</returns>
		/// <param name="surfaces">Collection of <see cref="Surface">Surface</see>to find the shortest distance from.</param>
		/// <param name="pc"><see cref="PointCloud">Point cloud</see> whose vertices need to maintain the shortest distance from.</param>
		/// <exception cref="T:System.ArgumentException">Exception thrown when surfaces.Count == 0.</exception>
		public ComputeDistances(IList<Surface> surfaces, PointCloud pc) : this()
		{
			if (surfaces.Count == 0)
				throw new ArgumentException("Cannot be zero.", "surfaces");

			this.surfaces = surfaces.ToArray();
			this.pc = pc;
		}

		/// <summary>Initializes a new instance of the Eyeshot.ComputeDistances class.</summary>
		/// <returns>An instance of the Eyeshot.ComputeDistances class.</returns>
		/// <param name="brep"><see cref="Brep">Model</see> to find the shortest distance from.</param>
		/// <param name="fpc"><see cref="PointCloud">Point cloud</see> whose vertices need to maintain the shortest distance from.</param>
		public ComputeDistances(Brep brep, FastPointCloud fpc) : this()
		{
            brep.Rebuild(0, true);
			this.surfaces = brep.ConvertToSurfaces(0);
			this.pc = fpc.ConvertToPointCloud();
		}

		/// <summary>Gets or sets the string to display in the ComputingForm.</summary>
		public string ComputingText
		{
			get { return computingText; }
			set { computingText = value; }
		}

		/// <summary>The result of computation.</summary>		
		public double[] Result
		{
			get { return result; }
		}

		/// <summary>Minimum distance.</summary>
		public double Min
		{
			get { return min; }
		}

		/// <summary>Maximum distance.</summary>
		public double Max
		{
			get { return max; }
		}

		/// <summary>Performs the surfaces to points comparison work on a separate thread.</summary>		
		/// <param name="worker">The BackgroundWorker this task will run on.</param>
		/// <param name="doWorkEventArgs">The DoWorkEventArgs instance containing the event data.</param>
		public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			int i, h;
			// DoWork can run more than once. Result, Min and Max are reset at the start of each
			// run.
			int surfaceCount = surfaces.Length;
			Surface[] cs = new Surface[surfaceCount];

			Point3D p;
			Point3D[] mins = new Point3D[surfaceCount], maxs = new Point3D[surfaceCount];

			// Cloning surfaces and creating bounding boxes
			for (h = 0; h < surfaceCount; h++)
			{
				// Works on clones, so the worker thread never calls ClosestPointTo on the caller's
				// surface objects.
				Surface s = (Surface)surfaces[h].Clone();
				cs[h] = s;
				// The control-point box encloses the surface, so the distance to the box is never
				// larger than the true distance to the surface and can serve as a lower bound.
				s.ControlBoundingBox(out mins[h], out maxs[h]);
			}

			double[] dists;
			double currDistance;
			// Extra slack for the pruning test. With 0, a surface is examined only if its box
			// distance does not exceed the best distance found so far.
			double delta = 0;

			// Each entry starts at double.MaxValue. If the job is cancelled, entries for points
			// not yet reached keep that value.
			result = new double[pc.Vertices.Length];
			for (int i2 = 0; i2 < result.Length; i2++)
				result[i2] = double.MaxValue;
			// With an empty point cloud, Min stays double.MaxValue and Max stays double.MinValue.
			min = double.MaxValue;
			max = double.MinValue;
			for (i = 0; i < pc.Vertices.Length; i++)
			{
				p = pc.Vertices[i];

				// Computing distances  
				dists = new double[cs.Length];
				for (h = 0; h < surfaceCount; h++)
					dists[h] = ComputeDistance(p, mins[h], maxs[h]);

				// Sorting surfaces by distance
				var ordered = dists.Select((a, b) => new KeyValuePair<double, int>(a, b)).OrderBy(a => a.Key).ToList();
				// Surfaces are visited nearest-box first, so the best distance shrinks early and
				// more surfaces can be pruned.
				var sortedDistances = ordered.Select(a => a.Key).ToList();
				var correspondingIndexes = ordered.Select(a => a.Value).ToList();

				// Computing actual distances
				for (h = 0; h < surfaceCount; h++)
				{
					// For example, with box distances 1, 3 and 7, if the nearest surface gives
					// 2.5, then 3 > 2.5 and the remaining two surfaces are skipped. The first
					// surface is always evaluated, because result[i] starts at double.MaxValue.
					if (sortedDistances[h] <= result[i] + delta)
					{
						cs[correspondingIndexes[h]].ClosestPointTo(p, out double u, out double v);
						Point3D final = cs[correspondingIndexes[h]].PointAt(u, v);
						currDistance = Point3D.Distance(p, final);

						if (currDistance < result[i])
							result[i] = currDistance;
					}
					else
					{
						// The boxes are sorted, so no later box can be closer. Setting h to the
						// count ends the loop early.
						h = surfaceCount;
					}
				}

				if (result[i] < min) min = result[i];
				if (result[i] > max) max = result[i];

				// updating progress and checking for cancel.
				if (!UpdateProgressAndCheckCancelled(i, pc.Vertices.Length, ComputingText, worker, doWorkEventArgs))
					return;
			}
		}

		// This method computes the distance from a point to a bounding box.
		static double ComputeDistance(Point3D p, Point3D min, Point3D max)
		{
			double deltaX = 0;
			double deltaY = 0;
			double deltaZ = 0;

			if (p.X < min.X - Utility.also)
				deltaX = Math.Abs(min.X - p.X);
			else
				if (p.X > max.X + Utility.also)
				deltaX = Math.Abs(max.X - p.X);

			if (p.Y < min.Y - Utility.also)
				deltaY = Math.Abs(min.Y - p.Y);
			else
				if (p.Y > max.Y + Utility.also)
				deltaY = Math.Abs(max.Y - p.Y);

			if (p.Z < min.Z - Utility.also)
				deltaZ = Math.Abs(min.Z - p.Z);
			else
				if (p.Z > max.Z + Utility.also)
				deltaZ = Math.Abs(max.Z - p.Z);

			return Math.Sqrt(deltaX * deltaX + deltaY * deltaY + deltaZ * deltaZ);
		}
	}
}
