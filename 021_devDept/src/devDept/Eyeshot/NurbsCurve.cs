/*
 * Stores a weighted spline curve as a degree, a knot vector, Point4D control points and a
 * parameter range, and turns it into a comma-separated parameter record and back. A new curve
 * takes its range from the first and last knots; a read curve starts empty and is filled by
 * ReadParameters. TrimRepeatedKnots cuts surplus end multiplicity, and RemoveDegenerateSegments
 * drops near-zero-length polyline segments.
 */
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace devDept.Eyeshot
{
	internal sealed class NurbsCurve : ElementBase2
	{
		private double[] knots;

		private int degree;

		private Point4D[] controlPoints;

		private int curveForm;

		private bool isPlanar;

		private bool isClosed;

		private int polynomialFlag;

		private bool isPeriodic;

		private double startParameter;

		private double endParameter;

		/// <summary>
		/// The knot array is copied into a new array. The control point array is kept by reference,
		/// so later edits to the caller's array show up in this curve.
		/// </summary>
		public NurbsCurve(int degree, double[] knots, Point4D[] controlPoints, int curveForm, bool isPlanar, bool isClosed, int polynomialFlag, bool isPeriodic, bool hidden, string layerName, Color color, bool reserved) : base(StringResolver.Lookup(966157161), hidden, layerName, color)
		{
			this.knots = new double[knots.Length];
			knots.CopyTo(this.knots, 0);
			this.degree = degree;
			this.controlPoints = controlPoints;
			this.curveForm = curveForm;
			this.isPlanar = isPlanar;
			this.isClosed = isClosed;
			this.polynomialFlag = polynomialFlag;
			this.isPeriodic = isPeriodic;
			this.startParameter = knots[0];
			this.endParameter = knots[knots.Length - 1];
			this.EntityType = 126;
			this.EntityLabel = StringResolver.Lookup(966184515);
		}

		public NurbsCurve(int index, int sequence, int count, int form, bool visible, bool dependent, int level) : base(index, sequence, count, form, visible, dependent, level)
		{
		}

		/// <summary>
		/// Returns the stored arrays themselves, so a caller that edits knots or controlPoints
		/// changes this curve.
		/// </summary>
		public void GetParameters(out int degree, out double[] knots, out Point4D[] controlPoints, out double startParameter, out double endParameter)
		{
			degree = this.degree;
			knots = this.knots;
			controlPoints = this.controlPoints;
			startParameter = this.startParameter;
			endParameter = this.endParameter;
		}

		public override void WriteParameters(Dictionary<string, int> table)
		{
			base.WriteParameters(table);
			// Writes the last control point index, which ReadParameters turns back into the count
			// by adding one; 4 points are written as 3.
			this.WriteValue(this.controlPoints.GetLength(0) - 1, ',');
			this.WriteValue(this.degree, ',');
			this.WriteValue(this.isPlanar, ',');
			this.WriteValue(this.isClosed, ',');
			this.WriteValue(0, ',');
			this.WriteValue(0, ',');
			for (int i = 0; i < this.knots.Length; i++)
			{
				this.WriteValue(this.knots[i], ',');
			}
			for (int j = 0; j < this.controlPoints.Length; j++)
			{
				this.WriteValue(this.controlPoints[j].W, ',');
			}
			for (int k = 0; k < this.controlPoints.GetLength(0); k++)
			{
				// All weights were written in the run above, so the record holds every weight
				// first and then x, y, z for each point.
				Point3D euclid = this.controlPoints[k].Euclid;
				this.WriteValue(euclid.X, ',');
				this.WriteValue(euclid.Y, ',');
				this.WriteValue(euclid.Z, ',');
			}
			this.WriteValue(this.startParameter, ',');
			this.WriteValue(this.endParameter, ',');
			this.WriteValue(0d, ',');
			this.WriteValue(0d, ',');
			this.WriteValue(1d, ';');
		}

		public override void ReadParameters(string line, List<ElementBase2> entities)
		{
			string[] fields = ElementBase2.SplitFields(line);
			this.controlPoints = new Point4D[StringUtility.ParseCount(fields[1]) + 1];
			this.degree = StringUtility.ParseCount(fields[2]);
			// A degree of -1 stops parsing right after the point array is sized. The knots, flags
			// and range stay unset and the point slots are not filled.
			if (this.degree == -1)
			{
				return;
			}
			this.isPlanar = Convert.ToBoolean(StringUtility.ParseCount(fields[3]));
			this.isClosed = Convert.ToBoolean(StringUtility.ParseCount(fields[4]));
			this.polynomialFlag = StringUtility.ParseCount(fields[5]);
			this.isPeriodic = Convert.ToBoolean(StringUtility.ParseCount(fields[6]));
			// The knot count is the point count plus degree plus one, so 4 points of degree 3 need
			// 8 knots, read from field 7 on.
			this.knots = new double[this.controlPoints.GetLength(0) + this.degree + 1];
			int position = 7;
			for (int i = 0; i < this.knots.Length; i++)
			{
				this.knots[i] = Utility.DoubleParse(fields[position++]);
			}
			for (int j = 0; j < this.controlPoints.GetLength(0); j++)
			{
				this.controlPoints[j] = new Point4D();
				this.controlPoints[j].W = Utility.DoubleParse(fields[position++]);
			}
			for (int k = 0; k < this.controlPoints.GetLength(0); k++)
			{
				// Each coordinate is multiplied by the weight read in the previous run, so X, Y
				// and Z hold weighted values; the weight run must come first in the record.
				double w = this.controlPoints[k].W;
				this.controlPoints[k].X = Utility.DoubleParse(fields[position++]) * w;
				this.controlPoints[k].Y = Utility.DoubleParse(fields[position++]) * w;
				this.controlPoints[k].Z = Utility.DoubleParse(fields[position++]) * w;
			}
			this.startParameter = Utility.DoubleParse(fields[position++]);
			this.endParameter = Utility.DoubleParse(fields[position++]);
		}

		/// <summary>
		/// Works through the ref arrays and uses the degree argument, not the field. It counts the
		/// leading knots equal to the first one; if there are more than degree+1, the surplus is
		/// dropped from the front of both knots and points. The trailing run is then handled the
		/// same way at the back. E.g. degree 2, knots 0,0,0,0,1,1,1 and 4 points: the leading run
		/// is 4, so one knot and the first point go, leaving 0,0,0,1,1,1 and 3 points.
		/// </summary>
		public void TrimRepeatedKnots(int degree, ref double[] knots, ref Point4D[] points)
		{
			int repeated = 1;
			int limit = knots.Length - 2;
			int index = 0;
			while (index < limit)
			{
				if (knots[index] != knots[index + 1])
				{
					break;
				}
				repeated++;
				index++;
			}
			if (repeated > degree + 1)
			{
				int excess = repeated - degree - 1;
				double[] trimmedKnots = new double[knots.Length - excess];
				int pointCount = points.Length - excess;
				Point4D[] trimmedPoints = new Point4D[pointCount];
				for (int i = 0; i < trimmedKnots.Length; i++)
				{
					trimmedKnots[i] = knots[i + excess];
					if (i < pointCount)
					{
						trimmedPoints[i] = points[i + excess];
					}
				}
				knots = trimmedKnots;
				points = trimmedPoints;
			}
			repeated = 1;
			for (int j = knots.Length - 1; j > 0; j--)
			{
				if (knots[j] != knots[j - 1])
				{
					break;
				}
				repeated++;
			}
			if (repeated > degree + 1)
			{
				int endExcess = repeated - degree - 1;
				double[] endKnots = new double[knots.Length - endExcess];
				int endPointCount = points.Length - endExcess;
				Point4D[] endPoints = new Point4D[endPointCount];
				for (int k = 0; k < endKnots.Length; k++)
				{
					endKnots[k] = knots[k];
					if (k < endPointCount)
					{
						endPoints[k] = points[k];
					}
				}
				knots = endKnots;
				points = endPoints;
			}
		}

		/// <summary>
		/// Keeps the start point of every segment longer than the tolerance, plus the last point,
		/// and builds parameters 0, 0, 1, ..., n-1, n-1 for the n kept points. E.g. with A, B, B, C
		/// the B-B segment is dropped, giving A, B, C and parameters 0, 0, 1, 2, 2. Returns true
		/// when any segment was dropped. The list needs at least one point.
		/// </summary>
		public static bool RemoveDegenerateSegments(IList<Point4D> points, out List<Point4D> result, out List<double> parameters)
		{
			int i;
			int count;
			double totalLength;
			double[] lengths;
			double tolerance;
			bool removed = false;
			count = points.Count;
			totalLength = 0;
			lengths = new double[count - 1];
			for (i = 0; i < count - 1; i++)
			{
				lengths[i] = ((Point3D)points[i]).DistanceTo(points[i + 1]);
				totalLength = totalLength + lengths[i];
			}
			// The tolerance is one billionth of the total length, floored at 1e-12, so even a
			// zero-length polyline has a positive threshold.
			tolerance = totalLength * 1E-09;
			if (tolerance < 1E-12)
			{
				tolerance = 1E-12;
			}
			result = new List<Point4D>(count);
			parameters = new List<double>(count);
			int parameter = 0;
			parameters.Add(0);
			int segment = 0;
			while (segment < count - 1)
			{
				if (lengths[segment] <= tolerance)
				{
					removed = true;
				}
				else
				{
					result.Add(points[segment]);
					parameters.Add((double)parameter++);
				}
				segment++;
			}
			result.Add(points[count - 1]);
			parameters.Add((double)(result.Count - 1));
			parameters.Add((double)(result.Count - 1));
			return removed;
		}
	}
}
