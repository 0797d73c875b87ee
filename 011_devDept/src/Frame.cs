/*
 * Turns a three-component angle vector into eight scalar coefficients of its length and four 3x3
 * matrices built from them. SetFromAngleVector does all the work: it picks closed-form or series
 * coefficients by length, fills AxisVector from the angles and WorkVector from AxisVector with
 * itself, then combines coefficient pairs with those two buffers. Constructors and CopyFrom write
 * into buffers the field initializers already allocated, so these methods never replace an array.
 */
using System;

/// <summary>
/// Frame class.
/// Holds the series coefficients and the derived 3x3 matrices of an angle vector.
/// </summary>
internal sealed class Frame
{
	/// <summary>
	/// Coefficients of the angle length t: A = sin t / t, B = (1 - cos t) / t², and each later one
	/// is built from earlier ones with another division by t².
	/// </summary>
	public double SeriesA;
	public double SeriesB;
	public double SeriesC;
	public double SeriesE;
	public double SeriesG;
	public double SeriesD;
	public double SeriesF;
	public double SeriesH;
	public double[] AngleVector = new double[3];

	public Matrix2 RotationMatrix = new Matrix2(3u, 3u);
	public Matrix2 RotationPlusIdentity = new Matrix2(3u, 3u);
	public Matrix2 JacobianV = new Matrix2(3u, 3u);
	public Matrix2 JacobianZ = new Matrix2(3u, 3u);
	public Matrix2 JacobianG = new Matrix2(3u, 3u);
	public Matrix2 AxisVector = new Matrix2(3u, 3u);
	public Matrix2 WorkVector = new Matrix2(3u, 3u);

	/// <summary>
	/// Leaves every coefficient at zero; no matrix is computed until SetFromAngleVector runs.
	/// </summary>
	public Frame()
	{
		SeriesA = 0.0;
		SeriesB = 0.0;
		SeriesC = 0.0;
		SeriesE = 0.0;
		SeriesG = 0.0;
		SeriesD = 0.0;
		SeriesF = 0.0;
		SeriesH = 0.0;
	}

	public Frame(double[] x)
	{
        SetFromAngleVector(x);
	}

	public Frame(Frame source)
	{
        CopyFrom(source);
	}

	public void SetFromAngleVector(double[] angles)
	{
		double squaredNorm = VectorMath.SquaredNorm(angles);
		double angle = Math.Sqrt(squaredNorm);

		VectorKernels.CopyVectorAll(angles, this.AngleVector);
		double inverse;

		double inverseSquared, sine;
		// Above 0.1 the closed forms are used; near zero each step would divide a difference of
		// almost equal numbers by t² again, and at zero would divide by zero, so series take over.
		// Example: t = 1 gives A ≈ 0.8415, B ≈ 0.4597, D ≈ 0.1585, C ≈ -0.3012.
		if (angle > 0.1)
		{
			inverse = 1.0 / angle;
			inverseSquared = inverse * inverse;
			sine = Math.Sin(angle);
			SeriesA = sine * inverse;
			SeriesB = (1 - Math.Cos(angle)) * inverseSquared;
			SeriesD = (1 - SeriesA) * inverseSquared;
			SeriesC = SeriesD - SeriesB;
			SeriesE = (SeriesA - 2 * SeriesB) * inverseSquared;
			SeriesF = (SeriesB - 3 * SeriesD) * inverseSquared;
			SeriesG = (SeriesC - 4 * SeriesE) * inverseSquared;
			SeriesH = (SeriesE - 5 * SeriesF) * inverseSquared;
		}
		else
		{
			// Series in the squared length s; at s = 0 they give A = 1, B = 0.5, C = -1/3, D =
			// 1/6, E = -1/12, the limits of the closed forms, e.g. C = D - B = 1/6 - 1/2.
			SeriesA = 1.0 + squaredNorm * (-0.16666666666666666 + squaredNorm * (0.008333333333333333 + squaredNorm * (-0.0001984126984126984 + squaredNorm * (2.7557319223985893e-06 + squaredNorm * -2.505210838544172e-08))));
			SeriesB = 0.5 + squaredNorm * (-0.041666666666666664 + squaredNorm * (0.001388888888888889 + squaredNorm * (-2.48015873015873e-05 + squaredNorm * 2.755731922398589e-07)));
			SeriesC = -0.3333333333333333 + squaredNorm * (0.03333333333333333 + squaredNorm * (-0.0011904761904761906 + squaredNorm * (2.2045855379188714e-05 + squaredNorm * -2.505210838544172e-07)));
			SeriesD = 0.16666666666666666 + squaredNorm * (-0.008333333333333333 + squaredNorm * (0.0001984126984126984 + squaredNorm * (-2.7557319223985893e-06 + squaredNorm * 2.505210838544172e-08)));
			SeriesE = -0.08333333333333333 + squaredNorm * (0.005555555555555556 + squaredNorm * (-0.00014880952380952382 + squaredNorm * (2.204585537918871e-06 + squaredNorm * -2.08767569878681e-08)));
			SeriesF = -0.016666666666666666 + squaredNorm * (0.0007936507936507937 + squaredNorm * (-1.6534391534391536e-05 + squaredNorm * 2.0041686708353376e-07));
			SeriesG = 0.011111111111111112 + squaredNorm * (-0.0005952380952380953 + squaredNorm * (1.3227513227513228e-05 + squaredNorm * -1.670140559029448e-07));
			SeriesH = 0.0015873015873015873 + squaredNorm * (-6.613756613756614e-05 + squaredNorm * (1.2025012025012026e-06 + squaredNorm * -1.2847235069457292e-08));
		}

		// Cleared first so each call starts from zeros rather than the previous angles' results.
		ArrayOps.FillBuffer(AxisVector, 0.0);
		ArrayOps.FillBuffer(WorkVector, 0.0);
		ArrayMath.ApplySkewSymmetric(AngleVector, AxisVector);
		MatrixKernels.AccumulateScaled(AxisVector, AxisVector, WorkVector, 0u, 1);
		// RotationMatrix = A·AxisVector + B·WorkVector; adding the identity below gives
		// RotationPlusIdentity.
		VectorKernels.ScaleAll(SeriesA, AxisVector, RotationMatrix);
		VectorKernels.ScaleAddAll(SeriesB, 0u, WorkVector, 0u, RotationMatrix);

		VectorKernels.CopyVectorAll(RotationMatrix, RotationPlusIdentity);
		double diagonal0 = RotationPlusIdentity.Get(0u, 0u);
		RotationPlusIdentity.Set(0u, 0u, diagonal0 + 1.0);
		double diagonal1 = RotationPlusIdentity.Get(1u, 1u);
		RotationPlusIdentity.Set(1u, 1u, diagonal1 + 1.0);
		double diagonal2 = RotationPlusIdentity.Get(2u, 2u);
		RotationPlusIdentity.Set(2u, 2u, diagonal2 + 1.0);


		// JacobianV = I + B·AxisVector + D·WorkVector.
		VectorKernels.ScaleAll(SeriesB, AxisVector, JacobianV);
		VectorKernels.ScaleAddAll(SeriesD, 0u, WorkVector, 0u, JacobianV);
		double jacobianDiagonal0 = JacobianV.Get(0u, 0u);
		JacobianV.Set(0u, 0u, jacobianDiagonal0 + 1);
		double jacobianDiagonal1 = JacobianV.Get(1u, 1u);
		JacobianV.Set(1u, 1u, jacobianDiagonal1 + 1);
		double jacobianDiagonal2 = JacobianV.Get(2u, 2u);
		JacobianV.Set(2u, 2u, jacobianDiagonal2 + 1);



		// JacobianZ and JacobianG use pairs (E, F) and (G, H) with no identity term.
		VectorKernels.ScaleAll(SeriesE, AxisVector, JacobianZ);
		VectorKernels.ScaleAddAll(SeriesF, 0u, WorkVector, 0u, JacobianZ);
		VectorKernels.ScaleAll(SeriesG, AxisVector, JacobianG);
		VectorKernels.ScaleAddAll(SeriesH, 0u, WorkVector, 0u, JacobianG);
	}

	/// <summary>
	/// Copies every coefficient and buffer from source into this object's existing arrays and
	/// returns this so the call can be chained.
	/// </summary>
	public Frame CopyFrom(Frame source)
	{
		SeriesA = source.SeriesA;
		SeriesB = source.SeriesB;
		SeriesC = source.SeriesC;
		SeriesD = source.SeriesD;
		SeriesE = source.SeriesE;
		SeriesF = source.SeriesF;
		SeriesG = source.SeriesG;
		SeriesH = source.SeriesH;
		VectorKernels.CopyVectorAll(source.AngleVector, AngleVector);
		VectorKernels.CopyVectorAll(source.RotationMatrix, RotationMatrix);
		VectorKernels.CopyVectorAll(source.RotationPlusIdentity, RotationPlusIdentity);
		VectorKernels.CopyVectorAll(source.JacobianV, JacobianV);
		VectorKernels.CopyVectorAll(source.JacobianZ, JacobianZ);
		VectorKernels.CopyVectorAll(source.JacobianG, JacobianG);
		VectorKernels.CopyVectorAll(source.AxisVector, AxisVector);
		VectorKernels.CopyVectorAll(source.WorkVector, WorkVector);
		return this;
	}
}
