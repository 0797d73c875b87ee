using System;
using System.Diagnostics;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// The curve's control points under the short name most pieces use, the knots under the long
	/// name, and the small types the pieces share.
	/// </summary>
	public partial class Curve
	{
		/// <summary>Weighted control points.</summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Point4D[] acdr;

		/// <summary>Node table of the arc-length quadrature, built on first use.</summary>
		[NonSerialized]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double[] quadratureTable;

		/// <summary>The knot vector, under the long name.</summary>
		internal double[] knots
		{
			get { return adkd; }
			set { adkd = value; }
		}

		/// <summary>Set while the cached closure and rationality flags are out of date.</summary>
		[NonSerialized]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool geometricalAttributesDirty = true;

		/// <summary>How a point is projected on the curve; worked out again when dirty.</summary>
		[NonSerialized]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ProjectionMode adki;

		/// <summary>The Bezier segments cache, under the short name.</summary>
		private Curve[] acdy
		{
			get { return innerCurves; }
			set { innerCurves = value; }
		}

		/// <summary>
		/// How two curves share their path, as told by <see cref="ComputeOverlap"/>. The callers
		/// name the same outcome in several ways, so each outcome has several names.
		/// </summary>
		internal enum CoincidenceResult
		{
			NotConnected = 0,

			/// <summary>Same path, same direction.</summary>
			SplineCoincident = 1,
			Coincident = 1,
			Parallel = 1,
			Overlapping = 1,

			/// <summary>Same path, opposite direction.</summary>
			SplineCoincidentOpposite = 2,
			Opposite = 2,
			Mirrored = 2,
			Overlapping_inverse = 2,

			/// <summary>The paths overlap in part, same direction.</summary>
			SplineSameDir = 3,
			PartialOverlap = 3,
			ParallelOverlap = 3,
			SpatialOverlap = 3,
			Inner = 3,

			/// <summary>The paths overlap in part, opposite direction.</summary>
			SplineOppositeDir = 4,
			OppositeOverlap = 4,
			MirroredSpatialOverlap = 4,
			Inner_inverse = 4,

			/// <summary>Same knots and control points, same direction.</summary>
			SplineIdentical = 5,
			ParallelEqual = 5,

			/// <summary>Same knots and control points, opposite direction.</summary>
			SplineIdenticalOpposite = 6,
			OppositeEqual = 6,
		}

		/// <summary>How a point is projected on the curve.</summary>
		internal enum ProjectionMode
		{
			/// <summary>Not worked out yet.</summary>
			dirty,
			/// <summary>The curve is a line.</summary>
			linear,
			/// <summary>Span by span, on the Bezier segments.</summary>
			bezier,
			/// <summary>On the whole curve.</summary>
			curved,
		}

		/// <summary>Outcome of replacing a curve piece by one line or arc.</summary>
		private enum ApproximationResult
		{
			FailTooComplex,
			SuccessLine,
			SuccessArc,
		}

		/// <summary>An integrand of the arc-length quadrature.</summary>
		private delegate double IntegrandFunction(double t, ProjectionContext context);

		/// <summary>What the arc-length integrand reads: the curve and the span being integrated.</summary>
		private sealed class ProjectionContext
		{
			internal readonly Curve integratedCurve;
			internal int currentSpan;

			internal ProjectionContext(Curve curve)
			{
				integratedCurve = curve;
			}
		}

		/// <summary>Holds the integrand delegate once it is made.</summary>
		private static class IntegrandCache
		{
			internal static IntegrandFunction arcLengthIntegrand;
		}
	}
}
