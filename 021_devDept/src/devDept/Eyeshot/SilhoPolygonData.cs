/*
 * Holds per-face screen data for a polygonal silhouette entity. ComputeValidFacesIndices must run
 * after FacesToSkip is filled, and ComputeFacesAxisZ then uses those indices and the inherited
 * ScreenVertices to give each kept face a screen-space normal with non-negative Z.
 */
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Graphics;

namespace devDept.Eyeshot
{
	public class SilhoPolygonData : SilhoWireData
	{

		#region Constructors

		public SilhoPolygonData(Entity entity, Stack<BlockReference> parents) : base(entity, parents) {}

		public SilhoPolygonData(SilhoPolygonData copy) : base(copy)
		{
			if (copy != null)
			{
				if (copy.Faces != null)
				{
					// The arrays are shared with the copy, not cloned, and Edges is taken only
					// when Faces is present.
					Faces = copy.Faces;
					Edges = copy.Edges;
				}

				Closed = copy.Closed;
			}
		}
		#endregion

		public SilhoPolyRegion[] Faces;
		public SilhoEdge[] Edges;
		public bool[] FacesToSkip;
		public double[] FacesScreenAreas;
		public Vector3D[] FacesAxisZ;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool closed;
		public bool Closed { get => closed; set => closed = value; }


		public IList<int> ValidFacesIndices;

		internal void ComputeValidFacesIndices()
		{
			// Requires Faces and FacesToSkip to be set; skipped faces get no index.
			ValidFacesIndices = new List<int>(Faces.Length);
			for (var i = 0; i < FacesToSkip.Length; i++)
			{
				if (!FacesToSkip[i])
				{
					ValidFacesIndices.Add(i);
				}
			}
		}

		internal void ComputeFacesAxisZ()
		{
			FacesAxisZ = new Vector3D[Faces.Length];
			int[] l;
			double[] ad0;
			int n;
			foreach (var i in ValidFacesIndices)
			{
				l = Faces[i].Loops[0];
				ad0 = new double[]{ScreenVertices[l[0], 0], ScreenVertices[l[0], 1], ScreenVertices[l[0], 2]};
				var ad1 = new double[]{ScreenVertices[l[1], 0], ScreenVertices[l[1], 1], ScreenVertices[l[1], 2]};

				var v = new Vector3D(ad1[0] - ad0[0], ad1[1] - ad0[1], ad1[2] - ad0[2]);
				v.Normalize();

				Vector3D v2 = null;
				// Walks back from the last vertex of the first loop to one whose direction from
				// vertex 0 is not parallel to the first edge; e.g. square
				// (0,0,0),(1,0,0),(1,1,0),(0,1,0) stops at n=3 with v2=(0,1,0).
				for (n = l.Length - 1; n > 1; n--)
				{
					var ad2 = new double[]{ScreenVertices[l[n], 0], ScreenVertices[l[n], 1], ScreenVertices[l[n], 2]};
					v2 = new Vector3D(ad2[0] - ad0[0], ad2[1] - ad0[1], ad2[2] - ad0[2]);
					v2.Normalize();
					if (!Vector3D.AreParallel(v, v2)) {break;}
				}

				var v3 = Vector3D.Cross(v, v2);
				// That square's cross product (0,0,1) keeps its sign; a negative Z is flipped, and
				// skipped faces stay null.
				if (v3.Z < 0.0) v3.Negate();

				FacesAxisZ[i] = v3;
			}
		}
	}
}
