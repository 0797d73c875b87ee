/*
 * Drives the active viewport's camera from six-axis 3D mouse input. ApplyMotion converts the raw
 * values and passes them to the nested navigator, which filters axes by the workspace's Mouse3D
 * settings, builds a transformation that pivots about the camera's rotation center, applies it
 * with UpdateTarget and, in perspective mode, adjusts the zoom factor. Each navigator call looks
 * up the active viewport when it runs, so later input follows a viewport switch. TransformPose
 * reuses the navigator's AlignToPoint to re-orient a quaternion pose about a focus point.
 */
using System;
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Geometry;
using Utility = devDept.Geometry.Utility;

internal sealed class CameraMotionController
{
	/// <summary>
	/// Only stored by SetLastMotion and returned by GetLastMotion; the navigator does not read it.
	/// </summary>
	private float[] mouse3dMotionIn;
	private Mouse3DNavigator rtm;

	public CameraMotionController(Workspace workspace)
	{
		rtm = new Mouse3DNavigator(workspace);
	}

	public void ApplyMotion(float[] motion)
	{
		// Raw values pass through M3DController.ConvertFrom with a fresh six-element array before
		// filtering.
		rtm.ApplyMotionInput(devDept.Eyeshot.Control.Mouse3D.M3DController.ConvertFrom(new float[6], motion));
	}

	public float[] GetLastMotion() =>
		mouse3dMotionIn;

	public void SetLastMotion(float[] motion)
	{
		mouse3dMotionIn = motion;
	}

	public void SetRotationCenter(double[] centerOfRotation)
	{
		rtm.SetCenter(centerOfRotation);
	}

	public double[] GetRotationCenter() =>
		rtm.GetCenter();

	public bool HasMotionInput() =>
		rtm.HasInput();

	/// <summary>
	/// The quaternion becomes a matrix, AlignToPoint rewrites that transformation in place about
	/// the focus (as a point with w = 1), and the result is turned back into a quaternion whose
	/// components are copied into rot.
	/// </summary>
	public void TransformPose(Point3D focus, Quaternion rot)
	{
		rot.ToMatrix(out double[,] doubleArray);
		Transformation newView = new Transformation(doubleArray);
		rtm.AlignToPoint(new double[] { focus.X, focus.Y, focus.Z, 1.0 }, newView);
		Quaternion quaternion = Camera.ToQuaternion(newView);
		rot.W = quaternion.W;
		rot.X = quaternion.X;
		rot.Y = quaternion.Y;
		rot.Z = quaternion.Z;
	}

	private sealed class Mouse3DNavigator
	{
		private Workspace workspace;
		private bool rtmIsBusy;

		public Mouse3DNavigator(Workspace workspace)
		{
			this.workspace = workspace;
			this.rtmIsBusy = false;
		}

		public void ApplyMotionInput(float[] input)
		{
			// Set from the unfiltered input, even when Mouse3D is disabled, so HasInput reports
			// raw activity rather than camera movement.
			rtmIsBusy = (0.0 != input[0]) || (0.0 != input[1]) || (0.0 != input[2]) || (0.0 != input[3]) || (0.0 != input[4]) || (0.0 != input[5]);
			float[] motion = (float[])input.Clone();
			if (workspace.Mouse3D.Enabled)
			{
				if (!workspace.GetActiveViewport().Rotate.Enabled)
				{
					// Indices 3 to 5 are the rotation components, so disabled rotation leaves pure
					// translation.
					motion[3] = motion[4] = motion[5] = 0f;
				}
				if (workspace.Mouse3D.SingleAxisFilter)
				{
					// Keeps only the largest-magnitude component, the earlier index winning ties.
					// Example: [0.1, -0.5, 0.2, 0, 0.3, 0] becomes [0, -0.5, 0, 0, 0, 0]: at i = 1
					// index 0 is cleared and 1 becomes dominant, and each later smaller value is
					// cleared.
					int dominantAxis = 0;
					for (int i = 1; i < 6; i++)
					{
						if (Math.Abs(motion[i]) > Math.Abs(motion[dominantAxis]))
						{
							motion[dominantAxis] = 0f;
							dominantAxis = i;
						}
						else
						{
							motion[i] = 0f;
						}
					}
				}
				M3DMotionConvertToCameraCoordinates(motion);
				workspace.GetActiveViewport().AdjustNearAndFarPlanes();
			}
		}

		public bool HasInput() =>
			rtmIsBusy;

		public double[] GetCenter()
		{
			Point3D centerOfRotation = workspace.GetActiveViewport().Camera.centerOfRotation;
			return new double[] { centerOfRotation[0], centerOfRotation[1], centerOfRotation[2], 1.0 };
		}

		public void SetCenter(double[] center)
		{
			workspace.GetActiveViewport().Camera.centerOfRotation = new Point3D(center);
		}

		/// <summary>
		/// Alternative path that sets the scene transformation directly: x and y of both vectors
		/// are scaled by tan(half the horizontal view angle), the rotation vector becomes a
		/// rotation matrix with the translation in its last column, and that is composed onto the
		/// camera transform.
		/// </summary>
		private void RTMConvertTranslationRotation(float[] twistOrTranslation)
		{
			double[] translation = new double[] { twistOrTranslation[0], twistOrTranslation[1], twistOrTranslation[2], 1 };
			double[] rotation = new double[] { twistOrTranslation[3], twistOrTranslation[4], twistOrTranslation[5], 1 };
			rotation[0] *= Math.Tan(Utility.DegToRad(workspace.GetActiveViewport().Camera.HorizontalAngleOfView / 2.0));
			rotation[1] *= Math.Tan(Utility.DegToRad(workspace.GetActiveViewport().Camera.HorizontalAngleOfView / 2.0));
			translation[0] *= Math.Tan(Utility.DegToRad(workspace.GetActiveViewport().Camera.HorizontalAngleOfView / 2.0));
			translation[1] *= Math.Tan(Utility.DegToRad(workspace.GetActiveViewport().Camera.HorizontalAngleOfView / 2.0));
			if (workspace.Mouse3D.LockHorizon)
			{
				rotation = RTMLockHorizon(rotation);
			}
			Transformation objectNewWorld = M3DMotionConvertRotationToNewWorldCoordinates(new Vector3D(rotation));
			M3DMotionSetTranslation(objectNewWorld, new Vector3D(translation));
			Transformation cameraTransform = workspace.GetActiveViewport().Camera.GetCameraTransform(out _, out _, out _, false);
			cameraTransform *= objectNewWorld;
			workspace.GetActiveViewport().Camera.SetSceneTransformation(cameraTransform);
			if (workspace.GetActiveViewport().Camera.ProjectionMode != projectionType.Orthographic)
			{
				M3DMotionApplyZoom(translation[0]);
			}
		}

		private double[] M3DMotionGetWorldTransformation(Transformation transformation)
		{
			return new double[] { transformation[0, 3], transformation[1, 3], transformation[2, 3], transformation[3, 3] };
		}

		/// <summary>
		/// The vector's length is the angle fed to Math.Cos and Math.Sin and its direction the
		/// axis; normalizing a clone keeps rotation.Length intact. Example: (0, 0, 0.5) rotates by
		/// 0.5 about z.
		/// </summary>
		private Transformation M3DMotionConvertRotationToNewWorldCoordinates(Vector3D rotation)
		{
			Vector3D axis = (Vector3D)rotation.Clone();
			axis.Normalize();
			return M3DMotionConvertRotationToNewWorldCoordinates(rotation.Length, axis);
		}

		private Transformation M3DMotionConvertRotationToNewWorldCoordinates(double angle, Vector3D axis)
		{
			// Tiny angles return identity, so the axis from normalizing a zero vector is never
			// used.
			if (Math.Abs(angle) < 1E-05)
			{
				return new Identity();
			}
			double x = axis.X;
			double y = axis.Y;
			double z = axis.Z;
			double cos = Math.Cos(angle);
			double a = Math.Sin(angle);
			double oneMinusCos = 1.0 - cos;
			// Axis-angle rotation matrix with zero translation. Example: axis (0, 0, 1) and angle
			// π/2 give rows [0, -1, 0], [1, 0, 0], [0, 0, 1], turning x into y.
			return new Transformation(new double[,] { { x * x * oneMinusCos + cos, x * y * oneMinusCos - z * a, x * z * oneMinusCos + y * a, 0.0 }, { y * x * oneMinusCos + z * a, y * y * oneMinusCos + cos, y * z * oneMinusCos - x * a, 0.0 }, { z * x * oneMinusCos - y * a, z * y * oneMinusCos + x * a, z * z * oneMinusCos + cos, 0.0 }, { 0.0, 0.0, 0.0, 1.0 } });
		}

		/// <summary>
		/// Mutates the given transformation in place.
		/// </summary>
		private void M3DMotionSetTranslation(Transformation objectTransform, Vector3D translation)
		{
			objectTransform[0, 3] = translation.X;
			objectTransform[1, 3] = translation.Y;
			objectTransform[2, 3] = translation.Z;
		}

		/// <summary>
		/// Pan variant: y components are negated and both vectors are expressed in a frame built
		/// from the x axis, v and their cross product, where v is the camera transform's third row
		/// with non-negative z; translation is scaled by M3DMotionGetMotionScale before composing
		/// onto the camera.
		/// </summary>
		private void RTMConvertPanZoom(float[] panOrZoom)
		{
			double[] pan = new double[] { panOrZoom[0], -panOrZoom[1], panOrZoom[2], 1.0 };
			double[] rotation = new double[] { 0.0, -panOrZoom[4], panOrZoom[5], 1.0 };
			rotation[0] *= Math.Tan(Utility.DegToRad(workspace.GetActiveViewport().Camera.HorizontalAngleOfView) / 2.0);
			rotation[1] *= Math.Tan(Utility.DegToRad(workspace.GetActiveViewport().Camera.HorizontalAngleOfView) / 2.0);
			pan[0] *= Math.Tan(Utility.DegToRad(workspace.GetActiveViewport().Camera.HorizontalAngleOfView) / 2.0);
			pan[1] *= Math.Tan(Utility.DegToRad(workspace.GetActiveViewport().Camera.HorizontalAngleOfView) / 2.0);
			Transformation cameraTransform = M3DMotionGetCameraTransform();
			((Transformation)cameraTransform.Clone()).Invert();
			Vector3D v = new Vector3D(cameraTransform[2, 0], cameraTransform[2, 1], cameraTransform[2, 2]);
			if (v.Z < 0.0)
			{
				v.Negate();
			}
			Vector3D vA = new Vector3D(1.0, 0.0, 0.0);
			Vector3D vB = Vector3D.Cross(vA, v);
			Transformation frame = new Transformation(new double[] { vA.X, vB.X, v.X, 0.0, vA.Y, vB.Y, v.Y, 0.0, vA.Z, vB.Z, v.Z, 0.0, 0.0, 0.0, 0.0, 1.0 });
			double[] frameRotation = Matrix.Multiply4x(frame.Matrix, rotation);
			double[] frameTranslation = Matrix.Multiply4x(frame.Matrix, pan);
			double motionScale = M3DMotionGetMotionScale();
			frameTranslation = new double[] { motionScale * frameTranslation[0], motionScale * frameTranslation[1], motionScale * frameTranslation[2], frameTranslation[3] };
			Transformation cameraTransform2 = M3DMotionConvertRotationToNewWorldCoordinates(new Vector3D(frameRotation));
			M3DMotionSetTranslation(cameraTransform2, new Vector3D(frameTranslation));
			cameraTransform *= cameraTransform2;
			workspace.GetActiveViewport().Camera.UpdateTarget(cameraTransform);
			if (workspace.GetActiveViewport().Camera.ProjectionMode != projectionType.Orthographic)
			{
				M3DMotionApplyZoom(frameTranslation[0]);
			}
		}

		/// <summary>
		/// Negates all six values, which M3DMotionConvertToCameraCoordinates negates again, so this
		/// input reaches the camera math with its own signs while ApplyMotionInput's arrives
		/// negated.
		/// </summary>
		private void RTMConvertAbsolute(float[] absolute)
		{
			float[] translationAndRotation = new float[6];
			for (int i = 0; i < 6; i++)
			{
				translationAndRotation[i] = -absolute[i];
			}
			M3DMotionConvertToCameraCoordinates(translationAndRotation);
		}

		/// <summary>
		/// Main path: the motion pivots about the rotation center, which is taken into scene space,
		/// offset from the camera position and rotated into camera axes.
		/// </summary>
		private void M3DMotionConvertToCameraCoordinates(float[] translationAndRotation)
		{
			Vector3D translation = new Vector3D((double)(-translationAndRotation[0]), (double)(-translationAndRotation[1]), (double)(-translationAndRotation[2]));
			double[] centerInCamera;
			Vector3D rotation = new Vector3D((double)(-translationAndRotation[3]), (double)(-translationAndRotation[4]), (double)(-translationAndRotation[5]));
			translation.X *= Math.Tan(Utility.DegToRad(workspace.GetActiveViewport().Camera.HorizontalAngleOfView) / 2.0);
			translation.Y *= Math.Tan(Utility.DegToRad(workspace.GetActiveViewport().Camera.HorizontalAngleOfView) / 2.0);
			Transformation objectWorld = M3DMotionGetCameraTransform();
			double[] cameraPosition = M3DMotionGetWorldTransformation(objectWorld);
			Transformation inverseCamera = (Transformation)objectWorld.Clone();
			inverseCamera.Invert();
			double[] center = Matrix.Multiply4x((workspace.GetActiveViewport().Camera.SceneTransformation?.Clone() as Transformation ?? new Identity()).Matrix, GetCenter());
			double[] centerOffset = M3DMotionCalculateAbsolutePoint(center, cameraPosition);
			// M3DMotionConvertTransformation drops translation, so the offset is only rotated, as
			// a direction.
			centerInCamera = Matrix.Multiply4x(M3DMotionConvertTransformation(inverseCamera), centerOffset);
			Transformation object2New = new Identity();
			M3DMotionSetTranslation(object2New, new Vector3D(centerInCamera[0], centerInCamera[1], centerInCamera[2]));
			// In perspective mode the distance argument is ignored and 2000 / ZoomFactor is used
			// instead.
			translation *= M3DMotionGetMotionScaleAtDistance(new Vector3D(centerInCamera[0], centerInCamera[1], centerInCamera[2]).Length);
			if (workspace.Mouse3D.LockHorizon)
			{
				rotation = new Vector3D(RTMLockHorizon(new double[] { rotation[0], rotation[1], rotation[2], 1 }));
			}
			Transformation object1 = M3DMotionConvertRotationToNewWorldCoordinates(rotation);
			M3DMotionSetTranslation(object1, translation);
			Transformation inverseCenterShift = (Transformation)object2New.Clone();
			inverseCenterShift.Invert();
			// T·R·T⁻¹, with T the shift to the center, makes the motion turn about the center
			// rather than the camera origin.
			object1 = object2New * object1 * inverseCenterShift;
			objectWorld *= object1;
			workspace.GetActiveViewport().Camera.UpdateTarget(objectWorld);
			if (workspace.GetActiveViewport().Camera.ProjectionMode != projectionType.Orthographic)
			{
				M3DMotionApplyZoom(translation[2]);
			}
		}

		private Transformation M3DMotionGetCameraTransform()
		{
			return workspace.GetActiveViewport().Camera.GetCameraTransform(out _, out _, out _, false);
		}

		/// <summary>
		/// Homogeneous p − C: equal w subtracts directly, otherwise each side is scaled by the
		/// other's w, and w becomes p.w·C.w. Example: p = (2, 4, 6, 2), C = (1, 1, 1, 1) gives (0,
		/// 2, 4, 2), i.e. (1, 2, 3) − (1, 1, 1).
		/// </summary>
		private double[] M3DMotionCalculateAbsolutePoint(double[] p, double[] C)
		{
			double[] difference = (double[])p.Clone();
			if (difference[3] != C[3])
			{
				difference[0] = (difference[0] * C[3]) - (C[0] * difference[3]);
				difference[1] = (difference[1] * C[3]) - (C[1] * difference[3]);
				difference[2] = (difference[2] * C[3]) - (C[2] * difference[3]);
			}
			else
			{
				difference[0] -= C[0];
				difference[1] -= C[1];
				difference[2] -= C[2];
			}
			difference[3] *= C[3];
			return difference;
		}

		private static double[,] M3DMotionConvertTransformation(Transformation transformation)
		{
			double[,] doubleArray = new double[4, 4];
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					doubleArray[i, j] = transformation[i, j];
				}
			}
			doubleArray[3, 3] = 1.0;
			return doubleArray;
		}

		private double M3DMotionGetMotionScale()
		{
			if (workspace.GetActiveViewport().Camera.ProjectionMode == projectionType.Orthographic)
			{
				return Math.Min(workspace.GetActiveViewport().Camera.Distance, workspace.GetActiveViewport().Camera.FocalLength);
			}
			return M3DMotionGetMotionScaleAtDistance(workspace.GetActiveViewport().Camera.Distance);
		}

		/// <summary>
		/// Example: zoom 2 and d = 10 give 1 − 0.005·10·2 = 0.9, so zoom becomes 1.8; a negative d
		/// raises it.
		/// </summary>
		private void M3DMotionApplyZoom(double distanceToTarget)
		{
			workspace.GetActiveViewport().Camera.ZoomFactor *= 1.0 - ((0.005 * distanceToTarget) * workspace.GetActiveViewport().Camera.ZoomFactor);
		}

		/// <summary>
		/// The result is made non-negative and clamped to at least Near. Example: ZoomFactor 4 in
		/// perspective gives 500, raised to 600 if Near is 600.
		/// </summary>
		private double M3DMotionGetMotionScaleAtDistance(double distance)
		{
			if (workspace.GetActiveViewport().Camera.ProjectionMode != projectionType.Orthographic)
			{
				distance = 2000.0 / workspace.GetActiveViewport().Camera.ZoomFactor;
			}
			if (0.0 > distance)
			{
				distance = -distance;
			}
			if (distance < workspace.GetActiveViewport().Camera.Near)
			{
				distance = workspace.GetActiveViewport().Camera.Near;
			}
			return distance;
		}

		/// <summary>
		/// Works on the inverse: forward is its third column without x, up its second column, and
		/// the basis is rebuilt by cross products; the translation column is shifted so newPosition
		/// maps where it did, then the result is inverted back into objectTransform. A nearly zero
		/// atan2 angle from row 2 leaves everything unchanged.
		/// </summary>
		public void AlignToPoint(double[] newPosition, Transformation objectTransform)
		{
			if (Math.Abs(Math.Atan2(-objectTransform[2, 0], Math.Sqrt((objectTransform[2, 1] * objectTransform[2, 1]) + (objectTransform[2, 2] * objectTransform[2, 2])))) > 1E-05)
			{
				double[,] matrix = Matrix.Inverse4(objectTransform.Matrix);
				double[] original = Matrix.Multiply4x(matrix, newPosition);
				Vector3D forward = new Vector3D(0.0, matrix[1, 2], matrix[2, 2]);
				if (forward.Length < 1E-05)
				{
					forward.Z = 1.0;
				}
				forward.Normalize();
				Vector3D up = new Vector3D(matrix[0, 1], matrix[1, 1], matrix[2, 1]);
				up.Normalize();
				Vector3D side = Vector3D.Cross(up, forward);
				if (side.Length < 1E-05)
				{
					side = new Vector3D(1.0, 0.0, 0.0);
				}
				else
				{
					side.Normalize();
				}
				up = Vector3D.Cross(forward, side);
				matrix[0, 0] = side.X;
				matrix[1, 0] = side.Y;
				matrix[2, 0] = side.Z;
				matrix[0, 1] = up.X;
				matrix[1, 1] = up.Y;
				matrix[2, 1] = up.Z;
				matrix[0, 2] = forward.X;
				matrix[1, 2] = forward.Y;
				matrix[2, 2] = forward.Z;
				double[] realigned = Matrix.Multiply4x(matrix, newPosition.ToArray<double>());
				matrix[0, 3] += original[0] - realigned[0];
				matrix[1, 3] += original[1] - realigned[1];
				matrix[2, 3] += original[2] - realigned[2];
				objectTransform.Matrix = Matrix.Inverse4(matrix);
			}
		}

		/// <summary>
		/// Builds quaternions from u, the inverse camera's third column, and v (the y axis, or u ×
		/// (1, 0, 1) when u.X exceeds 1e-5), each paired with the rotation's dot product on that
		/// axis, multiplies them and returns the product's axis scaled by its angle.
		/// </summary>
		private double[] RTMLockHorizon(double[] rot)
		{
			Vector3D rotation = new Vector3D(rot);
			Transformation cameraTransform = M3DMotionGetCameraTransform();
			cameraTransform.Invert();
			Vector3D u = new Vector3D(cameraTransform[0, 2], cameraTransform[1, 2], cameraTransform[2, 2]);
			Vector3D v = new Vector3D(0.0, 1.0, 0.0);
			if (Math.Abs(u.X) > 1E-05)
			{
				v = Vector3D.Cross(u, new Vector3D(1.0, 0.0, 1.0));
			}
			Quaternion left = new Quaternion(u, Vector3D.Dot(u, rotation));
			Quaternion right = new Quaternion(v, Vector3D.Dot(v, rotation));
			(left * right).ToAxisAngle(out Vector3D axis, out double angle);
			Vector3D lockedRotation = axis * angle;
			return new double[] { lockedRotation[0], lockedRotation[1], lockedRotation[2], 1.0 };
		}
	}
}
