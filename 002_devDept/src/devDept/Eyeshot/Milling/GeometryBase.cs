using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;

namespace devDept.Eyeshot.Milling
{
	public class GeometryBase
	{
		protected Point3D boxMin;
		protected Point3D boxMax;

		protected List<Entity> tessObjectList;
		protected double deviation;
		protected double angle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Transformation modelTransformation;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Transformation pathTransformation;
		public GeometryBase()
		{
			boxMin = Point3D.MaxValue;
			boxMax = Point3D.MinValue;
		}

		public Point3D BoxMin
		{
			get
			{
				return boxMin;
			}
		}

		public Point3D BoxMax
		{
			get
			{
				return boxMax;
			}
		}

		public Size3D BoxSize
		{
			get
			{
				return new Size3D(boxMin, boxMax);
			}
		}
		public Entity[] GetTessellation(Color color)
		{
			foreach (Entities.Entity entity in tessObjectList)
			{
				entity.ColorMethod = colorMethodType.byEntity;
				entity.Color = color;
			}
			return tessObjectList.ToArray();
		}

		internal virtual void BuildTessellation()
		{

		}

		/// <summary>
		/// The corner of the box of the tessellation, in the frame the transformation takes it to,
		/// with the lowest coordinates.
		/// </summary>
		public Point3D GetBoxMin(Transformation transformation)
		{
			GetBox(transformation, out Point3D min, out Point3D _);
			return min;
		}

		/// <summary>
		/// The corner of the box of the tessellation, in the frame the transformation takes it to,
		/// with the highest coordinates.
		/// </summary>
		public Point3D GetBoxMax(Transformation transformation)
		{
			GetBox(transformation, out Point3D _, out Point3D max);
			return max;
		}

		private void GetBox(Transformation transformation, out Point3D min, out Point3D max)
		{
			min = Point3D.MaxValue;
			max = Point3D.MinValue;
			bool any = false;
			if (tessObjectList != null)
				foreach (Entity e in tessObjectList)
				{
					if (e.Vertices == null)
						continue;
					foreach (Point3D v in e.Vertices)
					{
						Point3D p = transformation != null ? transformation * v : v;
						min = new Point3D(System.Math.Min(min.X, p.X), System.Math.Min(min.Y, p.Y), System.Math.Min(min.Z, p.Z));
						max = new Point3D(System.Math.Max(max.X, p.X), System.Math.Max(max.Y, p.Y), System.Math.Max(max.Z, p.Z));
						any = true;
					}
				}
			if (!any)
			{
				min = (Point3D)boxMin.Clone();
				max = (Point3D)boxMax.Clone();
			}
		}
	}
}
