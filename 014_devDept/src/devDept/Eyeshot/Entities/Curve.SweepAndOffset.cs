using System;
using System.Collections.Generic;
using devDept.Geometry;
using devDept.Graphics;
using System.Xml;
using System.Drawing;
using System.IO;
using System.Xml.Linq;
using System.Globalization;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// B-Spline curve derived from <see cref="NurbsBase"/>.
	/// </summary>
	public partial class Curve : NurbsBase, ICurve
	{
		#region Methods

		/// <summary>
		/// Exports into a new <see cref="Brep"/> a revolved surface ruled in the U direction along this <see cref="Curve"/>.
		/// </summary>
		/// <param name="startAngle">Angle in radians</param>
		/// <param name="deltaAngle">Angle in radians</param>
		/// <param name="axis">Axis of the revolution</param>
		/// <param name="center">Center of the axis of revolution</param>
		/// <param name="tolerance">Permissible discrepancy between the result and the underlying data</param>
		/// <returns></returns>
		public Brep RevolveAsBrep(double startAngle, double deltaAngle, Vector3D axis, Point3D center, double tolerance = 1e-3)
		{
			return Brep.RevolveInternal(this, null, startAngle, deltaAngle, axis, center, false, tolerance);
		}

		/// <summary>
		/// Exports into a new <see cref="Brep"/> a revolved surface ruled in the U direction along this <see cref="Curve"/>.
		/// </summary>
		/// <param name="startAngle">Angle in radians</param>
		/// <param name="deltaAngle">Angle in radians</param>
		/// <param name="axisStart">Axis of the revolution</param>
		/// <param name="axisEnd">Axis of the revolution</param>
		/// <param name="tolerance">Permissible discrepancy between the result and the underlying data</param>
		/// <returns></returns>
		public Brep RevolveAsBrep(double startAngle, double deltaAngle, Point3D axisStart, Point3D axisEnd, double tolerance = 1e-3)
		{
			// The axis direction is the vector from axisStart to axisEnd, with axisStart used as
			// the centre.
			return RevolveAsBrep(startAngle, deltaAngle, Vector3D.Subtract(axisEnd, axisStart), axisStart, tolerance);
		}

		/// <summary>
		/// Exports into a new <see cref="Brep"/> a revolved surface ruled in the U direction along this <see cref="Curve"/>.
		/// </summary>
		/// <param name="startAngle">Angle in radians</param>
		/// <param name="deltaAngle">Angle in radians</param>
		/// <param name="axis">Axis of the revolution</param>
		/// <param name="tolerance">Permissible discrepancy between the result and the underlying data</param>
		/// <returns></returns>
		public Brep RevolveAsBrep(double startAngle, double deltaAngle, Line axis, double tolerance = 1e-3)
		{
			return RevolveAsBrep(startAngle, deltaAngle, axis.Direction, axis.StartPoint, tolerance);
		}


		/// <summary>
		/// Exports into an array of <see cref="Surface"/> a swept surface.
		/// </summary>
		/// <param name="rail">Rail curve along which this curve is swept.</param>
		/// <param name="tol">Minimum control Curve (of the Profile) relative size accepted. (When resulting surfaces will be too small they won't be created)</param>
		/// <param name="methodType">Method adopted for computing sweeping.</param>
		/// <returns></returns>
		public Surface[] SweepAsSurface(ICurve rail, double tol, sweepMethodType methodType= sweepMethodType.RotationMinimizingFrames)
		{
			return SweepAsSurfaceInternal(rail, tol, methodType);
		}
		
		/// <summary>
		/// Exports into a new <see cref="Brep"/> a swept surface.
		/// </summary>
		/// <param name="rail">Rail curve along which this curve is swept.</param>
		///	<param name="tolerance">Permissible discrepancy between the result and the underlying data</param>
		/// <param name="methodType">Method adopted for computing sweeping.</param>
		/// <returns></returns>
		public Brep SweepAsBrep(ICurve rail, double tolerance, sweepMethodType methodType= sweepMethodType.RotationMinimizingFrames)
		{
			Brep[] breps;
			breps = Brep.SweepInternal(rail, this, null, tolerance, false, true, methodType);
			// A null result from the sweep is passed through; otherwise only the first merged Brep
			// is returned.
			return breps == null ? null : breps[0];
		}

		/// <summary>
		/// Exports into a new <see cref="Brep"/> a swept surface.
		/// </summary>
		/// <param name="rail">Rail curve along which this curve is swept.</param>
		/// <param name="tolerance">Permissible discrepancy between the result and the underlying data</param>
		/// <param name="merge">Combine (or not) all resulting segments into one contiguous surface.</param>
		/// <param name="methodType">Method adopted for computing sweeping.</param>
		/// <returns></returns>
		public Brep[] SweepAsBrep(ICurve rail, double tolerance, bool merge, sweepMethodType methodType= sweepMethodType.RotationMinimizingFrames)
		{
			return Brep.SweepInternal(rail, this, null, tolerance, false, merge, methodType);
		}

		/// <summary>
		/// Exports a <see cref="Solid"/> extruding this <see cref="Curve"/> along a vector.
		/// </summary>
		/// <param name="amount">Extrusion vector.</param>
		/// <param name="tolerance">Maximum gap allowed when welding the Brep.</param>
		/// <returns></returns>
		public Solid ExtrudeAsSolid(Vector3D amount, double tolerance)
		{
			return ExtrudeAsSolidInternal( amount,  tolerance);
		}

		/// <summary>
		/// Exports a <see cref="Solid"/> extruding this <see cref="Curve"/> along a vector.
		/// </summary>
		/// <param name="dx">X component of the extrusion vector.</param>
		/// <param name="dy">Y component of the extrusion vector.</param>
		/// <param name="dz">Z component of the extrusion vector.</param>
		/// <param name="tolerance">Maximum gap allowed when welding the Brep.</param>
		/// <returns></returns>
		public Solid ExtrudeAsSolid(double dx, double dy, double dz, double tolerance)
		{
			return ExtrudeAsSolidInternal(new Vector3D(dx,dy,dz),  tolerance);
		}

		/// <summary>
		/// Exports a <see cref="Solid"/> revolving the <see cref="Curve"/> around an axis.
		/// </summary>
		/// <param name="startAngle">Angle in radians</param>
		/// <param name="deltaAngle">Angle in radians</param>
		/// <param name="axis">Axis of the revolution</param>
		/// <param name="center">Center of the axis of revolution</param>
		/// <param name="slices">Number of slices the revolved region will be divided in.</param>
		/// <param name="tolerance">Maximum gap allowed when welding the Brep.</param>
		/// <returns></returns>
		public Solid RevolveAsSolid(double startAngle, double deltaAngle, Vector3D axis, Point3D center, int slices, double tolerance)
		{
			return RevolveAsSolidInternal(startAngle, deltaAngle, axis, center, slices, tolerance);
		}

		/// <summary>
		/// Exports a <see cref="Solid"/> revolving the <see cref="Curve"/> around an axis.
		/// </summary>
		/// <param name="startAngle">Angle in radians</param>
		/// <param name="deltaAngle">Angle in radians</param>
		/// <param name="axisStart">Axis of the revolution</param>
		/// <param name="axisEnd">Axis of the revolution</param>
		/// <param name="slices">Number of slices the revolved region will be divided in.</param>
		/// <param name="tolerance">Maximum gap allowed when welding the Brep.</param>
		/// <returns></returns>
		public Solid RevolveAsSolid(double startAngle, double deltaAngle, Point3D axisStart,Point3D axisEnd, int slices, double tolerance)
		{
			return RevolveAsSolidInternal(startAngle, deltaAngle, Vector3D.Subtract(axisEnd,axisStart), axisStart, slices, tolerance);
		}

		/// <summary>
		/// Exports into a <see cref="Solid"/>.
		/// </summary>
		/// <param name="rail">Rail curve along which this curve is swept.</param>
		/// <param name="tol">Permissible discrepancy between the result and the underlying data.</param>
		/// <param name="sweepMethod">Method adopted for computing sweep.</param>
		/// <returns></returns>
		public Solid SweepAsSolid(ICurve rail,  double tol, sweepMethodType sweepMethod = sweepMethodType.RotationMinimizingFrames)
		{
			Solid[] results;
			results = SweepAsSolidInternal(rail, tol, true, sweepMethod);
			// A null result is passed through; with merge true only the first solid is returned.
			return results == null ? null: results[0];
		}

		/// <summary>
		/// Exports into an array of <see cref="Solid"/>.
		/// </summary>
		/// <param name="rail">Rail curve along which this curve is swept.</param>
		/// <param name="tol">Permissible discrepancy between the result and the underlying data.</param>
		/// <param name="merge">Combine (or not) all resulting segments into one contiguous solid.</param>
		/// <param name="sweepMethod">Method adopted for computing sweep.</param>
		/// <returns></returns>
		public Solid[] SweepAsSolid(ICurve rail,  double tol,  bool merge, sweepMethodType sweepMethod = sweepMethodType.RotationMinimizingFrames)
		{
			return SweepAsSolidInternal(rail, tol, merge, sweepMethod);
		}

		/// <summary>
		/// Writes the entity as C# code using Eyeshot classes.
		/// </summary>
		/// <param name="tw">The text writer containing the code in C#.</param>
		/// <param name="index">An index which should be unique for each entity in order to prevent name clashing and create a unique variable for each entity.</param>
		public void WriteCSharp(TextWriter tw, int index)
		{
			// Control points are written as stored, with X, Y and Z still multiplied by the
			// weight; doubled braces produce a literal brace.
			tw.WriteLine(String.Format("var Pw{0} = new Point4D[{1}] {{", index, this.Pw.Length));

			foreach (Point4D p in this.Pw)
				tw.WriteLine(String.Format(CultureInfo.InvariantCulture, "\tnew Point4D({0}, {1}, {2}, {3}),", p.X, p.Y, p.Z, p.W));
			tw.WriteLine("};");

			tw.WriteLine(String.Format("var knots{0} = new double[{1}] {{", index, this.knots.Length));
			foreach (double d in this.knots)
				tw.WriteLine(String.Format(CultureInfo.InvariantCulture, "\t{0},", d));
			tw.WriteLine("};");

			// The generated constructor order is degree, knots, control points, and every variable
			// name carries the index so several entities can share one file.
			tw.WriteLine(String.Format("var curve{1} = new Curve({0}, knots{1}, Pw{2});", this.degree, index, index));
		}

		/// <summary>
		/// Writes the entity to a XML text writer.
		/// </summary>
		/// <param name="writer">An opened text writer.</param>
		public void WriteXml(XmlTextWriter writer)
		{
			writer.WriteStartElement("Curve");
			// The degree attribute has to be written before any child element, since an XmlWriter
			// accepts attributes only ahead of element content.
			devDept.Geometry.Utility.WriteXmlAttribute("degree", degree, writer);
			writer.WriteElementString("knots", devDept.Geometry.Utility.DoubleArrayToString(knots));

			writer.WriteStartElement("Pw");
			WriteXmlPw(writer);
			writer.WriteEndElement();

			writer.WriteEndElement();
		}

		/// <summary>
		/// Gets the XML element corresponding to this object.
		/// </summary>
		/// <param name="includeAttributes">Determines if the element should include value.</param>
		/// <returns>The XML element corresponding to this object.</returns>
		public override System.Xml.Linq.XElement GetXElement(bool includeAttributes = true)
		{
			// Unlike WriteXml, degree is stored here as a child element rather than an attribute.
			XElement xe = new XElement("Curve", this.GetXAttributes(includeAttributes));

			xe.Add(new XElement("degree", this.degree));
			xe.Add(new XElement("knots", devDept.Geometry.Utility.DoubleArrayToString(this.knots)));

			XElement xePw = new XElement("Pw");
			foreach (Point4D p4d in this.Pw)
				xePw.Add(p4d.GetXElement());
			xe.Add(xePw);

			return xe;
		}

		private void WriteXmlPw(XmlTextWriter writer)
		{
			foreach (Point4D point in Pw)
			{
				point.WriteXml(writer);
			}
		}


		/// <summary>
		/// Frees the internal cache used for GPU intensive operations.
		/// </summary>
		public void FreeCache()
		{
			npk = null;
		}
		/// <summary>
		/// Returns true even when the offset fails; callers must test result for null.
		/// </summary>
		internal bool OffsetCurveInternal(double offset, Vector3D normal, double tolerance, out Curve result)
		{
			Curve curve;
			result = this.OffsetCurveInternal(offset, normal, tolerance, false, out curve);

			return true;
		}



		internal Curve OffsetCurveInternal(double offset, Vector3D normal, double tolerance, bool sglobal, out Curve sloc)
		{
			// The normal is negated so the offset side is Cross(-normal, tangent); the caller's
			// vector is cloned, not modified.
			normal = -1.0 * (Vector3D)normal.Clone();
			sloc = null;
			// Samples start at the domain ends plus the interior knots that open a span longer
			// than 1e-12, so repeated knots add one sample only.
			List<double> items = new List<double>();
			items.Add(Domain.Low);
			for (int i = degree + 1; i < knots.Length - degree - 1; i++)
			{
				if (knots[i + 1] - knots[i] > 1e-12)
				{
					items.Add(knots[i]);
					while (knots[i + 1] - knots[i] < 1e-12)
						i++;
				}
			}
			items.Add(Domain.High);
			int count;
			// Tolerance for the projection retry in CheckSegments is one millionth of the control
			// box diagonal, floored at 1e-12; a diagonal of 100 gives 1e-4.
			double heightDev = ControlBoundingBox().Diagonal*0.000001;
			if (heightDev < 1e-12)
			{
				heightDev = 1e-12;
			}
			Point3D[] controlPts;
			Point3D point;
			Point3D[] controlPts2;
			Vector3D innerVect;
			Curve offsetCurve;
			do
			{
				controlPts = new Point3D[items.Count];
				controlPts2 = new Point3D[items.Count];
				for (int index = 0; index < items.Count; index++)
				{
					Vector3D tangent;
					EvaluateTangent(items[index], out point, out tangent);
					// A zero tangent, or one parallel to the normal, gives no offset direction, so
					// the whole offset fails with null.
					if (!tangent.Normalize())
					{
						return null;
					}
					innerVect = Vector3D.Cross(normal, tangent);
					if (!innerVect.Normalize())
					{
						return null;
					}
					Point3D offsetPoint = point + (innerVect * offset);
					controlPts2[index] = new Point3D(point.X, point.Y, point.Z);
					controlPts[index] = offsetPoint;
				}
				if (sglobal)
				{
					double[] u;
					double[] v;
					// The source points and the offset points are interpolated with the same u and
					// v, so both curves share one parameterisation.
					sloc = GlobalInterpolation(controlPts2, 3, out u, out v);
					offsetCurve = GlobalInterpolation(controlPts, u, v, 3);
					count = this.CheckSegments(offsetCurve, offset, normal, tolerance, heightDev, items);
					// When the offset curve already fits, the shared-parameter source curve is
					// checked with zero offset instead, so refinement continues until it also
					// matches.
					if (count <= 0)
					{
						count = this.CheckSegments(sloc, 0.0, normal, tolerance, heightDev, items);
					}
				}
				else
				{
					offsetCurve = GlobalInterpolation(controlPts, 3);
					count = this.CheckSegments(offsetCurve, offset, normal, tolerance, heightDev, items);
				}
			} while ((count > 0) && (items.Count < ((knots.Length - degree) - 1) * 1000));

			return offsetCurve;
		}

		/// <summary>
		/// Here knots is the caller's sample parameter list, not the knot vector field; midpoints
		/// of failing intervals are added to it and it is sorted before returning, so it stays
		/// ascending for the next pass.
		/// </summary>
		private int CheckSegments(Curve offsetCur, double offs, Vector3D normal, double tol, double heightDev, List<double> knots)
		{
			int count=0;
			double tst = 0;
			int knotsCount = knots.Count;
			for (int i = 0; i < knotsCount - 1; i++)
			{
				double med = (knots[i] + knots[i + 1]) * 0.5;
				// Intervals shorter than 0.1% of the offset curve's domain are never split again,
				// which bounds the refinement.
				if (knots[i + 1] - knots[i] < offsetCur.Domain.Length * 0.001)
					continue;
				Point3D curPoint, testPoint;
				Vector3D tangent, bitan;
				EvaluateTangent(med, out curPoint, out tangent);
				if (!tangent.Normalize())
					return -1;
				bitan = Vector3D.Cross(normal, tangent);
				if (!bitan.Normalize())
					return -1;

				testPoint = curPoint + bitan * offs;
				// The previous projection result is passed back as the starting parameter for this
				// one.
				offsetCur.Project(testPoint, 0.0, false, tst, out tst);
				Vector3D vect = new Vector3D(testPoint, offsetCur.PointAt(tst));

				// A nearest point farther away than the offset distance itself means the first
				// projection went wrong, so it is repeated using heightDev.
				if (offs != 0.0 && vect.Length > Math.Abs(offs))
				{
					if (!offsetCur.Project(testPoint, heightDev, false, out tst))
						return -1;

					vect = new Vector3D(testPoint, offsetCur.PointAt(tst));
				}
				
				if (vect.Length > tol)
				{
					if (!knots.Contains(med))
						knots.Add(med);
					count++;
				}
			}
			knots.Sort();
			return count;
		}

		internal bool OffsetCurveBySpline(double offset, Vector3D normal, double tolerance, out Curve result)
		{
			normal = -1.0 * (Vector3D)normal.Clone();
			result = null;
			int order = degree + 1;
			int samplesPerSegment = 2 * order;
			Curve[] segments = Decompose();
			double high = Domain.High;
			Vector3D offsetTangent;
			double maxValue = EvaluateOffset(high, offset, normal, out offsetTangent);

			foreach (Curve segment in segments)
			{
				double step = segment.Domain.Length / samplesPerSegment;
				for (double t = segment.Domain.Low; t <= segment.Domain.High; t += step)
				{
					double value = segment.EvaluateOffset(t, offset, normal, out offsetTangent);
					if (value > maxValue)
						maxValue = value;
				}
			}

			// Samples per Bezier segment grow with the square root of maxValue / tolerance, and
			// are never fewer than the order; maxValue 2 and tolerance 0.001 give floor(sqrt(250))
			// + 1 = 16.
			int count = (int)Math.Sqrt(maxValue / (8.0 * tolerance)) + 1;
			if (count < order)
				count = order;

			// Each segment contributes count samples starting at its low end, and the curve end is
			// appended once after the loop, so the list holds count * segments + 1 points.
			List<PointTangent> points = new List<PointTangent>(count * segments.Length + 1);
			Vector3D tangent, side;
			foreach (Curve segment in segments)
			{
				double step = segment.Domain.Length / count;
				double t = segment.Domain.Low;
				for (int i = 0; i < count; i++)
				{
					tangent = segment.TangentAt(t);
					if (!tangent.Normalize())
						return false;
					side = Vector3D.Cross(normal, tangent);
					if (!side.Normalize())
						return false;
					Point3D offsetPoint = segment.PointAt(t) + offset * side;
					segment.EvaluateOffset(t, offset, normal, out offsetTangent);
					points.Add(new PointTangent(offsetPoint.X, offsetPoint.Y, offsetPoint.Z, offsetTangent.X, offsetTangent.Y, offsetTangent.Z));
					t += step;
				}
			}

			tangent = TangentAt(high);
			if (!tangent.Normalize())
				return false;
			side = Vector3D.Cross(normal, tangent);
			if (!side.Normalize())
				return false;
			Point3D lastPoint = PointAt(high) + offset * side;
			EvaluateOffset(high, offset, normal, out offsetTangent);
			points.Add(new PointTangent(lastPoint.X, lastPoint.Y, lastPoint.Z, offsetTangent.X, offsetTangent.Y, offsetTangent.Z));

			result = CubicSplineInterpolation<PointTangent>(points, false);
			// Knots are removed in three passes of growing tolerance, ending at the caller's
			// tolerance.
			result.RemoveKnots(tolerance * 0.0001);
			result.RemoveKnots(tolerance * 0.01);
			result.RemoveKnots(tolerance);
			return true;
		}

		private struct EvaluationContext
		{
			public int Iterations;
			public Curve Target;
			public EvaluationContext(Curve curve)
			{
				Target = curve;
				Iterations = 0;
			}
		}

		private delegate double EvaluationFunction(double parameter, Curve.EvaluationContext context);

		internal bool IsOffsetWithinTolerance(double offset, ICurve offsetCurve, double tolerance, out double maxDeviation)
		{
			maxDeviation = double.MinValue;
			// Checks 1001 evenly spaced parameters, both domain ends included; deviation is how
			// far each point's distance to the offset curve differs from |offset|.
			for (int i = 0; i <= 1000; i++)
			{
				Point3D point3D = PointAt(Domain.Low + (double)i * Domain.Length / 1000.0);
				offsetCurve.ClosestPointTo(point3D, out double parameter);
				Point3D point3D2 = offsetCurve.PointAt(parameter);
				double abs = Math.Abs(point3D.DistanceTo(point3D2) - Math.Abs(offset));
				if (abs > maxDeviation)
				{
					maxDeviation = abs;
				}
			}
			if (maxDeviation < tolerance)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Determines if the curve is an arc and, if so, determines the arc's location parameters.
		/// </summary>
		/// <param name="arc">A valid circle if the return value is true.</param>
		/// <returns>true if the curve can be represented by an arc; false otherwise.</returns>
		public bool TryGetArc(out Circle arc)
		{
			arc = null;
			// Arc detection tolerance is one millionth of the control box diagonal; a curve whose
			// tolerance would fall below 1e-12 is never reported as an arc.
			double tol = ControlBoundingBox().Diagonal*0.000001;
			if (tol < 1e-12)
			{
				return false;
			}
			return TryGetArcInternal(tol, out arc);

		}

		private bool TryGetArcInternal(double tol, out Circle arc)
		{
			arc = null;

			// Only planar degree 2 curves are tested, and the control point count then selects the
			// arc layout.
			if (degree == 2 && Pw.Length > 2 && IsPlanar(tol, out Plane pl))
			{
				return TryGetArcPerfect(tol, out arc);
			}
			return false;
		}

		private bool TryGetArcPerfect(double tol, out Circle arc)
		{
			Point3D pS;
			Point3D pE;
			double radius;
			Plane cPlane;
			bool ret = false;
			Point3D pP;
			Point3D p1;
			Vector3D v0, v1;
			Point3D pP2;
			Plane pl;

			arc = null;

			// The shape is tested from Pw[0], Pw[1] and Pw[2] whatever the point count, so at
			// least three control points are required.
			pE = Pw[0].Euclid;
			pS = Pw[1].Euclid;
			pP = Pw[2].Euclid;
			switch (Pw.Length)
			{

				// Three points with weights 1, √2/2, 1 form a quarter arc: the legs from the
				// middle point must be equal, and the centre is the fourth corner of the
				// parallelogram on the three points.
				case 3:
					if (CheckForRationalityPerArc())
					{
						
						v0 = new Vector3D(pE, pS);
						v1 = new Vector3D(pP, pS);
						if (Math.Abs(v0.Length - v1.Length) < tol) // if control polygon forms an isoscele triangle
						{
							pP2 = pE + new Vector3D(pS, pP); //complete the parallelogram

							radius = v0.Length;
							cPlane = new Plane(pP2, v1, v0);
							try
							{
								arc = new Arc(cPlane, Point2D.Origin, radius, 0, Math.PI / 2d);
							}
							catch (Exception) // in case the arc radius ends up being tiny, Eyeshot throws an exception
							{
								return false;
							}
							ret = true;
						}
					}
					break;

				// Five points are two quarter arcs, i.e. a half circle, so the chord between the
				// two middle points must be twice the first leg.
				case 5:
					if (CheckForRationalityPerArc())
					{
						p1 = Pw[3].Euclid;
						v0 = new Vector3D(pE, pS);
						v1 = new Vector3D(pS, p1);
						if (Math.Abs(2 * v0.Length - v1.Length) < tol) // if control polygon forms an isosceles corner
						{
							pP2 = pE + new Vector3D(pS, pP); //complete the parallelogram

							radius = new Vector3D(pE, pS).Length;
							cPlane = new Plane(pP2, new Vector3D(p1, pS), new Vector3D(pE, pS));

							try
							{
								arc = new Arc(cPlane, Point2D.Origin, radius, 0, Math.PI);
							}
							catch (Exception) // in case the arc radius ends up being tiny, Eyeshot throws an exception
							{
								return false;
							}
							ret = true;
						}
					}
					break;

				// Nine points are four quarter arcs, a full circle; the centre is the midpoint of
				// Pw[1] and Pw[5], which lie opposite each other.
				case 9:
					if (CheckForRationalityPerArc())
					{
						p1 = Pw[3].Euclid;
						Point3D p2 = Pw[5].Euclid;

						v1 = new Vector3D(pS, p1);
						Vector3D v2 = new Vector3D(p1, p2);

						if (Math.Abs(v1.Length - v2.Length) < tol)
						{
							Segment3D sev = new Segment3D(pS, p2);
							Point3D pCenter = sev.MidPoint;

							Point3D p3 = Pw[7].Euclid;

							cPlane = new Plane(p2, p3, p1);


							radius = new Vector3D(pCenter, pE).Length;
							try
							{
								arc = new Circle(cPlane, pCenter, radius);
							}
							catch (Exception) // in case the arc radius ends up being tiny, Eyeshot throws an exception
							{
								return false;
							}
							ret = true;
						}
					}
					break;

				// Seven points with odd weights 0.5 form three 120 degree arcs, a full circle
				// whose odd control points make an equilateral triangle.
				case 7:
					if (CheckForRationalityPerEll())
					{
	
						p1 = Pw[3].Euclid;

						double r = new Segment3D(pS, p1).Length;
						// For a triangle side r the inscribed radius is r√3/6 and the height is
						// r√3/2, so the centre lies height - radius = r√3/3 from a vertex; r = 6
						// gives radius 1.732 and centre distance 3.464.
						radius = r * Math.Sqrt(3) / 6.0;

						double ang = r * Math.Sqrt(3) / 2.0;

						pl = new Plane(p1, pE, pS);
						pP2 = pl.PointAt(ang - radius, 0);

						try
						{
							arc = new Circle(pl, pP2, radius);
						}
						catch (Exception) // in case the arc radius ends up being tiny, Eyeshot throws an exception
						{
							return false;
						}
						ret = true;
					}
					break;
				default:
					break;
			}

			return ret;
		}

		/// <summary>
		/// Even-index weights must be 1 and odd-index weights √2/2, the middle weight of a 90
		/// degree rational arc, each within 1e-6.
		/// </summary>
		private bool CheckForRationalityPerArc() 
		{
			for (int i=0;i<GetControlPointsCount();i++)
			{
				if (i % 2 == 0)
				{
					if (Math.Abs(Pw[i].W - 1.0) > 1e-6)
						return false;
				}
				else
				{
					if (Math.Abs(Pw[i].W - Math.Sqrt(2) / 2.0) > 1e-6)
						return false;
				}
			}
			
			return true;
		}
		/// <summary>
		/// Odd-index weights of 0.5 match the middle weight of a 120 degree rational arc.
		/// </summary>
		private bool CheckForRationalityPerEll()
		{
			for (int i = 0; i < GetControlPointsCount(); i++)
			{
				if (i % 2 == 0)
				{
					if (Math.Abs(Pw[i].W - 1.0) > 1e-6)
						return false;
				}
				else
				{
					if (Math.Abs(Pw[i].W -  0.5) > 1e-6)
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Determines if the curve is a line and, if so, determines the line's location parameters.
		/// </summary>
		/// <param name="ln">A valid Line if the return value is true.</param>
		///<returns>true if the curve is a line; otherwise, false.</returns>
		public bool TryGetLine(out Line ln)
		{
			ln = null;
			// Only a degree 1 curve with exactly two control points counts as a line; collinear
			// curves of higher degree or with more points do not.
			if (this.degree == 1 && Pw.Length == 2)
			{
				ln = new Line(Pw[0], Pw[1]);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns a <see cref="Entities.Line"/> or an <see cref="Entities.Circle"/> if applicable.
		/// </summary>
		/// <returns>A  <see cref="Entities.Line"/> or an <see cref="Entities.Circle"/> if applicable, null otherwise.</returns>
		public ICurve Promote()
		{
			// Lines are tried before arcs; null means the curve matches neither.
			Line ln;
			if (TryGetLine(out ln))
				return ln;

			Circle circle;
			if (TryGetArc(out circle))
				return circle;

			return null;
		}

		internal override ExportEntity[] ConvertForExport(Color color, Dictionary<string, List<ExportEntity>> entities, devDept.Geometry.linearUnitsType units)
		{
			ExportEntity item;
			// Coordinates are divided by W to give Euclidean points, and the knot list is copied
			// so the exported entity does not share this curve's array.
			if (IsRational)
			{
				List<WeightedPoint> weightedPoints = new List<WeightedPoint>();
				for (int i = 0; i < Pw.Length; i++)
				{
					Point4D controlPoint = Pw[i];
					weightedPoints.Add(new WeightedPoint(controlPoint.X / controlPoint.W, controlPoint.Y / controlPoint.W, controlPoint.Z / controlPoint.W, controlPoint.W));
				}
				item = new RationalCurveEntity(degree, new List<double>(knots), weightedPoints);
			}
			else
			{
				List<ControlPointEntity> controlPoints = new List<ControlPointEntity>();
				for (int j = 0; j < Pw.Length; j++)
				{
					Point4D controlPoint = Pw[j];
					controlPoints.Add(new ControlPointEntity(new double[]
					{
						controlPoint.X / controlPoint.W,
						controlPoint.Y / controlPoint.W,
						controlPoint.Z / controlPoint.W,
						controlPoint.W
					}));
				}
				item = new NonRationalCurveEntity(degree, new List<double>(knots), controlPoints);
			}
			ApplyExportAttributes(item, color, entities);
			return new ExportEntity[]
			{
				item
			};
		}

		/// <summary>
		/// Gets the bounding box.
		/// </summary>
		/// <param name="boxMin">The lower bound of the bounding box.</param>
		/// <param name="boxMax">The upper bound of the bounding box.</param>
		public void GetBb(out Point3D boxMin, out Point3D boxMax)
		{
			// The box encloses the control points, so it contains the curve for positive weights
			// but can be larger than it.
			ControlBoundingBox(out boxMin, out boxMax);
		}

		/// <summary>
		/// Gets an array of points to be used for <see cref="devDept.Geometry.BoundingBox">bounding-box</see> computation.
		/// </summary>
		/// <returns></returns>
		public Point3D[] GetPointsForBb()
		{
			Point3D[] pts = new Point3D[GetControlPointsCount()];
			for (int ii=0;ii<GetControlPointsCount();ii++)
				pts[ii] = Pw[ii].Euclid;

			return pts;
		}

		/// <summary>
		/// Returns true when a control polygon edge direction, measured in the plane of normal
		/// relative to the first edge, falls back into an angle quadrant it had already left.
		/// </summary>
		internal bool HasTurnReversal(Vector3D normal)
		{
			Vector2D direction;
			double angle;
			List<Vector2D>[] quadrants;
			int lastQuadrant;
			Vector2D[] directions = new Vector2D[GetControlPointsCount() - 1];
			Align3D align = new Align3D(new Plane(Point3D.Origin, normal), Plane.XY);
			for (int i = 0; i < GetControlPointsCount() - 1; i++)
			{
				Vector3D segment =
					Vector3D.Subtract(Pw[i + 1].Euclid, Pw[i].Euclid);
				segment.TransformBy(align);
				Vector2D planarSegment = new Vector2D(segment.X, segment.Y);
				planarSegment.Normalize();
				directions[i] = planarSegment;
			}
			quadrants = new List<Vector2D>[]
			{
				new List<Vector2D>(),new List<Vector2D>(),
				new List<Vector2D>(),new List<Vector2D>()
			};
			lastQuadrant = -1;
			double startAngle = 0.0;
			for (int j = 0; j < GetControlPointsCount() - 1; j++)
			{
				direction = directions[j];
				angle = 0.0;
				if (j == 0)
				{
					startAngle =
						devDept.Geometry.Utility.ArcTanProblem(direction.X, direction.Y);
				}
				else
				{
					angle =
						devDept.Geometry.Utility.ArcTanProblem(direction.X, direction.Y) - startAngle;
				}
				// Angles within 0.1745 rad of 0, π/2, 3π/4 or π are skipped; the first edge always
				// has angle 0 and is therefore never placed in a quadrant.
				if (Math.Abs(angle) - 0.17453292519943295 < 0.0 &&
				    Math.Abs(angle) + 0.17453292519943295 > 0.0)
					continue;
				if (Math.Abs(angle) - 0.17453292519943295 < 1.5707963267948966 &&
				    Math.Abs(angle) + 0.17453292519943295 > 1.5707963267948966)
					continue;
				if (Math.Abs(angle) - 0.17453292519943295 < 3.141592653589793 &&
				    Math.Abs(angle) + 0.17453292519943295 > 3.141592653589793)
					continue;
				if (Math.Abs(angle) - 0.17453292519943295 < 2.356194490192345 &&
				    Math.Abs(angle) + 0.17453292519943295 > 2.356194490192345)
					continue;

				// Only positive differences above 0 are bucketed; the quadrant bounds are π/2, π
				// and 3π/2.
				if (angle > 4.71238898038469)
				{
					if (j > 0 && lastQuadrant != 3 && quadrants[3].Count > 0)
						return true;
					quadrants[3].Add(directions[j]);
					lastQuadrant = 3;
				}
				else if (angle > 3.141592653589793)
				{
					if (j > 0 && lastQuadrant != 2 && quadrants[2].Count > 0)
						return true;
					quadrants[2].Add(directions[j]);
					lastQuadrant = 2;
				}
				else if (angle > 1.5707963267948966)
				{
					if (j > 0 && lastQuadrant != 1 && quadrants[1].Count > 0)
						return true;
					quadrants[1].Add(directions[j]);
					lastQuadrant = 1;
				}
				else if (angle > 0.0)
				{
					if (j > 0 && lastQuadrant != 0 && quadrants[0].Count > 0)
						return true;
					quadrants[0].Add(directions[j]);
					lastQuadrant = 0;
				}
			}
			return false;
		}

		private bool HasAllQuadrants(List<Vector2D>[] quadrants)
		{
			return quadrants[0].Count > 0 &&
			       quadrants[1].Count > 0 &&
			       quadrants[2].Count > 0 &&
			       quadrants[3].Count > 0;
		}

		/// <summary>
		/// Returns a string that represents the current curve.
		/// </summary>
		/// <returns>The string representation of the curve.</returns>
		public override string ToString()
		{
			return string.Format("Curve(degree={0}, controlpoints={1})",
				degree,
				GetControlPointsCount());
		}
		#endregion
	}
}
