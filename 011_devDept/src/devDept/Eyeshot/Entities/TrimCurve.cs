using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// A NURBS curve in the (u, v) parameter space of a surface that trims it, together with the
	/// 3D edge it follows and where it stands in the trimming loops.
	/// </summary>
	[Serializable]
	public class TrimCurve : Curve
	{
		/// <summary>The 3D curve this trim follows on the surface.</summary>
		public ICurve Edge;

		/// <summary>Position of this trim in its loop.</summary>
		public int Index;

		/// <summary>Face, loop and shell the trim was made for.</summary>
		internal Brep.FaceKey afgj;

		/// <summary>Set once the trim was matched to a face edge.</summary>
		internal bool afgk;

		/// <summary>Surface whose parameter space the trim lies in.</summary>
		internal Surface OwnerSurface;

		/// <summary>Indices of the faces on either side of the trim.</summary>
		internal int[] BoundingFaces;

		/// <summary>Set on trims added only to close a loop, that lie on no real edge.</summary>
		internal bool isAuxiliary;

		internal TrimCurve()
		{
		}

		protected TrimCurve(TrimCurve another) : base(another)
		{
			Edge = another.Edge == null ? null : (ICurve)((Entity)another.Edge).Clone();
			Index = another.Index;
			afgj = another.afgj;
			afgk = another.afgk;
			OwnerSurface = another.OwnerSurface;
			BoundingFaces = another.BoundingFaces;
			isAuxiliary = another.isAuxiliary;
		}

		/// <summary>Face and loop the trim was made for, under the name most callers use.</summary>
		internal Brep.FaceKey ContourInfo
		{
			get { return afgj; }
			set { afgj = value; }
		}

		/// <inheritdoc />
		public override object Clone()
		{
			return new TrimCurve(this);
		}
	}
}
