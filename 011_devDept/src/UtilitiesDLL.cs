/*
 * Builds a 3D point from a base triple looked up in a shared trig table. Selector a permutes the
 * triple's axes, and the low three bits of b choose each axis sign. The table is static and is
 * built by the first resolver created.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using devDept.Geometry;
internal sealed class CornerPointResolver
{
    private long order;
    private static TrigTable table;
    public CornerPointResolver(long a)
    {
        if (table == null)
        {
            table = new TrigTable();
        }
        order = a;
    }
    public Point3D GetCornerPoint(long a, long b, long c, long d)
    {
        // An odd a moves c up by one before the lookup.
        c += a & 1;
        double __l_cx;
        double __l_cy;
        double __l_cz;
        Rect __l_a = table.Lookup(c, d, order);
        double __l_x = __l_cx = __l_a.GetLeft() * __l_a.GetRight();
        double __l_y = __l_cy = __l_a.GetBottom();
        double __l_z = __l_cz = __l_a.GetTop() * __l_a.GetRight();
        // Case 0 keeps (x, y, z). Case 1, for example, gives (z, y, x).
        switch ((int)a)
        {
            case 1: __l_cz = __l_x; __l_cx = __l_z; break;
            case 2: __l_cz = __l_x; __l_cx = __l_y; __l_cy = __l_z; break;
            case 3: __l_cy = __l_x; __l_cx = __l_y; break;
            case 4: __l_cy = __l_x; __l_cz = __l_y; __l_cx = __l_z; break;
            case 5: __l_cz = __l_y; __l_cy = __l_z; break;
            case 0: break;
        }
        // A cleared bit negates its axis (4 for x, 2 for y, 1 for z), so b = 5 gives (+x, -y, +z).
        if ((b & 4) == 0)
            __l_cx = -__l_cx;
        if ((b & 2) == 0)
            __l_cy = -__l_cy;
        if ((b & 1) == 0)
            __l_cz = -__l_cz;
        return new Point3D(__l_cx, __l_cy, __l_cz);
    }
}
