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
	}
}
