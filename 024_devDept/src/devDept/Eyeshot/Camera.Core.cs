using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
	/// <summary>
	/// The members of the camera that the workspace drawing and selection use.
	/// </summary>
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

		[System.NonSerialized]
		private ZBufferData _zBufferData;

		private Point3D _centerOfRotation;

		/// <summary>
		/// Gets the selection image captured for the view of this camera, reused while the view stays.
		/// </summary>
		internal ZBufferData ZBufferData
		{
			get { return _zBufferData ?? (_zBufferData = new ZBufferData()); }
		}

		/// <summary>
		/// Gets or sets the point the camera turns around; the target when none was set.
		/// </summary>
		internal Point3D centerOfRotation
		{
			get { return _centerOfRotation ?? Target; }
			set { _centerOfRotation = value; }
		}

		/// <summary>
		/// Gets the transformation the scene is drawn with, null when there is none.
		/// </summary>
		internal Transformation SceneTransformation { get; private set; }

		/// <summary>
		/// Gets the inverse of <see cref="SceneTransformation"/>, null when there is none.
		/// </summary>
		internal Transformation SceneTransformationInverted { get; private set; }

		internal bool useProjectionMatrixForSelected;

		internal bool useNearOfFirstShadowSplitForSelected;

		/// <summary>
		/// Gets where the projection matrix comes from.
		/// </summary>
		internal projectionMatrixType ProjectionMatrixType { get; private set; }

		internal void SetProjectionMatrixType(projectionMatrixType type)
		{
			ProjectionMatrixType = type;
		}

		/// <summary>
		/// Puts the near and far planes back around the target; <paramref name="invalidateSelection"/>
		/// also drops the captured selection image, that belongs to the old depth range.
		/// </summary>
		public void InvalidateZRange(bool invalidateSelection)
		{
			AdjustNearAndFarPlanes();

			if (invalidateSelection && _zBufferData != null)
				_zBufferData.Dirty = true;
		}

		internal void SetSceneTransformation(Transformation transformation)
		{
			SceneTransformation = transformation;

			if (transformation == null)
			{
				SceneTransformationInverted = null;
				return;
			}

			Transformation inverted = (Transformation)transformation.Clone();
			inverted.Invert();
			SceneTransformationInverted = inverted;
		}

		internal void RemoveSceneTransformation()
		{
			SceneTransformation = null;
			SceneTransformationInverted = null;
		}

		/// <summary>
		/// Multiplies the model view matrix by the scene transformation, applied to the scene first.
		/// </summary>
		internal void ApplySceneTransformation()
		{
			if (SceneTransformation == null)
				return;

			if (ModelViewMatrix == null)
				UpdateMatrices();

			// ToArray is row-major: read back in column order it is the column-major matrix's transpose.
			double[] rows = SceneTransformation.ToArray();
			double[] columns = new double[16];
			for (int r = 0; r < 4; r++)
				for (int c = 0; c < 4; c++)
					columns[c * 4 + r] = rows[r * 4 + c];

			ModelViewMatrix = Multiply(ModelViewMatrix, columns);
		}

		/// <summary>
		/// Mirrors the view about <paramref name="plane"/>, to draw planar reflections.
		/// </summary>
		internal void Reflect(Plane plane)
		{
			PlaneEquation e = plane.Equation;
			double length = System.Math.Sqrt(e.X * e.X + e.Y * e.Y + e.Z * e.Z);
			double a = e.X / length, b = e.Y / length, c = e.Z / length, d = e.D / length;

			double[] reflection =
			{
				1 - 2 * a * a, -2 * a * b, -2 * a * c, 0,
				-2 * a * b, 1 - 2 * b * b, -2 * b * c, 0,
				-2 * a * c, -2 * b * c, 1 - 2 * c * c, 0,
				-2 * a * d, -2 * b * d, -2 * c * d, 1
			};

			if (ModelViewMatrix == null)
				UpdateMatrices();

			ModelViewMatrix = Multiply(ModelViewMatrix, reflection);
		}

		/// <summary>
		/// Gets the rotation of a camera looking at the scene from a standard view, null for the others.
		/// </summary>
		internal static Quaternion ToQuaternion(viewType view)
		{
			Vector3D up = Vector3D.AxisZ;
			Vector3D direction;

			switch (view)
			{
				case viewType.Front: direction = new Vector3D(0, 1, 0); break;
				case viewType.Rear: direction = new Vector3D(0, -1, 0); break;
				case viewType.Right: direction = new Vector3D(-1, 0, 0); break;
				case viewType.Left: direction = new Vector3D(1, 0, 0); break;
				case viewType.Top: direction = new Vector3D(0, 0, -1); up = Vector3D.AxisY; break;
				case viewType.Bottom: direction = new Vector3D(0, 0, 1); up = new Vector3D(0, -1, 0); break;
				case viewType.Isometric: direction = new Vector3D(-1, 1, -1); break;
				case viewType.Dimetric: direction = new Vector3D(-1, 2, -1); break;
				case viewType.Trimetric: direction = new Vector3D(-1, 3, -2); break;
				default: return null;
			}

			return LookingAlong(direction, up);
		}

		/// <summary>
		/// Gets the rotation whose world to camera matrix is the upper 3x3 block of <paramref name="rotation"/>.
		/// </summary>
		internal static Quaternion ToQuaternion(Transformation rotation)
		{
			return new Quaternion(new double[,]
			{
				{ rotation[0, 0], rotation[0, 1], rotation[0, 2] },
				{ rotation[1, 0], rotation[1, 1], rotation[1, 2] },
				{ rotation[2, 0], rotation[2, 1], rotation[2, 2] }
			});
		}

		/// <summary>
		/// Gets the camera to world transformation: its columns are the camera axes and its
		/// translation the camera location; <paramref name="includeSceneTransformation"/> puts the
		/// inverted scene transformation in front of it.
		/// </summary>
		internal Transformation GetCameraTransform(out Point3D location, out Quaternion rotation, out double distance, bool includeSceneTransformation)
		{
			location = Location;
			rotation = Rotation;
			distance = Distance;

			Rotation.ToMatrixInverse(out double[,] m);
			Transformation transform = new Transformation(m);
			transform[0, 3] = location.X;
			transform[1, 3] = location.Y;
			transform[2, 3] = location.Z;

			if (includeSceneTransformation && SceneTransformationInverted != null)
				transform = SceneTransformationInverted * transform;

			return transform;
		}

		/// <summary>
		/// Moves the camera to the camera to world transformation <paramref name="cameraTransform"/>
		/// (as given by <see cref="GetCameraTransform"/>), keeping the distance, so the target
		/// follows in front of the new location.
		/// </summary>
		internal void UpdateTarget(Transformation cameraTransform)
		{
			Rotation = new Quaternion(new double[,]
			{
				{ cameraTransform[0, 0], cameraTransform[1, 0], cameraTransform[2, 0] },
				{ cameraTransform[0, 1], cameraTransform[1, 1], cameraTransform[2, 1] },
				{ cameraTransform[0, 2], cameraTransform[1, 2], cameraTransform[2, 2] }
			});

			Vector3D n = ViewNormal;
			Target = new Point3D(cameraTransform[0, 3] + n.X * Distance, cameraTransform[1, 3] + n.Y * Distance, cameraTransform[2, 3] + n.Z * Distance);
			UpdateMatrices();
		}

		/// <summary>
		/// Gets the rotation of a camera looking along <paramref name="direction"/> with
		/// <paramref name="up"/> pointing up on the screen; null when the two are parallel.
		/// </summary>
		internal static Quaternion LookingAlong(Vector3D direction, Vector3D up)
		{
			Vector3D zAxis = -direction;
			zAxis.Normalize();
			Vector3D xAxis = Vector3D.Cross(up, zAxis);
			if (!xAxis.Normalize())
				return null;
			Vector3D yAxis = Vector3D.Cross(zAxis, xAxis);

			// The rows of the world to camera rotation are the camera axes.
			double[,] m =
			{
				{ xAxis.X, xAxis.Y, xAxis.Z },
				{ yAxis.X, yAxis.Y, yAxis.Z },
				{ zAxis.X, zAxis.Y, zAxis.Z }
			};
			return new Quaternion(m);
		}

		/// <summary>
		/// Gets the plane the near clipping plane lies on, facing the way the camera looks.
		/// </summary>
		internal Plane NearPlane
		{
			get
			{
				Vector3D n = ViewNormal;
				Point3D eye = Location;
				return new Plane(new Point3D(eye.X + n.X * Near, eye.Y + n.Y * Near, eye.Z + n.Z * Near), n);
			}
		}

		/// <summary>
		/// Projects a world point to pixels of <paramref name="viewFrame"/> { x, y, width, height },
		/// y up from its bottom.
		/// </summary>
		internal Point2D WorldToScreen(double x, double y, double z, int[] viewFrame)
		{
			ProjectOnWCSMultiThreadSafe(GetModelViewProjectionMatrix(false), viewFrame, x, y, z, out double px, out double py);
			return new Point2D(px, py);
		}

		/// <summary>
		/// Projects world points to pixels of <paramref name="viewFrame"/>, as the single-point
		/// form does; Z of the results is 0.
		/// </summary>
		internal Point3D[] WorldToScreen(IList<Point3D> points, int[] viewFrame)
		{
			Point3D[] result = new Point3D[points.Count];
			for (int i = 0; i < result.Length; i++)
			{
				Point2D p = WorldToScreen(points[i].X, points[i].Y, points[i].Z, viewFrame);
				result[i] = new Point3D(p.X, p.Y, 0);
			}
			return result;
		}

		/// <summary>
		/// Intersects the line of sight through the control point <paramref name="screenPoint"/> (y down
		/// in a control <paramref name="height"/> pixels high) with <paramref name="plane"/>.
		/// </summary>
		internal bool ScreenToPlaneInternal(Point screenPoint, PlaneEquation plane, int height, int[] viewFrame, out Point3D intersection)
		{
			double ndcX = 2.0 * (screenPoint.X - viewFrame[0]) / viewFrame[2] - 1;
			double ndcY = 2.0 * (height - screenPoint.Y - viewFrame[1]) / viewFrame[3] - 1;

			double[] inverse = Viewport.Invert(GetModelViewProjectionMatrix(false));

			Point3D near = Viewport.Unproject(inverse, ndcX, ndcY, -1);
			Point3D far = Viewport.Unproject(inverse, ndcX, ndcY, 1);
			double dx = far.X - near.X, dy = far.Y - near.Y, dz = far.Z - near.Z;
			double denominator = plane.X * dx + plane.Y * dy + plane.Z * dz;

			if (System.Math.Abs(denominator) < 1e-12)
			{
				intersection = null;
				return false;
			}

			double s = -(plane.X * near.X + plane.Y * near.Y + plane.Z * near.Z + plane.D) / denominator;
			intersection = new Point3D(near.X + s * dx, near.Y + s * dy, near.Z + s * dz);
			return true;
		}

		/// <summary>
		/// Turns the camera by <paramref name="degrees"/> about the world <paramref name="axis"/> through
		/// the center <paramref name="rotationCenter"/> asks for (the target for the viewport center,
		/// else the center of rotation): the camera and its target move round it, the scene stays.
		/// Gives the new location, rotation and distance from the center; <paramref name="apply"/>
		/// moves the camera there.
		/// </summary>
		internal void Rotate(int[] viewFrame, rotationCenterType rotationCenter, Vector3D axis, double degrees, bool apply, bool animate, out Point3D position, out Quaternion rotation, out double distanceToCenter)
		{
			Point3D center = rotationCenter == rotationCenterType.ViewportCenter ? Target : centerOfRotation;
			Point3D location = Location;
			Vector3D u = new Vector3D(axis);

			if (!u.Normalize())
			{
				position = location;
				rotation = (Quaternion)Rotation.Clone();
				distanceToCenter = location.DistanceTo(center);
				return;
			}

			Vector3D target = RotateVector(new Vector3D(Target.X - center.X, Target.Y - center.Y, Target.Z - center.Z), u, degrees);
			Vector3D eye = RotateVector(new Vector3D(location.X - center.X, location.Y - center.Y, location.Z - center.Z), u, degrees);

			position = new Point3D(center.X + eye.X, center.Y + eye.Y, center.Z + eye.Z);
			// World to camera: undo the turn on the world before the old rotation.
			rotation = Rotation * new Quaternion(u, -degrees);
			rotation.Normalize();
			distanceToCenter = position.DistanceTo(center);

			if (!apply)
				return;

			Target = new Point3D(center.X + target.X, center.Y + target.Y, center.Z + target.Z);
			Rotation = rotation;
			UpdateMatrices();
		}

		internal void RotateByAngle(int[] viewFrame, rotationCenterType rotationCenter, Vector3D axis, double degrees, bool apply, bool animate, out Point3D position, out Quaternion rotation, out double distanceToCenter)
		{
			Rotate(viewFrame, rotationCenter, axis, degrees, apply, animate, out position, out rotation, out distanceToCenter);
		}

		/// <summary>
		/// Rotates <paramref name="v"/> by <paramref name="degrees"/> about the unit vector
		/// <paramref name="u"/> (Rodrigues).
		/// </summary>
		private static Vector3D RotateVector(Vector3D v, Vector3D u, double degrees)
		{
			double a = degrees * System.Math.PI / 180, cos = System.Math.Cos(a), sin = System.Math.Sin(a);
			Vector3D cross = Vector3D.Cross(u, v);
			double dot = Vector3D.Dot(u, v) * (1 - cos);
			return new Vector3D(v.X * cos + cross.X * sin + u.X * dot, v.Y * cos + cross.Y * sin + u.Y * dot, v.Z * cos + cross.Z * sin + u.Z * dot);
		}

		/// <summary>
		/// Drops the captured selection image.
		/// </summary>
		public void Dispose()
		{
			_zBufferData?.SelectionImage.Clear();
			_zBufferData = null;
		}

		/// <summary>
		/// Narrows <paramref name="projection"/> to the picking rectangle of <paramref name="pickMatrix"/>.
		/// </summary>
		internal static double[] ApplyPickMatrix(double[] pickMatrix, double[] projection)
		{
			return Multiply(pickMatrix, projection);
		}

		/// <summary>
		/// Multiplies two column-major 4x4 matrices: the result applies <paramref name="b"/> first.
		/// </summary>
		private static double[] Multiply(double[] a, double[] b)
		{
			double[] result = new double[16];
			for (int col = 0; col < 4; col++)
				for (int row = 0; row < 4; row++)
				{
					double sum = 0;
					for (int k = 0; k < 4; k++)
						sum += a[k * 4 + row] * b[col * 4 + k];
					result[col * 4 + row] = sum;
				}
			return result;
		}
	}

	/// <summary>
	/// The selection image of a camera: the entity ids drawn in false colors and read back from the
	/// back buffer, kept with the view they were drawn for so that picking in the same view reuses it.
	/// </summary>
	internal class ZBufferData
	{
		private double[] capturedView;

		private bool capturedShowPartially;

		/// <summary>
		/// Gets or sets whether the image must be drawn again before it is read.
		/// </summary>
		internal bool Dirty = true;

		internal SelectionImageData SelectionImage { get; } = new SelectionImageData();

		/// <summary>
		/// Tells whether the image was captured for another view (or not at all, or is dirty).
		/// </summary>
		internal bool ChangedView(double[] modelViewProjection, bool showPartially)
		{
			if (Dirty || capturedView == null || modelViewProjection == null || capturedShowPartially != showPartially)
				return true;

			for (int i = 0; i < capturedView.Length; i++)
			{
				if (capturedView[i] != modelViewProjection[i])
					return true;
			}

			return false;
		}

		internal void ResetCapturedView()
		{
			capturedView = null;
		}

		/// <summary>
		/// Reads <paramref name="rectangle"/> of the back buffer as 32 bit BGRA rows, from the top.
		/// With <paramref name="keep"/> the image and its id map are kept for the view
		/// <paramref name="modelViewProjection"/> (as the inner image when <paramref name="inner"/>).
		/// </summary>
		internal byte[] CaptureBackbuffer(RenderContextBase renderContext, Viewport viewport, int viewportIndex, object instanceId, bool keep, IDictionary idItemsMap, bool selectableOnly, double[] modelViewProjection, Rectangle rectangle, bool showPartially, out int stride, out int bpp, bool inner)
		{
			bpp = 4;
			stride = rectangle.Width * bpp;
			byte[] image = new byte[stride * rectangle.Height];

			for (int y = 0; y < rectangle.Height; y++)
			{
				for (int x = 0; x < rectangle.Width; x++)
				{
					Color c = renderContext.GetPixel(rectangle.X + x, rectangle.Y + y);
					int i = y * stride + x * bpp;
					image[i] = c.B;
					image[i + 1] = c.G;
					image[i + 2] = c.R;
					image[i + 3] = c.A;
				}
			}

			if (!keep)
				return image;

			if (inner)
			{
				SelectionImage.InnerSelectionImage = image;
				SelectionImage.InnerIdItemsMap = idItemsMap;
				return image;
			}

			SelectionImage.Image = image;
			SelectionImage.IdItemsMap = idItemsMap;
			SelectionImage.Stride = stride;
			SelectionImage.Bpp = bpp;
			SelectionImage.SelectableOnly = selectableOnly;

			capturedView = modelViewProjection == null ? null : (double[])modelViewProjection.Clone();
			capturedShowPartially = showPartially;
			Dirty = false;

			return image;
		}

		/// <summary>
		/// A captured selection image with the items its ids stand for.
		/// </summary>
		internal class SelectionImageData
		{
			internal byte[] Image;

			internal IDictionary IdItemsMap;

			/// <summary>
			/// The image of the items inside the picked ones, drawn on request.
			/// </summary>
			internal byte[] InnerSelectionImage;

			internal IDictionary InnerIdItemsMap;

			internal int Stride;

			internal int Bpp;

			internal bool SelectableOnly;

			internal void Clear()
			{
				Image = null;
				IdItemsMap = null;
				InnerSelectionImage = null;
				InnerIdItemsMap = null;
				Stride = 0;
				Bpp = 0;
			}
		}
	}
}
