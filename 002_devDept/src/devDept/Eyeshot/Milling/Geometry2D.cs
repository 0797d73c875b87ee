using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace devDept.Eyeshot.Milling
{
	public class Geometry2D : GeometryBase
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<ICurve> geo;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Point2D[][] inputCurveVertices;
		public Geometry2D(ICurve geometry, double deviation = 0, double angleInRadians = 0) : this(new[] {geometry}, deviation, angleInRadians)
		{
		}

		public Geometry2D(IList<Entity> entList, double deviation = 0, double angleInRadians = 0)
		{
			this.deviation = deviation;
			angle = angleInRadians;
			geo = new List<ICurve>(entList.Count);

			foreach (var entity in entList)
			{
				var ent = entity as ICurve;
				if (ent != null)
					geo.Add(ent);
			}
		}

		public Geometry2D(IList<ICurve> geometry, double deviation = 0, double angleInRadians = 0)
		{
			this.deviation = deviation;
			angle = angleInRadians;
			geo = new List<ICurve>(geometry);
		}

		internal override void BuildTessellation()
		{
			inputCurveVertices = new Point3D[geo.Count][];

			tessObjectList = new List<Entity>();

			boxMin = Point3D.MaxValue;
			boxMax = Point3D.MinValue;

			for (int i = 0; i < geo.Count; i++)
			{
				Entity ent = (Entity)geo[i];

				if (deviation != 0 || angle != 0)
				{
					ent = (Entity)((Entity)geo[i]).Clone();
					ent.Regen(new RegenParams(deviation, angle));
				}


				Entity ent1 = new LinearPath(ent.Vertices);
				tessObjectList.Add(ent1);
				if (!pathTransformation.IsIdentity())
				{
					ent1 = (Entity)ent1.Clone();
					ent1.TransformBy(pathTransformation);
				}


				ent1.Regen(0);
				inputCurveVertices[i] = ent1.Vertices;

				if (ent1.BoxMin.X < boxMin.X)
					boxMin.X = ent1.BoxMin.X;
				if (ent1.BoxMin.Y < boxMin.Y)
					boxMin.Y = ent1.BoxMin.Y;
				if (ent1.BoxMin.Z < boxMin.Z)
					boxMin.Z = ent1.BoxMin.Z;
				if (ent1.BoxMax.X > boxMax.X)
					boxMax.X = ent1.BoxMax.X;
				if (ent1.BoxMax.Y > boxMax.Y)
					boxMax.Y = ent1.BoxMax.Y;
				if (ent1.BoxMax.Z > boxMax.Z)
					boxMax.Z = ent1.BoxMax.Z;
			}

			// No need for this anymore
			geo = null;
		}
		/// <summary>
		/// Gets or sets whether the machining side of the curves is flipped (inside for closed
		/// loops, left for open ones).
		/// </summary>
		public bool Flip { get; set; }

		/// <summary>
		/// The tessellated curves in the frame the transformation takes them to, as polylines in its
		/// XY.
		/// </summary>
		public Point2D[][] GetPolylines(Transformation transformation)
		{
			Point2D[][] result = new Point2D[inputCurveVertices.Length][];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = new Point2D[inputCurveVertices[i].Length];
				for (int j = 0; j < result[i].Length; j++)
				{
					Point3D p = inputCurveVertices[i][j] as Point3D ?? new Point3D(inputCurveVertices[i][j].X, inputCurveVertices[i][j].Y, 0);
					if (transformation != null)
						p = transformation * p;
					result[i][j] = new Point2D(p.X, p.Y);
				}
			}
			return result;
		}

		public override string ToString()
		{
			return string.Format("Geometry ({0})", inputCurveVertices.Length);
		}
	}
}
