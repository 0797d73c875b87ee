/*
 * Groups unrelated internal helpers that share no state. A 2-by-2 secular-equation root finder, an
 * edge record with neighbour links and an owning triangle, and a three-slot point buffer are plain
 * data holders or pure computation. FileHelper writes text files and leaves each written file
 * read-only, hidden and system. Replacing an existing file goes through a temporary file and a
 * backup that are always removed afterwards. SegmentChain is a segment from Start to End that
 * keeps a set of merged parameter intervals (Edge2 pieces) along it and maps between points and
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

using devDept;
using devDept.Geometry;

internal sealed class TangentSolver {
    public TangentSolver() {
    }

    /// <summary>
    /// Finds the index-th root lambda of 1 + rho*(z1²/(d1-λ) + z2²/(d2-λ)) = 0 and writes the unit
    /// vector proportional to z_j/(d_j-λ) into delta. Arrays are 1-based through the *Base values,
    /// so element k sits at offset+k-1. del divides, so d1 and d2 must differ.
    /// </summary>
    public void SolveTangent(int index, double[] d, int dOffset, double[] z, int zOffset, ref double[] delta, int deltaOffset, double rho, ref double lambda) {
        int zBase;
        double b = 0.0;
        int deltaBase;
        double tau;
        double c = 0.0;
        double del = 0.0;
        tau = 0.0;
        double norm = 0.0;
        int dBase = -1 + dOffset;
        zBase = -1 + zOffset;
        deltaBase = -1 + deltaOffset;
        del = d[2 + dBase] - d[1 + dBase];
        // The midpoint test below is the secular function at (d1+d2)/2. For positive rho, a
        // positive value puts the first root in the lower half, so tau is measured from d1;
        // otherwise it is measured from d2.
        if (index == 1) {
            if (1.0 + 2.0 * rho * (z[2 + zBase] * z[2 + zBase] - z[1 + zBase] * z[1 + zBase]) / del > 0.0) {
                b = del + rho * (z[1 + zBase] * z[1 + zBase] + z[2 + zBase] * z[2 + zBase]);
                c = rho * z[1 + zBase] * z[1 + zBase] * del;
                // tau is the smaller root of tau² - b*tau + c = 0, written as 2c/(b+sqrt) to avoid
                // cancellation. Example: d={0,2}, z={0.6,0.8}, rho=1 gives b=3, c=0.72 and
                // tau≈0.2631, so lambda≈0.2631.
                tau = 2.0 * c / (b + Math.Sqrt(Math.Abs(b * b - 4.0 * c)));
                lambda = d[1 + dBase] + tau;
                delta[1 + deltaBase] = -z[1 + zBase] / tau;
                delta[2 + deltaBase] = z[2 + zBase] / (del - tau);
            }
            else {
                b = -del + rho * (z[1 + zBase] * z[1 + zBase] + z[2 + zBase] * z[2 + zBase]);
                c = rho * z[2 + zBase] * z[2 + zBase] * del;
                // Both branches give the same root of tau² - b*tau - c = 0. Choosing by the sign
                // of b keeps the square root from being subtracted from a nearly equal value.
                if (b > 0.0) {
                    tau = -2.0 * c / (b + Math.Sqrt(b * b + 4.0 * c));
                }
                else {
                    tau = (b - Math.Sqrt(b * b + 4.0 * c)) / 2.0;
                }
                lambda = d[2 + dBase] + tau;
                delta[1 + deltaBase] = -z[1 + zBase] / (del + tau);
                delta[2 + deltaBase] = -z[2 + zBase] / tau;
            }
            // Normalising makes delta unit length whichever branch produced it.
            norm = Math.Sqrt(delta[1 + deltaBase] * delta[1 + deltaBase] + delta[2 + deltaBase] * delta[2 + deltaBase]);
            delta[1 + deltaBase] /= norm;
            delta[2 + deltaBase] /= norm;
        }
        else {
            // The second root lies above d2, so tau is non-negative and measured from d2, with the
            // same cancellation-avoiding split on b.
            b = -del + rho * (z[1 + zBase] * z[1 + zBase] + z[2 + zBase] * z[2 + zBase]);
            c = rho * z[2 + zBase] * z[2 + zBase] * del;
            if (b > 0.0) {
                tau = (b + Math.Sqrt(b * b + 4.0 * c)) / 2.0;
            }
            else {
                tau = 2.0 * c / (-b + Math.Sqrt(b * b + 4.0 * c));
            }
            lambda = d[2 + dBase] + tau;
            delta[1 + deltaBase] = -z[1 + zBase] / (del + tau);
            delta[2 + deltaBase] = -z[2 + zBase] / tau;
            norm = Math.Sqrt(delta[1 + deltaBase] * delta[1 + deltaBase] + delta[2 + deltaBase] * delta[2 + deltaBase]);
            delta[1 + deltaBase] /= norm;
            delta[2 + deltaBase] /= norm;
        }
    }
}

/// <summary>
/// An IndexLine from start to end that remembers the triangle it belongs to and up to three
/// neighbouring edges, which stay null until assigned.
/// </summary>
internal sealed class TriangleEdge : IndexLine {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public TriangleEdge NeighborA;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public TriangleEdge NeighborB;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public TriangleEdge NeighborC;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IndexTriangle Triangle;

    public TriangleEdge(int start, int end, IndexTriangle triangle)
        : base(start, end) {
        Triangle = triangle;
    }
}

/// <summary>
/// Fixed room for three points; PointCount tells how many slots are filled and starts at zero.
/// </summary>
internal sealed class PointBuffer {
    public Point3D[] Points;

    public int PointCount;

    public PointBuffer() {
        Points = new Point3D[3];
        PointCount = 0;
    }
}

internal static class FileHelper {
    /// <summary>
    /// Attributes are reset first because File.Delete refuses read-only files, and ProtectFile
    /// marks every written file read-only.
    /// </summary>
    public static void DeleteFile(string path) {
        if (File.Exists(path)) {
            File.SetAttributes(path, FileAttributes.Normal);
            File.Delete(path);
        }
    }

    /// <summary>
    /// Existing files go through ReplaceFile. New files get their directory created, are written as
    /// UTF-8 and are then protected.
    /// </summary>
    public static void WriteFileSafely(string content, string path) {
        if (File.Exists(path)) {
            ReplaceFile(content, path);
            return;
        }

        string directoryName = Path.GetDirectoryName(path);
        if (!Directory.Exists(directoryName)) {
            Directory.CreateDirectory(directoryName);
        }

        File.WriteAllText(path, content, Encoding.UTF8);
        ProtectFile(path);
    }

    /// <summary>
    /// Writes to a temporary sibling and swaps it in with File.Replace, which keeps a backup. A
    /// failure is reported through LicenseManager at Error level and not rethrown. The finally
    /// block always re-protects the target and deletes both extra files.
    /// </summary>
    private static void ReplaceFile(string content, string path) {
        File.SetAttributes(path, FileAttributes.Normal);
        string tempPath = path + StringResources.GetString(922879112);
        string backupPath = path + StringResources.GetString(922879098);
        try {
            File.WriteAllText(tempPath, content);
            File.Replace(tempPath, path, backupPath);
        } catch (Exception ex) {
            LicenseManager.SignalLicenseException(StringResources.GetString(922879087), System.Diagnostics.TraceLevel.Error, ex, false);
        } finally {
            ProtectFile(path);
            DeleteFile(tempPath);
            DeleteFile(backupPath);
        }
    }

    private static void ProtectFile(string path) {
        File.SetAttributes(path, FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.System);
    }
}

internal class SegmentChain : IDisposable {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Vector32 Start = new Vector32();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Vector32 End = new Vector32();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Vector32 Direction = new Vector32();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public List<Edge2> Pieces = new List<Edge2>();

    public SegmentChain() {
        Pieces.Clear();
    }

    /// <summary>
    /// Direction is derived here only; later changes to Start or End do not update it.
    /// </summary>
    public SegmentChain(Vector32 start, Vector32 end) {
        Start.Assign(start);
        End.Assign(end);
        ComputeDirection();
    }

    public SegmentChain(SegmentChain other) {
        Start.Assign(other.Start);
        End.Assign(other.End);
        Pieces.AddRange(other.Pieces);
        Direction = other.Direction;
    }

    public virtual void Dispose() {
    }

    /// <summary>
    /// Zero pieces and pieces lying strictly inside an existing piece are ignored. A piece touching
    /// no stored piece is appended. Otherwise every stored piece it touches is removed and replaced
    /// by one piece spanning the union.
    /// </summary>
    public void AddPiece(Edge2 piece) {
        if (piece.IsZero()) {
            return;
        }

        if (Pieces.Count == 0) {
            Pieces.Add(piece);
            return;
        }

        if (OverlapsAnyPiece(piece)) {
            return;
        }

        if (IsContainedInAllPieces(piece)) {
            Pieces.Add(piece);
            return;
        }

        List<int> overlapIndices = new List<int>();
        List<Edge2> overlapping = new List<Edge2>();
        int index = -1;
        List<Edge2>.Enumerator enumerator = Pieces.GetEnumerator();
        while (enumerator.MoveNext()) {
            index++;
            if (!enumerator.Current.IsDisjoint(piece)) {
                overlapping.Add(enumerator.Current);
                overlapIndices.Add(index);
            }
        }

        // Removal runs from the highest index down so earlier removals do not shift indices still
        // to be removed.
        for (int position = overlapIndices.Count - 1; position >= 0; position--) {
            Pieces.RemoveAt(overlapIndices[position]);
        }

        overlapping.Add(piece);
        Edge2 merged = new Edge2();
        foreach (Edge2 item in overlapping) {
            merged.UpdateMax(item.Max, item.maxPoints);
            merged.UpdateMin(item.Min, item.minPoints);
        }

        Pieces.Add(merged);
    }

    public bool OverlapsAnyPiece(Edge2 piece) {
        foreach (Edge2 item in Pieces) {
            if (piece.IsStrictlyInside(item)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Despite its name, returns true when the piece is disjoint from every stored piece, and also
    /// when the list is empty.
    /// </summary>
    public bool IsContainedInAllPieces(Edge2 piece) {
        bool result = true;
        foreach (Edge2 item in Pieces) {
            if (!piece.IsDisjoint(item)) {
                result = false;
            }
        }

        return result;
    }

    /// <summary>
    /// Projects point onto the Start-End line: t = (p-S)·(E-S)/|E-S|². Example: S=(0,0,0),
    /// E=(2,0,0), p=(1,5,0) gives 2/4 = 0.5. When Start equals End, the denominator is zero.
    /// </summary>
    public double ParameterOf(Vector32 point) {
        double dx = End.X - Start.X;
        double dy = End.Y - Start.Y;
        double dz = End.Z - Start.Z;
        double px = point.X - Start.X;
        double py = point.Y - Start.Y;
        double pz = point.Z - Start.Z;
        return (px * dx + py * dy + pz * dz) / (dx * dx + dy * dy + dz * dz);
    }

    /// <summary>
    /// Inverse of ParameterOf along the line: 0 gives Start, 1 gives End, and values outside 0..1
    /// extend beyond them.
    /// </summary>
    public Vector32 PointAt(double parameter) {
        double x = Start.X + parameter * (End.X - Start.X);
        double y = Start.Y + parameter * (End.Y - Start.Y);
        double z = Start.Z + parameter * (End.Z - Start.Z);
        return new Vector32(x, y, z);
    }

    public void CountPieces() {
        int count = 0;
        foreach (Edge2 item in Pieces) {
            count++;
        }
    }

    public bool IsEmpty() {
        return Pieces.Count == 0;
    }

    public uint GetPieceCount() {
        return (uint)Pieces.Count;
    }

    /// <summary>
    /// Piece bounds are parameters, so they are turned into points on the segment through PointAt.
    /// </summary>
    public Vector32 GetPieceStartPoint(int index) {
        return new Vector32(PointAt(Pieces[index].Min));
    }

    public Vector32 GetPieceEndPoint(int index) {
        return new Vector32(PointAt(Pieces[index].Max));
    }

    /// <summary>
    /// Equality looks only at the endpoints; Pieces and Direction are not compared.
    /// </summary>
    public static bool operator ==(SegmentChain left, SegmentChain right) {
        if (ReferenceEquals(left, right)) {
            return true;
        }

        if (ReferenceEquals(left, null) || ReferenceEquals(right, null)) {
            return false;
        }

        if (left.Start == right.Start && left.End == right.End) {
            return true;
        }

        return false;
    }

    public static bool operator !=(SegmentChain left, SegmentChain right) {
        return !(left == right);
    }

    protected void ComputeDirection() {
        Direction.Assign(End - Start);
        Direction.Normalize();
    }

    /// <summary>
    /// Formats the endpoints and the piece count, separated by resource strings.
    /// </summary>
    public override string ToString() {
        return $"{Start}{StringResources.GetString(922908390)}{End}{StringResources.GetString(923199036)}{StringResources.GetString(922952897)}{StringResources.GetString(923145248)}{Pieces.Count}";
    }
}

internal sealed class MaterialOptionSet {
    public MaterialDesc Options;
}
