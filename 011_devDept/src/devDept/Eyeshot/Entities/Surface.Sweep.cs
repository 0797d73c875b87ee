using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>
		/// The surfaces of profiles swept along a rail, one per piece of each profile: copies of
		/// the piece carried by a frame moving along the rail (from the frame at the rail start to
		/// the frame at each of 8 to 64 stations) and turned about the rail tangent by angle in
		/// all, skinned cubic across. The frame keeps its turn about the tangent least
		/// (<see cref="sweepMethodType.RotationMinimizingFrames"/>, by double reflection), follows
		/// the curvature (<see cref="sweepMethodType.FrenetSerret"/>, minimal turn where the rail
		/// is straight) or keeps its side towards Z, Y or X (the road-like methods). U runs along
		/// the profile, V along the rail. The guide list, the profile closure and the last flag
		/// are not needed by this construction.
		/// </summary>
		public static Surface[] FromSweep(ICurve rail, List<ICurve> guides, ICurve[] profiles, bool profileClosed, double angle, bool flag, sweepMethodType method)
		{
			Curve railNurbs = rail as Curve ?? rail.GetNurbsForm();
			int n = Math.Max(8, Math.Min(64, 2 * railNurbs.ControlPoints.Length));
			Interval domain = rail.Domain;
			Plane[] frames = new Plane[n];
			Point3D previousPoint = null;
			Vector3D previousTangent = null, side = null;
			for (int i = 0; i < n; i++)
			{
				double t = domain.ParameterAt((double)i / (n - 1));
				Vector3D[] ders = railNurbs.Evaluate(t, 2);
				Point3D point = new Point3D(ders[0].X, ders[0].Y, ders[0].Z);
				Vector3D tangent = (Vector3D)ders[1].Clone();
				tangent.Normalize();
				if (side == null)
				{
					side = Vector3D.Cross(tangent, Math.Abs(tangent.Z) < 0.9 ? Vector3D.AxisZ : Vector3D.AxisX);
					side.Normalize();
				}
				else
				{
					// Double reflection (Wang, Juettler, Zheng, Liu 2008).
					Vector3D v1 = new Vector3D(previousPoint, point);
					double c1 = Vector3D.Dot(v1, v1);
					if (c1 > 0)
					{
						Vector3D rL = side - 2 / c1 * Vector3D.Dot(v1, side) * v1;
						Vector3D tL = previousTangent - 2 / c1 * Vector3D.Dot(v1, previousTangent) * v1;
						Vector3D v2 = tangent - tL;
						double c2 = Vector3D.Dot(v2, v2);
						side = c2 > 0 ? rL - 2 / c2 * Vector3D.Dot(v2, rL) * v2 : rL;
					}
				}
				Vector3D wanted = null;
				if (method == sweepMethodType.FrenetSerret)
					wanted = ders[2] - Vector3D.Dot(ders[2], tangent) * tangent;
				else if (method == sweepMethodType.RoadlikeTop || method == sweepMethodType.RoadlikeFront || method == sweepMethodType.RoadlikeRight)
				{
					Vector3D up = method == sweepMethodType.RoadlikeTop ? Vector3D.AxisZ : method == sweepMethodType.RoadlikeFront ? Vector3D.AxisY : Vector3D.AxisX;
					wanted = up - Vector3D.Dot(up, tangent) * tangent;
				}
				if (wanted != null && wanted.Normalize())
					side = wanted;
				side = side - Vector3D.Dot(side, tangent) * tangent;
				side.Normalize();
				frames[i] = new Plane(point, side, Vector3D.Cross(tangent, side));
				previousPoint = point;
				previousTangent = tangent;
			}

			List<Surface> surfaces = new List<Surface>();
			foreach (ICurve profile in profiles)
			{
				foreach (ICurve piece in profile.GetIndividualCurves())
				{
					Curve nurbs = piece.GetNurbsForm();
					List<Curve> sections = new List<Curve>(n);
					for (int i = 0; i < n; i++)
					{
						Curve section = (Curve)nurbs.Clone();
						section.TransformBy(new Align3D(frames[0], frames[i]));
						if (angle != 0)
							section.TransformBy(new Rotation(angle * i / (n - 1), frames[i].AxisZ, frames[i].Origin));
						sections.Add(section);
					}
					surfaces.Add(Skin(sections, 3, false));
				}
			}
			return surfaces.ToArray();
		}
	}
}
