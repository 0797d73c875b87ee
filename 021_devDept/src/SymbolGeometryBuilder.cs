/*
 * Turns a ShapeSymbol's command list into Eyeshot lines and arcs by walking it with a pen. The pen
 * is a current position, a pen-down flag, a scale factor and a stack of saved positions. Moves add
 * an entity only while the pen is down, but always advance the position. DrawShape recurses into
 * another symbol of the same owner and appends its entities. Finally the method reports the
 * entities, the last move target and the 2D extent of their endpoints.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Collections.Generic;

internal sealed class SymbolGeometryBuilder
{
    /// <summary>
    /// Sixteen directions for MoveRegularLine, counter-clockwise from +X: 0 is (1,0), 4 (0,1), 8
    /// (-1,0), 12 (0,-1), odd indices between them, e.g. 1 is (1,0.5). Direction 2 with length 3
    /// moves (3,3) before scaling.
    /// </summary>
    private static readonly double[] lineDirectionX = new double[] { 1.0, 1.0, 1.0, 0.5, 0.0, -0.5, -1.0, -1.0, -1.0, -1.0, -1.0, -0.5, 0.0, 0.5, 1.0, 1.0 };
    private static readonly double[] lineDirectionY = new double[] { 0.0, 0.5, 1.0, 1.0, 1.0, 1.0, 1.0, 0.5, 0.0, -0.5, -1.0, -1.0, -1.0, -1.0, -1.0, -0.5 };
    private static readonly double[] octantDirectionX = new double[] { 1.0, 1.0, 0.0, -1.0, -1.0, -1.0, 0.0, 1.0 };
    private static readonly double[] octantDirectionY = new double[] { 0.0, 1.0, 1.0, 1.0, 0.0, -1.0, -1.0, -1.0 };

    public static void BuildGeometry(ShapeSymbol a, Point3D b, double c, out IEnumerable<Entity> d, out double e, out double f, out Point2D g, out Point2D h)
    {
        Stack<Point3D> stack = new Stack<Point3D>();
        List<Entity> list2 = new List<Entity>();
        // x and y are the pen; num5 and num6 hold the last move target and start at b; flag is pen
        // down, initially true; flag2 skips the next component; num7 is the symbol's own scale,
        // applied with c on every move.
        double x = b.X;
        double y = b.Y;
        double num5 = x;
        double num6 = y;
        bool flag = true;
        bool flag2 = false;
        double num7 = 1.0;
        h = new Point2D(0.0, 0.0);
        g = new Point2D(0.0, 0.0);
        foreach (ShapeSymbolComponent component in a.Items)
        {
            // Set by ProcessNextIfVertical, this drops exactly the next component, whatever its
            // command.
            if (flag2)
            {
                flag2 = false;
                continue;
            }
            ShapeSymbolComponentWithParams params2 = component as ShapeSymbolComponentWithParams;
            switch (component.Command)
            {
                case ShapeCommand.ProcessNextIfVertical:
                    flag2 = true;
                    break;

                case ShapeCommand.StartDrawing:
                    flag = true;
                    break;

                case ShapeCommand.StopDrawing:
                    flag = false;
                    break;

                case ShapeCommand.PushXY:
                    stack.Push(new Point3D(x, y));
                    break;

                case ShapeCommand.PopXY:
                {
                    // Point3D values are pushed and read back as Point2D; popping an empty stack
                    // makes Stack.Pop throw.
                    Point2D point2d2 = (Point2D) stack.Pop();
                    x = point2d2.X;
                    y = point2d2.Y;
                    break;
                }
                // Scale factors compound: MultiplyBy 4 then DivideBy 2 leaves num7 at 2.
                case ShapeCommand.MultiplyBy:
                    num7 *= params2.Params[0];
                    break;

                case ShapeCommand.DivideBy:
                    num7 /= params2.Params[0];
                    break;

                case ShapeCommand.MoveInDir:
                    // From x 0, an offset of 3 with num7 2 and c 0.5 lands at 3.
                    num5 = x + ((params2.Params[0] * num7) * c);
                    num6 = y + ((params2.Params[1] * num7) * c);
                    if (flag)
                    {
                        list2.Add(new Line(x, y, num5, num6));
                    }
                    x = num5;
                    y = num6;
                    break;

                case ShapeCommand.MoveInDirRepeatedly:
                {
                    // Params holds dx, dy pairs, each a move from the previous end; the loop reads
                    // index+1, so the count must be even.
                    int index = 0;
                    int length = params2.Params.Length;
                    while (index < length)
                    {
                        num5 = x + ((params2.Params[index] * num7) * c);
                        num6 = y + ((params2.Params[index + 1] * num7) * c);
                        if (flag)
                        {
                            list2.Add(new Line(x, y, num5, num6));
                        }
                        x = num5;
                        y = num6;
                        index += 2;
                    }
                    break;
                }
                case ShapeCommand.MoveRegularLine:
                {
                    ShapeSymbolRegularLine line = (ShapeSymbolRegularLine) component;
                    // Direction indexes the 16-entry tables, so it must be 0..15.
                    num5 = x + (((line.Length * lineDirectionX[line.Direction]) * num7) * c);
                    num6 = y + (((line.Length * lineDirectionY[line.Direction]) * num7) * c);
                    if (flag)
                    {
                        list2.Add(new Line(x, y, num5, num6));
                    }
                    x = num5;
                    y = num6;
                    break;
                }
                case ShapeCommand.DrawArc:
                {
                    num5 = x + ((params2.Params[0] * num7) * c);
                    num6 = y + ((params2.Params[1] * num7) * c);
                    // In this single arc, as in the multiple-arc case below, the bulge is not
                    // scaled by num7.
                    double num9 = params2.Params[2] / 127.0;
                    // The third arc point is the chord midpoint shifted along chord × Z = (dy,
                    // -dx) by half the bulge. For a chord of (2,0) and Params[2] 127, that point
                    // is (1,-1) from the start, giving a half circle.
                    Vector3D vectord = new Vector3D(num5 - x, num6 - y);
                    Vector3D point = Vector3D.Cross(vectord, Vector3D.AxisZ);
                    if (flag)
                    {
                        Point3D p = new Point3D(x, y);
                        // Unlike DrawMultipleArc, an exception from this Arc constructor is not
                        // caught and leaves BuildGeometry.
                        Arc arc = new Arc(p, p + (vectord / 2.0) + ((point * num9) / 2.0), new Point3D(num5, num6), false);
                        list2.Add(arc);
                    }
                    x = num5;
                    y = num6;
                    break;
                }
                case ShapeCommand.DrawMultipleArc:
                {
                    // Params holds dx, dy, bulge triples drawn as in DrawArc; if the Arc
                    // constructor throws, a two-segment LinearPath through the same three points
                    // is added instead.
                    int num10 = 0;
                    int num11 = params2.Params.Length;
                    while (num10 < num11)
                    {
                        num5 = x + ((params2.Params[num10] * num7) * c);
                        num6 = y + ((params2.Params[num10 + 1] * num7) * c);
                        double num12 = params2.Params[num10 + 2] / 127.0;
                        Vector3D vectord2 = new Vector3D(num5 - x, num6 - y);
                        Vector3D pointd3 = Vector3D.Cross(vectord2, Vector3D.AxisZ);
                        if (flag)
                        {
                            Point3D p = new Point3D(x, y);
                            try
                            {
                                Arc arc2 = new Arc(p, p + (vectord2 / 2.0) + ((pointd3 * num12) / 2.0), new Point3D(num5, num6), false);
                                list2.Add(arc2);
                            }
                            catch (Exception)
                            {
                                LinearPath path = new LinearPath(new Point3D[] { p, p + (vectord2 / 2.0) + ((pointd3 * num12) / 2.0), new Point3D(num5, num6) });
                                list2.Add(path);
                            }
                        }
                        x = num5;
                        y = num6;
                        num10 += 3;
                    }
                    break;
                }
                case ShapeCommand.DrawFractionalArc:
                {
                    double num13;
                    byte num14;
                    byte num15;
                    // Params[1] packs the arc: bits 4-6 are the start octant, bits 0-3 the number
                    // of 45° steps, and the sign sets the direction. For -35 (0x23) the arc starts
                    // at 90°, spans 135° and ends at -45°.
                    int num17 = params2.Params[1];
                    int num16 = (num17 < 0) ? -1 : 1;
                    num14 = (byte) ((Math.Abs(num17) & 0x70) >> 4);
                    num15 = (byte) (Math.Abs(num17) & 15);
                    num13 = Utility.DegToRad((double) (0x2d * num14));
                    double num18 = num15;
                    double num8 = Utility.DegToRad((double) (0x2d * num18));
                    // A zero span is meant as a full circle.
                    if (num8 == 0.0)
                    {
                        num8 = 2.0 * Math.PI;
                    }
                    double endAngle = num13 + (num8 * num16);
                    // The centre sits one radius back along the start angle, so the arc begins at
                    // the pen; radius 2 at (0,0) with start 90° gives centre (0,-2). The pen moves
                    // to the arc end; num5 and num6 are left as they were.
                    double num20 = (params2.Params[0] * num7) * c;
                    Arc arc3 = new Arc(new Point3D(x - (Math.Cos(num13) * num20), y - (Math.Sin(num13) * num20), 0.0), num20, num13, endAngle);
                    if (flag)
                    {
                        list2.Add(arc3);
                    }
                    x = arc3.EndPoint.X;
                    y = arc3.EndPoint.Y;
                    break;
                }
                case ShapeCommand.DrawShape:
                {
                    ShapeSymbol symbol;
                    // Looks up the nested symbol by the character in Params[0]; an unknown code is
                    // skipped. The nested call has its own pen-down flag, scale and stack, and its
                    // num5 and num6 become x and y here.
                    a.Owner.Shapes.TryGetValue((char) params2.Params[0], out symbol);
                    if (symbol != null)
                    {
                        IEnumerable<Entity> enumerable;
                        BuildGeometry(symbol, new Point3D(x, y), c, out enumerable, out x, out y, out g, out h);
                        list2.AddRange(enumerable);
                    }
                    break;
                }
                case ShapeCommand.DrawBulgedArc:
                {
                    double num21 = params2.Params[0];
                    double num22 = params2.Params[1];
                    double num23 = params2.Params[2];
                    // Params are start offset, end offset, radius high byte, radius low byte and
                    // an octant code packed as in DrawFractionalArc; offsets count in
                    // 45/256-degree units.
                    double radius = ((params2.Params[3] + (256.0 * num23)) * num7) * c;
                    int num25 = params2.Params[4];
                    int num24 = (num25 < 0) ? -1 : 1;
                    byte num26 = (byte) ((Math.Abs(num25) & 0x70) >> 4);
                    byte num27 = (byte) (Math.Abs(num25) & 15);
                    double startAngle = 45.0 * num26;
                    int num28 = num27;
                    // A non-zero end offset drops one 45° step. {128, 0, 0, 10, 0x12} gives radius
                    // 10, start 45° + 22.5° = 67.5°, two steps, end 135°.
                    if (num22 != 0.0)
                    {
                        num28--;
                    }
                    double endAngle = startAngle + (num24 * num28) * 45.0;
                    startAngle = Utility.DegToRad((num21 * 0.17578125) + startAngle);
                    endAngle = Utility.DegToRad((num22 * 0.17578125) + endAngle);
                    Arc arc4 = new Arc(new Point3D(x - (Math.Cos(startAngle) * radius), y - (Math.Sin(startAngle) * radius), 0.0), radius, startAngle, endAngle);
                    if (flag)
                    {
                        list2.Add(arc4);
                    }
                    x = arc4.EndPoint.X;
                    y = arc4.EndPoint.Y;
                    break;
                }
                default:
                    // Any other command aborts the whole build.
                    throw new NotSupportedException();
            }
        }
        d = list2;
        // e and f report the last move target, which offset-free arcs and PopXY leave unchanged,
        // so they need not equal the final pen position.
        e = num5;
        f = num6;
        // The extent covers only start and end points of each entity, so an arc bulging past its
        // endpoints reaches beyond it.
        if (list2.Count > 0)
        {
            Point2D point2d3 = ((ICurve) list2[0]).StartPoint;
            Point2D point2d4 = ((ICurve) list2[0]).EndPoint;
            g = new Point2D(Math.Min(point2d3.X, point2d4.X), Math.Min(point2d3.Y, point2d4.Y));
            h = new Point2D(Math.Max(point2d3.X, point2d4.X), Math.Max(point2d3.Y, point2d4.Y));
            for (int i = 1; i < list2.Count; i++)
            {
                point2d3 = ((ICurve) list2[i]).StartPoint;
                point2d4 = ((ICurve) list2[i]).EndPoint;
                if (point2d3.X > h.X)
                {
                    h.X = point2d3.X;
                }
                if (point2d3.Y > h.Y)
                {
                    h.Y = point2d3.Y;
                }
                if (point2d3.X < g.X)
                {
                    g.X = point2d3.X;
                }
                if (point2d3.Y < g.Y)
                {
                    g.Y = point2d3.Y;
                }
                if (point2d4.X > h.X)
                {
                    h.X = point2d4.X;
                }
                if (point2d4.Y > h.Y)
                {
                    h.Y = point2d4.Y;
                }
                if (point2d4.X < g.X)
                {
                    g.X = point2d4.X;
                }
                if (point2d4.Y < g.Y)
                {
                    g.Y = point2d4.Y;
                }
            }
        }
        else
        {
            // With no entities the extent runs from the origin to the pen position.
            g = new Point2D(0.0, 0.0);
            h = new Point2D(x, y);
        }
    }
}
