/*
 * Reads one row or column of a Point4D cage, converting each point through PointFactory.adjv.
 */
using System;

using devDept.Geometry;

internal class PointGridHelper
{
    static private Offset3D GetCagePoint(Int32 Index, Boolean IsRowFixed, Int32 Pos, Point4D[,] Cage)
    {
        return PointFactory.adjv(IsRowFixed ? Cage[Index, Pos] : Cage[Pos, Index]);
    }

    static private Int32 GetCageLength(Boolean IsRowFixed, Point4D[,] Cage)
    {
        return IsRowFixed ? Cage.GetLength(0) : Cage.GetLength(1);
    }

}
