using System;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
	/// <summary>
	/// The camera of a viewport: it looks at <see cref="Target"/> from <see cref="Distance"/>, turned
	/// by <see cref="Rotation"/> (the rotation from world to camera axes), with a perspective or an
	/// orthographic projection. Matrices are 4x4, column-major.
	/// </summary>
	[Serializable]
	public partial class Camera : ICloneable
	{
		/// <summary>
		/// Size in pixels of the points drawn in the viewport; on-screen drawing keeps half of it
		/// as margin from the viewport border.
		/// </summary>
		public static float ViewportPointSize { get; set; } = 1f;

		/// <summary>
		/// How a perspective camera fits the scene when zooming to fit.
		/// </summary>
		public enum perspectiveFitType
		{
			Quick,
			Circumcircle,
			EntireBoundingBox,
			HorizontalFit
		}

		/// <summary>
		/// How the mouse moves the camera.
		/// </summary>
		public enum navigationType
		{
			None,
			Examine,
			Orbit,
			Turntable,
			Fly,
			NoFunctionality,
			NoNavigation
		}

		/// <summary>
		/// Where the projection matrix comes from.
		/// </summary>
		public enum projectionMatrixType
		{
			Normal,
			Traditional,
			Scene,
			Vector,
			Matrix44,
			OpenGlProjectionMatrix,
			UserDefinedProjectionMatrix
		}

		/// <summary>
		/// Width of the 35 mm film frame, that the focal length refers to.
		/// </summary>
		private const double FilmWidth = 36;

		public Camera() : this(Point3D.Origin, 100, new Quaternion(Vector3D.AxisZ, 0), projectionType.Perspective, 50, 1, false, 0.001)
		{
		}

		public Camera(Point3D target, double distance, Quaternion rotation, projectionType projectionMode, double focalLength, double zoomFactor, bool anaglyph3D, double nearPlaneDistanceFactor)
		{
			Target = target;
			Distance = distance;
			Rotation = rotation;
			ProjectionMode = projectionMode;
			FocalLength = focalLength;
			ZoomFactor = zoomFactor;
			Anaglyph3D = anaglyph3D;
			NearPlaneDistanceFactor = nearPlaneDistanceFactor;

			AdjustNearAndFarPlanes();
			UpdateMatrices();
		}

		/// <summary>
		/// Gets or sets the point the camera looks at and turns around.
		/// </summary>
		public Point3D Target { get; set; }

		/// <summary>
		/// Gets or sets the distance of the camera from <see cref="Target"/>.
		/// </summary>
		public double Distance { get; set; }

		/// <summary>
		/// Moves the camera and its target by the given world amounts; the view direction stays.
		/// </summary>
		public void Move(double dx, double dy, double dz)
		{
			Target = new Point3D(Target.X + dx, Target.Y + dy, Target.Z + dz);
		}

		/// <summary>
		/// Gets or sets the rotation from world axes to camera axes.
		/// </summary>
		public Quaternion Rotation { get; set; }

		public projectionType ProjectionMode { get; set; }

		/// <summary>
		/// Gets or sets the focal length, in millimeters of a 35 mm camera, of the perspective projection.
		/// </summary>
		public double FocalLength { get; set; }

		/// <summary>
		/// Gets or sets the scale of the orthographic projection.
		/// </summary>
		public double ZoomFactor { get; set; }

		/// <summary>
		/// Gets or sets whether the scene is drawn twice, for red and cyan glasses.
		/// </summary>
		public bool Anaglyph3D { get; set; }

		/// <summary>
		/// Gets or sets the distance of the near plane as a fraction of <see cref="Distance"/>.
		/// </summary>
		public double NearPlaneDistanceFactor { get; set; }

		/// <summary>
		/// Gets the distance of the near clipping plane.
		/// </summary>
		public double Near { get; internal set; }

		/// <summary>
		/// Gets the distance of the far clipping plane.
		/// </summary>
		public double Far { get; internal set; }

		/// <summary>
		/// Gets the horizontal angle of view of the perspective projection, in degrees.
		/// </summary>
		public double HorizontalAngleOfView
		{
			get { return 2 * Math.Atan(FilmWidth / (2 * FocalLength)) * 180 / Math.PI; }
		}

		/// <summary>
		/// Gets the model view matrix computed by the last <see cref="UpdateMatrices"/>.
		/// </summary>
		public double[] ModelViewMatrix { get; private set; }

		/// <summary>
		/// Gets or sets the projection matrix, set by the viewport for its size.
		/// </summary>
		public double[] ProjectionMatrix { get; internal set; }

		/// <summary>
		/// Gets where the camera is.
		/// </summary>
		public Point3D Location
		{
			get
			{
				Vector3D n = ViewNormal;
				return new Point3D(Target.X - n.X * Distance, Target.Y - n.Y * Distance, Target.Z - n.Z * Distance);
			}
		}

		/// <summary>
		/// Gets the unit vector the camera looks along.
		/// </summary>
		public Vector3D ViewNormal
		{
			get
			{
				// The camera looks down its -Z axis; in world axes that is the negated third row of R.
				double[] r = RotationMatrix();
				return new Vector3D(-r[2], -r[5], -r[8]);
			}
		}

		/// <summary>
		/// Gets the camera axes in world coordinates: the origin is the camera location, x points
		/// right, y up and z back, away from the target.
		/// </summary>
		public void GetFrame(out Point3D origin, out Vector3D xAxis, out Vector3D yAxis, out Vector3D zAxis)
		{
			double[] r = RotationMatrix();
			origin = Location;
			xAxis = new Vector3D(r[0], r[1], r[2]);
			yAxis = new Vector3D(r[3], r[4], r[5]);
			zAxis = new Vector3D(r[6], r[7], r[8]);
		}

		/// <summary>
		/// Puts the near and far planes around the target at the distances set by
		/// <see cref="NearPlaneDistanceFactor"/>.
		/// </summary>
		public void AdjustNearAndFarPlanes()
		{
			Near = Distance * NearPlaneDistanceFactor;
			Far = Distance / NearPlaneDistanceFactor;
		}

		/// <summary>
		/// Recomputes <see cref="ModelViewMatrix"/> from the target, the distance and the rotation:
		/// world to camera is the translation of the target to the origin, the rotation, then the
		/// move back by the distance.
		/// </summary>
		public void UpdateMatrices()
		{
			double[] r = RotationMatrix();
			double[] m = new double[16];

			for (int row = 0; row < 3; row++)
			{
				for (int col = 0; col < 3; col++)
					m[col * 4 + row] = r[row * 3 + col];

				m[12 + row] = -(r[row * 3] * Target.X + r[row * 3 + 1] * Target.Y + r[row * 3 + 2] * Target.Z);
			}

			m[14] -= Distance;
			m[15] = 1;

			ModelViewMatrix = m;
		}

		/// <summary>
		/// Gets a projection matrix kept as the camera keeps its own (16 values column after column) as a transformation.
		/// </summary>
		internal Transformation GetProjectionTransformation(double[] projection)
		{
			double[,] m = new double[4, 4];
			for (int col = 0; col < 4; col++)
				for (int row = 0; row < 4; row++)
					m[row, col] = projection[col * 4 + row];

			return new Transformation(m);
		}

		/// <summary>
		/// Gets projection times model view; <paramref name="transpose"/> gives it row-major.
		/// </summary>
		public double[] GetModelViewProjectionMatrix(bool transpose)
		{
			if (ModelViewMatrix == null)
				UpdateMatrices();

			double[] p = ProjectionMatrix ?? Identity();
			double[] mv = ModelViewMatrix;
			double[] result = new double[16];

			for (int col = 0; col < 4; col++)
			{
				for (int row = 0; row < 4; row++)
				{
					double sum = 0;
					for (int k = 0; k < 4; k++)
						sum += p[k * 4 + row] * mv[col * 4 + k];

					if (transpose)
						result[row * 4 + col] = sum;
					else
						result[col * 4 + row] = sum;
				}
			}

			return result;
		}

		/// <summary>
		/// Gets an orthographic projection matrix; depth goes to [0, 1] for Direct3D and to [-1, 1] otherwise.
		/// </summary>
		internal static double[] myOrtho(RenderContextBase renderContext, double left, double right, double bottom, double top, double near, double far)
		{
			double[] m = new double[16];
			m[0] = 2 / (right - left);
			m[5] = 2 / (top - bottom);
			m[12] = -(right + left) / (right - left);
			m[13] = -(top + bottom) / (top - bottom);

			if (renderContext != null && renderContext.IsDirect3D)
			{
				m[10] = -1 / (far - near);
				m[14] = -near / (far - near);
			}
			else
			{
				m[10] = -2 / (far - near);
				m[14] = -(far + near) / (far - near);
			}

			m[15] = 1;
			return m;
		}

		/// <summary>
		/// Gets the view matrix of an eye at <paramref name="eye"/> looking at <paramref name="target"/>, column-major like <see cref="myOrtho"/>.
		/// </summary>
		internal static double[] LookAtInternal(Point3D eye, Point3D target, Vector3D up)
		{
			Vector3D f = new Vector3D(target.X - eye.X, target.Y - eye.Y, target.Z - eye.Z);
			f.Normalize();
			Vector3D s = Vector3D.Cross(f, up);
			s.Normalize();
			Vector3D u = Vector3D.Cross(s, f);

			double[] m = new double[16];
			m[0] = s.X; m[4] = s.Y; m[8] = s.Z;
			m[1] = u.X; m[5] = u.Y; m[9] = u.Z;
			m[2] = -f.X; m[6] = -f.Y; m[10] = -f.Z;
			m[12] = -(s.X * eye.X + s.Y * eye.Y + s.Z * eye.Z);
			m[13] = -(u.X * eye.X + u.Y * eye.Y + u.Z * eye.Z);
			m[14] = f.X * eye.X + f.Y * eye.Y + f.Z * eye.Z;
			m[15] = 1;
			return m;
		}

		public virtual object Clone()
		{
			Camera copy = (Camera)MemberwiseClone();
			copy.Target = (Point3D)Target.Clone();
			copy.Rotation = (Quaternion)Rotation.Clone();
			copy.ModelViewMatrix = ModelViewMatrix == null ? null : (double[])ModelViewMatrix.Clone();
			copy.ProjectionMatrix = ProjectionMatrix == null ? null : (double[])ProjectionMatrix.Clone();
			return copy;
		}

		/// <summary>
		/// Gets the 3x3 rotation matrix of <see cref="Rotation"/>, row-major.
		/// </summary>
		private double[] RotationMatrix()
		{
			double x = Rotation.X, y = Rotation.Y, z = Rotation.Z, w = Rotation.W;
			double n = x * x + y * y + z * z + w * w;
			double s = n > 0 ? 2 / n : 0;

			return new double[]
			{
				1 - s * (y * y + z * z), s * (x * y - w * z), s * (x * z + w * y),
				s * (x * y + w * z), 1 - s * (x * x + z * z), s * (y * z - w * x),
				s * (x * z - w * y), s * (y * z + w * x), 1 - s * (x * x + y * y)
			};
		}

		private static double[] Identity()
		{
			return new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
		}

		/// <summary>
		/// Camera state a workspace shares among the cameras of its viewports.
		/// </summary>
		internal sealed class CameraSharedData
		{
		}
	}
}
