/*
 * Helpers for sweeping a profile along a path of curves, plus general curve and bounding-box
 * utilities. The sweep helpers take an array of individual curves and an index. They look at the
 * neighbours index-1 and index+1, and on a closed path they wrap from the last curve to the first.
 * At each joint GetCutPlane builds a mitre plane, and the segment is then trimmed, extended or
 * split. The profile and hole curves are shifted or rotated so they start at the adjusted point.
 * The chaining code reorders curves end to end, reversing them where needed, and restores their
 * caller data afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
    public partial class UtilityEx : Utility
    {
        /// <summary>
        /// Carries the profile entity, in place, from the start cross-section of curve to its end
        /// cross-section. For an arc it rotates the profile by the arc's sweep angle. For other
        /// curves it applies a plane-to-plane rotation from the start plane to the end plane, or to
        /// the plane at postCurve's start when the two directions differ. sweepAlongPlane is only
        /// assigned when isLastStep is true; otherwise it keeps the caller's value.
        /// </summary>
        internal static void AlignEntityToSweep(ICurve profile, ICurve curve, ICurve postCurve, ref Plane sweepAlongPlane, sweepMethodType method, bool isLastStep)
        {
            // cache these values
            Point3D curveStartPoint = (Point3D)((Point2D)curve.StartPoint).Clone();
            Point3D curveEndPoint = (Point3D)((Point2D)curve.EndPoint).Clone();
            Vector3D curveStartTangent = curve.StartTangent;
            Vector3D curveEndTangent = curve.EndTangent;
            // Each plane has the tangent as its normal, so it is the cross-section plane of the
            // sweep at that end of the curve.
            Plane planeAlongStart = new Plane(curveStartTangent) { Origin = curveStartPoint };
            Plane planeAlongEnd = new Plane(curveEndTangent) { Origin = curveEndPoint };
            // Index 0 is the start plane and the last index is the end plane.
            Plane[] planeArr = new[] { planeAlongStart, planeAlongEnd };
            if (isLastStep)
            {
                // return the end plane on last sweep step
                sweepAlongPlane = planeArr[planeArr.Length - 1];
            }
            // Stays null unless postCurve exists and its start direction differs from curve's end
            // direction by more than 1e-06.
            Plane[] intermediatePlanes = null;
            Transformation transformation = new Transformation();
            // if postCurve exists, handle the geometry
            if (postCurve != null)
            {
                // get the startTangent of postCurve (signed for Line, no sign for everything else)
                Vector3D postStartTangent = GetCurveTangent(postCurve, false);
                // if coincident with curve's endtangent, no need to handle, otherwise rotate geometry by the angle between
                // curve's endtangent and (postCurve) startTangent
                if (!Vector3D.AreCoincident(GetCurveTangent(curve, true), postStartTangent, 1e-06))
                {
                    // keep unaltered for rotation calculation
                    Plane planeAlongEndClone = (Plane)planeArr[planeArr.Length - 1].Clone();
                    // calculate the angle between the two tangents
                    double rotationAngle = Vector3D.AngleBetween(planeAlongEndClone.AxisZ, postCurve.StartTangent);
                    // create the rotation axis
                    Plane rotationAxis = new Plane(planeAlongEndClone.Origin, planeAlongEndClone.AxisZ, postCurve.StartTangent);
                    // rotate
                    planeAlongEndClone.Rotate(rotationAngle, rotationAxis.AxisZ);
                    // The intermediate plane sits at postCurve's start point and uses the rotated
                    // X and Y axes, so its normal follows postCurve's start direction.
                    intermediatePlanes = new[] { new Plane((Point3D)((Point2D)postCurve.StartPoint).Clone(), planeAlongEndClone.AxisX, planeAlongEndClone.AxisY) };
                }
            }
            // Rotating about the arc's plane normal through its centre by AngleInRadians carries
            // the profile along the arc; a quarter arc turns it by π/2.
            if (curve is Arc)
            {
                Arc curveArc = (Arc)curve;
                ((Entity)profile).Rotate(curveArc.AngleInRadians, curveArc.Plane.AxisZ, curveArc.Center);
                // rotate by the angle between the plane axes for correct alignment on next plane
                if (intermediatePlanes != null)
                {
                    // The extra rotation turns the profile from the arc's end plane onto the
                    // intermediate plane, so the next step starts aligned with postCurve.
                    transformation.Rotation(planeArr[planeArr.Length - 1], intermediatePlanes[0]);
                    ((Entity)profile).TransformBy(transformation);
                }
            }
            else
            {
                // A straight line combined with SweepToMitre is rejected with an exception before
                // any transformation is applied.
                if (curve is Line && method == sweepMethodType.SweepToMitre)
                {
                    throw new EyeshotException(global::StringResolver.Lookup(965898744));
                }
                // apply the intermediatePlane adjustment transformation, if any
                transformation.Rotation(planeArr[0], (intermediatePlanes == null) ? planeArr[planeArr.Length - 1] : intermediatePlanes[0]);
                ((Entity)profile).TransformBy(transformation);
            }
        }
        internal static double GetScaledLength(ICurve curve)
        {
            // Returns four times the curve length; a curve of length 2.5 gives 10.
            return curve.Length() * 4.0;
        }

        /// <summary>
        /// Gets a cloud-shaped composite curve (Revision Cloud series of arcs). Defines a path of successive arc entities.
        /// </summary>
        /// <param name="sourceCurve">The curve to follow.</param>
        /// <param name="plane">The plane where the sourceCurve lies.</param>
        /// <param name="averageRadius">The average radius of the arcs.</param>
        /// <returns></returns>
        public static CompositeCurve GetRevisionCloud(ICurve sourceCurve, Plane plane, double averageRadius)
        {
            // Create list of profiles
            Point3D[] vertices = sourceCurve.GetPointsByLength(averageRadius * 2.0);
            // Points are taken every averageRadius*2 along the curve, so each pair of neighbours
            // is roughly one diameter apart. With fewer than two points the loop below adds
            // nothing.
            List<ICurve> curveList = new List<ICurve>(vertices.Length);
            for (int index = 0; index < vertices.Length - 1; index++)
            {
                // create an arc with the control points
                Point3D p0 = vertices[index];
                Point3D p1 = vertices[index + 1];
                // Each arc is centred on the midpoint of p0 and p1 with radius half their
                // distance, so it is a half circle from p0 to p1. With averageRadius 1, points 2
                // apart give arcs of radius about 1.
                Arc arc1 = new Arc(plane, Point3D.MidPoint(p0, p1), p0.DistanceTo(p1) / 2, p0, p1);
                curveList.Add(arc1);
            }

            return new CompositeCurve(curveList);
        }
        /// <summary>
        /// Only curve is read; output receives the flattened pieces. Lines, arcs and points are
        /// kept as the same objects. Circles become new full arcs, and linear paths are replaced by
        /// their segments. Any other curve type is dropped from the output.
        /// </summary>
        internal static void FlattenToCurves(ICurve curve, double profileModOffset, bool findReverse, out ICurve[] output, bool reverse)
        {
            ICurve[] curves = curve.GetIndividualCurves();
            List<ICurve> list = new List<ICurve>();
            // keep lines, arcs and points, convert circles into 360 degree arcs and explode linear paths.
            foreach (ICurve individualCurve in curves)
            {
                if ((individualCurve is Line) || (individualCurve is Arc) || (individualCurve is Point))
                {
                    list.Add(individualCurve);
                }
                else if (individualCurve is Circle)
                {
                    Circle circle;
                    circle = (Circle)individualCurve;
                    // The plane and centre are cloned so the new arc does not share them with the
                    // circle; the domain 0 to 2π makes it a closed full turn.
                    Arc arc = new Arc((Plane)circle.Plane.Clone(), (Point3D)((Point2D)circle.Center).Clone(), circle.Radius, 0, 2.0 * Math.PI);
                    list.Add(arc);
                }
                else if (individualCurve is LinearPath)
                {
                    ICurve[] innerCurves = individualCurve.GetIndividualCurves();
                    list.AddRange(innerCurves);
                }
            }
            output = list.ToArray();
        }
        /// <summary>
        /// Trims the arc at index against the mitre planes at its joints by computing two angular
        /// ranges on the same circle. curveReplacement uses replacementStart..replacementEnd, and
        /// subsequentArc uses subsequentStart..subsequentEnd. The profile and hole copies are
        /// rotated by half the sweep angle when a cut is found. The start of a closed path also
        /// checks the joint with the last curve.
        /// </summary>
        internal static void TrimArcAtCutPlanes(ICurve[] curves, int index, ICurve profile, IList<ICurve> sweepHoleList, double profileModOffset, out Arc curveReplacement, out Arc subsequentArc, out Plane leadingCutoffPlane, out Plane trailingCutoffPlane, out ICurve profileRotated, out IList<ICurve> sweepHoleListRotated, bool closedCurve, bool findReverse)
        {
            // a cutting plane perpendicular to both curves
            Vector3D cutVector;
            Vector3D direction;
            Arc arc = (Arc)curves[index];
            ((Entity)profile).Regen(profileModOffset);
            double halfAngle = arc.AngleInRadians / 2.0;
            double subsequentStart = arc.Domain.t0;
            double replacementStart = arc.Domain.t0;
            double replacementEnd = arc.Domain.t1;
            double subsequentEnd = arc.Domain.t1;
            // The cut planes and subsequentArc stay null unless the matching joint actually bends.
            leadingCutoffPlane = (trailingCutoffPlane = null);
            subsequentArc = null;
            Vector3D vector = arc.TangentAt(arc.Domain.t0);
            // When no cut is found, the outputs are the input profile and hole list themselves,
            // not copies.
            profileRotated = profile;
            sweepHoleListRotated = sweepHoleList;

            if (index > 0)
            {
                // needs a leading plane normal to both tangents
                Vector3D v = GetCurveTangent(curves[index - 1], true); // needs to be signed for Lines
                // Leading joint with the previous curve. The previous tangent is signed, and the
                // result is false when the tangents are parallel, so a straight joint leaves
                // everything unchanged.
                if (GetCutPlane(vector, v, arc.StartPoint, true, out leadingCutoffPlane, out cutVector))
                {
                    RotateCurveCopies(profile, sweepHoleList, halfAngle, arc, out profileRotated, out sweepHoleListRotated);
                    replacementStart += halfAngle;
                    double tangentAngle = ComputeTangentAngle(((Entity)profile).Vertices, arc.Center, arc.StartPoint, arc.StartPoint, arc.StartTangent);
                    // Replacement starts half way through the arc and ends at t0 - tangentAngle.
                    // For example, domain 0..π/2 gives replacementStart π/4 and replacementEnd
                    // -tangentAngle.
                    replacementEnd = replacementStart - halfAngle - tangentAngle;
                    subsequentStart = replacementStart;
                }
            }
            // A trailing joint exists when there is a next curve, or when this is the last curve
            // of a closed path and wraps to curves[0].
            if (index < curves.Length - 1 || (index == curves.Length - 1 && closedCurve))
            {
                if (closedCurve && index == curves.Length - 1)
                {
                    direction = GetCurveTangent(curves[0], false); // doesn't need to be signed
                }
                else
                {
                    direction = GetCurveTangent(curves[index + 1], false); // doesn't need to be signed
                }
                vector = arc.TangentAt(arc.Domain.t1);
                if (GetCutPlane(vector, direction, arc.EndPoint, false, out trailingCutoffPlane, out cutVector))
                {
                    // Subsequent range runs from the middle of the arc to t1 + tangentAngle. For
                    // example, domain 0..π/2 gives π/4..π/2+tangentAngle.
                    subsequentStart = arc.Domain.t0 + halfAngle;
                    double tangentAngle = ComputeTangentAngle(((Entity)profile).Vertices, arc.Center, arc.StartPoint, arc.EndPoint, arc.EndTangent);
                    subsequentEnd = subsequentStart + halfAngle + tangentAngle;
                    // An exact match with t0 means no leading cut has moved replacementStart, so
                    // the profile is rotated here instead. This keeps the rotation to at most once
                    // per call.
                    if (replacementStart == arc.Domain.t0)
                    {
                        replacementStart = subsequentStart;
                        replacementEnd = replacementStart - halfAngle;
                        RotateCurveCopies(profile, sweepHoleList, halfAngle, arc, out profileRotated, out sweepHoleListRotated);
                    }
                }
            }
            // The first curve of a closed path also has a leading joint with the last curve. This
            // block runs after the trailing one, so its equality check stops a second rotation of
            // the profile.
            if (index == 0 && closedCurve)
            {
                direction = GetCurveTangent(curves[curves.Length - 1], true); // needs to be signed for Lines
                vector = arc.TangentAt(arc.Domain.t0);
                if (GetCutPlane(vector, direction, arc.StartPoint, true, out leadingCutoffPlane, out cutVector))
                {
                    subsequentStart = arc.Domain.t0 + halfAngle;
                    double tangentAngle = ComputeTangentAngle(((Entity)profile).Vertices, arc.Center, arc.StartPoint, arc.StartPoint, arc.StartTangent);
                    subsequentEnd = subsequentStart + halfAngle + tangentAngle;
                    if (replacementStart == arc.Domain.t0)
                    {
                        replacementStart = subsequentStart;
                        replacementEnd = replacementStart - halfAngle;
                        RotateCurveCopies(profile, sweepHoleList, halfAngle, arc, out profileRotated, out sweepHoleListRotated);
                    }
                }
            }
            curveReplacement = new Arc(arc.Plane, arc.Center, arc.Radius, replacementStart, replacementEnd);
            // When neither range was changed both are the full domain, and subsequentArc stays
            // null.
            if (replacementStart != subsequentStart || replacementEnd != subsequentEnd)
            {
                subsequentArc = new Arc(arc.Plane, arc.Center, arc.Radius, subsequentStart, subsequentEnd);
            }
        }

        /// <summary>
        /// Clones the profile and each hole curve and rotates the clones by the given angle about
        /// modArc's plane normal through its centre; the originals are left untouched. A null hole
        /// list gives a null output list.
        /// </summary>
        internal static void RotateCurveCopies(ICurve profile, IList<ICurve> sweepHoleList, double profileModOffset, Arc modArc, out ICurve output, out IList<ICurve> output1)
        {
            output = (ICurve)((Entity)profile).Clone();
            ((Entity)output).Rotate(profileModOffset, modArc.Plane.AxisZ, modArc.Center);
            if (sweepHoleList != null)
            {
                output1 = new ICurve[sweepHoleList.Count];
                for (int index = 0; index < sweepHoleList.Count; index++)
                {
                    output1[index] = (ICurve)((Entity)sweepHoleList[index]).Clone();
                    ((Entity)output1[index]).Rotate(profileModOffset, modArc.Plane.AxisZ, modArc.Center);
                }
            }
            else
            {
                output1 = null;
            }
        }

        /// <summary>
        /// Moves the line's start and/or end outward by profileModOffset wherever a neighbouring
        /// curve meets it at an angle, and returns the lengthened line. A moved start also shifts
        /// the profile and hole copies by the same vector. For example, line (0,0,0)-(10,0,0) with
        /// offset 0.5 and cuts at both ends gives (-0.5,0,0)-(10.5,0,0), and the profile moves by
        /// (-0.5,0,0).
        /// </summary>
        internal static void TrimLineAtCutPlanes(ICurve[] curves, int index, ICurve profile, IList<ICurve> sweepHoleList, double profileModOffset, out Line curveReplacement, out Plane leadingCutoffPlane, out Plane trailingCutoffPlane, out ICurve profileModified, out IList<ICurve> sweepHoleListModified, bool closedCurve)
        {
            Line modLine = (Line)curves[index];
            Point3D startPoint = modLine.StartPoint;
            Point3D endPoint = modLine.EndPoint;
            leadingCutoffPlane = (trailingCutoffPlane = null);
            Vector3D tangent = modLine.StartTangent;
            // The profile and holes are cloned up front, so the outputs never alias the inputs
            // even when no cut is found. A null hole list yields an empty list here rather than
            // null.
            profileModified = (ICurve)((Entity)profile).Clone();
            sweepHoleListModified = new List<ICurve>();
            for (int i = 0; sweepHoleList != null && i < sweepHoleList.Count; i++)
            {
                sweepHoleListModified.Add((ICurve)((Entity)sweepHoleList[i]).Clone());
            }
            Vector3D dvAll;
            if (index > 0) // not in first step
            {
                dvAll = GetCurveTangent(curves[index - 1], true); // needs to be signed for Lines

                if (GetCutPlane(tangent, dvAll, modLine.StartPoint, true, out leadingCutoffPlane, out _))
                {
                    // now need to update the profile to lie normal to the prev and 
                    // next. Do not regen the profile, use the same vertices.
                    OffsetPoint(modLine.EndPoint, modLine.StartPoint, profileModOffset, out startPoint);
                    Vector3D offset = Vector3D.Subtract(startPoint, modLine.StartPoint);
                    ((Entity)profileModified).Translate(offset);
                    if (sweepHoleList != null)
                    {
                        // Rebuilt from fresh clones of the originals, so each hole is translated
                        // exactly once.
                        sweepHoleListModified = new ICurve[sweepHoleList.Count];
                        for (int j = 0; j < sweepHoleList.Count; j++)
                        {
                            sweepHoleListModified[j] = (ICurve)((Entity)sweepHoleList[j]).Clone();
                            ((Entity)sweepHoleListModified[j]).Translate(offset);
                        }
                    }
                }
            }

            if (index < curves.Length - 1 || (index == curves.Length - 1 && closedCurve))
            {
                if (closedCurve && index == curves.Length - 1)
                {
                    dvAll = GetCurveTangent(curves[0], false); // doesn't need to be signed
                }
                else
                {
                    dvAll = GetCurveTangent(curves[index + 1], false); // doesn't need to be signed
                }

                if (GetCutPlane(tangent, dvAll, modLine.EndPoint, false, out trailingCutoffPlane, out _))
                {
                    // Pushes the end point past the original end by profileModOffset, along the
                    // line's own direction.
                    OffsetPoint(modLine.StartPoint, modLine.EndPoint, profileModOffset, out endPoint);
                }
            }

            if (index == 0 && closedCurve)
            {
                // need to change both start and end points of first step
                dvAll = GetCurveTangent(curves[curves.Length - 1], true); // needs to be signed for Lines
                // For the first curve of a closed path, the leading joint is with the last curve;
                // on a straight joint startPoint is unchanged and the translation below is zero.
                if (GetCutPlane(tangent, dvAll, modLine.StartPoint, true, out leadingCutoffPlane, out _))
                {
                    OffsetPoint(modLine.EndPoint, modLine.StartPoint, profileModOffset, out startPoint);
                }
                Vector3D offset2 = Vector3D.Subtract(startPoint, modLine.StartPoint);
                // Re-cloned from the original profile, so the translation is applied to an unmoved
                // copy.
                profileModified = (ICurve)((Entity)profile).Clone();
                ((Entity)profileModified).Translate(offset2);
                if (sweepHoleList != null)
                {
                    sweepHoleListModified = new ICurve[sweepHoleList.Count];
                    for (int k = 0; k < sweepHoleList.Count; k++)
                    {
                        sweepHoleListModified[k] = (ICurve)((Entity)sweepHoleList[k]).Clone();
                        ((Entity)sweepHoleListModified[k]).Translate(offset2);
                    }
                }
            }

            curveReplacement = new Line(startPoint, endPoint);
        }
        /// <summary>
        /// Like TrimLineAtCutPlanes, but it returns the two extension pieces instead of a
        /// lengthened line. curveReplacement runs from the pushed-back start to the original start,
        /// and subsequentLine from the original end to the pushed-forward end. If an end has no
        /// cut, its piece has zero length. For example, a unit-tangent line (0,0,0)-(10,0,0) with
        /// offset 0.5 and both cuts gives (-0.5,0,0)-&gt;(0,0,0) and (10,0,0)-&gt;(10.5,0,0).
        /// </summary>
        internal static void SplitLineEnds(ICurve[] curves, int index, ICurve profile, IList<ICurve> sweepHoleList, double profileModOffset, out Line curveReplacement, out Line subsequentLine, out Plane leadingCutoffPlane, out Plane trailingCutoffPlane, out ICurve profileModified, out IList<ICurve> sweepHoleListModified, bool closedCurve)
        {
            // a cutting plane perpendicular to both curves
            Vector3D point;
            Vector3D direction;
            ICurve curve = curves[index];
            Vector3D tangent = curve.StartTangent;
            Point3D startPoint = curve.StartPoint;
            Point3D endPoint = curve.EndPoint;
            leadingCutoffPlane = (trailingCutoffPlane = null);

            profileModified = (ICurve)((Entity)profile).Clone();
            // A null hole list gives an empty list; when holes exist, each is a clone.
            sweepHoleListModified = new List<ICurve>();
            for (int i = 0; sweepHoleList != null && i < sweepHoleList.Count; i++)
            {
                sweepHoleListModified.Add((ICurve)((Entity)sweepHoleList[i]).Clone());
            }
            // The closed-path wrap at index 0 is handled before the index>0 case here; the two
            // conditions never both hold.
            if (index == 0 && closedCurve)
            {
                // need to change both start and end points of first step
                direction = GetCurveTangent(curves[curves.Length - 1], true); // needs to be signed for Lines
                if (GetCutPlane(tangent, direction, curve.StartPoint, true, out leadingCutoffPlane, out point))
                {
                    // Steps back along the start tangent by profileModOffset.
                    startPoint = curve.StartPoint + tangent * -profileModOffset; // move it backwards by the offset
                }

                point = Vector3D.Subtract(startPoint, curve.StartPoint);
                profileModified = (ICurve)((Entity)profile).Clone();
                ((Entity)profileModified).Translate(point);
                if (sweepHoleList != null)
                {
                    sweepHoleListModified = new ICurve[sweepHoleList.Count];
                    for (int k = 0; k < sweepHoleList.Count; k++)
                    {
                        sweepHoleListModified[k] = (ICurve)((Entity)sweepHoleList[k]).Clone();
                        ((Entity)sweepHoleListModified[k]).Translate(point);
                    }
                }
            }

            if (index > 0) // not in first step
            {
                // needs a leading plane normal to both tangents
                direction = GetCurveTangent(curves[index - 1], true); // needs to be signed for Lines
                if (GetCutPlane(tangent, direction, curve.StartPoint, true, out leadingCutoffPlane, out point))
                {
                    startPoint = curve.StartPoint + tangent * -profileModOffset; // move it backwards by the offset
                    Vector3D offset = Vector3D.Subtract(startPoint, curve.StartPoint);
                    ((Entity)profileModified).Translate(offset);
                    if (sweepHoleList != null)
                    {
                        sweepHoleListModified = new ICurve[sweepHoleList.Count];
                        for (int j = 0; j < sweepHoleList.Count; j++)
                        {
                            sweepHoleListModified[j] = (ICurve)((Entity)sweepHoleList[j]).Clone();
                            ((Entity)sweepHoleListModified[j]).Translate(offset);
                        }
                    }
                }
            }

            // The end joint is measured with the end tangent, which matters when curves[index] is
            // not straight.
            tangent = curve.EndTangent;
            if (index < curves.Length - 1 || (index == curves.Length - 1 && closedCurve))
            {
                if (closedCurve && index == curves.Length - 1)
                {
                    direction = GetCurveTangent(curves[0], false); // doesn't need to be signed
                }
                else
                {
                    direction = GetCurveTangent(curves[index + 1], false); // doesn't need to be signed
                }

                if (GetCutPlane(tangent, direction, curve.EndPoint, false, out trailingCutoffPlane, out point))
                {
                    OffsetPoint(curve.StartPoint, curve.EndPoint, profileModOffset, out endPoint);
                    // Steps forward from the original end along the end tangent by
                    // profileModOffset; this is the value used for subsequentLine.
                    endPoint = curve.EndPoint + tangent * profileModOffset; // move it forward by the offset
                }
            }

            curveReplacement = new Line(startPoint, curve.StartPoint);
            subsequentLine = new Line(curve.EndPoint, endPoint);
        }
        /// <summary>
        /// Builds a segment through point parallel to the chosen axis. It reaches past the pt0..pt1
        /// range by extension = 1 + the diagonal of the box between them. With a diagonal of 5 the
        /// extension is 6, so on X the segment runs from pt0.X-6 to pt1.X+6 at point's Y and Z. A
        /// non-zero rotationAngle tilts the segment about two axes through point. It then resets
        /// the end coordinates on the chosen axis to pt0-1 and pt1+1.
        /// </summary>
        internal static Segment3D CreateBoundingSegment(Point3D point, ExtensionDirection sweepPathAxis, Point3D pt0, Point3D pt1, double rotationAngle)
        {
            Size3D size = new Size3D(pt0, pt1);
            double extension = 1.0 + size.Diagonal;
            Point3D segmentEnd;
            Point3D segmentStart;
            Line line;
            switch (sweepPathAxis)
            {
                case ExtensionDirection.X:
                    segmentEnd = new Point3D(((Point2D)pt1).X + extension, ((Point2D)point).Y, point.Z);
                    segmentStart = new Point3D(((Point2D)pt0).X - extension, ((Point2D)point).Y, point.Z);
                    line = new Line(segmentStart, segmentEnd);

                    // Two rotations by the same angle, about Z then Y, both through point.
                    if (rotationAngle != 0.0)
                    {
                        line.Rotate(rotationAngle, Vector3D.AxisZ, point);
                        line.Rotate(rotationAngle, Vector3D.AxisY, point);
                        ((Point2D)line.StartPoint).X = ((Point2D)pt0).X - 1.0;
                        ((Point2D)line.EndPoint).X = ((Point2D)pt1).X + 1.0;
                    }
                    break;
                case ExtensionDirection.Y:
                    segmentEnd = new Point3D(((Point2D)point).X, ((Point2D)pt1).Y + extension, point.Z);
                    segmentStart = new Point3D(((Point2D)point).X, ((Point2D)pt0).Y - extension, point.Z);
                    line = new Line(segmentStart, segmentEnd);

                    if (rotationAngle != 0.0)
                    {
                        // For the Y axis the tilt is about X and then Z.
                        line.Rotate(rotationAngle, Vector3D.AxisX, point);
                        line.Rotate(rotationAngle, Vector3D.AxisZ, point);
                        ((Point2D)line.StartPoint).Y = ((Point2D)pt0).Y - 1.0;
                        ((Point2D)line.EndPoint).Y = ((Point2D)pt1).Y + 1.0;
                    }
                    break;
                case ExtensionDirection.Z:
                    segmentEnd = new Point3D(((Point2D)point).X, ((Point2D)point).Y, pt1.Z + extension);
                    segmentStart = new Point3D(((Point2D)point).X, ((Point2D)point).Y, pt0.Z - extension);
                    line = new Line(segmentStart, segmentEnd);
                    if (rotationAngle != 0.0)
                    {
                        line.Rotate(rotationAngle, Vector3D.AxisY, point);
                        line.Rotate(rotationAngle, Vector3D.AxisX, point);
                        line.StartPoint.Z = pt0.Z - 1.0;
                        line.EndPoint.Z = pt1.Z + 1.0;
                    }
                    break;
                // Any value other than X or Y is handled exactly as Z.
                default:
                    segmentEnd = new Point3D(((Point2D)point).X, ((Point2D)point).Y, pt1.Z + extension);
                    segmentStart = new Point3D(((Point2D)point).X, ((Point2D)point).Y, pt0.Z - extension);
                    line = new Line(segmentStart, segmentEnd);
                    if (rotationAngle != 0.0)
                    {
                        line.Rotate(rotationAngle, Vector3D.AxisY, point);
                        line.Rotate(rotationAngle, Vector3D.AxisX, point);
                        line.StartPoint.Z = pt0.Z - 1.0;
                        line.EndPoint.Z = pt1.Z + 1.0;
                    }
                    break;
            }
            // The result is built from the line's two vertices after any rotation and coordinate
            // reset.
            return new Segment3D(line.Vertices[0], line.Vertices[1]);
        }

        /// <summary>
        /// Accumulates the box of the visible entities into boxMin/boxMax. These start at the
        /// opposite extremes so the first contribution replaces them. hasFiniteBoundaries starts
        /// true and is cleared as soon as any entity contributes. A true result therefore means
        /// nothing was added and the box still holds the sentinel values.
        /// </summary>
        internal static void GetVisibleBounds(IList<Entity> entList, TraversalParams data, out Point3D boxMin, out Point3D boxMax, out bool hasFiniteBoundaries)
        {
            hasFiniteBoundaries = true;
            boxMin = Point3D.MaxValue;
            boxMax = Point3D.MinValue;

            // Every block's regenerated flag is cleared before any block reference in the list is
            // measured.
            foreach (Block block in data.Blocks)
            {
                block.regenerated = false;
            }

            int count = entList.Count;
            LayerKeyedCollection layers = data.Environment.Layers;
            attributeReferenceVisibilityType attributeReferenceVisibilityMode = data.Environment.AttributeReferenceVisibilityMode;
            for (int i = 0; i < count; i++)
            {
                Entity entity = entList[i];
                // Visibility is checked against the environment's layers and attribute-reference
                // mode; hidden entities add nothing.
                if (entity.IsVisible(null, layers, attributeReferenceVisibilityMode))
                {
                    if (entity is BlockReference)
                    {
                        ((BlockReference)entity).GetBlockBoundingBox(data, out var boundingBox, out var boundingBox2);
                        // A block box whose min X is greater than its max X is treated as empty
                        // and skipped.
                        if (((Point2D)boundingBox).X <= ((Point2D)boundingBox2).X)
                        {
                            Utility.UpdateMinMaxQuick(boundingBox, boxMin, boxMax);
                            Utility.UpdateMinMaxQuick(boundingBox2, boxMin, boxMax);
                            hasFiniteBoundaries = false;
                        }
                    }
                    else if (entity.CombineBoundingBox(data.Transformation, boxMin, boxMax))
                    {
                        hasFiniteBoundaries = false;
                    }
                }
            }

            // After measuring, the open block's convex hull is set to null.
            data.Environment.OpenBlock.ConvexHull = null;
        }
        /// <summary>
        /// Same accumulation, but visibility comes from the entity's own flag and its layer in
        /// traversalLayers. An entity whose layer name is missing from the collection is skipped.
        /// CombineBoundingBox is only called once all visibility tests pass, and it gets no
        /// transformation.
        /// </summary>
        internal static void GetVisibleBounds(IList<Entity> entList, LayerKeyedCollection traversalLayers, out Point3D boxMin, out Point3D boxMax, out bool hasFiniteBoundaries)
        {
            hasFiniteBoundaries = true;
            boxMin = Point3D.MaxValue;
            boxMax = Point3D.MinValue;

            int count = entList.Count;
            for (int i = 0; i < count; i++)
            {
                Entity entity = entList[i];
                if (traversalLayers.TryGetValue(entity.LayerName, out var value) && traversalLayers[entity.LayerName].Visible && entity.Visible && entity.CombineBoundingBox(null, boxMin, boxMax))
                {
                    hasFiniteBoundaries = false;
                }
            }
        }
        /// <summary>
        /// Computes the min and max of the points of all 3d models.
        /// Returned value is stored in boxMin and boxMax. 
        /// </summary>
        /// <param name="entList"></param>
        /// <param name="boxMin"></param>
        /// <param name="boxMax"></param>
        public static void ComputeMinMax(IList<Entity> entList, out Point3D boxMin, out Point3D boxMax)
        {
            // All entities are included regardless of visibility or layer; an empty list leaves
            // the sentinel extremes in place.
            boxMin = Point3D.MaxValue;
            boxMax = Point3D.MinValue;

            foreach (Entity entity in entList)
            {
                entity.CombineBoundingBox(null, boxMin, boxMax);
            }
        }

        /// <summary>
        /// Only Line and Arc curves are moved; curves of any other type are left where they are.
        /// </summary>
        internal static void TranslateCurves(ICurve[] curves, Vector3D offset)
        {
            foreach (ICurve curve in curves)
            {
                if (curve is Line)
                {
                    ((Line)curve).Translate(offset);
                }
                else if (curve is Arc)
                {
                    ((Arc)curve).Translate(offset);
                }
            }
        }
        /// <summary>
        /// Every curve is rotated in place by angle about axis through origin, whatever its type.
        /// </summary>
        internal static void RotateCurves(ICurve[] curves, double angle, Vector3D axis, Point3D origin)
        {
            foreach (ICurve curve in curves)
            {
                ((Entity)curve).Rotate(angle, axis, origin);
            }
        }
        internal static void TranslateCurves(ICurve[] curves, Line lineReplacement)
        {
            foreach (ICurve curve in curves)
            {
                // The offset is the vector from lineReplacement's start to its end, so every curve
                // moves by the same amount.
                Vector3D offset = Vector3D.Subtract(lineReplacement.EndPoint, lineReplacement.StartPoint);
                ((Entity)curve).Translate(offset);
            }
        }
        /// <summary>
        /// Checks that profile first and path second can be swept, throwing an EyeshotException at
        /// the first failed check. It finds the profile's plane, requires second to consist only of
        /// lines, circles and linear paths, and requires the path's first direction not to lie in
        /// that plane. It also requires the path to start within 0.001 of the plane. When create is
        /// true, first must also be closed.
        /// </summary>
        internal static void ValidateProfileCurve(ICurve first, ICurve second, double tol, bool create)
        {
            if (create && !first.IsClosed)
            {
                throw new EyeshotException(Mesh.LookupKey);
            }

            Vector3D vector;
            Plane plane;
            // A curved profile must be planar within ten times tol, and that plane is used. A
            // straight profile has no plane of its own, so one is built from the path's start
            // point and the two start tangents.
            if (!(first is Line) && !first.IsLinear(tol * 10.0, out var _))
            {
                if (!first.IsPlanar(tol * 10.0, out plane))
                {
                    throw new EyeshotException(global::StringResolver.Lookup(965898627));
                }
            }
            else
            {
                vector = Vector3D.Cross(second.StartTangent, first.StartTangent);
                // A near-zero cross product means the profile line and the path start parallel, so
                // no plane can be formed.
                if (vector.Length < 1E-09)
                {
                    throw new EyeshotException(global::StringResolver.Lookup(965898719));
                }

                plane = new Plane(second.StartPoint, first.StartTangent, vector);
            }

            ICurve[] curves = second.GetIndividualCurves();
            foreach (ICurve curve in curves)
            {
                if (!(curve is Line) && !(curve is Circle) && !(curve is LinearPath))
                {
                    throw new EyeshotException(global::StringResolver.Lookup(965898592));
                }
            }

            vector = GetCurveTangent(curves[0], false);
            // Rejects a path whose first tangent is perpendicular to the plane normal within 0.001
            // rad, which means the path lies in the profile plane.
            if (Math.Abs(Math.Abs(Vector3D.AngleBetween(vector, plane.AxisZ)) - 1.5707963267948966) < 0.001)
            {
                throw new EyeshotException(global::StringResolver.Lookup(965898496));
            }

            if (Math.Abs(plane.DistanceTo(second.StartPoint)) > 0.001)
            {
                throw new EyeshotException(global::StringResolver.Lookup(965898467));
            }
        }

        /// <summary>
        /// Sorts contiguous (ordered closed/open) curves and orients them wherever necessary.
        /// </summary>
        /// <param name="curveList">A collection of compatible ordered curves.</param>
        /// <remarks>Order and direction of elements in the list is changed.</remarks>
        public static void SortAndOrient(IList<ICurve> curveList)
        {
            // Chains clones of the curves and writes the clones back into curveList, so the
            // caller's list ends up holding new, reordered objects. The original curve objects are
            // left unchanged. An empty list is returned as it is.
            int count = curveList.Count;
            if (count == 0)
            {
                return;
            }
            List<ICurve> list = new List<ICurve>(curveList.Count);
            for (int i = 0; i < count; i++)
            {
                Entity entity = (Entity)((Entity)curveList[i]).Clone();
                list.Add((ICurve)entity);
            }

            List<ICurve> sorted = ChainCurves(count, list, false);
            for (int j = 0; j < count; j++)
            {
                curveList[j] = sorted[j];
            }
        }

        /// <summary>
        /// Sorts contiguous (ordered closed/open) curves and orients them wherever necessary.
        /// </summary>
        /// <param name="curveList">A collection of compatible ordered curves.</param>
        /// <param name="closureTol">Tolerance to assume closure after sorting and orientting procedures.</param>
        /// <remarks>Order and direction of elements in the list is changed.</remarks>
        public static void SortAndOrient(IList<ICurve> curveList, double closureTol)
        {
            SortAndOrient(curveList, false, false, closureTol);
        }

        /// <summary>
        /// Sorts contiguous (ordered closed/open) curves and orients them wherever necessary.
        /// </summary>
        /// <param name="curveList">A collection of compatible ordered curves.</param>
        /// <param name="reverseVertices">If true the vertices array of each entity in curveList is reversed.</param>
        /// <param name="assumeClosed">If true curves are assumed closed.</param>
        /// <param name="closureTol">Tolerance to assume closure after sorting and orientting procedures.</param>
        /// <remarks>Order and direction of elements in the list is changed.</remarks>
        public static void SortAndOrient(IList<ICurve> curveList, bool reverseVertices, bool assumeClosed, double closureTol = 0)
        {
            // Chains clones like the overload above. Each clone's EntityData is wrapped with its
            // original index, so a closed result can be rotated to begin with the original first
            // curve. The caller's EntityData is put back once the curves are in their new order.
            int count = curveList.Count;
            if (count == 0)
            {
                return;
            }
            List<ICurve> list = new List<ICurve>(curveList.Count);
            for (int i = 0; i < count; i++)
            {
                Entity entity = (Entity)((Entity)curveList[i]).Clone();
                entity.EntityData = new Tuple<int, object>(i, ((Entity)curveList[i]).EntityData);
                // The vertices array is copied into a new array so that reversals during chaining
                // change only the clone.
                if (reverseVertices && ((Entity)curveList[i]).Vertices != null)
                {
                    Point3D[] vertices = ((Entity)curveList[i]).Vertices;
                    entity.Vertices = new Point3D[vertices.Length];
                    Array.Copy(vertices, entity.Vertices, vertices.Length);
                }

                list.Add((ICurve)entity);
            }

            List<ICurve> sorted = ChainCurves(count, list, reverseVertices);
            // With the default closureTol of 0, the chain only counts as closed when its ends
            // coincide exactly, unless assumeClosed is set.
            bool isClosed = assumeClosed || Point3D.Distance(sorted[0].StartPoint, sorted[sorted.Count - 1].EndPoint) <= closureTol;
            ICurve[] sortedArray = sorted.ToArray();
            if (isClosed)
            {
                // Rotating left until original index 0 is first keeps the loop's starting curve.
                // For example, a chained order with indices 2,0,1 becomes 0,1,2. That first curve
                // may have been reversed during chaining.
                while (((Tuple<int, object>)((Entity)sortedArray[0]).EntityData).Item1 != 0)
                {
                    Utility.RotateLeft<ICurve>(sortedArray);
                }
            }

            for (int j = 0; j < curveList.Count; j++)
            {
                curveList[j] = sortedArray[j];
                ((Entity)curveList[j]).EntityData = ((Tuple<int, object>)((Entity)curveList[j]).EntityData).Item2;
            }
        }

        /// <summary>
        /// Builds a chain greedily, starting from the first curve. On each pass it finds the
        /// remaining curve nearest the chain's start and the one nearest its end, and attaches the
        /// closer one, flipping it first when FindNearestCurve reports that it must be reversed. A
        /// tie goes to the end. remainingList is emptied by the process.
        /// </summary>
        private static List<ICurve> ChainCurves(int capacity, List<ICurve> remainingList, bool findReverse)
        {
            List<ICurve> list = new List<ICurve>(capacity);
            list.Add(remainingList[0]);
            remainingList.RemoveAt(0);
            Point3D startPoint = list[0].StartPoint;
            Point3D endPoint = list[0].EndPoint;
            while (remainingList.Count > 0)
            {
                int index = FindNearestCurve(startPoint, remainingList, true, out var nearestDistSqrd, out var isReversed);
                int index2 = FindNearestCurve(endPoint, remainingList, false, out var nearestDistSqrd2, out var isReversed2);
                if (nearestDistSqrd < nearestDistSqrd2)
                {
                    if (isReversed)
                    {
                        ReverseCurve(remainingList[index], findReverse);
                    }

                    // A curve attached at the front becomes the new chain start, so the next
                    // search measures from its start point.
                    list.Insert(0, remainingList[index]);
                    remainingList.RemoveAt(index);
                    startPoint = list[0].StartPoint;
                }
                else
                {
                    if (isReversed2)
                    {
                        ReverseCurve(remainingList[index2], findReverse);
                    }

                    list.Add(remainingList[index2]);
                    remainingList.RemoveAt(index2);
                    endPoint = list[list.Count - 1].EndPoint;
                }
            }

            return list;
        }

        /// <summary>
        /// Always reverses the curve itself. When findReverse is set and vertices exist, the vertex
        /// data is also adjusted. For curve types other than Line and LinearPath, the vertex array
        /// order is reversed as well. When the vertices are PointTangent but not InterPoint, every
        /// stored tangent is negated so it points along the new direction.
        /// </summary>
        internal static void ReverseCurve(ICurve curve, bool findReverse)
        {
            curve.Reverse();
            if (((Entity)curve).Vertices != null && findReverse)
            {
                if (!(curve is Line) && !(curve is LinearPath))
                {
                    Array.Reverse(((Entity)curve).Vertices);
                }

                if (((Entity)curve).Vertices[0] is PointTangent && !(((Entity)curve).Vertices[0] is InterPoint))
                {
                    for (int j = 0; j < ((Entity)curve).Vertices.Length; j++)
                    {
                        PointTangent pointTangent = (PointTangent)((Entity)curve).Vertices[j];
                        pointTangent.Tx = -pointTangent.Tx;
                        pointTangent.Ty = -pointTangent.Ty;
                        pointTangent.Tz = -pointTangent.Tz;
                    }
                }
            }
        }

        /// <summary>
        /// Checks that each curve is oriented to follow the previous one, including the wrap from
        /// the last curve back to the first. Only the order is compared: a curve fails when its end
        /// is closer than its start to the previous end. No distance tolerance is applied, so a gap
        /// does not make the check fail. A single curve always passes.
        /// </summary>
        internal static bool IsContinuousLoop(IList<ICurve> list)
        {
            int count = list.Count;
            if (count == 1)
            {
                return true;
            }

            Point3D previousEnd = list[0].EndPoint;
            for (int i = 1; i < count; i++)
            {
                ICurve curve = list[i];
                double startDistance = Point3D.DistanceSquared(curve.StartPoint, previousEnd);
                // For example, with the previous end at (10,0,0), a curve running
                // (20,0,0)->(10,0,0) fails because its end is 0 away and its start is 10 away.
                if (Point3D.DistanceSquared(curve.EndPoint, previousEnd) < startDistance)
                {
                    return false;
                }

                previousEnd = curve.EndPoint;
            }

            // The wrap-around check tests whether the first curve starts at the last curve's end,
            // which the loop left in previousEnd.
            ICurve firstCurve = list[0];
            double firstStartDistance = Point3D.DistanceSquared(firstCurve.StartPoint, previousEnd);
            if (Point3D.DistanceSquared(firstCurve.EndPoint, previousEnd) < firstStartDistance)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Gets the smallest significantly non-zero dimension of a Shape.
        /// </summary>
        /// <param name="dimension">The dimension of a shape; Typically a Shape's BoundingBox</param>
        /// <returns>The smallest dimension that is greater than 1e-06 for any of the 3 dimensions of size.
        ///          Returns the largest of the three dimensions if the others are smaller than 1e-06 tolerance.</returns>
        internal static double GetMinimumExtent(Size3D dimension)
        {
            // An X or Y of almost zero is ignored by taking the larger of the two. For example,
            // size (0,5,2) gives planarMin 5 and a result of 2.
            double planarMin = Math.Min(dimension.X, dimension.Y);
            if (planarMin < 1E-06)
            {
                planarMin = Math.Max(dimension.X, dimension.Y);
            }

            double result = Math.Min(planarMin, dimension.Z);
            // Same rule for Z: size (0,0,3) gives planarMin 0, then min 0, which is replaced by
            // max(0,3) = 3.
            if (result < 1E-06)
            {
                result = Math.Max(planarMin, dimension.Z);
            }

            return result;
        }

        /// <summary>
        /// The mitre plane at the joint of two curves: through the joint point, with the normal
        /// halfway between the curve's tangent and its neighbour's, so it cuts both at the same
        /// angle. cutVector is the bend axis (normal to both tangents). Returns false when the
        /// tangents are parallel, where no cut is needed.
        /// </summary>
        internal static bool GetCutPlane(Vector3D tangent, Vector3D neighbourTangent, Point3D jointPoint, bool leading, out Plane cutPlane, out Vector3D cutVector)
        {
            // Works on clones so normalizing does not change the caller's vectors; the leading
            // flag does not affect the result.
            Vector3D t1 = (Vector3D)tangent.Clone();
            Vector3D t2 = (Vector3D)neighbourTangent.Clone();
            t1.Normalize();
            t2.Normalize();
            cutVector = Vector3D.Cross(t1, t2);
            cutPlane = null;

            // Parallel and anti-parallel tangents both give a near-zero cross product and return
            // false with a null plane.
            if (cutVector.Length < 1e-9)
                return false;

            // The normalized sum bisects the two tangents. For example, t1 (1,0,0) and t2 (0,1,0)
            // give cutVector (0,0,1) and normal (1,1,0)/√2.
            Vector3D normal = t1 + t2;
            normal.Normalize();
            cutPlane = new Plane(jointPoint, normal);
            return true;
        }

        /// <summary>
        /// The point 'to' moved on by distance along the direction from 'from' to 'to'.
        /// </summary>
        internal static void OffsetPoint(Point3D from, Point3D to, double distance, out Point3D result)
        {
            // For example, from (0,0,0), to (10,0,0) and distance 0.5 give (10.5,0,0); a negative
            // distance would move back towards from.
            Vector3D direction = new Vector3D(from, to);
            direction.Normalize();
            result = to + direction * distance;
        }

        /// <summary>
        /// The axis along which a point is extended into a bounding segment (see CreateBoundingSegment).
        /// </summary>
        internal enum ExtensionDirection
        {
            X,
            Y,
            Z
        }
    }
}
