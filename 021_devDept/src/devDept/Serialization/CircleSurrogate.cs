using System;
using System.Diagnostics;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Serialization
{
	/// <summary>
	/// Surrogate of a <see cref="Circle"/>: its plane (whose origin is the centre) and radius, and its
	/// vertices for tessellation content.
	/// </summary>
	public class CircleSurrogate : EntitySurrogate
	{
		public Plane Plane;
		public double Radius;
		public Point3D[] Vertices;

		public CircleSurrogate(Circle circle)
			: base(circle)
		{
		}

		/// <summary>
		/// What the surrogate is read back as: the geometry, or the stored tessellation as a polyline.
		/// </summary>
		public contentType DeserializationContent { get; set; } = contentType.GeometryAndTessellation;

		/// <summary>
		/// With tessellation content the circle is rebuilt from the stored vertices instead of from plane
		/// and radius.
		/// </summary>
		protected override Entity ConvertToObject()
		{
			if (DeserializationContent == contentType.Tessellation)
			{
				return CreateLinearPathOrGhostEntity(Vertices, typeof(Circle));
			}
			Circle circle = new Circle(Plane, Plane.Origin, Radius);
			CopyDataToObject(circle);
			return circle;
		}

		protected override void CopyDataFromObject(Entity entity)
		{
			Circle circle = (Circle)entity;
			Plane = circle.Plane;
			Radius = circle.Radius;
			Vertices = circle.Vertices;
			base.CopyDataFromObject(entity);
		}

		/// <summary>
		/// Tessellation content needs at least one vertex; null or empty logs and fails.
		/// </summary>
		protected virtual bool CheckSurrogateData(contentType content, string logMessage = null)
		{
			if (content == contentType.Tessellation && (Vertices == null || Vertices.Length == 0))
			{
				WriteLog(logMessage ?? "No vertices stored for the tessellation of a " + GetType().Name);
				return false;
			}
			return true;
		}

		/// <summary>
		/// The stored tessellation of an entity of the given type as a polyline with the surrogate's
		/// attributes; with fewer than two vertices, a ghost on the surrogate's layer.
		/// </summary>
		protected Entity CreateLinearPathOrGhostEntity(Point3D[] vertices, Type entityType)
		{
			Entity entity;
			if (vertices != null && vertices.Length >= 2)
				entity = new LinearPath(vertices);
			else
			{
				WriteLog("The tessellation of a " + entityType.Name + " has fewer than two vertices: read as a ghost");
				entity = new Ghost(LayerName);
			}
			CopyDataToObject(entity);
			return entity;
		}

		/// <summary>
		/// Writes a message on reading or writing the surrogate to the trace listeners.
		/// </summary>
		protected void WriteLog(string message)
		{
			Trace.WriteLine(message);
		}
	}
}
