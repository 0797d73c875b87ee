using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a <see cref="RevolvedSurface"/>: the revolved curve and the plane of the
	/// axis over the NURBS data.
	/// </summary>
	public class RevolvedSurfaceSurrogate : SurfaceSurrogate
	{
		public RevolvedSurfaceSurrogate(RevolvedSurface revolvedSurface) : base(revolvedSurface)
		{
		}

		/// <summary>The revolved curve.</summary>
		public Entity Generatrix { get; set; }

		/// <summary>Plane whose origin is on the axis and whose Z axis is the axis.</summary>
		public Plane SeamPlane { get; set; }

		protected override Entity ConvertToObject()
		{
			if (DeserializationContent == contentType.Tessellation)
				return base.ConvertToObject();

			RevolvedSurface revolvedSurface = new RevolvedSurface(p, U, q, V, Pw.ToArray() as Point4D[,], Generatrix as ICurve, SeamPlane);
			CopyDataToObject(revolvedSurface);
			return revolvedSurface;
		}

		protected override void CopyDataFromObject(Entity entity)
		{
			RevolvedSurface revolvedSurface = (RevolvedSurface)entity;
			Generatrix = revolvedSurface.Generatrix as Entity;
			SeamPlane = revolvedSurface.Plane;

			base.CopyDataFromObject(entity);
		}
	}
}
