/*
 * Builds hatch line segments inside an XY-planar region, and solves two tangency problems for a
 * pair of coplanar circles: the lines tangent to both, and the circles of a given radius tangent
 * to both. The line solver puts up to four candidates into fixed slots of a four-element array,
 * and the public method keeps only those whose contact points lie on the inputs when they are
 * arcs. The circle solver runs twice, once with externalTangent true and once false. The two
 * results are merged, null slots are skipped, each candidate is filtered with IsValid, and each
 * can be trimmed with AddSecondArc. Both solvers order the inputs by radius and classify the pair
 * by comparing centre distance with the sum and difference of the radii. The tolerance is one
 * millionth of the larger of the bigger radius and that distance.
 */
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Milling;
using System;
using System.Collections.Generic;
using System.Linq;

namespace devDept.Geometry
{
    public partial class UtilityEx : Utility
    {
        /// <summary>
        /// Creates a Line entities array that generates hatch patterns inside a region.
        /// </summary>
        /// <param name="reg">Region where to generate hatching.</param>
        /// <param name="step">Distance (perpendicular) between lines that compose the hatching pattern.</param>
        /// <param name="angle">Angle between the generated lines and world X.</param>
        /// <returns>An Line entities array that can be used to generate hatch patterns inside a region.</returns>
        /// <exception cref="devDept.Eyeshot.EyeshotException">When the region isn't planar</exception>
        public static Line[][] BuildHatch(Region reg, double step, double angle)
        {
            // Only the direction of the plane normal is compared, so the region's height along Z
            // is not checked here.
            if (!Vector3D.AreParallel(reg.Plane.AxisZ, Plane.XY.AxisZ))
                throw new devDept.Eyeshot.EyeshotException("Region must be planar on X Y plane.");

            // The bounding box corners limit where lines are generated. Each element of the result
            // is a collection of Line segments, and the jagged array below keeps that grouping one
            // to one.
            var loops = Machining.CalculateHatchingPoints(reg, angle, step, reg.BoxMin, reg.BoxMax);

            // One inner array per group, in the same order as returned; an empty result gives an
            // empty outer array.
            Line[][] linesArr = new Line[loops.Count][];
            for (int i = 0; i < loops.Count; i++)
                linesArr[i] = loops[i].ToArray();

            return linesArr;
        }

        /// <summary>
        /// Builds the tangent lines to two circles.
        /// </summary>
        /// <param name="c1">A Circle.</param>
        /// <param name="c2">Second Circle.</param>
        /// <returns>A Line array that contain all tangent lines to the inputted circles.</returns>
        /// <exception cref="devDept.Eyeshot.EyeshotException">When the circles are not in the same plane.</exception>
        public static Line[] GetLinesTangentToTwoCircles(Circle c1, Circle c2)
        {
            // Coplanarity uses a fixed absolute tolerance of 0.1 whatever the circles' size,
            // unlike the relative tolerance used for the tangency tests that follow.
            if (!c1.IsInPlane(c2.Plane, 0.1))
                throw new devDept.Eyeshot.EyeshotException("Circles are not in the same plane.");

            List<Line> lines = new List<Line>();
            double tolerance;
            // An Arc is accepted wherever a Circle is. Tangents are first computed for the full
            // circles, then arcs reject lines whose contact points fall outside their span.
            bool isArc1 = c1 is Arc;
            bool isArc2 = c2 is Arc;

            // The solver's slot layout depends on the case. Count 4 uses slots 0 to 3. Count 3
            // uses slots 0 to 2, with slot 2 the line through the point where the circles touch.
            // Count 2 uses slots 0 and 1, and count 1 uses slot 3 only. The switch mirrors that
            // layout, so moving a slot there means changing these cases too.
            int tangentCount = ComputeTangentLines(c1, c2, out Line[] tangentArray, out double maxRadius);

            // Same relative tolerance the solver used; e.g. radii 3 and 1 with centres 10 apart
            // give max(3, 10) * 1e-6 = 1e-5.
            tolerance = maxRadius * 1e-6;

            switch (tangentCount)
            {
                case 0:
                    return new Line[] { };

                case 1:
                    // The single line for circles touching from inside is centred on the contact
                    // point, so only its midpoint is tested.
                    AddTangentLine(c1, c2, tangentArray[3], lines, false, isArc1, isArc2, tolerance);
                    break;

                case 2:
                    // Slots 0 and 1 always run from a contact point on c1 to one on c2, so start
                    // and end are tested separately.
                    AddTangentLine(c1, c2, tangentArray[0], lines, true, isArc1, isArc2, tolerance);
                    AddTangentLine(c1, c2, tangentArray[1], lines, true, isArc1, isArc2, tolerance);
                    break;

                case 3:
                    AddTangentLine(c1, c2, tangentArray[0], lines, true, isArc1, isArc2, tolerance);
                    AddTangentLine(c1, c2, tangentArray[1], lines, true, isArc1, isArc2, tolerance);
                    // Slot 2 is the common tangent where the circles touch from outside. Its
                    // endpoints lie off both circles and its midpoint is the shared contact point.
                    AddTangentLine(c1, c2, tangentArray[2], lines, false, isArc1, isArc2, tolerance);
                    break;

                case 4:
                    AddTangentLine(c1, c2, tangentArray[0], lines, true, isArc1, isArc2, tolerance);
                    AddTangentLine(c1, c2, tangentArray[1], lines, true, isArc1, isArc2, tolerance);
                    AddTangentLine(c1, c2, tangentArray[2], lines, true, isArc1, isArc2, tolerance);
                    AddTangentLine(c1, c2, tangentArray[3], lines, true, isArc1, isArc2, tolerance);
                    break;
            }

            return lines.ToArray();
        }

        private static void AddTangentLine(Circle c1, Circle c2, Line line, List<Line> lines, bool checkBoth, bool isArc1, bool isArc2, double tolerance)
        {
            // Full circles (isArc false) never reject a line. With checkBoth the start is tested
            // on c1 and the end on c2, which relies on the solver orienting every two-point line
            // from c1 to c2. Otherwise the midpoint is the only point on both circles and is
            // tested against each.
            if (checkBoth)
            {
                if (isArc1 && !line.StartPoint.IsOnCurve(c1, tolerance))
                    return;
                if (isArc2 && !line.EndPoint.IsOnCurve(c2, tolerance))
                    return;

                lines.Add(line);
            }
            else
            {
                if (isArc1 && !line.MidPoint.IsOnCurve(c1, tolerance))
                    return;
                if (isArc2 && !line.MidPoint.IsOnCurve(c2, tolerance))
                    return;

                lines.Add(line);
            }
        }

        /// <summary>
        /// Builds the tangent lines to two circles.
        /// </summary>
        /// <param name="c1">A Circle.</param>
        /// <param name="c2">Second Circle.</param>
        /// <param name="tangentArray">A Line array that contain all tangent lines to the inputted circles.</param>
        /// <returns>The count of the number of tangent lines.</returns>
        /// <exception cref="devDept.Eyeshot.EyeshotException">When the circles are not in the same plane.</exception>
        public static int GetLinesTangentToTwoCircles(Circle c1, Circle c2, out Line[] tangentArray)
        {
            // Unlike the overload above, no arc filtering is done. The raw four-slot array is
            // returned with nulls in unused slots, and callers must map the count to slots the
            // same way.
            if (!c1.IsInPlane(c2.Plane, 0.1))
                throw new devDept.Eyeshot.EyeshotException("Circles are not in the same plane.");

            double maxRadius;
            return ComputeTangentLines(c1, c2, out tangentArray, out maxRadius);
        }

        private static int ComputeTangentLines(Circle c1, Circle c2, out Line[] tangentArray, out double maxRadius)
        {
            // Fixed positions per case; slots not written stay null.
            tangentArray = new Line[4];
            // x1 is the larger circle. With equal radii the strict comparison makes x1 = c2 and x2
            // = c1, which the line orientation below takes into account.
            bool c1biggerC2 = c1.Radius > c2.Radius;
            Circle x1 = c1biggerC2 ? c1 : c2;
            Circle x2 = c1biggerC2 ? c2 : c1;

            double r1 = x1.Radius;
            double r2 = x2.Radius;
            double distCenters = x2.Center.DistanceTo(x1.Center);

            // Reported to the caller so it can rebuild the same tolerance. Compare(tolerance, a,
            // b) is read throughout as -1, 0 or 1, with 0 when a and b agree within tolerance.
            maxRadius = Math.Max(r1, distCenters);
            double tolerance = maxRadius * 1e-6;

            // no tangents
            if (Compare(tolerance, r1 - r2, distCenters) > 0 || Compare(tolerance, 0, distCenters) == 0)
            {
                // The smaller circle lies strictly inside the larger one (r1 - r2 beyond the
                // distance), or the centres coincide, which also covers two identical circles;
                // e.g. r1 = 5, r2 = 1, distance 2 gives 4 > 2, so no line touches both.
                return 0;
            }

            Line centerLine = new Line((Point3D)x1.Center.Clone(), (Point3D)x2.Center.Clone());
            // Circle on the centre segment as diameter. By Thales' theorem every point P on it
            // sees both centres at a right angle, so the line from x2's centre to P is tangent at
            // P to the circle about x1's centre through P.
            Circle tempC = new Circle(x1.Plane, centerLine.MidPoint, distCenters / 2);

            // external tangents
            if (Compare(tolerance, c1.Radius + c2.Radius, distCenters) == -1)
            {
                // Circles fully apart. The helper supplies the two tangents that do not cross
                // between the circles.
                BuildTangentLinePair(x1, x2, tempC, tolerance, c1biggerC2, out var tIntArray);

                // Tangents from x2's centre to a circle of radius r1 + r2, shifted by r2, give the
                // two tangents that cross between the circles; e.g. r1 = 3, r2 = 1, centres (0,0)
                // and (10,0): this circle meets tempC (centre (5,0), radius 5) at (1.6, ±3.67).
                var c3 = new Circle(x1.Plane, (Point3D)x1.Center.Clone(), r1 + r2);

                CompositeCurve.IntersectionCircleCircle(tempC, c3, tempC.Plane, out Point3D p1, out Point3D p2);

                var tExt1 = new Line((Point3D)x2.Center.Clone(), p1);
                var tExt2 = new Line((Point3D)x2.Center.Clone(), p2);

                // Each normal points from its intersection point toward x1's centre. Shifting by
                // r2 along it moves the start from x2's centre onto x2, and the end from distance
                // r1 + r2 to r1; e.g. (1.6, 3.67) moves by about (-0.4, -0.92) to (1.2, 2.75), 3
                // from the origin.
                Vector3D normal1 = new Vector3D(p1, x1.Center);
                Vector3D normal2 = new Vector3D(p2, x1.Center);

                normal1.Normalize();
                normal2.Normalize();

                tExt1.Translate(r2 * normal1);
                tExt2.Translate(r2 * normal2);

                // Lines were built from x2 toward x1. Reversing them when c1 is the larger circle
                // makes each start on c1, as AddTangentLine expects.
                if (c1biggerC2)
                {
                    tExt1.Reverse();
                    tExt2.Reverse();
                }

                // The p2 line takes slot 2 and the p1 line slot 3.
                tangentArray[0] = tIntArray[0];
                tangentArray[1] = tIntArray[1];
                tangentArray[2] = tExt2;
                tangentArray[3] = tExt1;

                return 4;
            }

            // one external tangent
            if (Compare(tolerance, distCenters, c1.Radius + c2.Radius) == 0)
            {
                // Circles touching from outside: the two non-crossing tangents plus the shared
                // tangent at the contact point.
                BuildTangentLinePair(x1, x2, tempC, tolerance, c1biggerC2, out var tIntArray);

                Vector3D tanDir = centerLine.StartTangent;

                // The contact point lies r1 from x1's centre along the centre line, since the
                // distance equals r1 + r2.
                Point3D p1 = (Point3D)x1.Center.Clone() + r1 * tanDir;

                var normal = Vector3D.Cross(tanDir, x2.Plane.AxisZ);

                normal.Normalize();

                // Perpendicular to the centre line within the plane, extending r1 either side so
                // the midpoint is the contact point.
                var tExt1 = new Line(p1 + r1 * normal, p1 - r1 * normal);

                tangentArray[0] = tIntArray[0];
                tangentArray[1] = tIntArray[1];
                tangentArray[2] = tExt1;

                return 3;
            }

            // Overlapping circles (difference below distance below sum) have only the two
            // non-crossing tangents.
            if (Compare(tolerance, r1 - r2, distCenters) == -1)
            {
                BuildTangentLinePair(x1, x2, tempC, tolerance, c1biggerC2, out var tIntArray);
                tangentArray[0] = tIntArray[0];
                tangentArray[1] = tIntArray[1];
                return 2;
            }

            // no external tangents
            Vector3D tanDir2 = centerLine.StartTangent;
            // Only internal touching is left: the distance equals r1 - r2. The contact point lies
            // r1 along the centre line; e.g. r1 = 5, r2 = 2, distance 3 puts it 5 from x1's centre
            // and 2 from x2's. The line is stored in slot 3 to match the caller's case 1.
            Point3D p0 = x1.Center + r1 * tanDir2;

            var normal3 = Vector3D.Cross(centerLine.StartTangent, x2.Plane.AxisZ);

            normal3.Normalize();
            var tExt = new Line(p0 + r1 * normal3, p0 - r1 * normal3);
            tangentArray[3] = tExt;
            return 1;
        }

        private static void BuildTangentLinePair(Circle x1, Circle x2, Circle c, double tolerance, bool reverse, out Line[] tangentArray)
        {
            // x1 must be the larger circle and c the Thales circle on the centres. With reverse
            // both lines are reversed and their order swapped, so orientation and slot order
            // change together.
            tangentArray = new Line[2];
            Line T1, T2;
            Vector3D normalToTangent1, normalToTangent2;

            // Equal radii would make the helper circle's radius zero. Instead the centre segment
            // is offset by the radius to each side, along the in-plane perpendicular (direction ×
            // Z).
            if (Compare(tolerance, x1.Radius, x2.Radius) == 0)
            {
                T1 = new Line((Point3D)x2.Center.Clone(), (Point3D)x1.Center.Clone());
                T2 = (Line)T1.Clone();

                Vector3D normal = Vector3D.Cross(new Vector3D((Point3D)x2.Center.Clone(), (Point3D)x1.Center.Clone()), x2.Plane.AxisZ);

                normal.Normalize();

                normalToTangent1 = -1 * normal;
                normalToTangent2 = normal;
            }
            else
            {
                // Tangents from x2's centre to the circle of radius r1 - r2 about x1, found
                // through the Thales circle; e.g. r1 = 3, r2 = 1, centres (0,0) and (10,0): radius
                // 2 meets c at (0.4, ±1.96).
                var c3 = new Circle(x1.Plane, (Point3D)x1.Center.Clone(), x1.Radius - x2.Radius);
                CompositeCurve.IntersectionCircleCircle(c, c3, c.Plane, out Point3D i1, out Point3D i2);

                T1 = new Line((Point3D)x2.Center.Clone(), i1);
                T2 = new Line((Point3D)x2.Center.Clone(), i2);

                // Pointing from x1's centre through the intersection point, so each normal is
                // perpendicular to its line there. Shifting by r2 moves the example line to run
                // from (10.2, 0.98) on x2 to (0.6, 2.94), 3 from the origin.
                normalToTangent1 = new Vector3D((Point3D)x1.Center.Clone(), (Point3D)i1.Clone());
                normalToTangent2 = new Vector3D((Point3D)x1.Center.Clone(), (Point3D)i2.Clone());

                normalToTangent1.Normalize();
                normalToTangent2.Normalize();
            }

            T1.Translate(x2.Radius * normalToTangent1);
            T2.Translate(x2.Radius * normalToTangent2);

            if (reverse)
            {
                T1.Reverse();
                T2.Reverse();
                tangentArray[0] = T2;
                tangentArray[1] = T1;
            }
            else
            {
                tangentArray[0] = T1;
                tangentArray[1] = T2;
            }
        }

        /// <summary>
        /// Builds the tangent circles to two circles a given radius.
        /// </summary>
        /// <param name="c1">A Circle.</param>
        /// <param name="c2">Second Circle.</param>
        /// <param name="radius">Tangent circles radius.</param>
        /// <param name="trim">If true the circles are closes as close as possible to the given ones, otherwise they are full circles.</param>
        /// <param name="flip">If true the circles are flipped as far as possible to the given ones, otherwise they are closest to the given ones.</param>
        /// <returns>A Circle array that contain all tangent circles to the inputted circles.</returns>
        /// <exception cref="devDept.Eyeshot.EyeshotException">When the circles are not in the same plane.</exception>
        public static Circle[] GetCirclesTangentToTwoCircles(Circle c1, Circle c2, double radius, bool trim, bool flip = false)
        {
            List<Circle> circles;

            // Each call performs its own coplanarity check and throws on non-coplanar input. The
            // second call overwrites maxRadius, but both derive it from the same inputs, so the
            // value is the same.
            int externalCount = ComputeTangentCircles(c1, c2, radius, true, out var externalCirclesArray, out double maxRadius);
            int internalCount = ComputeTangentCircles(c1, c2, radius, false, out var internalCirclesArray, out maxRadius);

            double tolerance = maxRadius * 1e-6;

            // The counts only size the list. Solutions are found by skipping nulls, because the
            // solver can leave gaps at any slot.
            circles = new List<Circle>(externalCount + internalCount);

            var eeCount = externalCirclesArray.Length;
            var tCount = eeCount + internalCirclesArray.Length;
            // Walks both arrays as one sequence, the externalTangent results first.
            for (int i = 0; i < tCount; i++)
            {
                var c = i < eeCount ? externalCirclesArray[i] : internalCirclesArray[i - eeCount];

                if (c == null)
                    continue;

                // Each candidate is checked by IsValid against both inputs, using the arc flags
                // and the shared tolerance; rejected circles are dropped.
                if (!IsValid(c1, c2, c, c1 is Arc, c2 is Arc, tolerance))
                    continue;

                circles.Add(c);
            }

            if (trim)
            {
                for (int i = 0; i < circles.Count; i++)
                {
                    var c = circles[i];
                    // Points from the candidate's centre toward c2's centre, so the point passed
                    // below is the candidate's point nearest c2's centre.
                    var dir = new Vector3D((Point3D)c.Center.Clone(), (Point3D)c2.Center.Clone());
                    dir.Normalize();
                    // When the candidate's centre lies inside a larger c2, the contact is on the
                    // far side, so the direction is flipped; e.g. c2 radius 5 at the origin and c
                    // radius 2 at (3,0) give (-1,0), flipped to (1,0), point (5,0), where they
                    // touch.
                    if (c2.Radius > c.Radius && c2.Radius > c.Center.DistanceTo(c2.Center))
                    {
                        dir.Negate();
                    }

                    // The result replaces the candidate in place, so trimming keeps the list's
                    // order and length.
                    AddSecondArc(c.Center + c.Radius * dir, circles[i], out var arc2, flip);
                    circles[i] = arc2;
                }
            }

            return circles.ToArray();
        }

        private static int ComputeTangentCircles(Circle c1, Circle c2, double radius, bool externalTangent, out Circle[] circleArray, out double maxRadius)
        {
            // Returns how many circles of the given radius it found and places them at
            // case-specific slots of circleArray. Array length and used slots vary per case, and
            // unused slots stay null. Cases are tested in order: concentric, apart, touching from
            // outside, overlapping, touching from inside, one inside the other.
            if (!c1.IsInPlane(c2.Plane, 0.1))
                throw new devDept.Eyeshot.EyeshotException("Circles are not in the same plane.");

            // Both orders are kept: c1Bigger/c2Smaller for geometry, c1R/c2R for terms that follow
            // the caller's order.
            bool c1biggerC2 = c1.Radius > c2.Radius;
            Circle c1Bigger = c1biggerC2 ? c1 : c2;
            Circle c2Smaller = c1biggerC2 ? c2 : c1;

            double c1BigR = c1Bigger.Radius;
            double c2SmallR = c2Smaller.Radius;
            double c1R = c1.Radius;
            double c2R = c2.Radius;

            Point3D biggerC = (Point3D)c1Bigger.Center.Clone();
            Point3D smallerC = (Point3D)c2Smaller.Center.Clone();

            double distCenters = smallerC.DistanceTo(biggerC);
            // Unit vector from the larger centre to the smaller; every centre built below as a
            // point plus a multiple of it lies on the centre line.
            Vector3D centerDirection = new Vector3D((Point3D)c1Bigger.Center.Clone(), (Point3D)c2Smaller.Center.Clone());
            centerDirection.Normalize();

            Line centerLine = new Line((Point3D)c1.Center.Clone(), (Point3D)c2.Center.Clone());

            // Unit direction from c1 to c2 in the caller's order, unlike centerDirection.
            Vector3D c1TangentDirection = centerLine.StartTangent;
            c1TangentDirection.Normalize();

            maxRadius = Math.Max(c1BigR, distCenters);
            double tolerance = maxRadius * 1e-6;

            bool zeroRadiiDifference = Compare(tolerance, c1R, c2R) == 0;

            // Concentric inputs. Any solution can be rotated about the common centre, so a single
            // representative is built.
            if (Point3D.Distance(c1.Center, c2.Center) < tolerance)
            {
                // The direction from the centre through c1's start point selects which rotated
                // copy is returned.
                Vector3D centersDirection = new Vector3D(smallerC, (Point3D)c1.StartPoint.Clone());
                centersDirection.Normalize();

                circleArray = new Circle[1];

                if (externalTangent)
                    return 0;

                // With R = 5 and r = 1, c1MargDist = 2 and c1PlusDist = 3. Radius 2 puts the
                // centre 3 out, spanning 1 to 5 in the ring. Radius 3 puts it 2 out, spanning -1
                // to 5, enclosing the small circle.
                double c1MargDist = 0.5 * (c1BigR - c2SmallR);
                double c1PlusDist = 0.5 * (c1BigR + c2SmallR);
                Point3D c = null;
                if (Compare(tolerance, c1MargDist, radius) == 0)
                    c = smallerC + (c1MargDist + c2SmallR) * centersDirection;
                else if (Compare(tolerance, c1PlusDist, radius) == 0)
                    c = smallerC + (c1PlusDist - c2SmallR) * centersDirection;

                if (c != null)
                {
                    // The in-plane direction between c1's centre and the new centre, flipped by
                    // c1biggerC2.
                    Vector3D normal2 = c1biggerC2 ? new Vector3D((Point3D)c1.Center.Clone(), (Point3D)c.Clone()) : new Vector3D((Point3D)c.Clone(), (Point3D)c1.Center.Clone());

                    // The plane's X axis follows normal2 and its Y axis is Z × normal2, keeping
                    // the normal along c1's plane axis.
                    var plane = new Plane(c, normal2, Vector3D.Cross(c1.Plane.AxisZ, normal2));

                    circleArray[0] = new Circle(plane, c, radius);

                    return 1;
                }
                else
                    return 0;
            }

            // Circles fully apart.
            if (Compare(tolerance, c1R + c2R, distCenters) == -1)
            {
                if (externalTangent)
                {
                    circleArray = new Circle[4];
                    // With R = 3, r = 1, distance 10: distance = 3 (half the gap) and distance2 =
                    // 7 (half the span across both circles).
                    double distance = 0.5 * (distCenters - c1R - c2R);
                    double distance2 = 0.5 * (distCenters + c1R + c2R);

                    // Radius below half the gap cannot reach both circles from outside.
                    if (Compare(tolerance, radius, distance) == -1)
                    {
                        return 0;
                    }

                    if (Compare(tolerance, radius, distance) == 0)
                    {
                        // Exactly half the gap: one circle in the gap; e.g. radius 3 centred 6
                        // from c1 spans 3 to 9.
                        var c = centerLine.StartPoint + (c1R + radius) * c1TangentDirection;
                        Vector3D normal2 = new Vector3D((Point3D)c.Clone(), (Point3D)c1.Center.Clone());
                        var plane = new Plane(c, normal2, Vector3D.Cross(c1.Plane.AxisZ, normal2));
                        circleArray[0] = new Circle(plane, (Point3D)c.Clone(), radius);
                        return 1;
                    }

                    if (Compare(tolerance, radius, distance2) == -1)
                    {
                        // Between half the gap and half the span: two circles from
                        // CreateNotInsideCircles with codes 1 and 1.
                        CreateNotInsideCircles(c1, c2, radius, 1, 1, out var c1_1Array);
                        circleArray[0] = c1_1Array[0];
                        circleArray[1] = c1_1Array[1];
                        return 2;
                    }

                    if (Compare(tolerance, radius, distance2) == 0)
                    {
                        // Equals half the span: a circle enclosing both; e.g. radius 7 centred 4
                        // from the larger centre spans -3 to 11.
                        var c = biggerC - (c1BigR - distance2) * centerDirection;
                        Vector3D normal2 = new Vector3D((Point3D)c.Clone(), (Point3D)c1.Center.Clone());
                        var plane = new Plane(c, normal2, Vector3D.Cross(c1.Plane.AxisZ, normal2));
                        CreateNotInsideCircles(c1, c2, radius, 1, 1, out var c1_1Array);
                        circleArray[0] = c1_1Array[0];
                        circleArray[1] = c1_1Array[1];
                        circleArray[2] = new Circle(plane, (Point3D)c.Clone(), radius);

                        return 3;
                    }

                    // Beyond half the span: the pair from codes 1,1 and the pair from codes 2,2.
                    CreateNotInsideCircles(c1, c2, radius, 1, 1, out var c1_1Array2);
                    circleArray[0] = c1_1Array2[0];
                    circleArray[1] = c1_1Array2[1];
                    CreateNotInsideCircles(c1, c2, radius, 2, 2, out var c1_2Array);
                    circleArray[2] = c1_2Array[0];
                    circleArray[3] = c1_2Array[1];

                    return 4;
                }
                else
                {
                    circleArray = new Circle[4];
                    var c1BigMargC2 = Math.Abs(c1BigR - c2SmallR);
                    // With R = 3, r = 1, distance 10: distance = 4 and distance2 = 6.
                    double distance = 0.5 * (distCenters - c1BigMargC2);
                    double distance2 = 0.5 * (distCenters + c1BigMargC2);

                    if (Compare(tolerance, radius, distance) == -1)
                    {
                        return 0;
                    }

                    if (Compare(tolerance, radius, distance) == 0)
                    {
                        // Radius 4 centred 3 back from the smaller centre, 7 from the larger,
                        // spans 3 to 11: it touches the larger from outside and encloses the
                        // smaller.
                        var c = smallerC + (c2SmallR - radius) * centerDirection;
                        Vector3D normal2 = new Vector3D((Point3D)c.Clone(), (Point3D)c1.Center.Clone());
                        var plane = new Plane(c, normal2, Vector3D.Cross(c1.Plane.AxisZ, normal2));
                        // The distance value is used as the radius; the branch condition makes it
                        // equal to radius within tolerance.
                        circleArray[0] = new Circle(plane, (Point3D)c.Clone(), distance);
                        return 1;
                    }

                    if (Compare(tolerance, radius, distance) == 1 && Compare(tolerance, radius, distance2) == -1)
                    {
                        // The ordered helper keeps codes 1 and 2 tied to the larger and smaller
                        // circle, whichever of c1 and c2 that is.
                        ComputeTangentCirclesOrdered(c1, c2, radius, 1, 2, c1biggerC2, out var c1_1Array);
                        circleArray[0] = c1_1Array[0];
                        circleArray[1] = c1_1Array[1];
                        return 2;
                    }

                    if (Compare(tolerance, radius, distance2) == 0)
                    {
                        // Radius 6 centred 3 from the larger centre spans -3 to 9: it encloses the
                        // larger and touches the smaller from outside.
                        var c = biggerC + (-c1BigR + distance2) * centerDirection;
                        Vector3D normal2 = new Vector3D((Point3D)c.Clone(), (Point3D)c1.Center.Clone());
                        var plane = new Plane(c, normal2, Vector3D.Cross(c1.Plane.AxisZ, normal2));
                        ComputeTangentCirclesOrdered(c1, c2, radius, 1, 2, c1biggerC2, out var c1_1Array);
                        circleArray[0] = c1_1Array[0];
                        circleArray[1] = c1_1Array[1];
                        circleArray[2] = new Circle(plane, (Point3D)c.Clone(), distance2);

                        return 3;
                    }

                    CreateNotInsideCircles(c1, c2, radius, 1, 2, out var c1_1Array2);
                    circleArray[0] = c1_1Array2[0];
                    circleArray[1] = c1_1Array2[1];
                    CreateNotInsideCircles(c1, c2, radius, 2, 1, out var c1_2Array);
                    circleArray[2] = c1_2Array[0];
                    circleArray[3] = c1_2Array[1];

                    return 4;
                }
            }

            // Circles touching from outside.
            if (Compare(tolerance, distCenters, c1BigR + c2SmallR) == 0)
            {
                if (externalTangent)
                {
                    circleArray = new Circle[4];
                    CreateNotInsideCircles(c1, c2, radius, 1, 1, out var c1_1Array);
                    circleArray[0] = c1_1Array[0];
                    circleArray[1] = c1_1Array[1];
                    // Here distance equals distCenters, because distCenters = c1R + c2R; e.g. R =
                    // 3, r = 1 gives 4.
                    var distance = 0.5 * (distCenters + c1R + c2R);

                    if (Compare(tolerance, radius, distance) == 0)
                    {
                        // Radius 4 centred 3 back from the smaller centre, at 1, spans -3 to 5 and
                        // encloses both circles.
                        var c = smallerC + (c2SmallR - radius) * centerDirection;
                        Vector3D normal2 = new Vector3D((Point3D)c.Clone(), (Point3D)c1.Center.Clone());
                        var plane = new Plane(c, normal2, Vector3D.Cross(c1.Plane.AxisZ, normal2));
                        circleArray[2] = new Circle(plane, (Point3D)c.Clone(), radius);
                        return 3;
                    }
                    else if (Compare(tolerance, radius, distance) == 1)
                    {
                        CreateNotInsideCircles(c1, c2, radius, 2, 2, out var c1_2Array);
                        circleArray[2] = c1_2Array[0];
                        circleArray[3] = c1_2Array[1];
                        return 4;
                    }
                    // Below that size only the pair from codes 1,1 remains.
                    return 2;
                }
                else
                {
                    circleArray = new Circle[2];
                    // Equal input radii and an equal requested radius give no solution in this
                    // family.
                    if (zeroRadiiDifference && Compare(tolerance, c1R, radius) == 0)
                    {
                        return 0;
                    }

                    // The following tests compare the radius with the smaller and larger input
                    // radii in turn, so each later branch implies the earlier tests failed.
                    if (Compare(tolerance, radius, c2SmallR) == -1)
                    {
                        CreateNotInsideCircles(c1, c2, radius, 1, 3, out var c1_1Array);
                        CreateNotInsideCircles(c1, c2, radius, 3, 1, out var c1_3Array);
                        circleArray[0] = c1_1Array[0];
                        circleArray[1] = c1_3Array[0];
                        return 2;
                    }

                    if (Compare(tolerance, radius, c2SmallR) == 0)
                    {
                        ComputeTangentCirclesOrdered(c1, c2, radius, 3, 1, c1biggerC2, out var c1_3Array);
                        circleArray[0] = c1_3Array[0];
                        return 1;
                    }

                    if (Compare(tolerance, radius, c1BigR) == -1)
                    {
                        ComputeTangentCirclesOrdered(c1, c2, radius, 3, 1, c1biggerC2, out var c1_3Array);
                        ComputeTangentCirclesOrdered(c1, c2, radius, 1, 2, c1biggerC2, out var c1_1Array);
                        circleArray[0] = c1_3Array[0];
                        circleArray[1] = c1_1Array[0];
                        return 2;
                    }

                    if (Compare(tolerance, radius, c1BigR) == 0)
                    {
                        ComputeTangentCirclesOrdered(c1, c2, radius, 1, 2, c1biggerC2, out var c1_1Array);
                        circleArray[0] = c1_1Array[0];
                        return 1;
                    }

                    CreateNotInsideCircles(c1, c2, radius, 1, 2, out var c1_11Array);
                    CreateNotInsideCircles(c1, c2, radius, 2, 1, out var c2_1Array);
                    circleArray[0] = c1_11Array[0];
                    circleArray[1] = c2_1Array[0];
                    return 2;
                }
            }

            // Overlapping circles.
            if (Compare(tolerance, Math.Abs(c1BigR - c2SmallR), distCenters) == -1)
            {
                if (externalTangent)
                {
                    circleArray = new Circle[6];

                    CreateNotInsideCircles(c1, c2, radius, 1, 1, out var c1_1Array);
                    circleArray[0] = c1_1Array[0];
                    circleArray[1] = c1_1Array[1];
                    // With R = 3, r = 2, distance 4: distance1 = 0.5 (half the overlap along the
                    // centre line) and distance2 = 4.5.
                    var distance1 = 0.5 * (c1BigR + c2SmallR - distCenters);
                    var distance2 = 0.5 * (distCenters + c1R + c2R);

                    if (Compare(tolerance, radius, distance1) == -1)
                    {
                        CreateNotInsideCircles(c1, c2, radius, 3, 3, out var c3_3Array);
                        circleArray[2] = c3_3Array[0];
                        circleArray[3] = c3_3Array[1];
                        return 4;
                    }
                    if (Compare(tolerance, radius, distance1) == 0)
                    {
                        // Radius 0.5 centred at 2.5 spans 2 to 3, fitting the lens where both
                        // circles overlap.
                        var c = smallerC + (-c2SmallR + radius) * centerDirection;
                        Vector3D normal2 = new Vector3D((Point3D)c.Clone(), (Point3D)c2.Center.Clone());
                        var plane = new Plane(c, normal2, Vector3D.Cross(c1.Plane.AxisZ, normal2));
                        circleArray[2] = new Circle(plane, (Point3D)c.Clone(), radius);

                        return 3;
                    }
                    else if (Compare(tolerance, radius, distance2) == 0)
                    {
                        // Enclosing circle of half the full span, stored in slot 4 while slots 2
                        // and 3 stay null.
                        var c = biggerC + (-c1BigR + distance2) * centerDirection;
                        Vector3D normal2 = new Vector3D((Point3D)c.Clone(), (Point3D)c1.Center.Clone());
                        var plane = new Plane(c, normal2, Vector3D.Cross(c1.Plane.AxisZ, normal2));
                        circleArray[4] = new Circle(plane, (Point3D)c.Clone(), radius);

                        return 3;
                    }
                    else if (Compare(tolerance, radius, distance2) == 1)
                    {
                        // Larger radii add a second pair in slots 4 and 5.
                        CreateNotInsideCircles(c1, c2, radius, 2, 2, out var c2_2Array);
                        circleArray[4] = c2_2Array[0];
                        circleArray[5] = c2_2Array[1];
                        return 4;
                    }

                    return 2;
                }
                else
                {
                    circleArray = new Circle[4];
                    // With R = 3, r = 2, distance 4: distance1 = 1.5 and distance2 = 2.5; the
                    // else-if chain makes each later branch assume the earlier bounds were passed.
                    var distance1 = 0.5 * (c2SmallR - c1BigR + distCenters);
                    var distance2 = 0.5 * (c1BigR - c2SmallR + distCenters);

                    if (Compare(tolerance, radius, distance1) == -1)
                    {
                        CreateNotInsideCircles(c1, c2, radius, 1, 3, out var c1_3Array);
                        CreateNotInsideCircles(c1, c2, radius, 3, 1, out var c3_1Array);
                        circleArray[0] = c1_3Array[0];
                        circleArray[1] = c1_3Array[1];
                        circleArray[2] = c3_1Array[0];
                        circleArray[3] = c3_1Array[1];
                        return 4;
                    }
                    else if (Compare(tolerance, radius, distance1) == 0 && zeroRadiiDifference)
                    {
                        CreateNotInsideCircles(c1, c2, radius, 3, 1, out var c3_1Array);
                        CreateNotInsideCircles(c1, c2, radius, 1, 3, out var c1_3Array);
                        circleArray[0] = c3_1Array[0];
                        circleArray[1] = c1_3Array[0];
                        return 2;
                    }
                    else if (Compare(tolerance, radius, distance1) == 0)
                    {
                        // Radius 1.5 centred at 4.5 spans 3 to 6: it touches the larger from
                        // outside and lies inside the smaller.
                        var c = smallerC + (c2SmallR - radius) * centerDirection;
                        Vector3D normal2 = new Vector3D((Point3D)c2.Center.Clone(), (Point3D)c1.Center.Clone());
                        var plane = new Plane(c, normal2, Vector3D.Cross(c1.Plane.AxisZ, normal2));
                        circleArray[0] = new Circle(plane, (Point3D)c.Clone(), radius);

                        ComputeTangentCirclesOrdered(c1, c2, radius, 3, 1, c1biggerC2, out var c3_1Array2);
                        circleArray[2] = c3_1Array2[0];
                        circleArray[3] = c3_1Array2[1];
                        return 3;
                    }
                    else if (Compare(tolerance, radius, distance2) == -1)
                    {
                        // Between the two bounds only the pair in slots 2 and 3 exists; slots 0
                        // and 1 stay null.
                        ComputeTangentCirclesOrdered(c1, c2, radius, 3, 1, c1biggerC2, out var c3_1Array2);
                        circleArray[2] = c3_1Array2[0];
                        circleArray[3] = c3_1Array2[1];
                        return 2;
                    }
                    else if (Compare(tolerance, radius, distance2) == 0)
                    {
                        // Radius 2.5 centred at -0.5 spans -3 to 2: it lies inside the larger and
                        // touches the smaller from outside.
                        var c = biggerC - (c1BigR - radius) * centerDirection;
                        Vector3D normal2 = new Vector3D((Point3D)c2.Center.Clone(), (Point3D)c1.Center.Clone());
                        var plane = new Plane(c, normal2, Vector3D.Cross(c1.Plane.AxisZ, normal2));
                        circleArray[3] = new Circle(plane, (Point3D)c.Clone(), radius);

                        return 1;
                    }
                    else
                        return 0;
                }
            }

            // Circles touching from inside.
            if (Compare(tolerance, Math.Abs(c1BigR - c2SmallR), distCenters) == 0)
            {
                if (externalTangent)
                {
                    circleArray = new Circle[3];
                    CreateNotInsideCircles(c1, c2, radius, 1, 1, out var c1_1Array);
                    circleArray[0] = c1_1Array[0];

                    if (Compare(tolerance, radius, c2SmallR) == -1)
                    {
                        CreateNotInsideCircles(c1, c2, radius, 3, 3, out var c3_3Array);
                        circleArray[1] = c3_3Array[0];
                        return 2;
                    }
                    else if (Compare(tolerance, radius, c1BigR) == 1)
                    {
                        CreateNotInsideCircles(c1, c2, radius, 2, 2, out var c2_2Array);
                        circleArray[2] = c2_2Array[0];
                        return 2;
                    }
                    else return 1;
                }
                else
                {
                    // Branches below are independent ifs, so their solutions add up; e.g. a radius
                    // below R - r also between r and R yields three.
                    int solutionCounter = 0;
                    circleArray = new Circle[3];
                    var distance = c1BigR - c2SmallR;

                    if (Compare(tolerance, radius, distance) == -1)
                    {
                        ComputeTangentCirclesOrdered(c1, c2, radius, 3, 1, c1biggerC2, out var c3_1Array);
                        circleArray[0] = c3_1Array[0];
                        circleArray[1] = c3_1Array[1];
                        solutionCounter += 2;
                    }
                    if (Compare(tolerance, radius, distance) == 0)
                    {
                        // With R = 5, r = 2, distance 3: radius 3 centred at -2 spans -5 to 1,
                        // inside the larger and touching the smaller from outside.
                        var c = smallerC - (radius + c2SmallR) * centerDirection;
                        Vector3D normal2 = (!c1biggerC2) ? new Vector3D((Point3D)c.Clone(), (Point3D)c1.Center.Clone()) : -1 * new Vector3D((Point3D)c.Clone(), (Point3D)c1.Center.Clone());
                        var plane = new Plane(c, normal2, Vector3D.Cross(c1.Plane.AxisZ, normal2));
                        circleArray[0] = new Circle(plane, (Point3D)c.Clone(), radius);

                        solutionCounter++;
                    }

                    if (Compare(tolerance, radius, c2SmallR) == 1)
                    {
                        if (Compare(tolerance, radius, c1BigR) == -1)
                        {
                            ComputeTangentCirclesOrdered(c1, c2, radius, 3, 2, c1biggerC2, out var c3_2Array);
                            circleArray[2] = c3_2Array[0];
                            solutionCounter++;
                        }
                    }

                    return solutionCounter;
                }
            }
            // One circle strictly inside the other; the externalTangent family has no solution
            // here.
            circleArray = new Circle[4];
            if (externalTangent)
            {
                return 0;
            }
            else
            {
                // With R = 10, r = 2, distance 3: distance = 2.5 (half the narrowest gap), dist1 =
                // 4.5, dist2 = 5.5, distance2 = 7.5.
                var distance = 0.5 * (c1BigR - c2SmallR - distCenters);
                var dist1 = c2SmallR + distance;
                var dist2 = c1BigR - c2SmallR - distance;
                var distance2 = c1BigR - distance;
                // dist1 - dist2 works out to r - distCenters, so the bounds meet exactly when the
                // centre distance equals the smaller radius.
                var equalBounds = Compare(tolerance, dist1, dist2) == 0;

                if (Compare(tolerance, radius, distance) == -1)
                {
                    return 0;
                }

                if (Compare(tolerance, radius, distance) == 0)
                {
                    // Radius 2.5 centred at 7.5 spans 5 to 10, filling the narrowest gap.
                    var c = smallerC + (c2SmallR + radius) * centerDirection;
                    Vector3D normal2 = (!c1biggerC2) ? new Vector3D((Point3D)c.Clone(), (Point3D)c1.Center.Clone()) : -1 * new Vector3D((Point3D)c.Clone(), (Point3D)c1.Center.Clone());
                    var plane = new Plane(c, normal2, Vector3D.Cross(c1.Plane.AxisZ, normal2));
                    circleArray[0] = new Circle(plane, (Point3D)c.Clone(), radius);
                    return 1;
                }
                else if (Compare(tolerance, radius, distance) == 1 && Compare(tolerance, radius, dist1) == -1)
                {
                    // The array is replaced with a shorter one, so its length also differs per
                    // branch.
                    circleArray = new Circle[2];
                    ComputeTangentCirclesOrdered(c1, c2, radius, 3, 1, c1biggerC2, out var c3_1Array);
                    circleArray[0] = c3_1Array[0];
                    circleArray[1] = c3_1Array[1];
                    return 2;
                }
                else if (Compare(tolerance, radius, dist1) == 0 && equalBounds)
                {
                    circleArray = new Circle[2];

                    // With R = 10, r = 3, distance 3, radius 5: one circle centred at 5 spans 0 to
                    // 10 and another centred at -5 spans -10 to 0.
                    var c = smallerC + (radius - c2SmallR) * centerDirection;
                    Vector3D normal2 = (!c1biggerC2) ? new Vector3D((Point3D)c.Clone(), (Point3D)c1.Center.Clone()) : new Vector3D((Point3D)c1.Center.Clone(), (Point3D)c.Clone());
                    var plane = new Plane(c, normal2, Vector3D.Cross(c1.Plane.AxisZ, normal2));
                    circleArray[0] = new Circle(plane, (Point3D)c.Clone(), radius);

                    c = biggerC + (radius - c1BigR) * centerDirection;
                    normal2 = (!c1biggerC2) ? new Vector3D((Point3D)c.Clone(), (Point3D)c1.Center.Clone()) : new Vector3D((Point3D)c1.Center.Clone(), (Point3D)c.Clone());
                    plane = new Plane(c, normal2, Vector3D.Cross(c1.Plane.AxisZ, normal2));
                    circleArray[1] = new Circle(plane, (Point3D)c.Clone(), radius);
                    return 2;
                }
                else if (Compare(tolerance, radius, dist1) == 0)
                {
                    circleArray = new Circle[3];
                    ComputeTangentCirclesOrdered(c1, c2, radius, 3, 1, c1biggerC2, out var c3_1Array);
                    circleArray[0] = c3_1Array[0];
                    circleArray[1] = c3_1Array[1];
                    // Radius 4.5 centred at 5.5 spans 1 to 10, enclosing the smaller circle and
                    // touching the larger.
                    var c = smallerC + distance * centerDirection;
                    Vector3D normal2 = (!c1biggerC2) ? new Vector3D((Point3D)c.Clone(), (Point3D)c1.Center.Clone()) : new Vector3D((Point3D)c1.Center.Clone(), (Point3D)c.Clone());
                    var plane = new Plane(c, normal2, Vector3D.Cross(c1.Plane.AxisZ, normal2));
                    circleArray[2] = new Circle(plane, (Point3D)c.Clone(), dist1);
                    return 3;
                }
                else if (Compare(tolerance, radius, dist1) == 1 && Compare(tolerance, radius, dist2) == -1)
                {
                    ComputeTangentCirclesOrdered(c1, c2, radius, 3, 1, c1biggerC2, out var c3_1Array);
                    ComputeTangentCirclesOrdered(c1, c2, radius, 3, 2, c1biggerC2, out var c3_2Array);
                    circleArray[0] = c3_1Array[0];
                    circleArray[1] = c3_1Array[1];
                    circleArray[2] = c3_2Array[0];
                    circleArray[3] = c3_2Array[1];
                    return 4;
                }
                else if (Compare(tolerance, radius, dist2) == 0)
                {
                    ComputeTangentCirclesOrdered(c1, c2, radius, 3, 2, c1biggerC2, out var c3_2Array);
                    circleArray[0] = c3_2Array[0];
                    circleArray[1] = c3_2Array[1];
                    // Radius 5.5 centred at -4.5 spans -10 to 1, touching the smaller from
                    // outside; it goes in slot 3, leaving slot 2 null.
                    var c = biggerC + (radius - c1BigR) * centerDirection;
                    Vector3D normal2 = (!c1biggerC2) ? new Vector3D((Point3D)c.Clone(), (Point3D)c1.Center.Clone()) : new Vector3D((Point3D)c1.Center.Clone(), (Point3D)c.Clone());
                    var plane = new Plane(c, normal2, Vector3D.Cross(c1.Plane.AxisZ, normal2));
                    circleArray[3] = new Circle(plane, (Point3D)c.Clone(), radius);
                    return 3;
                }
                else if (Compare(tolerance, radius, dist2) == 1 && Compare(tolerance, radius, distance2) == -1)
                {
                    circleArray = new Circle[2];
                    ComputeTangentCirclesOrdered(c1, c2, radius, 3, 2, c1biggerC2, out var c3_2Array);
                    circleArray[0] = c3_2Array[0];
                    circleArray[1] = c3_2Array[1];

                    return 2;
                }
                else if (Compare(tolerance, radius, distance2) == 0)
                {
                    // Radius 7.5 centred at -2.5 spans -10 to 5: the largest circle that still
                    // fits, enclosing the smaller one.
                    var c = c1Bigger.Center + (radius - c1BigR) * centerDirection;
                    Vector3D normal2 = (!c1biggerC2) ? new Vector3D((Point3D)c.Clone(), (Point3D)c1.Center.Clone()) : new Vector3D((Point3D)c1.Center.Clone(), (Point3D)c.Clone());
                    var plane = new Plane(c, normal2, Vector3D.Cross(c1.Plane.AxisZ, normal2));
                    circleArray[0] = new Circle(plane, (Point3D)c.Clone(), radius);

                    return 1;
                }
            }
            // Radii above distance2 reach this point with no solution.
            return 0;
        }
        private static bool ComputeTangentCirclesOrdered(Circle c1, Circle c2, double radius, int bigOffset, int smallOffset, bool order, out Circle[] circlesArray)
        {
            // When order is false the two codes are swapped. Callers pass c1biggerC2, so the first
            // code given here follows the larger circle rather than c1.
            if (order)
                return CreateNotInsideCircles(c1, c2, radius, bigOffset, smallOffset, out circlesArray);
            else
                return CreateNotInsideCircles(c1, c2, radius, smallOffset, bigOffset, out circlesArray);
        }
    }
}
