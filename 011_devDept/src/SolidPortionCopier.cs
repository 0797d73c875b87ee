/*
 * Copies the state of each portion of a Solid into a reusable array of snapshots and later writes
 * it back into a Solid with the same number of portions. Snapshots, their inner arrays and their
 * point objects are kept between captures and grow only when a larger solid arrives, so repeated
 * capture and restore mostly overwrite existing storage. Capture and restore both go through one
 * static copy routine, in opposite directions.
 */
using System;
using devDept;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

/// <summary>
/// Captures the portions of a solid and restores them later, reusing the allocated buffers.
/// </summary>
internal sealed class SolidPortionCopier
{
    private int count;
    /// <summary>
    /// Slots past count may hold snapshots from an earlier, larger capture; they are kept for reuse
    /// and ignored by RestoreTo.
    /// </summary>
    private PortionSnapshot[] snapshots = new PortionSnapshot[50];

    public SolidPortionCopier()
    {
    }

    public void CaptureFrom(Solid solid)
    {
        count = solid.Portions.Count;
        // Array.Resize keeps the existing snapshots and adds null slots, which are filled lazily
        // below.
        if (snapshots.Length < count)
        {
            Array.Resize(ref snapshots, count);
        }
        for (int i = 0; i < count; i++)
        {
            if (snapshots[i] == null)
            {
                snapshots[i] = new PortionSnapshot();
            }
            snapshots[i].CaptureFrom(solid.Portions[i]);
        }
    }

    public void RestoreTo(Solid solid)
    {
        // Restoring into a solid with a different portion count throws before any portion is
        // changed.
        if (count != solid.Portions.Count)
        {
            throw new EyeshotException(StringResources.GetString(923226054));
        }
        for (int i = 0; i < count; i++)
        {
            snapshots[i].RestoreTo(solid.Portions[i]);
        }
    }

    /// <summary>
    /// Deriving from Solid.Portion lets CopyPortion use a snapshot as either source or target; the
    /// constructor creates the corner points that CopyPortion writes into.
    /// </summary>
    internal sealed class PortionSnapshot : Solid.Portion
    {
        public PortionSnapshot()
        {
            localMin = new Point3D();
            localMax = new Point3D();
        }

        public void CaptureFrom(Solid.Portion source)
        {
            CopyPortion(source, this);
        }

        public void RestoreTo(Solid.Portion target)
        {
            CopyPortion(this, target);
        }

        private static void CopyPortion(Solid.Portion source, Solid.Portion target)
        {
            target.Id = source.Id;
            target.aehu = source.aehu;
            target.aehw = source.aehw;
            target.aehv = source.aehv;
            target.aehx = source.aehx;
            target.aehy = source.aehy;
            target.aehz = source.aehz;
            target.aeia = source.aeia;
            target.aeib = source.aeib;
            target.aeic = source.aeic;

            // Target arrays only grow to fit: vertices to VertexCount, and the others to a source
            // count plus one, with the face arrays sized from FaceCount.
            EnsureCapacity<Point3D>(ref target._vertices, source.VertexCount);
            EnsureCapacity<Solid.EdgeData>(ref target.aeid, source.aehv + 1);
            EnsureCapacity<Solid.Face>(ref target.aeie, source.FaceCount + 1);
            EnsureCapacity<Solid.Cycle>(ref target.aeif, source.aehx + 1);
            EnsureCapacity<PlaneEquation>(ref target.aeig, source.FaceCount + 1);
            EnsureCapacity<BoolUser>(ref target.aeih, source.aehv + 1);

            // Vertices and planes overwrite the coordinates of existing target objects and clone
            // the source object only into empty slots.
            for (int i = 0; i < source.aehu; i++)
            {
                Point3D vertex = source._vertices[i];
                if (target._vertices[i] == null)
                {
                    target._vertices[i] = (Point3D)vertex.Clone();
                }
                else
                {
                    Point3D existing = target._vertices[i];
                    existing.X = vertex.X;
                    existing.Y = vertex.Y;
                    existing.Z = vertex.Z;
                }
            }

            for (int i = 0; i < source.aehw; i++)
            {
                PlaneEquation plane = source.aeig[i];
                if (target.aeig[i] == null)
                {
                    target.aeig[i] = (PlaneEquation)plane.Clone();
                }
                else
                {
                    PlaneEquation existing = target.aeig[i];
                    existing.X = plane.X;
                    existing.Y = plane.Y;
                    existing.Z = plane.Z;
                    existing.D = plane.D;
                }
            }

            // These arrays are copied with Array.Copy over the first count-plus-one entries.
            Array.Copy(source.aeid, target.aeid, source.aehv + 1);
            Array.Copy(source.aeif, target.aeif, source.aehx + 1);
            Array.Copy(source.aeih, target.aeih, source.aehv + 1);
            Array.Copy(source.aeie, target.aeie, source.aehw + 1);

            // Bounds are copied only when the source has both corners; the target's corners are
            // updated in place.
            if (source.localMin != null && source.localMax != null)
            {
                target.localMin.X = source.localMin.X;
                target.localMin.Y = source.localMin.Y;
                target.localMin.Z = source.localMin.Z;
                target.localMax.X = source.localMax.X;
                target.localMax.Y = source.localMax.Y;
                target.localMax.Z = source.localMax.Z;
            }
        }

        /// <summary>
        /// Never shrinks, so arrays can stay longer than the current counts.
        /// </summary>
        private static void EnsureCapacity<T>(ref T[] array, int size)
        {
            if (array.Length < size)
            {
                Array.Resize(ref array, size);
            }
        }
    }
}
