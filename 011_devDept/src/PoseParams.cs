/*
 * Holds a rigid pose as seven solver parameters: a translation stored multiplied by Scale, and a
 * rotation quaternion taken from the upper-left 3x3 of a Transformation. GetParams, SetParams,
 * EnumerateParams and SetParamsFrom all use the same fixed order (tx, ty, tz, w, x, y, z), so data
 * exchanged with them must follow it. ToTransformation turns the values back into a matrix.
 * TransformVector and TransformPoint build symbolic expressions over the parameters, and ApplyDrag
 * registers the free parameters with the solver.
 */
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;

internal sealed class PoseParams
{
	private Param translationX;

	private Param translationY;

	private Param translationZ;

	private Param quaternionW;

	private Param quaternionX;

	private Param quaternionY;

	private Param quaternionZ;

	public bool IsActive;

	public double Scale;

	/// <summary>
	/// Translations are multiplied by magnitude before storage; ToTransformation and TransformPoint
	/// both rely on the same Scale.
	/// </summary>
	public PoseParams(Transformation param, double magnitude)
	{
		Scale = magnitude;
		translationX = new Param(StringResources.GetString(923153331), param[0, 3] * Scale);
		translationY = new Param(StringResources.GetString(922895954), param[1, 3] * Scale);
		translationZ = new Param(StringResources.GetString(922895946), param[2, 3] * Scale);
		Quaternion quaternion = new Quaternion(new double[3, 3]
		{
			{ param[0, 0], param[0, 1], param[0, 2] },
			{ param[1, 0], param[1, 1], param[1, 2] },
			{ param[2, 0], param[2, 1], param[2, 2] }
		});
		quaternionW = new Param(StringResources.GetString(923207615), quaternion.W);
		quaternionX = new Param(StringResources.GetString(923207607), quaternion.X);
		quaternionY = new Param(StringResources.GetString(922895938), quaternion.Y);
		quaternionZ = new Param(StringResources.GetString(923259284), quaternion.Z);
	}

	public double[] GetParams()
	{
		return new double[7]
		{
			translationX.GetValue(),
			translationY.GetValue(),
			translationZ.GetValue(),
			quaternionW.GetValue(),
			quaternionX.GetValue(),
			quaternionY.GetValue(),
			quaternionZ.GetValue()
		};
	}

	/// <summary>
	/// values needs at least seven entries in the fixed order, and any extra entries are ignored.
	/// </summary>
	public void SetParams(double[] values)
	{
		translationX.SetValue(values[0]);
		translationY.SetValue(values[1]);
		translationZ.SetValue(values[2]);
		quaternionW.SetValue(values[3]);
		quaternionX.SetValue(values[4]);
		quaternionY.SetValue(values[5]);
		quaternionZ.SetValue(values[6]);
	}

	/// <summary>
	/// Uses the unit-quaternion rotation formula, which gives a pure rotation only when w²+x²+y²+z²
	/// is 1. Translations are divided by Scale to undo the constructor: with Scale 10, an input
	/// offset of 2 is stored as 20 and comes back as 2 here. A Scale of zero gives non-finite
	/// offsets.
	/// </summary>
	public Transformation ToTransformation()
	{
		double w = quaternionW.GetValue();
		double x = quaternionX.GetValue();
		double y = quaternionY.GetValue();
		double z = quaternionZ.GetValue();
		double tx = translationX.GetValue();
		double ty = translationY.GetValue();
		double tz = translationZ.GetValue();
		return new Transformation(new double[4, 4]
		{
			{
				1.0 - 2.0 * (y * y + z * z),
				2.0 * (x * y - w * z),
				2.0 * (x * z + w * y),
				tx / Scale
			},
			{
				2.0 * (x * y + w * z),
				1.0 - 2.0 * (x * x + z * z),
				2.0 * (y * z - w * x),
				ty / Scale
			},
			{
				2.0 * (x * z - w * y),
				2.0 * (y * z + w * x),
				1.0 - 2.0 * (x * x + y * y),
				tz / Scale
			},
			{
				0.0,
				0.0,
				0.0,
				1.0
			}
		});
	}

	public IEnumerable<Param> EnumerateParams()
	{
		yield return translationX;
		yield return translationY;
		yield return translationZ;
		yield return quaternionW;
		yield return quaternionX;
		yield return quaternionY;
		yield return quaternionZ;
	}

	/// <summary>
	/// Positions 0 to 6 are read with ElementAt, so a lazy sequence is walked again for each one,
	/// and fewer than seven items throw.
	/// </summary>
	public void SetParamsFrom(IEnumerable<Param> values)
	{
		translationX.SetValue(values.ElementAt(0).GetValue());
		translationY.SetValue(values.ElementAt(1).GetValue());
		translationZ.SetValue(values.ElementAt(2).GetValue());
		quaternionW.SetValue(values.ElementAt(3).GetValue());
		quaternionX.SetValue(values.ElementAt(4).GetValue());
		quaternionY.SetValue(values.ElementAt(5).GetValue());
		quaternionZ.SetValue(values.ElementAt(6).GetValue());
	}

	/// <summary>
	/// Writes each rotation row as 2*(0.5 - ...) so the diagonal equals 1 - 2(...), matching
	/// ToTransformation, but as expressions in the parameters' owners. No translation is added to a
	/// vector.
	/// </summary>
	public ExpVector TransformVector(Vector3D vector)
	{
		Scalar w = quaternionW.GetOwner();
		Scalar x = quaternionX.GetOwner();
		Scalar y = quaternionY.GetOwner();
		Scalar z = quaternionZ.GetOwner();
		ExpVector expVector = (Scalar)2.0 * new ExpVector((Scalar)0.5 - y * y - z * z, x * y - w * z, x * z + w * y);
		ExpVector expVector2 = (Scalar)2.0 * new ExpVector(x * y + w * z, (Scalar)0.5 - x * x - z * z, y * z - w * x);
		ExpVector expVector3 = (Scalar)2.0 * new ExpVector(x * z - w * y, y * z + w * x, (Scalar)0.5 - x * x - y * y);
		return new ExpVector(ExpVector.Dot(expVector, (ExpVector)vector), ExpVector.Dot(expVector2, (ExpVector)vector), ExpVector.Dot(expVector3, (ExpVector)vector));
	}

	/// <summary>
	/// The point is multiplied by Scale before rotating so it matches the scaled translation added
	/// afterward, which leaves the result in scaled units.
	/// </summary>
	public ExpVector TransformPoint(Point3D vector)
	{
		Scalar w = quaternionW.GetOwner();
		Scalar x = quaternionX.GetOwner();
		Scalar y = quaternionY.GetOwner();
		Scalar z = quaternionZ.GetOwner();
		ExpVector expVector = (Scalar)2.0 * new ExpVector((Scalar)0.5 - y * y - z * z, x * y - w * z, x * z + w * y);
		ExpVector expVector2 = (Scalar)2.0 * new ExpVector(x * y + w * z, (Scalar)0.5 - x * x - z * z, y * z - w * x);
		ExpVector expVector3 = (Scalar)2.0 * new ExpVector(x * z - w * y, y * z + w * x, (Scalar)0.5 - x * x - y * y);
		return new ExpVector(ExpVector.Dot(expVector, (ExpVector)(vector.AsVector * Scale)) + (Scalar)translationX, ExpVector.Dot(expVector2, (ExpVector)(vector.AsVector * Scale)) + (Scalar)translationY, ExpVector.Dot(expVector3, (ExpVector)(vector.AsVector * Scale)) + (Scalar)translationZ);
	}

	/// <summary>
	/// Each value is written in invariant format and followed by the separator, including after the
	/// last one.
	/// </summary>
	public override string ToString()
	{
		string text = string.Empty;
		foreach (Param item in EnumerateParams())
		{
			text = text + NumberParser.ToInvariantString(item.GetValue()) + StringResources.GetString(923160859);
		}
		return text;
	}

	/// <summary>
	/// The default drag type frees all seven parameters, TranslationOnly frees the first three, and
	/// RotationOnly frees the last four. Every type except TranslationOnly also adds w²+x²+y²+z²-1
	/// as an equation, together with its partial derivatives (2 times each quaternion parameter),
	/// which ties the rotation to unit length.
	/// </summary>
	public void ApplyDrag(ConstraintSystemSolver solver, dragType dragType)
	{
		if (dragType == default(dragType))
		{
			solver.AddVariables(EnumerateParams());
		}
		if (dragType == dragType.TranslationOnly)
		{
			solver.AddVariables(EnumerateParams().Take(3));
		}
		if (dragType == dragType.RotationOnly)
		{
			solver.AddVariables(EnumerateParams().Skip(3));
		}
		if (dragType != dragType.TranslationOnly)
		{
			solver.AddEquation(quaternionW.GetOwner() * quaternionW.GetOwner() + quaternionX.GetOwner() * quaternionX.GetOwner() + quaternionY.GetOwner() * quaternionY.GetOwner() + quaternionZ.GetOwner() * quaternionZ.GetOwner() - (Scalar)1.0);
			solver.EquationParams.Add(new Dictionary<Param, Scalar>
			{
				{ quaternionW, (Scalar)2.0 * quaternionW.GetOwner() },
				{ quaternionX, (Scalar)2.0 * quaternionX.GetOwner() },
				{ quaternionY, (Scalar)2.0 * quaternionY.GetOwner() },
				{ quaternionZ, (Scalar)2.0 * quaternionZ.GetOwner() }
			});
		}
	}

	/// <summary>
	/// Sets the drag flag on all seven parameters at once.
	/// </summary>
	public void SetDrag(bool value)
	{
		foreach (Param item in EnumerateParams())
		{
			item.drag = value;
		}
	}
}
