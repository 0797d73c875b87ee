/*
 * Evaluates, converts and measures NURBS curves. Regen fills the cvs display points in one of
 * three ways. The first spaces points by arc length. The second runs a flattening pass for curves
 * of degree above one. The third pairs each control point with a unit direction for polylines.
 * Validity, planarity, linearity and length checks read the shared Pw control points and knots
 * arrays, and IsPlanar relies on IsLinear and IsInPlane, which in turn relies on IsValid. Offset,
 * trim-curve and serialization helpers share this curve's data with the objects they build.
 * Extrude, revolve and sweep overloads forward to mesh, surface and Brep builders; drafted
 * extrusions build a ruled surface between a base curve and a translated top curve.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;

using System.Runtime.Serialization;
using devDept.Eyeshot.Entities.Boolean;

using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;
using devDept.Eyeshot.Translators;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// NURBS Curve or linear combination of NURBS curves, also known as Composite Bezier Curve.
	/// </summary>
	public partial class Curve : NurbsBase, ICurve, ICollidable
	{
        #region Regen

        /// <summary>Regenerates the curve.</summary>
        /// <param name="data">Regeneration parameters.</param>
		public override void Regen(RegenParams data) 
		{
            // A positive MaxLength overrides the deviation/angle path entirely: points are spaced
            // by arc length instead of by curvature.
            if (data.MaxLength>0)
            {
                // Because this object is a Curve, the static helper stores PointTangent entries,
                // so every cvs point also carries the first derivative at its parameter.
                this.cvs = this.GetPointsByLength(data.MaxLength);
            }
            else
            {
			    // Degree above one means a genuinely curved shape, so points are produced by
			    // flattening; degree one or less is treated as a polyline whose points are the
			    // control points themselves.
			    if (degree > 1)
			    {
                    #region Estimate cvs from points
				    // Starts as true and only flips when two consecutive control points differ;
				    // with a single control point the loop never runs and the flag stays true.
				    bool controlPointsConsistency = true;
                    // The loop exists only to find the first pair of distinct consecutive control
                    // points; flattening then runs once and the loop stops.
                    for (int i = 0; i < Pw.Length - 1; i++)
                    {
                        // Equal neighbours skip ahead without flattening, so a curve whose control
                        // points all coincide never reaches the FlatteningProcessor.
                        if (Pw[i].Euclid != Pw[i + 1].Euclid) controlPointsConsistency = false;
                        else continue;
                    
                        // The processor is run on this curve with the deviation and angle
                        // tolerances taken from the regeneration parameters.
                        FlatteningProcessor fp = new FlatteningProcessor();
                        fp.Process(this, data.Deviation, data.Angle);
                       
                        // Without this break the flattening would be repeated once for every later
                        // pair of distinct control points.
                        break;
                    }

                    // in case the Pw array contains all times the same point
                    if (controlPointsConsistency) this.cvs = new Point3D[] { Pw[0].Euclid };
                    #endregion
                }
                else if (this.ControlPointNum > 2)
                {
                    // One display point per control point, each paired with the unit direction
                    // towards the next control point.
                    this.cvs = new Point3D[Pw.Length];
                    // Stops one short of the end because each step needs Pw[i + 1]; the last point
                    // is filled after the loop.
                    for (int i = 0; i < Pw.Length - 1; i++)
                    {
                        Vector3D v1 = new Vector3D(Pw[i], Pw[i + 1]);
                        v1.Normalize();
                        Point3D p = Pw[i].Euclid;
                        this.cvs[i] = new PointTangent(p.X, p.Y, p.Z, v1.X, v1.Y, v1.Z);
                    }
                    // The final control point has no successor, so it reuses the direction of the
                    // last segment, taken from the entry just written at index Pw.Length - 2.
                    Vector3D v2 = ((PointTangent)this.cvs[Pw.Length-2]).Tangent;
                    Point3D p1 = Pw[Pw.Length-1].Euclid;
                    this.cvs[Pw.Length - 1] = new PointTangent(p1.X, p1.Y, p1.Z, v2.X, v2.Y, v2.Z);
                }
                else
                {
                    // Two control points or fewer: the curve is treated as a straight segment, and
                    // both ends get the same unit direction from start to end.
                    Point3D startPoint = StartPoint;
                    Point3D endPoint = EndPoint;
                    Vector3D v = new Vector3D(startPoint, endPoint);
                    v.Normalize();
                    this.cvs = new Point3D[2] { new PointTangent(startPoint.X, startPoint.Y, startPoint.Z, v.X, v.Y, v.Z), new PointTangent(endPoint.X, endPoint.Y, endPoint.Z, v.X, v.Y, v.Z) };
                }
			}
            
            // Runs after every branch, so the base class always sees the cvs array prepared above.
            base.Regen(data);
		}
        #endregion

        /// <summary>Swaps parameter from high to low value.</summary>
		public virtual void Reverse()
        {
            // The control points are cloned into a temporary array first; writing Pw in place
            // while reading from it would overwrite values still to be read.
            Point4D[] cvs = new Point4D[ControlPointNum];
            int i;
            for (i = 0; i < ControlPointNum; i++)
            {
                cvs[i] = (Point4D)Pw[i].Clone();
            }
            // j walks down from the last index while i walks up, so Pw[last] receives the old
            // Pw[0], Pw[last - 1] the old Pw[1], and so on.
            int j = ControlPointNum - 1;
            for (i = 0; i < ControlPointNum; i++)
            {
                Pw[j] = cvs[i];
                j = j - 1;
            }

            // The knot vector must be reversed together with the control points so that each knot
            // span still matches its control points after the flip.
            KnotVectorExtender.Reverse(knots);
           
            // Start and end initial points are swapped so they keep referring to the same physical
            // ends of the reversed curve.
            InitialPoint startIpLocal = startIp;
            startIp = endIp;
            endIp = startIpLocal;

            // The stored display points no longer match the new parameter direction, so a full
            // regeneration and recompile is requested.
            RegenMode = regenType.RegenAndCompile;
        }

        /// <summary>Applies a transformation matrix to curve.</summary>
        public override void TransformBy(Transformation xform)
        {
            // Transforming the homogeneous control points transforms the whole curve; knots and
            // degree stay unchanged.
            for (int i = 0; i < ControlPointNum; i++)
                Pw[i].TransformBy(xform);

            RegenMode = regenType.RegenAndCompile;

            // An oriented box can be updated directly only when the scale is the same on every
            // axis; otherwise it is marked dirty and recomputed later.
            if (OrientedBounding!=null)
            {
                if (xform.IsScaleFactorUniform())
                    OrientedBounding.MultiplyBy(xform);
                else
                    OrientedBounding.boundingBoxDirty = true;
            }
        }

        /// <summary>Verifies that the entity is valid.</summary>
        /// <returns>True if the entity is valid, otherwise False.</returns>
        public override bool IsValid()
        {
            // null control points
            if (Pw == null) return false;

            // null knots
            if (knots == null) return false;

            // Checks that number of knots values are coherent with curve degree and number of control points
            // Ref. The NURBS Book, p 50
            if (!KnotVectorExtender.IsValid(knots, Degree, this.ControlPointNum)) return false;

            // Check that knots length are consistent with the curve
            if (this.ControlPointNum + Degree + 1 != knots.Length) return false;

            // invalid control points
            foreach (Point4D p in Pw) if (!p.IsValid()) return false;

            return true;
        }

        /// <summary> Checks if the 'NurbsCurve' is valid.</summary>
        /// <returns> True if the NURBS curve is valid, false otherwise.</returns>
        private bool IsValid_VarPrecision()
        {
            // null control points
            if (Pw == null) return false;

            // null knots
            if (knots == null) return false;

            // Checks that number of knots values are coherent with curve degree and number of control points
            // Ref. The NURBS Book, p 50
            if (!KnotVectorExtender.IsValid(knots, Degree)) return false;

            // Check that knots length are consistent with the curve
            if (this.ControlPointNum + Degree + 1 != knots.Length) return false;

            return true;
        }


        /// <summary>The evaluated point at the low end of the knot range.</summary>
        public Point3D StartPoint { get { return Evaluate(Domain.Low); } }

        /// <summary>The evaluated point at the high end of the knot range.</summary>
        public Point3D EndPoint { get { return Evaluate(Domain.High); } }

        /// <summary>
        /// Gets this curve.
        /// </summary>
        public Curve GetNurbsForm()
        {
            return this;
        }

        /// <summary>Calculates curve length.</summary>
        /// <returns>The length of the curve.</returns>
        public double Length()
        {
            // The length is the sum of the lengths of the segments returned by Decompose; each
            // segment is measured by its own ComputeLength.
            double curveLength = 0.0;
            ICurve[] segments = this.Decompose();
            foreach (Curve crv in segments)
                curveLength += crv.ComputeLength();
            return curveLength;
        }

        /// <summary>
        /// Creates a string with useful debug information (e.g. for shift-click).
        /// </summary>
        public override string Dump()
        {
            // Starts from the base entity dump and appends validity, closure, rationality and
            // regen mode labels, then a line for each geometric property.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(base.Dump());
            sb.Append(IsValid() ? langStrings.IsValid : langStrings.IsInvalid);
            sb.Append(IsClosed ? langStrings.IsClosed : langStrings.IsOpen);
            sb.Append(IsRational ? langStrings.IsRational : langStrings.IsNonRational);
            sb.Append(langStrings.RegenMode);
            sb.Append(System.Environment.NewLine);
            // Planarity in the dump is always tested with this fixed tolerance, independent of any
            // tolerance used elsewhere.
            const double tolerance = 1.0e-9;
            Plane plane;
            bool isPlanar = this.IsPlanar(tolerance, out plane);
            sb.AppendLine(langStrings.Tolerance + tolerance.ToString(CultureInfoForNumbers.InternalNumbersFormat) + langStrings.FeatureIsplanar + (isPlanar ? langStrings.True : langStrings.False));
            sb.AppendLine(langStrings.StartPoint + this.StartPoint);
            sb.AppendLine(langStrings.EndPoint + this.EndPoint);
            sb.AppendLine(langStrings.Degree + this.degree);
            sb.AppendLine(langStrings.ControlPoints + this.ControlPointNum);
            sb.AppendLine(langStrings.Domain + this.Domain.Low.ToString("0.0###") + langStrings.DomainTo + this.Domain.High.ToString("0.0###"));
            return sb.ToString();
        }

        internal override void CollectRenderData(IList<WireData> wireArray, BlockKeyedCollection blocks, ref int colorIndex)
        {
            // Render returns a single WireData, so only element zero is used.
            WireData data = Render()[0];

            // The color buffer is built before the flat buffer; both receive colorIndex by
            // reference, so their order affects the indices each one uses.
            data.CreateFlatColorBuffer(ref colorIndex, LayerName);
            data.CreateFlatBuffer(ref colorIndex);
            
            data.AddTo(wireArray);
        }

        #region Such to remove / change
        internal override WireData[] Render()
        {
            Plane plane;
            // The tessellator receives the raw degree, knots and weighted control points together
            // with planarity tested at 1e-6, closure, and IsRational converted to 0 or 1.
            WireData wd = new TessellateForRender(
                    degree, 
                    knots, 
                    Pw, 
                    0, 
                    IsPlanar(1e-6, out plane), 
                    this.IsClosed, 
                    Convert.ToInt32(IsRational),
                    false,
                    ColorMethod,
                    LayerName,
                    Color,
                    false);
            
            return new WireData[] { wd };
        }

        internal override void WriteObj(ref int vertexIndex, TextWriter objStream, ref int normalIndex, ref int textureIndex, ref int lineIndex, TextWriter mtlStream, LayerKeyedCollection layers, string mtlName, MaterialKeyedCollection materials, double chordalErr, double angularTol, BlockKeyedCollection blocks)
        {
            // OBJ export writes this curve as line elements rather than faces.
            WriteObjAsLines(ref vertexIndex, objStream, ref normalIndex, ref textureIndex, ref lineIndex, mtlStream, layers, mtlName, materials, chordalErr, angularTol, blocks);
        }
        #endregion

        #region Offset
        /// <summary>Computes the offset curve.</summary>
		/// <param name="amount">Can be positive or negative.</param>
		/// <param name="planeNormal">Normal of the plane containing the curve.</param>
		/// <returns>The offset curve.</returns>
        public ICurve Offset(double amount, Vector3D planeNormal)
        {
            // The bounding box is computed on demand from the four points EstimateBoundingBox
            // samples when it has not been set yet.
            if (boundingBoxMin == null) 
                Utility.ComputeBoundingBox(EstimateBoundingBox(null, null), out boundingBoxMin, out boundingBoxMax);
            // The offset tolerance scales with the curve's size: a box diagonal of 100 gives a
            // tolerance of 0.01.
            double tolerance = BoxSize.Diagonal * 0.0001;
            return Offset(amount, planeNormal, tolerance, false);
        }

		/// <summary>Computes the offset curve and specifies tolerance and joint type.</summary>
		/// <param name="amount">Can be positive or negative.</param>
		/// <param name="planeNormal">Normal of the plane containing the curve.</param>
		/// <param name="tolerance">Approximation tolerance.</param>
		/// <param name="sharp">If true a joint-type sharp is selected.</param>
		/// <returns>The offset curve.</returns>
		public ICurve Offset(double amount, Vector3D planeNormal, double tolerance, bool sharp)
        {
            Curve resCurve1;
            // The offset is built by CreateNURBSCircleOffset with the given amount, plane normal
            // and tolerance; the sharp argument is not passed on.
            this.CreateNURBSCircleOffset(amount, planeNormal, tolerance, out resCurve1);
            return resCurve1;
        }

		/// <summary>Offsets a curve to create a region.</summary>
		/// <param name="amount">Can be positive or negative.</param>
		/// <param name="tolerance">Approximation tolerance.</param>
		/// <param name="sharp">If true a joint-type sharp is selected.</param>
		/// <returns>The region containing the offset curve.</returns>
		public Region OffsetToRegion(double amount, double tolerance, bool sharp)
        {
            // This method WILL work only if the curve entity is PLANAR!
            Plane plane;
            // A non-planar curve yields null rather than an exception, so callers must check the
            // result.
            if (!this.IsPlanar(1e-09, out plane))
            {
                return null;
            }

            // Check for how the boundary curves need to be inverted

            ICurve outerCurve = this.Offset(amount, plane.AxisZ, tolerance, sharp);
            // The inner boundary is a clone of this curve, so reversing it does not change this
            // instance.
            ICurve innerCurve = (ICurve)this.Clone();
            // Exactly one of the two boundaries is reversed, chosen by the sign of the amount, so
            // the two run in opposite directions around the region.
            if (amount > 0)
            {
                innerCurve.Reverse();
            }
            else
            {
                outerCurve.Reverse();
            }

            // An open curve and its offset do not enclose anything, so two connecting lines close
            // them into a single loop.
            if (!this.IsClosed)
            {
                // line1 runs from the end of the outer curve to the start of the inner one and
                // line2 from the inner end back to the outer start, giving the order line1, inner,
                // line2, outer.
                Line line1 = new Line(outerCurve.EndPoint, innerCurve.StartPoint);
                Line line2 = new Line(innerCurve.EndPoint, outerCurve.StartPoint);
                return new Region(new CompositeCurve(new ICurve[] { line1, innerCurve, line2, outerCurve }, false), plane, false);
            }
            else
            {
                // The outline includes an outer curve and a concentric inner curve
                return new Region(new List<ICurve>() { innerCurve,outerCurve }, plane);                
            }
        }
        #endregion

        #region GetPointsByLength
        /// <summary>
        /// Evaluates points along the curve spaced by the given length.
        /// </summary>
        /// <param name="length">Length between consecutive points.</param>
        /// <returns>The evaluated points.</returns>
        public Point3D[] GetPointsByLength(double length)
        {      
            // Lengths below 1e-12 return an empty array, which also prevents dividing by zero or
            // by a negative length in the helper.
            if (length < 1e-12)
            {
                return new Point3D[0];
            }

            return GetPointsByLength(this, length);
        }

        internal static Point3D[] GetPointsByLength(ICurve curve, double length)
        {
            // The count of segments comes from the ratio of total arc length to requested spacing;
            // the actual spacing is then stretched so the segments divide the curve evenly.
            double curveLength = curve.Length();
            double ratio = curveLength / length;
            double param;

            // Both roundings are kept so an almost-whole ratio is not pushed up by floating-point
            // noise.
            int roundedUp = (int)Math.Ceiling(ratio);
            int roundedDown = (int)Math.Truncate(ratio);
            // Length 10 with spacing 3 gives ratio 3.33, fraction 0.33 is above 3e-6, so 4
            // segments of 2.5; spacing 2.5 gives ratio 4 exactly, fraction 0, so 4 segments. The
            // threshold grows with the spacing.
            int numSegments = ratio - roundedDown < length * 1e-06 ? roundedDown : roundedUp;

            // For a closed curve, fewer than three segments would give too few distinct points, so
            // it is split at one third and two thirds of its length instead.
            if (curve.IsClosed && numSegments < 3)
            {
                // A closed curve needs at least three segments
                double third = curveLength / 3.0;
                curve.GetParamFromLength(third, out param);
                Point3D firstInner = curve.PointAt(param);
                curve.GetParamFromLength(third * 2.0, out param);
                Point3D secondInner = curve.PointAt(param);
                return new Point3D[] { curve.StartPoint, firstInner, secondInner, curve.EndPoint };
            }

            // Zero or one segment means the spacing is at least the whole length.
            if (numSegments < 2)
            {
                // Only start and end point are required
                return new Point3D[] { curve.StartPoint, curve.EndPoint };
            }

            // numSegments segments need numSegments + 1 points, including both ends.
            Point3D[] pnts = new Point3D[numSegments + 1];
            double segLen = curveLength / numSegments;

            // For NURBS input each point is built from Evaluate with one derivative, stored as a
            // PointTangent; other curve types yield plain points.
            Curve nurbs = curve as Curve;
            if (nurbs != null)
            {
                Vector3D[] derivs = nurbs.Evaluate(curve.Domain.Low, 1);
                pnts[0] = new PointTangent(derivs[0].X, derivs[0].Y, derivs[0].Z, derivs[1].X, derivs[1].Y, derivs[1].Z);
            }
            else
            {
                pnts[0] = curve.PointAt(curve.Domain.Low);
            }

            // Index 0 is filled above at Domain.Low; each later point is found by converting the
            // arc length i * segLen to a parameter.
            for (int i = 1; i < numSegments + 1; i++)
            {
                // At i = numSegments the length equals the full curve length, so the last point is
                // the curve end.
                curve.GetParamFromLength(i * segLen, out param);
                if (nurbs != null)
                {
                    Vector3D[] derivs = nurbs.Evaluate(param, 1);
                    pnts[i] = new PointTangent(derivs[0].X, derivs[0].Y, derivs[0].Z, derivs[1].X, derivs[1].Y, derivs[1].Z);
                }
                else
                {
                    pnts[i] = curve.PointAt(param);
                }
            }

            return pnts;
        }
        

        /// <summary>
        /// Evaluates points based on length per segment
        /// </summary>
        /// <param name="length">Length between consecutive points.</param>
        /// <returns>The evaluated points.</returns>
        public Point3D[] GetPointsByLengthPerSegment(double length)
        {
            return GetPointsByLength(length);            
        }
        #endregion

        #region IsLinear, IsPlanar, IsInPlane
		/// <summary>
		/// Checks if the curve is a line.
		/// </summary>
		/// <param name="tolerance">Linearity tolerance.</param>
		/// <param name="line">If method return value is true, represents the line segment approximating the curve.</param>
		/// <returns>True if path is linear, false otherwise.</returns>
		public bool IsLinear(double tolerance, out Segment3D line)
        {
            // With two control points the result is the segment between them and no tolerance test
            // is made.
            if (this.Pw.Length == 2)
            {
                // If there are only 2 Control Points it is certainly a Line
                line = new Segment3D(this.Pw[0], this.Pw[1]);
                return true;
            }
            int noPts = this.Pw.Length;
            line = null;

            // A closed curve is never reported as linear.
            if (IsClosed || noPts < 2)
            {
                return false;
            }

            // A zero or negative tolerance is replaced by 1e-12 so the distance test can still
            // pass for exactly collinear points.
            if (tolerance <= 0.0)
            {
                tolerance = 1e-12;
            }

            // Finds the longest segment of the control polygon, compared by squared length; it
            // becomes the reference line every control point is tested against.
            double maxLength = double.MinValue;
            Segment3D mainSegment = null;
            int i;
            for (i = 0; i < this.ControlPointNum - 1; i++)
            {
                Segment3D s = new Segment3D(this.Pw[i].Euclid, this.Pw[i + 1].Euclid);
                double len = s.LengthSquared;
                if (len > maxLength)
                {
                    mainSegment = s;
                    maxLength = len;
                }
            }

            bool isLinear = false;
            if (mainSegment != null)
            {
                // If the longest control segment has no length, all control points coincide and
                // the curve is not a line.
                if (mainSegment.IsPoint) return false;

                isLinear = true;
                // Each control point is projected onto the reference segment and its distance from
                // the projection is compared with the tolerance.
                foreach (Point4D thePoint in this.Pw)
                {
                    Point3D p = thePoint.Euclid;
                    double closestParam = mainSegment.Project(p);
                    Point3D pointOnMainSegment = mainSegment.PointAt(closestParam);
                    // The value compared with tolerance comes from DistanceTo, so the test is in
                    // plain distance units.
                    double distSquared = p.DistanceTo(pointOnMainSegment);
                    if (distSquared > tolerance)
                    {
                        isLinear = false;
                        break;
                    }
                }
            }

            if (isLinear)
            {
                // The returned segment joins the evaluated curve ends, which can differ from the
                // ends of the reference segment.
                line = new Segment3D(this.StartPoint, this.EndPoint);
            }

            return isLinear;
        }

        /// <summary>
        /// Checks if the curve is planar.
        /// </summary>
        /// <param name="tol">Planarity tolerance.</param>
        /// <param name="plane">If method return value is true, represents the plane containing the curve.</param>
        /// <returns>True if curve is planar, false otherwise.</returns>
        public bool IsPlanar(double tol, out Plane plane)
        {
            Vector2D normalDir;
            Vector3D normal;
            Plane tempPlane;
            Point3D point1Plane;
            Segment3D lineTest;
            int i, j, step;
            bool isPlanar = false;

            plane = null;
            Interval dom = this.Domain;
            // The start point and start tangent are taken once; the point anchors the candidate
            // plane and the tangent later sets its X axis.
            this.EvaluateTangent(dom.Low, out point1Plane, out normal);

            // A linear curve defines no unique plane, so a plane is asked of a Line through the
            // ends, first at tol and then at zero tolerance if that fails; the result is planar
            // either way.
            if (IsLinear(tol, out lineTest))
            {
                Line l = new Line(point1Plane, EndPoint);
                // The retry with 0.0 runs only when the first InPlane call reports failure.
                if (!l.InPlane(out plane, tol)) l.InPlane(out plane, 0.0);
                isPlanar = true;
            }
            else if (this.ControlPointNum >= 3)
            {
                // Both candidates start at the start point, so if no pair encloses positive area
                // the plane construction below fails and false is returned.
                Point3D Pmax1 = point1Plane;
                Point3D Pmax2 = point1Plane;
                double maximumArea = 0.0;

                // Sampling keeps the pair search near quadratic in at most about 64 points: 200
                // control points give step 3, while 63 or fewer test every point.
                step = this.ControlPointNum / 64;
                if (step < 1) step = 1;

                // Evaluation of farthest point
                for (i = 1; i < this.ControlPointNum; i += step)
                {
                    Point3D fisrtPoint = this.Pw[i].Euclid;
                    for (j = i + step; j < this.ControlPointNum; j += step)
                    {
                        // Evaluate twice the area of the triangle defined by the start point plus the two testing points.
                        Point3D secondPoint = this.Pw[j].Euclid;
                        double areaSquared =
                            Vector3D.Cross(Vector3D.Subtract(fisrtPoint, point1Plane), Vector3D.Subtract(secondPoint, point1Plane)).Length;

                        // select maximum area
                        if (areaSquared > maximumArea)
                        {
                            maximumArea = areaSquared;
                            Pmax1 = fisrtPoint;
                            Pmax2 = secondPoint;
                        }
                    }
                }

                // Create temporary plane
                tempPlane = new Plane();
                // The plane through the start point and the pair spanning the largest triangle is
                // the best-conditioned plane among the sampled points.
                if (tempPlane.CreateFromPoints(point1Plane, Pmax1, Pmax2) == false)
                {
                    // if it was impossible to Create a Plane with the maximum distance found, return false
                    return false;
                }

                // The start tangent is projected into the candidate plane's axes to rotate the
                // plane so its X axis follows the curve's initial direction.
                normalDir = new Vector2D(Vector3D.Dot(normal, tempPlane.AxisX), Vector3D.Dot(normal, tempPlane.AxisY));
                if (normalDir.Normalize())
                {
                    // Components within the small threshold are snapped to zero so an axis-aligned
                    // tangent yields exactly aligned plane axes.
                    if (Math.Abs(normalDir.Y) <= 1.490116119385e-08)
                    {
                        // aligned with the X axis
                        normalDir.X = normalDir.X >= 0.0 ? 1.0 : -1.0;
                        normalDir.Y = 0.0;
                    }
                    else if (Math.Abs(normalDir.X) <= 1.490116119385e-08)
                    {
                        // aligned with the Y axis
                        normalDir.Y = normalDir.Y >= 0.0 ? 1.0 : -1.0;
                        normalDir.X = 0.0;
                    }

                    // The new X axis is the projected tangent direction and the new Y axis is it
                    // turned a quarter in-plane; their cross product equals the old normal, so the
                    // plane's side is unchanged.
                    Vector3D v1 = tempPlane.AxisX;
                    Vector3D v2 = tempPlane.AxisY;
                    Vector3D axisXTmp = normalDir.X * v1 + normalDir.Y * v2;
                    Vector3D axisYTmp = normalDir.X * v2 - normalDir.Y * v1;

                    tempPlane = new Plane(tempPlane.Origin, axisXTmp, axisYTmp);
                }


                // .IsInPlane() will also tell us if the other points are in the plane...
                isPlanar = this.IsInPlane(tempPlane, tol);

                // An open curve keeps the plane as built; a closed one also has its normal
                // oriented by winding.
                if (isPlanar)
                {
                    if (this.IsClosed == false)
                    {
                        plane = tempPlane;
                    }
                    else
                    {
                        // Get the 2D points laying on plane to test
                        int cvCount = this.Pw.Length;
                        // The control polygon is projected into plane coordinates to test its
                        // winding direction.
                        Point2D[] cvsPlane = new Point2D[cvCount];
                        for (i = 0; i < cvCount; i++)
                        {
                            cvsPlane[i] = tempPlane.Project(this.Pw[i].Euclid);
                        }
                        // After flipping when clockwise, the control polygon of a closed curve
                        // runs counterclockwise when seen against the normal.
                        if (Utility.IsOrientedClockwise(cvsPlane))
                        {
                            // Turns normal
                            tempPlane.Flip();
                        }
                        plane = tempPlane;
                    }
                }
            }

            return isPlanar;
        }

        /// <summary>
        /// Checks if the curve is located in a <see cref="Plane"/>.
        /// </summary>
        /// <param name="plane">Plane to verify.</param>
        /// <param name="tol">Planarity tolerance.</param>
        /// <returns>True if curve is located in the specified plane, false otherwise.</returns>
        public bool IsInPlane(Plane plane, double tol)
        {
            // An invalid curve is never reported as planar; the loop condition stops at once when
            // isPlanar is false.
            bool isPlanar = this.IsValid();
            // Only control points are tested: every curve point is a weighted average of them, so
            // if all lie in the plane the curve does too.
            for (int i = 0; isPlanar && i < this.ControlPointNum; i++)
            {
                Point3D p = Pw[i].Euclid;
                double distance = plane.DistanceTo(p);
                // The absolute value makes the test independent of which side of the plane a point
                // lies on.
                if (Math.Abs(distance) > tol)
                {
                    isPlanar = false;
                    break;
                }
            }
            return isPlanar;
        }
        #endregion

        #region Private methods, attributes and classes

        internal int GetSpanNumber()
        {
            // The span count depends on knots, degree and control point count together.
            return KnotVectorExtender.SpanCount(knots, degree, this.ControlPointNum);
        }

        /// <summary>
        /// Implemented explicitly, so it is reachable only through an ICurve reference.
        /// </summary>
        bool ICurve.IsPoint
        {
            get 
            {
                // Any two consecutive distinct control points make the curve not a point; with
                // zero or one control point the loop never runs and true is returned.
                for (int i = 0; i < this.ControlPointNum - 1; i++)
                {
                    Point3D pnt0 = this.Pw[i].Euclid;
                    Point3D pnt1 = this.Pw[i + 1].Euclid;
                    if (pnt0 != pnt1)
                        return false;
                }
                return true;
            }
        }

        internal int GetMult(int index)
        {
            // Returns the multiplicity of the knot at the given index in this curve's knot vector.
            return KnotVectorExtender.Multiplicity(knots, index);
        }

        public override Size3D ControlBoundingBox()
        {
            Point3D min, max;
            // Only the first ControlPointNum entries of Pw are included.
            UtilityEx.ComputeBoundingBox(Pw, this.ControlPointNum, out min, out max);
            return new Size3D(min, max);
        }
        public override void ControlBoundingBox(out Point3D min, out Point3D max)
        {
            UtilityEx.ComputeBoundingBox(Pw, this.ControlPointNum, out min, out max);            
        }

        /// <summary>
        /// Estimated length of a curve by summing the distance between all control points (point to point) of the curve.
        /// </summary>
        public double ControlLength()
        {
            double len = 0;
            // With no control points this array size would be negative, so at least one control
            // point is needed.
            double[] dist = new double[this.ControlPointNum - 1];
            for (int i = 0; i < this.ControlPointNum - 1; i++)
            {
                dist[i] = Point3D.Distance(Pw[i].Euclid, Pw[i + 1].Euclid);
                len += dist[i];
            }
            return len;
        }


        /// <summary>Estimated length of a curve but returns length squared.</summary>
        public double ControlLengthSquared()
        {
            double len = 0;
            // Sums squared segment lengths rather than squaring the total: segments of 3 and 4
            // give 9 + 16 = 25, not 49.
            double[] dist = new double[this.ControlPointNum - 1];
            for (int i = 0; i < this.ControlPointNum - 1; i++)
            {
                dist[i] = Point3D.DistanceSquared(Pw[i].Euclid, Pw[i + 1].Euclid);
                len += dist[i];
            }
            return len;
        }

        #endregion

        #region Serialization
        /// <summary>Converts to surrogate dedicated to serialization.</summary>
        /// <returns>The converted surrogate.</returns>
        public override EntitySurrogate ConvertToSurrogate()
        {
            // Serialization goes through a dedicated surrogate object built from this curve.
            return new CurveSurrogate(this);
        }

        
        /// <summary>Gets the object data for serialization.</summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="ctxt">Serialization context.</param>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            // Base entity data is written first, then the NURBS fields under fixed keys; the key
            // names must stay unchanged for stored data to read back.
            base.GetObjectData(info, ctxt);
            
            // NurbsBase
            info.AddValue("knots", this.knots);
            info.AddValue("degree", this.degree);

            // Curve
            info.AddValue("Pw", this.Pw);
        }

        #endregion

        #region BoundingBox
        /// <summary>
        /// Four evaluated points give only a rough box: over a domain 0 to 3 the curve is evaluated
        /// at 0, 1, 2 and 3, and bulges between samples are not covered.
        /// </summary>
        public override Point3D[] EstimateBoundingBox(BlockKeyedCollection blocks, LayerKeyedCollection layers)
        {
            // adding 4 points - extremes and the ones at 1/3 and 2/3 of the domain
            return new Point3D[]
            {
                this.StartPoint,
                Evaluate(this.Domain.Low + this.Domain.Length / 3.0), 
                Evaluate(this.Domain.Low + (2.0 * this.Domain.Length) / 3.0),
                this.EndPoint,
            };
        }
        #endregion

        #region ClipModifier

        /// <summary>
        /// Creates a TrimCurve. Curve shape must be identical to TrimCurve but supports rendering.
        /// </summary>
        public TrimCurve GetTrimCurve()
        {
            // Knots, control points and the other fields are assigned, not copied, so the trim
            // curve shares the same arrays as this curve.
            TrimCurve trimCurve = new TrimCurve();
            trimCurve.knots = this.knots;
            trimCurve.degree = this.degree;
            trimCurve.Pw = this.Pw;
            trimCurve.npi = this.npi;
            trimCurve.knotType = this.knotType;
            trimCurve.npj = this.npj;
            trimCurve.EdgeIndex = this.EdgeIndex;
            trimCurve.FromBooleanIntersection = this.FromBooleanIntersection;
            // Building a trim curve clears this curve's own geometricalAttributesDirty flag.
            this.geometricalAttributesDirty = false;
            
            // Without display points the trim curve is returned with no cvs.
            if (this.cvs == null)
                return trimCurve;

            // The cvs array itself is new; each entry goes through Clone instead of sharing this
            // curve's array.
            int cvLength = this.cvs.Length;
            trimCurve.cvs = new Point3D[cvLength];
            for (int i = 0; i < cvLength; i++)
                trimCurve.cvs[i] = (Point3D)((Point2D)this.cvs[i]).Clone();

            return trimCurve;
        }

        internal TrimCurve ToTrimCurve(ICurve edge)
        {
            // The edge index from the edge overrides the one copied from this curve only when the
            // edge exists and its index is not -1.
            TrimCurve tc = this.GetTrimCurve();
            tc.Edge = edge;
            if (edge != null && edge.EdgeIndex != -1) tc.EdgeIndex = edge.EdgeIndex;
            tc.EntityData = EntityData;
            return tc;
        }

        internal TrimCurve ToTrimCurve(ICurve edge, int index)
        {
            // Unlike the one-argument overload, the edge's index is never used here; the given
            // index is stored in Index instead.
            TrimCurve tc = this.GetTrimCurve();
            tc.Edge = edge;
            tc.Index = index;
            tc.EntityData = EntityData;
            return tc;
        }

        internal NurbsCurveData ConvertNurbsCurveDataToNurbsCurve()
        {
            // The data object receives the same array references as this curve, not copies.
            NurbsCurveData nurbsCurveData = new NurbsCurveData();
            nurbsCurveData.degree = this.degree;
            nurbsCurveData.knots = this.knots;
            nurbsCurveData.Pw = this.Pw;
            nurbsCurveData.npi = this.npi;
            nurbsCurveData.knotType = this.knotType;
            nurbsCurveData.npj = this.npj;
            return nurbsCurveData;
        }
        #endregion

        #region Mesh
        public Mesh ExtrudeAsMesh(Vector3D amount, double tolerance, Mesh.natureType meshNature)
        {
            // All extrude, revolve and sweep mesh overloads forward to the shared generic
            // builders; non-generic ones fix the mesh type to Mesh.
            return this.ExtrudeCurveAsMesh<Mesh>(amount, tolerance, meshNature);
        }

        public Mesh ExtrudeAsMesh(double dx, double dy, double dz, double tolerance, Mesh.natureType meshNature)
        {
            return this.ExtrudeCurveAsMesh<Mesh>(new Vector3D(dx, dy, dz), tolerance, meshNature);
        }

        public T ExtrudeAsMesh<T>(Vector3D amount, double tolerance, Mesh.natureType meshNature) where T : Mesh, new()
        {
            return this.ExtrudeCurveAsMesh<T>(amount, tolerance, meshNature);
        }

        public T ExtrudeAsMesh<T>(double dx, double dy, double dz, double tolerance, Mesh.natureType meshNature) where T : Mesh, new()
        {
            return this.ExtrudeCurveAsMesh<T>(new Vector3D(dx, dy, dz), tolerance, meshNature);
        }

        public Mesh RevolveAsMesh(double startAngle, double deltaAngle, Point3D axisStart, Point3D axisEnd, int slices, double tolerance, Mesh.natureType meshNature)
        {
            // The axis direction is axisEnd minus axisStart, and axisStart serves as the centre of
            // rotation.
            return this.RevolveCurveAsMesh<Mesh>(startAngle, deltaAngle, Vector3D.Subtract(axisEnd, axisStart), axisStart, slices, tolerance, meshNature);
        }

        public Mesh RevolveAsMesh(double startAngle, double deltaAngle, Vector3D axis, Point3D center, int slices, double tolerance, Mesh.natureType meshNature)
        {
            return this.RevolveCurveAsMesh<Mesh>(startAngle, deltaAngle, axis, center, slices, tolerance, meshNature);
        }

        public T RevolveAsMesh<T>(double startAngle, double deltaAngle, Point3D axisStart, Point3D axisEnd, int slices, double tolerance, Mesh.natureType meshNature) where T : Mesh, new()
        {
            return this.RevolveCurveAsMesh<T>(startAngle, deltaAngle, Vector3D.Subtract(axisEnd, axisStart), axisStart, slices, tolerance, meshNature);
        }

        public T RevolveAsMesh<T>(double startAngle, double deltaAngle, Vector3D axis, Point3D center, int slices, double tolerance, Mesh.natureType meshNature) where T : Mesh, new()
        {
            return this.RevolveCurveAsMesh<T>(startAngle, deltaAngle, axis, center, slices, tolerance, meshNature);
        }

        public Mesh SweepAsMesh(ICurve rail, double tol, sweepMethodType methodType = sweepMethodType.RotationMinimizingFrames, Mesh.natureType meshNature = Mesh.natureType.Smooth)
        {
            // The single-mesh overloads ask for merged output and return the first mesh, or null
            // when the builder returns null.
            Mesh[] meshes = this.SweepCurveAsMesh<Mesh>(rail, tol, methodType, meshNature, true);
            return meshes != null ? meshes[0] : null;
        }

        public T SweepAsMesh<T>(ICurve rail, double tol, sweepMethodType methodType = sweepMethodType.RotationMinimizingFrames, Mesh.natureType meshNature = Mesh.natureType.Smooth) where T : Mesh, new()
        {
            T[] meshes = this.SweepCurveAsMesh<T>(rail, tol, methodType, meshNature, true);
            if (meshes == null)
                return default(T);
            return meshes[0];
        }

        public Mesh[] SweepAsMesh(ICurve rail, double tol, bool merge, sweepMethodType methodType = sweepMethodType.RotationMinimizingFrames, Mesh.natureType meshNature = Mesh.natureType.Smooth)
        {
            return this.SweepCurveAsMesh<Mesh>(rail, tol, methodType, meshNature, merge);
        }

        public T[] SweepAsMesh<T>(ICurve rail, double tol, bool merge, sweepMethodType methodType = sweepMethodType.RotationMinimizingFrames, Mesh.natureType meshNature = Mesh.natureType.Smooth) where T : Mesh, new()
        {
            return this.SweepCurveAsMesh<T>(rail, tol, methodType, meshNature, merge);
        }
        #endregion

        #region Surface
        public Surface[] ExtrudeAsSurface(Line line)
        {
            // Only the line's direction is used; its position does not matter for the extrusion.
            return ExtrudeAsSurface(line.Direction);
        }

        public Surface[] ExtrudeAsSurface(double dx, double dy, double dz)
        {
            return ExtrudeAsSurface(new Vector3D(dx, dy, dz));
        }

        public Surface[] ExtrudeAsSurface(Vector3D amount)
        {
            Surface[] surfaces = ExtrudeNurbs(amount);
            return surfaces;
        }

        public Surface[] ExtrudeAsSurface(Vector3D amount, double draftAngleInRadians, double tolerance)
        {
            // Draft angles whose magnitude exceeds this limit are rejected with an exception.
            if (Math.Abs(draftAngleInRadians) > 1.5707963257948965)
                throw new EyeshotException(langStrings.DraftAngleOutOfRange);

            // A draft angle equal to zero within the threshold given falls back to the plain NURBS
            // extrusion.
            if (Utility.AreEqual(0.0, draftAngleInRadians, 6.283185307179586))
            {
                Surface[] surfaces = ExtrudeNurbs(amount);
                return surfaces;
            }

            // The direction is normalized on a clone so the caller's amount vector keeps its
            // length for the translation below.
            Vector3D direction = (Vector3D)amount.Clone();
            direction.Normalize();
            // The in-plane offset is derived from the extrusion vector and the draft angle, so the
            // top outline is moved sideways before it is lifted.
            double offsetDistance = Entity.GetOffsetDistance(direction, amount, draftAngleInRadians);
            Curve baseCurve;
            // OffsetWithDraft returns the top curve and hands back the matching base curve through
            // the out parameter.
            Curve topCurve = OffsetWithDraft(offsetDistance, direction, tolerance, true, out baseCurve);
            // The top curve is translated by the full extrusion vector; the ruled surface then
            // spans base and top.
            topCurve.Translate(amount);
            return new Surface[] { Surface.Ruled(baseCurve, topCurve) };
        }

        public Surface[] RevolveAsSurface(double startAngle, double deltaAngle, Vector3D axis, Point3D center)
        {
            return RevolveNurbs(startAngle, deltaAngle, axis, center);
        }

        public Surface[] RevolveAsSurface(double startAngle, double deltaAngle, Point3D axisStart, Point3D axisEnd)
        {
            return RevolveAsSurface(startAngle, deltaAngle, Vector3D.Subtract(axisEnd, axisStart), axisStart);
        }

        public Surface[] RevolveAsSurface(double startAngle, double deltaAngle, Line axis)
        {
            return RevolveAsSurface(startAngle, deltaAngle, axis.Direction, axis.StartPoint);
        }
        #endregion

        #region Brep
        public Brep ExtrudeAsBrep(Line line, double tolerance = 0.001)
        {
            return Brep.CreateExtrusion(this, null, line.Direction, false, false, tolerance);
        }

        public Brep ExtrudeAsBrep(double dx, double dy, double dz, double tolerance = 0.001)
        {
            return Brep.CreateExtrusion(this, null, new Vector3D(dx, dy, dz), false, false, tolerance);
        }

        /// <summary>
        /// Drafted extrusion builds a one-face Brep on a ruled surface between a base curve and an
        /// offset, translated top curve.
        /// </summary>
        public Brep ExtrudeAsBrep(Vector3D amount, double draftAngleInRadians = 0.0, double tolerance = 0.001)
        {
            if (Math.Abs(draftAngleInRadians) > 1.5707963257948965)
                throw new EyeshotException(langStrings.DraftAngleOutOfRange);

            if (Utility.AreEqual(0.0, draftAngleInRadians, 6.283185307179586))
                return Brep.CreateExtrusion(this, null, amount, false, false, tolerance);

            Vector3D direction = (Vector3D)amount.Clone();
            direction.Normalize();

            // the profile must be smooth
            if (GetNurbsForm().SplitAtDiscontinuities(false).Length > 1)
                throw new EyeshotException(langStrings.CurveNotSmooth);

            // A closed profile must also meet itself smoothly, so its start and end tangents must
            // coincide.
            if (IsClosed)
            {
                Vector3D[] tangents = new Vector3D[2];
                tangents[0] = (Vector3D)StartTangent.Clone();
                tangents[1] = (Vector3D)EndTangent.Clone();
                if (!Vector3D.AreCoincident(tangents[0], tangents[1]))
                    throw new EyeshotException(langStrings.CurveNotSmooth);
            }

            // Same drafted-offset construction as the surface overload: the offset distance
            // follows the direction, amount and angle, and the top curve is lifted by amount.
            double offsetDistance = Entity.GetOffsetDistance(direction, amount, draftAngleInRadians);
            Curve baseCurve;
            Curve topCurve = OffsetWithDraft(offsetDistance, direction, tolerance, true, out baseCurve);
            topCurve.Translate(amount);

            Brep.Vertex[] vertices;
            Brep.Edge[] edges;
            // A closed profile needs only a base and top vertex at the seam plus one side edge; an
            // open one needs four corners and two side edges.
            if (IsClosed)
            {
                vertices = new Brep.Vertex[2];
                edges = new Brep.Edge[3];
            }
            else
            {
                vertices = new Brep.Vertex[4];
                edges = new Brep.Edge[4];
            }

            // Indices 0 and 1 are the base and top start points; for open profiles 2 and 3 are the
            // matching end points.
            vertices[0] = new Brep.Vertex(baseCurve.StartPoint.X, baseCurve.StartPoint.Y, baseCurve.StartPoint.Z);
            vertices[1] = new Brep.Vertex(topCurve.StartPoint.X, topCurve.StartPoint.Y, topCurve.StartPoint.Z);
            if (!IsClosed)
            {
                vertices[2] = new Brep.Vertex(baseCurve.EndPoint.X, baseCurve.EndPoint.Y, baseCurve.EndPoint.Z);
                vertices[3] = new Brep.Vertex(topCurve.EndPoint.X, topCurve.EndPoint.Y, topCurve.EndPoint.Z);
            }

            // endOffset picks the end vertex of base and top edges: 0 and 1 again when closed, 2
            // and 3 when open.
            int endOffset = IsClosed ? 0 : 2;

            // Edge 0 is the base curve and edge 1 the top curve; each is cloned so the Brep does
            // not share them with the locals.
            edges[0] = new Brep.Edge((ICurve)baseCurve.Clone(), 0, endOffset);
            edges[1] = new Brep.Edge((ICurve)topCurve.Clone(), 1, 1 + endOffset);
            // Edge 2 joins base start to top start; edge 3, open profiles only, joins base end to
            // top end.
            edges[2] = new Brep.Edge(new Line((Point3D)vertices[0].Clone(), (Point3D)vertices[1].Clone()), 0, 1);
            if (!IsClosed)
                edges[3] = new Brep.Edge(new Line((Point3D)vertices[2].Clone(), (Point3D)vertices[3].Clone()), 2, 3);

            // The loop runs along the base forward, up the far side, back along the top and down
            // the near side, which is why top and edge 2 are reversed.
            Brep.OrientedEdge[] loopEdges = new Brep.OrientedEdge[4];
            loopEdges[0] = new Brep.OrientedEdge(0, true);
            // For a closed profile the far side is the seam edge 2, so the loop traverses that
            // edge once in each direction.
            loopEdges[1] = new Brep.OrientedEdge(IsClosed ? 2 : 3, true);
            loopEdges[2] = new Brep.OrientedEdge(1, false);
            loopEdges[3] = new Brep.OrientedEdge(2, false);

            // The face geometry is the ruled surface between base and top, converted to a
            // NurbsSurf with its degrees, knot vectors and control points.
            Surface ruled = Surface.Ruled(baseCurve, topCurve);
            NurbsSurf nurbsSurf = new NurbsSurf(ruled.DegreeU, ruled.KnotVectorU, ruled.DegreeV, ruled.KnotVectorV, ruled.ControlPoints, 0);

            Brep.Face[] faces = new Brep.Face[1];
            // The face is built with true as its third argument and no colour.
            faces[0] = new Brep.Face(nurbsSurf, new Brep.Loop(loopEdges), true, default(System.Drawing.Color?));

            // The Brep is built with a fixed tolerance of 0.001, independent of the tolerance
            // argument.
            return new Brep(vertices, edges, faces, null, false, 0.001);
        }
        #endregion
    }
}
