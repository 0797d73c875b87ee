/*
 * Holds the plane-section and surface-intersection entry points of a Brep, along with a helper
 * that splits edges shared between two pairs of trim curves. SplitSharedEdges takes two 3D curves,
 * each paired with two trim curves. Depending on a direction value, it projects the endpoints of
 * one 3D curve onto the other. Wherever an endpoint lands strictly inside the other curve's
 * domain, that 3D curve and both of its trim curves are split at that spot. The kept pieces, or
 * the untouched inputs when nothing splits, are appended to three caller lists, and
 * ApplyCurvePropertiesTo carries edge index and flags from each source onto its pieces. Section
 * and Intersection both forward to an Intersection overload, passing null for whichever of surface
 * or plane is not used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Represents a Brep (boundary representation) formed by one or more Faces. A Face is a bounded portion of a Surface.
    /// </summary>
    public partial class Brep : Entity, IFace, IFaceSelectable
    {
        /// <summary>
        /// Here A and D are 3D curves, B and C are trim curves tied to A, and E and F are trim
        /// curves tied to D. The method appends to listA, listB and listC but never clears them. It
        /// returns false when direction is not top, left or right, or when a SplitBy result is
        /// empty or its piece count differs between a 3D curve and its trim curves. If that check
        /// fails on the D side, the entries already appended for A stay in the lists. et is the
        /// tolerance given to Domain.Includes, and tol2 the one given to PointInversion.
        /// </summary>
        internal static bool SplitSharedEdges(ICurve curveA, ICurve curveB, ICurve curveC, ICurve curveD, ICurve curveE, ICurve curveF, List<ICurve> listA, List<ICurve> listB, List<ICurve> listC, UtilityEx.bav direction, double et, double tol2)
        {
            // A and D are cloned because one of them may be reversed below. Only the clones are
            // projected onto; the original curveA and curveD are what get split and added. B, C, E
            // and F are only cast.
            ICurve aClone = (ICurve)((Entity)curveA).Clone();
            TrimCurve bClone = (TrimCurve)curveB;
            TrimCurve cClone = (TrimCurve)curveC;
            ICurve dClone = (ICurve)((Entity)curveD).Clone();
            TrimCurve eClone = (TrimCurve)curveE;
            TrimCurve fClone = (TrimCurve)curveF;

            // When the two edges run in opposite directions, one clone is flipped so its
            // StartPoint and EndPoint match the other's orientation. The top direction flips A;
            // left and right flip D.
            if (Vector3D.AreOpposite(aClone.StartTangent, dClone.StartTangent))
                if (direction == UtilityEx.bav.top) aClone.Reverse();
                else dClone.Reverse();

            // Split locations collect here: 3D points for A and D, and surface parameters for the
            // trim curves, stored in the X and Y of a Point3D.
            List<Point3D> aPointList = new List<Point3D>(2);
            List<Point3D> dPointList = new List<Point3D>(2);
            List<Point3D> bPointList = new List<Point3D>(2);
            List<Point3D> cPointList = new List<Point3D>(2);
            List<Point3D> ePointList = new List<Point3D>(2);
            List<Point3D> fPointList = new List<Point3D>(2);

            // These flags record whether the piece attached to the start or to the end of A or D
            // is kept.
            bool aFirstSplit = false, aLastSplit = false, dFirstSplit = false, dLastSplit = false;

            // The stored end points of B and E supply known surface parameters for a split point,
            // so point inversion can be skipped when their owner surface matches.
            InitialPoint b_end_ip = ((TrimCurve)bClone).endIp;
            InitialPoint b_start_ip = ((TrimCurve)bClone).startIp;
            InitialPoint d_end_ip = ((TrimCurve)eClone).endIp;
            InitialPoint d_start_ip = ((TrimCurve)eClone).startIp;

            // check if split can be created 
            if (direction == UtilityEx.bav.top)
            {
                // In the top case, A's endpoints are projected onto D, so only D, E and F can be
                // split.
                dClone.Project(aClone.StartPoint, out double par);
                // A split is requested only when par falls within D's domain (to et) and is not
                // equal to either end. For a domain of [0, 10], par 4 is accepted, while par 0 or
                // 10 is rejected.
                if (dClone.Domain.Includes(par, et) && !Utility.AreEqual(par, dClone.Domain.Low, dClone.Domain.Length) && !Utility.AreEqual(par, dClone.Domain.High, dClone.Domain.Length))
                {
                    dPointList.Add(aClone.StartPoint);
                    Point2D v1, v2;

                    // The u,v pair of b_start_ip is reused when vxq is set and its owner is E's
                    // surface. Otherwise the 3D point is inverted onto E's surface with tol2.
                    if (b_start_ip.vxq && b_start_ip.startPointCurveOwner == ((TrimCurve)eClone).originalSurface)
                        v1 = new Point3D(b_start_ip.u, b_start_ip.v);
                    else
                        ((TrimCurve)eClone).originalSurface.PointInversion(aClone.StartPoint, tol2, out v1);

                    // For F's surface, the s,t pair is reused under the opposite vxq test, with
                    // inversion as the fallback.
                    if (!b_start_ip.vxq && b_start_ip.startPointCurveOwner == ((TrimCurve)fClone).originalSurface)
                        v2 = new Point3D(b_start_ip.s, b_start_ip.t);
                    else
                        ((TrimCurve)fClone).originalSurface.PointInversion(aClone.StartPoint, tol2, out v2);

                    ePointList.Add(new Point3D(v1.X, v1.Y));
                    fPointList.Add(new Point3D(v2.X, v2.Y));
                    // A split near A's start means the D piece attached to D's start is kept.
                    dFirstSplit = true;
                }

                dClone.Project(aClone.EndPoint, out par);
                if (dClone.Domain.Includes(par, et) && !Utility.AreEqual(par, dClone.Domain.Low, dClone.Domain.Length) && !Utility.AreEqual(par, dClone.Domain.High, dClone.Domain.Length))
                {
                    dPointList.Add(aClone.EndPoint);
                    Point2D v1, v2;

                    if (b_end_ip.vxq && b_end_ip.startPointCurveOwner == ((TrimCurve)eClone).originalSurface)
                        v1 = new Point3D(b_end_ip.u, b_end_ip.v);
                    else
                        ((TrimCurve)eClone).originalSurface.PointInversion(aClone.EndPoint, tol2, out v1);

                    if (!b_end_ip.vxq && b_end_ip.startPointCurveOwner == ((TrimCurve)fClone).originalSurface)
                        v2 = new Point3D(b_end_ip.s, b_end_ip.t);
                    else
                        ((TrimCurve)fClone).originalSurface.PointInversion(aClone.EndPoint, tol2, out v2);

                    ePointList.Add(new Point3D(v1.X, v1.Y));
                    fPointList.Add(new Point3D(v2.X, v2.Y));
                    // A split near A's end means the D piece attached to D's end is kept.
                    dLastSplit = true;
                }
            }
            else if (direction == UtilityEx.bav.left)
            {
                // Left mirrors top: D's endpoints are projected onto A. B and C get their
                // parameters from E's stored end points, falling back to inversion onto their own
                // surfaces.
                aClone.Project(dClone.StartPoint, out double par);
                if (aClone.Domain.Includes(par, et) && !Utility.AreEqual(par, aClone.Domain.Low, aClone.Domain.Length) && !Utility.AreEqual(par, aClone.Domain.High, aClone.Domain.Length))
                {
                    aPointList.Add(dClone.StartPoint);
                    Point2D v1, v2;

                    if (d_start_ip.vxq && d_start_ip.startPointCurveOwner == ((TrimCurve)bClone).originalSurface)
                        v1 = new Point3D(d_start_ip.u, d_start_ip.v);
                    else
                        ((TrimCurve)bClone).originalSurface.PointInversion(dClone.StartPoint, tol2, out v1);

                    if (!d_start_ip.vxq && d_start_ip.startPointCurveOwner == ((TrimCurve)cClone).originalSurface)
                        v2 = new Point3D(d_start_ip.s, d_start_ip.t);
                    else
                        ((TrimCurve)cClone).originalSurface.PointInversion(dClone.StartPoint, tol2, out v2);

                    bPointList.Add(new Point3D(v1.X, v1.Y));
                    cPointList.Add(new Point3D(v2.X, v2.Y));
                    // D's start splits A, so A's start piece is kept.
                    aFirstSplit = true;
                }

                aClone.Project(dClone.EndPoint, out par);
                if (aClone.Domain.Includes(par, et) && !Utility.AreEqual(par, aClone.Domain.Low, aClone.Domain.Length) && !Utility.AreEqual(par, aClone.Domain.High, aClone.Domain.Length))
                {
                    aPointList.Add(dClone.EndPoint);
                    Point2D v1, v2;

                    if (d_end_ip.vxq && d_end_ip.startPointCurveOwner == ((TrimCurve)bClone).originalSurface)
                        v1 = new Point3D(d_end_ip.u, d_end_ip.v);
                    else
                        ((TrimCurve)bClone).originalSurface.PointInversion(dClone.EndPoint, tol2, out v1);

                    if (!d_end_ip.vxq && d_end_ip.startPointCurveOwner == ((TrimCurve)cClone).originalSurface)
                        v2 = new Point3D(d_end_ip.s, d_end_ip.t);
                    else
                        ((TrimCurve)cClone).originalSurface.PointInversion(dClone.EndPoint, tol2, out v2);

                    bPointList.Add(new Point3D(v1.X, v1.Y));
                    cPointList.Add(new Point3D(v2.X, v2.Y));
                    // D's end splits A, so A's end piece is kept.
                    aLastSplit = true;
                }
            }
            else if (direction == UtilityEx.bav.right)
            {
                // In the right case, D's start is tried on A first. If it fails, D's end is tried
                // instead, so at most one point goes to each point list in this branch.
                aClone.Project(dClone.StartPoint, out double par);
                if (aClone.Domain.Includes(par, et) && !Utility.AreEqual(par, aClone.Domain.Low, aClone.Domain.Length) && !Utility.AreEqual(par, aClone.Domain.High, aClone.Domain.Length))
                {
                    aPointList.Add(dClone.StartPoint);
                    Point2D v1, v2;

                    if (d_start_ip.vxq && d_start_ip.startPointCurveOwner == ((TrimCurve)bClone).originalSurface)
                        v1 = new Point3D(d_start_ip.u, d_start_ip.v);
                    else
                        ((TrimCurve)bClone).originalSurface.PointInversion(dClone.StartPoint, tol2, out v1);

                    if (!d_start_ip.vxq && d_start_ip.startPointCurveOwner == ((TrimCurve)cClone).originalSurface)
                        v2 = new Point3D(d_start_ip.s, d_start_ip.t);
                    else
                        ((TrimCurve)cClone).originalSurface.PointInversion(dClone.StartPoint, tol2, out v2);

                    bPointList.Add(new Point3D(v1.X, v1.Y));
                    cPointList.Add(new Point3D(v2.X, v2.Y));
                    // After a single split of A, both its first and its last piece are kept.
                    aFirstSplit = aLastSplit = true;

                    // With A already split, A's end is tested on D; success keeps only D's end
                    // piece.
                    dClone.Project(aClone.EndPoint, out double par2);
                    if (dClone.Domain.Includes(par2, et) && !Utility.AreEqual(par2, dClone.Domain.Low, dClone.Domain.Length) && !Utility.AreEqual(par2, dClone.Domain.High, dClone.Domain.Length))
                    {
                        dPointList.Add(aClone.EndPoint);
                        Point2D v3, v4;

                        if (b_end_ip.vxq && b_end_ip.startPointCurveOwner == ((TrimCurve)eClone).originalSurface)
                            v3 = new Point3D(b_end_ip.u, b_end_ip.v);
                        else
                            ((TrimCurve)eClone).originalSurface.PointInversion(aClone.EndPoint, tol2, out v3);

                        if (!b_end_ip.vxq && b_end_ip.startPointCurveOwner == ((TrimCurve)fClone).originalSurface)
                            v4 = new Point3D(b_end_ip.s, b_end_ip.t);
                        else
                            ((TrimCurve)fClone).originalSurface.PointInversion(aClone.EndPoint, tol2, out v4);

                        ePointList.Add(new Point3D(v3.X, v3.Y));
                        fPointList.Add(new Point3D(v4.X, v4.Y));
                        // dFirstSplit is already false here; the assignment states which D piece
                        // is kept.
                        dFirstSplit = false;
                        dLastSplit = true;
                    }
                }
                else
                {
                    // D's start missed A, so D's end is tried. If it splits A, A's start is then
                    // tested on D.
                    aClone.Project(dClone.EndPoint, out par);
                    if (aClone.Domain.Includes(par, et) && !Utility.AreEqual(par, aClone.Domain.Low, aClone.Domain.Length) && !Utility.AreEqual(par, aClone.Domain.High, aClone.Domain.Length))
                    {
                        aPointList.Add(dClone.EndPoint);
                        Point2D v1, v2;

                        if (d_end_ip.vxq && d_end_ip.startPointCurveOwner == ((TrimCurve)bClone).originalSurface)
                            v1 = new Point3D(d_end_ip.u, d_end_ip.v);
                        else
                            ((TrimCurve)bClone).originalSurface.PointInversion(dClone.EndPoint, tol2, out v1);

                        if (!d_end_ip.vxq && d_end_ip.startPointCurveOwner == ((TrimCurve)cClone).originalSurface)
                            v2 = new Point3D(d_end_ip.s, d_end_ip.t);
                        else
                            ((TrimCurve)cClone).originalSurface.PointInversion(dClone.EndPoint, tol2, out v2);

                        bPointList.Add(new Point3D(v1.X, v1.Y));
                        cPointList.Add(new Point3D(v2.X, v2.Y));
                        aFirstSplit = aLastSplit = true;

                        dClone.Project(aClone.StartPoint, out double par2);
                        if (dClone.Domain.Includes(par2, et) && !Utility.AreEqual(par2, dClone.Domain.Low, dClone.Domain.Length) && !Utility.AreEqual(par2, dClone.Domain.High, dClone.Domain.Length))
                        {
                            dPointList.Add(aClone.StartPoint);
                            Point2D v3, v4;

                            if (b_start_ip.vxq && b_start_ip.startPointCurveOwner == ((TrimCurve)eClone).originalSurface)
                                v3 = new Point3D(b_start_ip.u, b_start_ip.v);
                            else
                                ((TrimCurve)eClone).originalSurface.PointInversion(aClone.StartPoint, tol2, out v3);

                            if (!b_start_ip.vxq && b_start_ip.startPointCurveOwner == ((TrimCurve)fClone).originalSurface)
                                v4 = new Point3D(b_start_ip.s, b_start_ip.t);
                            else
                                ((TrimCurve)fClone).originalSurface.PointInversion(aClone.StartPoint, tol2, out v4);

                            ePointList.Add(new Point3D(v3.X, v3.Y));
                            fPointList.Add(new Point3D(v4.X, v4.Y));
                            // On this path only D's start piece is kept.
                            dFirstSplit = true;
                            dLastSplit = false;
                        }
                    }
                }
            }
            else
                return false;

            // The original curveA is split, not the possibly reversed clone, while bClone and
            // cClone are B and C themselves.
            if (aPointList.Count > 0)
            {
                ICurve[] aSplits, bSplits, cSplits;
                curveA.SplitBy(aPointList, out aSplits);
                bClone.SplitBy(bPointList, out bSplits);
                cClone.SplitBy(cPointList, out cSplits);
                // The three splits must pair up piece by piece. A count mismatch or an empty
                // result returns false before anything for A is added.
                if (bSplits.Length != aSplits.Length || cSplits.Length != aSplits.Length || aSplits.Length == 0) return false;

                // split first segments are always one attached to the start point of the split curve
                if (aFirstSplit)
                {
                    // set same properties as original curve
                    ApplyCurvePropertiesTo(curveA, aSplits[0]);

                    // The first A piece gets A's edge index and flags and then goes into listA.
                    listA.Add(aSplits[0]);
                    // SwapBaseCurve rebinds the first B piece onto the first A piece as its 3D
                    // base. Surface and FaceInfo are restored from B, and its ends are tagged with
                    // B's start point and E's start point.
                    bSplits[0] = ((Curve)bSplits[0]).SwapBaseCurve(aSplits[0]);
                    ((TrimCurve)bSplits[0]).originalSurface = bClone.originalSurface;
                    ((TrimCurve)bSplits[0]).FaceInfo = bClone.FaceInfo;
                    ((TrimCurve)bSplits[0]).startIp = b_start_ip;
                    ((TrimCurve)bSplits[0]).endIp = d_start_ip;

                    // set same properties as original curve
                    ApplyCurvePropertiesTo(bClone, bSplits[0]);

                    // The first C piece is rebuilt the same way on the same A piece, with the same
                    // two end tags.
                    cSplits[0] = ((Curve)cSplits[0]).SwapBaseCurve(aSplits[0]);
                    ((TrimCurve)cSplits[0]).originalSurface = cClone.originalSurface;
                    ((TrimCurve)cSplits[0]).FaceInfo = cClone.FaceInfo;
                    ((TrimCurve)cSplits[0]).startIp = b_start_ip;
                    ((TrimCurve)cSplits[0]).endIp = d_start_ip;

                    // set same properties as original curve
                    ApplyCurvePropertiesTo(cClone, cSplits[0]);

                    // Every path appends exactly one entry to each of the three lists at a time.
                    // The same index in listA, listB and listC therefore always refers to the same
                    // edge and its two trim curves.
                    listB.Add(bSplits[0]);
                    listC.Add(cSplits[0]);
                }

                // split last segments are always one attached to the last point of the split curve
                if (aLastSplit)
                {
                    // Only index 0 and the last index are ever added. Any pieces between the first
                    // and the last split point are not put into the lists.
                    int lastSegment = aSplits.Length - 1;
                    // set same properties as original curve
                    ApplyCurvePropertiesTo(curveA, aSplits[lastSegment]);

                    listA.Add(aSplits[lastSegment]);
                    bSplits[lastSegment] = ((Curve)bSplits[lastSegment]).SwapBaseCurve(aSplits[lastSegment]);
                    ((TrimCurve)bSplits[lastSegment]).originalSurface = bClone.originalSurface;
                    ((TrimCurve)bSplits[lastSegment]).FaceInfo = bClone.FaceInfo;
                    ((TrimCurve)bSplits[lastSegment]).endIp = b_end_ip;
                    ((TrimCurve)bSplits[lastSegment]).startIp = d_end_ip;

                    // set same properties as original curve
                    ApplyCurvePropertiesTo(bClone, bSplits[lastSegment]);

                    cSplits[lastSegment] = ((Curve)cSplits[lastSegment]).SwapBaseCurve(aSplits[lastSegment]);
                    ((TrimCurve)cSplits[lastSegment]).originalSurface = cClone.originalSurface;
                    ((TrimCurve)cSplits[lastSegment]).FaceInfo = cClone.FaceInfo;
                    ((TrimCurve)cSplits[lastSegment]).endIp = b_end_ip;
                    ((TrimCurve)cSplits[lastSegment]).startIp = d_end_ip;

                    // set same properties as original curve
                    ApplyCurvePropertiesTo(cClone, cSplits[lastSegment]);

                    listB.Add(bSplits[lastSegment]);
                    listC.Add(cSplits[lastSegment]);
                }
            }
            else
            {
                // add original curves
                listA.Add(curveA);
                // When A was not split, the original A, B and C go into the lists unchanged.
                listB.Add(curveB);
                listC.Add(curveC);
            }

            // The D side repeats the A side, but D's pieces also go to listA, E's to listB and F's
            // to listC.
            if (dPointList.Count > 0)
            {
                ICurve[] dSplits, eSplits, fSplits;
                // As with A, the original curveD is split, not its clone.
                curveD.SplitBy(dPointList, out dSplits);
                eClone.SplitBy(ePointList, out eSplits);
                fClone.SplitBy(fPointList, out fSplits);
                // Mismatched or empty splits return false, leaving any A-side entries already
                // appended in the lists.
                if (eSplits.Length == 0 || eSplits.Length != dSplits.Length || fSplits.Length != dSplits.Length) return false;

                // split first segments are always one attached to the start point of the split curve
                if (dFirstSplit)
                {
                    // set same properties as original curve
                    ApplyCurvePropertiesTo(curveD, dSplits[0]);

                    listA.Add(dSplits[0]);
                    // The first E piece is rebound onto the first D piece. Its start is tagged
                    // with E's start point and its end with B's start point, the reverse of B's
                    // first piece.
                    eSplits[0] = ((Curve)eSplits[0]).SwapBaseCurve(dSplits[0]);
                    ((TrimCurve)eSplits[0]).originalSurface = eClone.originalSurface;
                    ((TrimCurve)eSplits[0]).FaceInfo = eClone.FaceInfo;
                    ((TrimCurve)eSplits[0]).endIp = b_start_ip;
                    ((TrimCurve)eSplits[0]).startIp = d_start_ip;

                    // set same properties as original curve
                    ApplyCurvePropertiesTo(eClone, eSplits[0]);

                    // The first F piece gets the same base, surface restore and end tags as E's.
                    fSplits[0] = ((Curve)fSplits[0]).SwapBaseCurve(dSplits[0]);
                    ((TrimCurve)fSplits[0]).originalSurface = fClone.originalSurface;
                    ((TrimCurve)fSplits[0]).FaceInfo = fClone.FaceInfo;
                    ((TrimCurve)fSplits[0]).endIp = b_start_ip;
                    ((TrimCurve)fSplits[0]).startIp = d_start_ip;

                    // set same properties as original curve
                    ApplyCurvePropertiesTo(fClone, fSplits[0]);

                    listB.Add(eSplits[0]);
                    listC.Add(fSplits[0]);
                }

                // split last segments are always one attached to the last point of the split curve
                if (dLastSplit)
                {
                    int lastSegment = dSplits.Length - 1;
                    // ApplyCurvePropertiesTo just below sets EdgeIndex again, this time from
                    // curveD.
                    dSplits[lastSegment].EdgeIndex = dClone.EdgeIndex;

                    // set same properties as original curve
                    ApplyCurvePropertiesTo(curveD, dSplits[lastSegment]);

                    listA.Add(dSplits[lastSegment]);
                    // The last E piece starts at B's end point and ends at E's end point.
                    eSplits[lastSegment] = ((Curve)eSplits[lastSegment]).SwapBaseCurve(dSplits[lastSegment]);
                    ((TrimCurve)eSplits[lastSegment]).originalSurface = eClone.originalSurface;
                    ((TrimCurve)eSplits[lastSegment]).FaceInfo = eClone.FaceInfo;
                    ((TrimCurve)eSplits[lastSegment]).endIp = d_end_ip;
                    ((TrimCurve)eSplits[lastSegment]).startIp = b_end_ip;

                    // set same properties as original curve
                    ApplyCurvePropertiesTo(eClone, eSplits[lastSegment]);

                    // The last F piece mirrors the last E piece on F's surface.
                    fSplits[lastSegment] = ((Curve)fSplits[lastSegment]).SwapBaseCurve(dSplits[lastSegment]);
                    ((TrimCurve)fSplits[lastSegment]).originalSurface = fClone.originalSurface;
                    ((TrimCurve)fSplits[lastSegment]).FaceInfo = fClone.FaceInfo;
                    ((TrimCurve)fSplits[lastSegment]).endIp = d_end_ip;
                    ((TrimCurve)fSplits[lastSegment]).startIp = b_end_ip;

                    // set same properties as original curve
                    ApplyCurvePropertiesTo(fClone, fSplits[lastSegment]);

                    listB.Add(eSplits[lastSegment]);
                    listC.Add(fSplits[lastSegment]);
                }
            }
            else
            {
                // add original curves
                listA.Add(curveD);
                // When D was not split, the original D, E and F are appended unchanged.
                listB.Add(curveE);
                listC.Add(curveF);
            }

            // True means the direction was recognized and every split paired up, which includes
            // the case where nothing was split at all.
            return true;
        }

        /// <summary>
        /// Copies bookkeeping from a source onto something made from it. A curve source passes on
        /// its edge index, plus its boolean-intersection and coplanar markers when the target is a
        /// Curve. A Face source passes on its visit and split flags, coplanar indices and cached
        /// plane. Any other source changes nothing.
        /// </summary>
        static void ApplyCurvePropertiesTo( object from, object to )
        {
            if ( from is ICurve fromAsCurve )
            {
                ( (ICurve)to ).EdgeIndex = fromAsCurve.EdgeIndex;
                // The intersection and coplanar flags exist only on Curve, so a target that is
                // just an ICurve receives only the edge index.
                if ( to is Curve tocurve )
                {
                    tocurve.FromBooleanIntersection = ( (Curve)from ).FromBooleanIntersection;
                    tocurve.onCoplanar = ( (Curve)from ).onCoplanar;
                    tocurve.onCoplanarOpposite = ( (Curve)from ).onCoplanarOpposite;
                    tocurve.onCoplanarFaces = ( (Curve)from ).onCoplanarFaces;
                }
            }
            else if ( from is Face fromAsFace )
            {
                ( (Face)to ).Visited = fromAsFace.Visited;
                ( (Face)to ).hasEdgesToSplit = fromAsFace.hasEdgesToSplit;
                ( (Face)to ).coplanarFacesIndices = fromAsFace.coplanarFacesIndices;
                ( (Face)to ).coplanarFacesOpposite = fromAsFace.coplanarFacesOpposite;
                ( (Face)to ).planeAlreadySet = fromAsFace.planeAlreadySet;
                ( (Face)to ).plane = fromAsFace.plane;
            }
        }

        /// <summary>Gets the section curve resulting of the intersection between this instance and the plane. If no section curves are found the returned array is empty (not null).</summary>
        /// <param name="pln">Plane for intersection.</param>
        /// <param name="tol">Intersection tolerance.</param>
        public ICurve[] Section(Plane pln, double tol)
        {
            // A clone of pln, rather than pln itself, is passed to the Intersection overload along
            // with a null surface. Both of that overload's out results are discarded.
            Plane p = (Plane)pln.Clone();
            return Intersection(null, p, false, out var _, out var _);
        }

        /// <summary>Gets the intersection curves resulting of the intersection between this instance and the surface. If no intersections curves are found the returned array is empty (not null).</summary>
        /// <param name="G">Surface for intersection</param>
        public ICurve[] Intersection(Surface G)
        {
            // Forwards G with a null plane to the same Intersection overload that Section uses,
            // discarding both out results.
            Brep sA = this;
            return sA.Intersection(G, null, false, out var _, out var _);
        }
    }
}
