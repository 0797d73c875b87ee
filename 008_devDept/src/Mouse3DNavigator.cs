/*
 * Turns six-channel 3D mouse input into camera moves on the workspace's active viewport.
 * ApplyMotion places the input in a six-slot array and hands it to the nested CameraNavigator.
 * That class records whether any channel is nonzero, filters channels by the workspace's Mouse3D
 * settings, and builds one rotation-plus-translation step about the center of rotation, then
 * applies it to the camera. The outer class also reads and writes the center of rotation, and can
 * re-level a quaternion about a point through AdjustToPoint.
 */
using System;
using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;

internal sealed class Mouse3DNavigator
{
	/// <summary>
	/// Only stored and returned; motion processing never reads it.
	/// </summary>
	private float[] motionVector;

	private CameraNavigator cameraNavigator;

	public Mouse3DNavigator(Workspace workspace)
	{
		cameraNavigator = new CameraNavigator(workspace);
	}

	public void ApplyMotion(float[] motion)
	{
		// ProcessMotion reads indexes 0 to 5, so the destination array needs six slots: 0–2 are
		// translation and 3–5 are rotation.
		cameraNavigator.ProcessMotion(Mouse3D.MotionHelper.CopyMotion(new float[6], motion));
	}

	public float[] GetMotionVector()
	{
		return motionVector;
	}

	public void SetMotionVector(float[] motion)
	{
		motionVector = motion;
	}

	public void SetCenterOfRotation(double[] center)
	{
		cameraNavigator.SetCenterOfRotationVector(center);
	}

	public double[] GetCenterOfRotation()
	{
		return cameraNavigator.GetCenterOfRotationVector();
	}

	public bool IsInputActive()
	{
		return cameraNavigator.IsInputActive();
	}

	/// <summary>
	/// Converts the quaternion to a matrix and lets AdjustToPoint rewrite it about the point. The
	/// adjusted components are then written back into rotation.
	/// </summary>
	public void UpdateCameraRotation(Point3D point, Quaternion rotation)
	{
		rotation.ToMatrix(out var matrix);
		Transformation tx = new Transformation(matrix);
		cameraNavigator.AdjustToPoint(new double[4] { point.X, point.Y, point.Z, 1.0 }, tx);
		Quaternion adjusted = Camera.ToQuaternion(tx);
		rotation.W = adjusted.W;
		rotation.X = adjusted.X;
		rotation.Y = adjusted.Y;
		rotation.Z = adjusted.Z;
	}

	private sealed class CameraNavigator
	{
		private readonly Workspace workspace;

		private bool inputActive;

		public CameraNavigator(Workspace workspace)
		{
			this.workspace = workspace;
			inputActive = false;
		}

		public void ProcessMotion(float[] motion)
		{
			// Set before the Enabled check, so it reports raw device input even when the 3D mouse
			// is disabled.
			inputActive = motion[0] != 0.0 || motion[1] != 0.0 || motion[2] != 0.0 || motion[3] != 0.0 || motion[4] != 0.0 || motion[5] != 0.0;
			// Filtering works on a copy, so the caller's array keeps its values.
			float[] filtered = (float[])motion.Clone();
			if (!workspace.Mouse3D.Enabled)
			{
				return;
			}
			if (!workspace.GetActiveViewport().Rotate.Enabled)
			{
				// With viewport rotation disabled, rotation channels are dropped and translation
				// and zoom still apply.
				filtered[3] = (filtered[4] = (filtered[5] = 0f));
			}
			if (workspace.Mouse3D.SingleAxisFilter)
			{
				// Keeps only the channel with the largest magnitude; on a tie, the earlier channel
				// wins. Example: {0.2, -0.9, 0.1, 0, 0.5, 0} becomes {0, -0.9, 0, 0, 0, 0}.
				int dominant = 0;
				for (int i = 1; i < 6; i++)
				{
					if (Math.Abs(filtered[i]) > Math.Abs(filtered[dominant]))
					{
						filtered[dominant] = 0f;
						dominant = i;
					}
					else
					{
						filtered[i] = 0f;
					}
				}
			}
			MoveCamera(filtered);
			// Runs after every camera move so clipping planes follow the new position.
			workspace.GetActiveViewport().AdjustNearAndFarPlanes();
		}

		public bool IsInputActive()
		{
			return inputActive;
		}

		public double[] GetCenterOfRotationVector()
		{
			Point3D centerOfRotation = workspace.GetActiveViewport().Camera.centerOfRotation;
			return new double[4] { centerOfRotation.X, centerOfRotation.Y, centerOfRotation.Z, 1.0 };
		}

		public void SetCenterOfRotationVector(double[] center)
		{
			workspace.GetActiveViewport().Camera.centerOfRotation = new Point3D(center);
		}

		private double[] GetTranslation(Transformation transform)
		{
			return new double[4]
			{
				transform[0, 3], transform[1, 3], transform[2, 3], transform[3, 3]
			};
		}

		private Transformation CreateRotation(Vector3D rotation)
		{
			// Clones the vector before normalizing it, so the vector's length serves as the angle
			// and its direction as the axis. For example, (0, 0, 0.5) means 0.5 rad about Z.
			Vector3D axis = (Vector3D)rotation.Clone();
			axis.Normalize();
			return CreateRotation(rotation.Length, axis);
		}

		private Transformation CreateRotation(double angle, Vector3D axis)
		{
			// Near-zero angles return identity, so an axis normalized from a zero vector is never
			// used.
			if (Math.Abs(angle) < 1E-05)
			{
				return (Transformation)new Identity();
			}
			double x = axis.X;
			double y = axis.Y;
			double z = axis.Z;
			// Axis-angle (Rodrigues) rotation matrix, with versine = 1 − cos(angle).
			double versine = 1.0 - Math.Cos(angle);
			return new Transformation(new double[4, 4]
			{
				{
					x * x * versine + Math.Cos(angle),
					x * y * versine - z * Math.Sin(angle),
					x * z * versine + y * Math.Sin(angle),
					0.0
				},
				{
					y * x * versine + z * Math.Sin(angle),
					y * y * versine + Math.Cos(angle),
					y * z * versine - x * Math.Sin(angle),
					0.0
				},
				{
					z * x * versine - y * Math.Sin(angle),
					z * y * versine + x * Math.Sin(angle),
					z * z * versine + Math.Cos(angle),
					0.0
				},
				{ 0.0, 0.0, 0.0, 1.0 }
			});
		}

		private void SetTranslation(Transformation transform, Vector3D translation)
		{
			transform[0, 3] = translation.X;
			transform[1, 3] = translation.Y;
			transform[2, 3] = translation.Z;
		}

		private void MoveCamera(float[] motion)
		{
			// All six channels are negated, so the camera moves opposite to the device input.
			Vector3D translation = new Vector3D((double)(0f - motion[0]), (double)(0f - motion[1]), (double)(0f - motion[2]));
			Vector3D rotation = new Vector3D((double)(0f - motion[3]), (double)(0f - motion[4]), (double)(0f - motion[5]));
			// X and Y pan are scaled by tan(half the horizontal field of view); at 60° that is tan
			// 30° ≈ 0.577. Z is left unscaled.
			translation.X *= Math.Tan(Utility.DegToRad(workspace.GetActiveViewport().Camera.HorizontalAngleOfView) / 2.0);
			translation.Y *= Math.Tan(Utility.DegToRad(workspace.GetActiveViewport().Camera.HorizontalAngleOfView) / 2.0);
			Transformation cameraTransform = BuildCameraTransform();
			double[] cameraPosition = GetTranslation(cameraTransform);
			Transformation inverseCamera = (Transformation)cameraTransform.Clone();
			inverseCamera.Invert();
			// The center of rotation is taken through the scene transformation, or through
			// identity when that is null.
			double[] center = Matrix.Multiply4x(((Transformation)workspace.GetActiveViewport().Camera.SceneTransformation?.Clone() ?? new Identity()).Matrix, GetCenterOfRotationVector());
			double[] offset = Subtract(center, cameraPosition);
			// Only the rotation part of the inverse is used, because the offset is a direction;
			// this gives the pivot in camera-local coordinates.
			double[] localCenter = Matrix.Multiply4x(GetRotationPart(inverseCamera), offset);
			Identity pivot = new Identity();
			SetTranslation(pivot, new Vector3D(localCenter[0], localCenter[1], localCenter[2]));
			// Pan speed grows with the distance to the pivot, as clamped by ClampDistance.
			translation *= ClampDistance(new Vector3D(localCenter[0], localCenter[1], localCenter[2]).Length);
			if (workspace.Mouse3D.LockHorizon)
			{
				rotation = new Vector3D(LockHorizon(new double[4]
				{
					rotation.X, rotation.Y, rotation.Z, 1.0
				}));
			}
			Transformation step = CreateRotation(rotation);
			SetTranslation(step, translation);
			Transformation pivotInverse = (Transformation)pivot.Clone();
			pivotInverse.Invert();
			// Conjugating by the pivot makes the step rotate about the local center instead of the
			// camera origin. Post-multiplying it below applies it in camera space.
			step = (Transformation)pivot * step * pivotInverse;
			cameraTransform *= step;
			workspace.GetActiveViewport().Camera.UpdateTarget(cameraTransform);
			// In parallel projection, moving along Z cannot change apparent size, so the Z
			// translation also drives the zoom factor.
			if (workspace.GetActiveViewport().Camera.ProjectionMode != projectionType.Perspective)
			{
				Zoom(translation[2]);
			}
		}

		private Transformation BuildCameraTransform()
		{
			// The inverse camera rotation, with the camera location in column 3, forms the
			// camera-to-world transform.
			workspace.GetActiveViewport().Camera.Rotation.ToMatrixInverse(out var matrix);
			Point3D location = workspace.GetActiveViewport().Camera.Location;
			return new Transformation(matrix)
			{
				[0, 3] = location.X,
				[1, 3] = location.Y,
				[2, 3] = location.Z,
				[3, 3] = 1.0
			};
		}

		private double[] Subtract(double[] point, double[] origin)
		{
			double[] result = (double[])point.Clone();
			// Homogeneous subtraction. When the w values differ, both points are cross-multiplied
			// onto a common w. Example: (2,4,6,2) − (1,1,1,1) gives (0,2,4,2), which is (0,1,2).
			// When w matches, the coordinates are subtracted directly and w becomes w².
			if (result[3] != origin[3])
			{
				result[0] = result[0] * origin[3] - origin[0] * result[3];
				result[1] = result[1] * origin[3] - origin[1] * result[3];
				result[2] = result[2] * origin[3] - origin[2] * result[3];
			}
			else
			{
				result[0] -= origin[0];
				result[1] -= origin[1];
				result[2] -= origin[2];
			}
			result[3] *= origin[3];
			return result;
		}

		private static double[,] GetRotationPart(Transformation transform)
		{
			// Keeps the upper-left 3×3 block, sets w to 1 and zeroes the translation.
			double[,] result = new double[4, 4];
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					result[i, j] = transform[i, j];
				}
			}
			result[3, 3] = 1.0;
			return result;
		}

		private void Zoom(double amount)
		{
			// Example: zoom 2 and amount 10 give 2 × (1 − 0.1) = 1.8.
			workspace.GetActiveViewport().Camera.ZoomFactor *= 1.0 - 0.005 * amount * workspace.GetActiveViewport().Camera.ZoomFactor;
		}

		private double ClampDistance(double distance)
		{
			if (workspace.GetActiveViewport().Camera.ProjectionMode != projectionType.Perspective)
			{
				// In parallel projection, the distance comes from the zoom factor (zoom 4 gives
				// 500). It is then made positive and raised to at least Near.
				distance = 2000.0 / workspace.GetActiveViewport().Camera.ZoomFactor;
			}
			if (distance < 0.0)
			{
				distance = 0.0 - distance;
			}
			if (distance < workspace.GetActiveViewport().Camera.Near)
			{
				distance = workspace.GetActiveViewport().Camera.Near;
			}
			return distance;
		}

		public void AdjustToPoint(double[] point, Transformation transform)
		{
			// Does nothing when atan2(−m20, √(m21² + m22²)) is within 1e-5 of zero. Otherwise it
			// rebuilds the axes of the inverse and keeps the point fixed.
			if (!(Math.Abs(Math.Atan2(0.0 - transform[2, 0], Math.Sqrt(transform[2, 1] * transform[2, 1] + transform[2, 2] * transform[2, 2]))) > 1E-05))
			{
				return;
			}
			double[,] inverse = Matrix.Inverse4(transform.Matrix);
			double[] original = Matrix.Multiply4x(inverse, point);
			// The Z axis drops its X component and falls back to (0,0,1) when the remainder is
			// degenerate. X and Y are then re-derived by cross products.
			Vector3D zAxis = new Vector3D(0.0, inverse[1, 2], inverse[2, 2]);
			if (zAxis.Length < 1E-05)
			{
				zAxis.Z = 1.0;
			}
			zAxis.Normalize();
			Vector3D yAxis = new Vector3D(inverse[0, 1], inverse[1, 1], inverse[2, 1]);
			yAxis.Normalize();
			Vector3D xAxis = Vector3D.Cross(yAxis, zAxis);
			if (xAxis.Length < 1E-05)
			{
				xAxis = new Vector3D(1.0, 0.0, 0.0);
			}
			else
			{
				xAxis.Normalize();
			}
			yAxis = Vector3D.Cross(zAxis, xAxis);
			inverse[0, 0] = xAxis.X;
			inverse[1, 0] = xAxis.Y;
			inverse[2, 0] = xAxis.Z;
			inverse[0, 1] = yAxis.X;
			inverse[1, 1] = yAxis.Y;
			inverse[2, 1] = yAxis.Z;
			inverse[0, 2] = zAxis.X;
			inverse[1, 2] = zAxis.Y;
			inverse[2, 2] = zAxis.Z;
			double[] moved = Matrix.Multiply4x(inverse, (double[])point.Clone());
			// Shifts the translation so the point lands where it did before the axes were
			// replaced.
			inverse[0, 3] += original[0] - moved[0];
			inverse[1, 3] += original[1] - moved[1];
			inverse[2, 3] += original[2] - moved[2];
			transform.Matrix = Matrix.Inverse4(inverse);
		}

		/// <summary>
		/// Splits the rotation into its components along the view axis and a side axis, composes
		/// them as two quaternions, and returns axis × angle.
		/// </summary>
		private double[] LockHorizon(double[] rotation)
		{
			Vector3D rotationVector = new Vector3D(rotation);
			Transformation inverseCamera = BuildCameraTransform();
			inverseCamera.Invert();
			Vector3D viewAxis = new Vector3D(inverseCamera[0, 2], inverseCamera[1, 2], inverseCamera[2, 2]);
			Vector3D sideAxis = new Vector3D(0.0, 1.0, 0.0);
			// The side axis defaults to (0,1,0). When the view axis has an X component, it becomes
			// cross(view, (1,0,1)).
			if (Math.Abs(viewAxis.X) > 1E-05)
			{
				sideAxis = Vector3D.Cross(viewAxis, new Vector3D(1.0, 0.0, 1.0));
			}
			(new Quaternion(viewAxis, Vector3D.Dot(viewAxis, rotationVector)) * new Quaternion(sideAxis, Vector3D.Dot(sideAxis, rotationVector))).ToAxisAngle(out var axis, out var angle);
			Vector3D result = axis * angle;
			return new double[4]
			{
				result.X, result.Y, result.Z, 1.0
			};
		}
	}
}
