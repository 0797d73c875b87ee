using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
	#region FemMesh
	public partial class FemMesh : Entity, IFace
	{
		/// <summary>
		/// Get the nodes associated to a Brep.Face.
		/// </summary>
		public Point3D[] GetNodesByFace(int index, Brep brep)
		{
			// The brep is rebuilt before its faces, edges or vertices are read, so every lookup
			// below sees the rebuilt geometry.
			brep.Rebuild(0, true);

			double tol;
			List<Point3D> list = new List<Point3D>(skin.Vertices.Length);

			// The tolerance is a tenth of the smallest mesh edge, so two distinct nodes cannot
			// both fall within it of one point. For example, a minEdgeLen of 2.0 gives tol 0.2.
			tol = minEdgeLen / 10;
			foreach (Point3D p in skin.Vertices)
			{
				// A node is added once for each parametric surface it lies on, so the result can
				// hold duplicates.
				foreach (Surface s in brep.Faces[index].Parametric)
				{
					if (s.Project(p, tol, false, out double u, out double v))
					{
						// Squared distances are compared so no square root is needed.
						if (Point3D.DistanceSquared(s.PointAt(u, v), p) < tol * tol)
							list.Add(p);					
					}
				}
			}

			return list.ToArray();
		}

		/// <summary>
		/// Get the nodes associated to a Brep.Edge.
		/// </summary>
		public Point3D[] GetNodesByEdge(int index, Brep brep)
		{
			brep.Rebuild(0, true);

			List<Point3D> list = new List<Point3D>(skin.Vertices.Length);

			double tol = minEdgeLen / 10;
			foreach (Point3D p in skin.Vertices)
			{
				var e = brep.Edges[index];

				if (e.Curve.Project(p, out double t))				
					if (Point3D.DistanceSquared(e.Curve.PointAt(t), p) < tol * tol)
						list.Add(p);				
			}

			return list.ToArray();
		}

		/// <summary>
		/// Get the nodes associated to a Brep.Vertex.
		/// </summary>
		public Point3D[] GetNodesByVertex(int index, Brep brep)
		{
			brep.Rebuild(0, true);

			List<Point3D> list = new List<Point3D>(skin.Vertices.Length);
		
			double tol = minEdgeLen / 10;
			foreach (var p in skin.Vertices)
			{
				if (Point3D.DistanceSquared(brep.Vertices[index], p) < tol * tol)								
					list.Add(p);				
			}

			return list.ToArray();
		}
		/// <summary>
		/// Computes maximum and minimum nodal values of simulation results. Support class method, do not use.
		/// </summary>
		public void ComputePlot(IWorkspace simulation, ILegend theLegend, bool postProcessingOnly)
		{
			// When postProcessingOnly is true, the results are marked as solved before the range
			// is computed. When it is false, solved is left as it was.
			if (postProcessingOnly)
				solved = true;

			ComputePlot(simulation, theLegend);
		}
	}
	#endregion
}
