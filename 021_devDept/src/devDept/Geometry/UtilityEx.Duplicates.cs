using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
    // CleanDuplicates, brought from 028's other version of this part of UtilityEx.
    public partial class UtilityEx
    {
        /// <summary>
        /// Method to remove completely overlapping ICurve entities (no one starting/ending in the middle of another)
        /// </summary>
        /// <param name="contour">The Contour to be checked</param>
        public static ICurve[] CleanDuplicates(IList<ICurve> contour)
        {
            IList<ICurve> discardedList = new List<ICurve>();
            return GetUniqueCurves(contour, discardedList);
        }

        /// <summary>
        /// Of two equal curves, only the earlier one is left out of the result. The later one is
        /// tested again on its own turn and is kept unless a still later curve matches it. Both
        /// curves of every match go into discardedList, so a curve can appear there more than once.
        /// </summary>
        internal static ICurve[] GetUniqueCurves(IList<ICurve> contour, IList<ICurve> discardedList)
        {
            ICurve curve1;
            ICurve curve2;
            bool found;
            List<ICurve> contour_new = new List<ICurve>();

            for (int i = 0; i < contour.Count; i++)
            {
                curve1 = contour[i];
                found = false;

                for (int j = i + 1; j < contour.Count; j++)
                {
                    curve2 = contour[j];
                    if (curve1 is Line && curve2 is Line) 
                    {
                        Line line1 = (Line)curve1;
                        Line line2 = (Line)curve2;
                        // Lines match only with the same start and end, in the same order and by
                        // exact equality. A reversed copy is kept here. RemoveOpposingCurvePairs
                        // handles that case.
                        if (line1.Vertices[0] == line2.Vertices[0] && line1.Vertices[1] == line2.Vertices[1])
                        {
                            found = true;
                            discardedList.Add(curve1);
                            discardedList.Add(curve2);
                            break;
                        }
                    }
                    else if (curve1 is Arc && curve2 is Arc)
                    {
                        Arc arc1 = (Arc)curve1;
                        Arc arc2 = (Arc)curve2;
                        // Arcs need exact equality of centre, radius, both angle limits and both
                        // plane axes. Any rounding difference keeps both arcs.
                        if (arc1.Center == arc2.Center && arc1.Radius == arc2.Radius &&
                            arc1.Domain.t0 == arc2.Domain.t0 && arc1.Domain.t1 == arc2.Domain.t1 &&
                            arc1.Plane.AxisZ == arc2.Plane.AxisZ && arc1.Plane.AxisX == arc2.Plane.AxisX)
                        {
                            found = true;
                            discardedList.Add(curve1);
                            discardedList.Add(curve2);
                            break;
                        }
                    }
                    else if (curve1 is Circle && curve2 is Circle)
                    {
                        Circle arc1 = (Circle)curve1;
                        Circle arc2 = (Circle)curve2;
                        // A full circle has no start angle, so only the centre, radius and normal
                        // are compared. AxisX is not compared.
                        if (arc1.Center == arc2.Center && arc1.Radius == arc2.Radius &&
                            arc1.Plane.AxisZ == arc2.Plane.AxisZ)
                        {
                            found = true;
                            discardedList.Add(curve1);
                            discardedList.Add(curve2);
                            break;
                        }
                    }
                    else if (curve1 is EllipticalArc && curve2 is EllipticalArc)
                    {
                        EllipticalArc arc1 = (EllipticalArc)curve1;
                        EllipticalArc arc2 = (EllipticalArc)curve2;
                        if (arc1.Center == arc2.Center && arc1.RadiusX == arc2.RadiusX && arc1.RadiusY == arc2.RadiusY &&
                            arc1.Domain.t0 == arc2.Domain.t0 && arc1.Domain.t1 == arc2.Domain.t1 &&
                            arc1.Plane.AxisZ == arc2.Plane.AxisZ && arc1.Plane.AxisX == arc2.Plane.AxisX)
                        {
                            found = true;
                            discardedList.Add(curve1);
                            discardedList.Add(curve2);
                            break;
                        }
                    }
                    else if (curve1 is Ellipse && curve2 is Ellipse)
                    {
                        Ellipse arc1 = (Ellipse)curve1;
                        Ellipse arc2 = (Ellipse)curve2;
                        if (arc1.Center == arc2.Center && arc1.RadiusX == arc2.RadiusX && arc1.RadiusY == arc2.RadiusY &&
                            arc1.Plane.AxisZ == arc2.Plane.AxisZ && arc1.Plane.AxisX == arc2.Plane.AxisX)
                        {
                            found = true;
                            discardedList.Add(curve1);
                            discardedList.Add(curve2);
                            break;
                        }
                    }
                    else if (curve1 is Curve && curve2 is Curve)
                    {
                        Curve spline1 = (Curve)curve1;
                        Curve spline2 = (Curve)curve2;

                        // The first check is a quick filter on control point count, knot count and
                        // degree. The control points are then compared in the same order, and then
                        // in reverse order, so a reversed copy of a spline also counts as a
                        // duplicate. The knot values themselves are never compared.
                        if (spline1.ControlPointCount() == spline2.ControlPointCount() && spline1.KnotVector.Length == spline2.KnotVector.Length && spline1.Degree == spline2.Degree)
                        {
                            found = true;

                            for (int iCpt = 0; iCpt < spline1.ControlPointCount(); iCpt++)
                            {
                                if (spline1.ControlPoints[iCpt] != spline2.ControlPoints[iCpt])
                                {
                                    found = false;
                                    break;
                                }
                            }

                            if (!found)
                            {
                                found = true;

                                for (int iCpt = 0; iCpt < spline1.ControlPointCount(); iCpt++)
                                {
                                    if (spline1.ControlPoints[iCpt] != spline2.ControlPoints[spline1.ControlPointCount() - 1 - iCpt])
                                    {
                                        found = false;
                                        break;
                                    }
                                }
                            }
                        }

                        if (found)
                        {
                            discardedList.Add(curve1);
                            discardedList.Add(curve2);
                            break;
                        }
                    }
                }

                // found is still true at this point only when a later curve matched this one.
                if (!found)
                    contour_new.Add(curve1);
            }

            return contour_new.ToArray();
        }
    }
}
