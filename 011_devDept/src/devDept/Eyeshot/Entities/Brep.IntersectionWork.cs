using System.Collections.Generic;
using System.Threading.Tasks;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Brep
    {
        /// <summary>
        /// Work shared by the parallel intersection of this solid's faces with one surface: slot i
        /// of IntersectionCurves, TrimCurves1 and TrimCurves2 belongs to InitialPoints[i] and is
        /// written by ProcessEdgeGroup(i) only.
        /// </summary>
        private sealed class IntersectionState
        {
            public Brep Owner;
            public Surface TargetSurface;
            public Point3D BoxMin;
            public Point3D BoxMax;
            public Vector3D Offset;
            public Surface.ReparamState[][][] Patches;
            public List<ICurve> Curves;
            public KeyValuePair<FaceKey, List<Point3D>>[] InitialPoints;
            public List<ICurve>[] IntersectionCurves;
            public List<ICurve>[] TrimCurves1;
            public List<ICurve>[] TrimCurves2;

            /// <summary>
            /// Intersects the face patch of InitialPoints[index] with the target surface when it
            /// holds at least two seed points: each trim pair found is tagged with the patch key and
            /// its 3D curve is added to IntersectionCurves[index].
            /// </summary>
            internal void ProcessEdgeGroup(int index, ParallelLoopState loopState)
            {
                KeyValuePair<FaceKey, List<Point3D>> item = InitialPoints[index];
                FaceKey key = item.Key;

                if (item.Value.Count < 2)
                    return;

                Surface surface = Patches[key.GroupIndex][key.FaceIndex][key.LoopIndex].ReparametrizedSurface;

                Surface.IntersectSurfaces(surface, TargetSurface, TrimCurves1[index], TrimCurves2[index], Owner.mergeTolerance, false, out List<PointTangent[]> _, out double _, out double _, true);

                for (int i = 0; i < TrimCurves1[index].Count; i++)
                {
                    TrimCurve trim = (TrimCurve)TrimCurves1[index][i];
                    trim.ContourInfo = key;
                    IntersectionCurves[index].Add(trim.Edge);
                }
            }
        }

        /// <summary>
        /// Work shared by the parallel intersection of two solids: slot i of TrimmedLeft (3D
        /// curves), TrimmedRight (trims on the left solid), ExtraCurves (trims on the right solid)
        /// and OverlapFlags belongs to EdgeGroupPairs[i] and is written by IntersectFaces(i) only.
        /// </summary>
        private sealed class BrepPair
        {
            public Brep LeftBrep;
            public Brep RightBrep;
            public double Tolerance;
            public Vector3D Normal2;
            public Surface.ReparamState[][][] LeftPatches;
            public Surface.ReparamState[][][] RightPatches;
            public List<ICurve> LeftCurves;
            public List<ICurve> RightCurves;
            public KeyValuePair<FacePairKey, List<Point3D>>[] EdgeGroupPairs;
            public List<ICurve>[] TrimmedLeft;
            public List<ICurve>[] TrimmedRight;
            public List<ICurve>[] ExtraCurves;
            public bool[] OverlapFlags;

            /// <summary>
            /// Intersects the two face patches of EdgeGroupPairs[index]. A planar operand (or a
            /// tabulated surface with a planar profile) is intersected directly; otherwise the
            /// surfaces are marched. OverlapFlags[index] tells whether the pair was resolved.
            /// </summary>
            internal void IntersectFaces(int index, ParallelLoopState loopState)
            {
                KeyValuePair<FacePairKey, List<Point3D>> pair = EdgeGroupPairs[index];
                FaceKey first = pair.Key.First;
                FaceKey second = pair.Key.Second;

                TrimmedLeft[index] = new List<ICurve>();
                TrimmedRight[index] = new List<ICurve>();
                ExtraCurves[index] = new List<ICurve>();

                if (pair.Value.Count == 0)
                {
                    OverlapFlags[index] = true;
                    return;
                }

                Surface surface1 = LeftPatches[first.GroupIndex][first.FaceIndex][first.LoopIndex].ReparametrizedSurface;
                Surface surface2 = RightPatches[second.GroupIndex][second.FaceIndex][second.LoopIndex].ReparametrizedSurface;

                surface1.ControlBoundingBox(out Point3D min1, out Point3D max1);
                surface2.ControlBoundingBox(out Point3D min2, out Point3D max2);
                // The direct tolerance is a millionth of the diagonal of the common control box.
                double tolerance = Utility.IntersectionBox(min1, max1, min2, max2, out Point3D _, out Point3D _).Diagonal * Utility.alsn;

                List<ICurve> trims1 = new List<ICurve>();
                List<ICurve> trims2 = new List<ICurve>();
                ICurve[] curves1, curves2;
                bool general = true;

                if (surface2 is PlanarSurface planar2)
                {
                    general = Surface.IntersectPlanar(surface1, surface2, planar2.Plane, false, tolerance, out curves1, out curves2);
                    if (!general)
                        AddDirectTrims(surface1, surface2, trims1, trims2, null, null, curves1, curves2);
                }
                else if (surface1 is PlanarSurface planar1)
                {
                    general = Surface.IntersectPlanar(surface2, surface1, planar1.Plane, true, tolerance, out curves2, out curves1);
                    if (!general)
                        AddDirectTrims(surface1, surface2, trims1, trims2, null, null, curves1, curves2);
                }

                if (general)
                {
                    PlanarSurface profile1 = null, profile2 = null;
                    Transformation transform1 = null, transform2 = null;
                    bool tabulated1 = surface1 is TabulatedSurface && surface1.TryGetPlanarProfile(out profile1, out transform1);
                    bool tabulated2 = surface2 is TabulatedSurface && surface2.TryGetPlanarProfile(out profile2, out transform2);

                    if (tabulated1 && tabulated2)
                        general = Surface.IntersectPlanar(profile2, profile1, profile1.Plane, true, tolerance, out curves2, out curves1);
                    else if (tabulated1)
                        general = Surface.IntersectPlanar(surface2, profile1, profile1.Plane, true, tolerance, out curves2, out curves1);
                    else if (tabulated2)
                        general = Surface.IntersectPlanar(surface1, profile2, profile2.Plane, false, tolerance, out curves1, out curves2);
                    else
                        curves1 = curves2 = null;

                    if (!general)
                        AddDirectTrims(surface1, surface2, trims1, trims2, transform1, transform2, curves1, curves2);
                }

                if (general)
                    OverlapFlags[index] = Surface.IntersectSurfaces(surface1, surface2, trims1, trims2, Tolerance, false, out List<PointTangent[]> _, out double _, out double _, true);
                else
                    OverlapFlags[index] = true;

                for (int i = 0; i < trims1.Count && i < trims2.Count; i++)
                {
                    TrimCurve trim1 = (TrimCurve)trims1[i];
                    TrimCurve trim2 = (TrimCurve)trims2[i];
                    trim1.ContourInfo = first;
                    trim2.ContourInfo = second;
                    TrimmedLeft[index].Add((ICurve)((Entity)trim1.Edge).Clone());
                    TrimmedRight[index].Add(trim1);
                    ExtraCurves[index].Add(trim2);
                }
            }
        }

        /// <summary>
        /// Adds the trim pairs of a direct (planar) intersection to the two lists: each trim is
        /// mapped back by the inverse of the transformation its surface was intersected in (none
        /// when null) and given a copy of its surface as owner (callers move each owner once per
        /// trim).
        /// </summary>
        private static void AddDirectTrims(Surface first, Surface second, List<ICurve> firstTrims, List<ICurve> secondTrims, Transformation firstTransform, Transformation secondTransform, ICurve[] trims1, ICurve[] trims2)
        {
            if (trims1 == null || trims2 == null)
                return;

            Transformation back1 = Inverse(firstTransform);
            Transformation back2 = Inverse(secondTransform);

            for (int i = 0; i < trims1.Length && i < trims2.Length; i++)
            {
                TrimCurve trim1 = trims1[i] as TrimCurve;
                TrimCurve trim2 = trims2[i] as TrimCurve;
                if (trim1 == null || trim2 == null)
                    continue;

                if (back1 != null)
                    trim1.TransformBy(back1);
                if (back2 != null)
                    trim2.TransformBy(back2);

                trim1.OwnerSurface = (Surface)first.Clone();
                trim2.OwnerSurface = (Surface)second.Clone();
                firstTrims.Add(trim1);
                secondTrims.Add(trim2);
            }
        }

        private static Transformation Inverse(Transformation transformation)
        {
            if (transformation == null)
                return null;

            Transformation inverse = (Transformation)transformation.Clone();
            inverse.Invert();
            return inverse;
        }
    }
}
