using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// A leader: a polyline lying in a plane, with an arrowhead at its first vertex and, when
	/// <see cref="HasHookLine"/> is set, a hook line at its last.
	/// </summary>
	[Serializable]
	public class Leader : Entity
	{
		private Plane plane;

		/// <summary>
		/// Constructor requiring the plane, the vertices (the arrowhead at the first), the hook line
		/// flags, the arrowhead, its size and the scale.
		/// </summary>
		public Leader(Plane plane, Point3D[] vertices, bool hasHookLine, bool hookLineOnXDir, arrowheadType arrowhead, double arrowheadSize, double scale) : base(entityNatureType.Wire)
		{
			this.plane = (Plane)plane.Clone();
			_vertices = new Point3D[vertices.Length];
			for (int i = 0; i < vertices.Length; i++)
				_vertices[i] = (Point3D)vertices[i].Clone();
			HasHookLine = hasHookLine;
			HookLineOnXDir = hookLineOnXDir;
			Arrowhead = arrowhead;
			ArrowheadSize = arrowheadSize;
			Scale = scale;
			ShowArrowHead = true;
			UpdateBoundingBox();
		}

		protected Leader(Leader another) : base(another)
		{
			plane = (Plane)another.plane.Clone();
			HasHookLine = another.HasHookLine;
			HookLineOnXDir = another.HookLineOnXDir;
			Arrowhead = another.Arrowhead;
			ArrowheadSize = another.ArrowheadSize;
			Scale = another.Scale;
			ShowArrowHead = another.ShowArrowHead;
		}

		/// <summary>The plane the leader lies in.</summary>
		public Plane Plane
		{
			get { return plane; }
			set { plane = value; }
		}

		/// <summary>True when a hook line ends the leader.</summary>
		public bool HasHookLine { get; set; }

		/// <summary>True when the hook line runs along the X axis of the plane.</summary>
		public bool HookLineOnXDir { get; set; }

		/// <summary>The arrowhead at the first vertex.</summary>
		public arrowheadType Arrowhead { get; set; }

		/// <summary>The size of the arrowhead.</summary>
		public double ArrowheadSize { get; set; }

		/// <summary>The scale of the arrowhead and hook line.</summary>
		public double Scale { get; set; }

		/// <summary>Whether the arrowhead is drawn.</summary>
		public bool ShowArrowHead { get; set; }

		public override void TransformBy(Transformation xform)
		{
			plane.TransformBy(xform);
			base.TransformBy(xform);
		}

		public override object Clone()
		{
			return new Leader(this);
		}
	}
}
