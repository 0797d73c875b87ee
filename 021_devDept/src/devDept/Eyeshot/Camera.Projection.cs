using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
	public partial class Camera
	{
		/// <summary>
		/// Lower corner of the extents last measured by <see cref="UpdateBoundingBox"/>, in camera coordinates (x right, y up, z back).
		/// </summary>
		internal Point3D projectedMin;

		/// <summary>
		/// Upper corner of the extents last measured by <see cref="UpdateBoundingBox"/>, in camera coordinates (x right, y up, z back).
		/// </summary>
		internal Point3D projectedMax;

		/// <summary>
		/// Measures the visible entities (only the selected ones with <paramref name="selectedOnly"/>) along the camera axes
		/// and stores the extents in <see cref="projectedMin"/> and <see cref="projectedMax"/>.
		/// </summary>
		internal void UpdateBoundingBox(int[] viewFrame, System.Collections.Generic.IList<Entities.Entity> entities, Document document, bool selectedOnly, bool animate, bool entitiesOnly)
		{
			GetFrame(out Point3D origin, out Vector3D xAxis, out Vector3D yAxis, out Vector3D zAxis);

			double[] min = { double.MaxValue, double.MaxValue, double.MaxValue };
			double[] max = { double.MinValue, double.MinValue, double.MinValue };

			foreach (Entities.Entity ent in entities)
			{
				if (!ent.Visible || (selectedOnly && !ent.Selected) || ent.BoxMin == null || ent.BoxMax == null)
					continue;

				for (int i = 0; i < 8; i++)
				{
					Vector3D v = new Vector3D(origin, new Point3D((i & 1) == 0 ? ent.BoxMin.X : ent.BoxMax.X, (i & 2) == 0 ? ent.BoxMin.Y : ent.BoxMax.Y, (i & 4) == 0 ? ent.BoxMin.Z : ent.BoxMax.Z));
					double[] c = { Vector3D.Dot(v, xAxis), Vector3D.Dot(v, yAxis), Vector3D.Dot(v, zAxis) };
					for (int k = 0; k < 3; k++)
					{
						if (c[k] < min[k]) min[k] = c[k];
						if (c[k] > max[k]) max[k] = c[k];
					}
				}
			}

			if (min[0] > max[0])
			{
				projectedMin = new Point3D();
				projectedMax = new Point3D();
				return;
			}

			projectedMin = new Point3D(min[0], min[1], min[2]);
			projectedMax = new Point3D(max[0], max[1], max[2]);
		}

		/// <summary>
		/// Projects a world point with a column-major model-view-projection matrix on the view frame
		/// (x, y, width, height): sx and sy in pixels, sz the depth from 0 (near) to 1 (far). Reads
		/// only its arguments, so threads may call it at once.
		/// </summary>
		internal static void ProjectMultiThreadSafe(RenderContextBase renderContext, double[] modelViewProj, int[] viewFrame, double x, double y, double z, out double sx, out double sy, out double sz)
		{
			double[] m = modelViewProj;
			double cw = m[3] * x + m[7] * y + m[11] * z + m[15];
			double cx = (m[0] * x + m[4] * y + m[8] * z + m[12]) / cw;
			double cy = (m[1] * x + m[5] * y + m[9] * z + m[13]) / cw;
			double cz = (m[2] * x + m[6] * y + m[10] * z + m[14]) / cw;

			sx = viewFrame[0] + (cx + 1) / 2 * viewFrame[2];
			sy = viewFrame[1] + (cy + 1) / 2 * viewFrame[3];
			sz = (cz + 1) / 2;
		}

		/// <summary>
		/// The screen X and Y of a world point (see ProjectMultiThreadSafe).
		/// </summary>
		internal static void ProjectOnWCSMultiThreadSafe(double[] modelViewProj, int[] viewFrame, double x, double y, double z, out double px, out double py)
		{
			ProjectMultiThreadSafe(null, modelViewProj, viewFrame, x, y, z, out px, out py, out double _);
		}

		/// <summary>
		/// Tells whether a point is on the inner side (or on) every plane of a frustum whose plane
		/// normals point inward.
		/// </summary>
		internal static bool IsInFrustum(double x, double y, double z, PlaneEquation[] frustum)
		{
			foreach (PlaneEquation plane in frustum)
			{
				if (plane.X * x + plane.Y * y + plane.Z * z + plane.D < 0)
					return false;
			}
			return true;
		}

		internal static bool IsInFrustum(Point3D point, PlaneEquation[] frustum)
		{
			return IsInFrustum(point.X, point.Y, point.Z, frustum);
		}

		internal static bool IsInFrustum(Point3D point, Plane[] frustum)
		{
			foreach (Plane plane in frustum)
			{
				if (plane.DistanceTo(point) < 0)
					return false;
			}
			return true;
		}
	}
}
