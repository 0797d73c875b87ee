/*
 * A lateral segment that draws itself into an entity list: a translucent blue line over the whole
 * segment, then a thicker solid blue line for each of its pieces. The first constructor accepts
 * only endpoints that share the same X.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal sealed class MateLineGraphic : LateralSegment
{
    public MateLineGraphic(Vector32 startPoint, Vector32 endPoint, Segment2D toCut = null) : base(startPoint, endPoint, toCut)
    {
        if (startPoint.X != endPoint.X) throw new Exception(StringResources.GetString(923207753));
    }

    public MateLineGraphic(SegmentChain s) : base(s)
    {
    }

    public void AddGraphics(IList<Entity> lst, double cutterRadius)
    {
        // This line is built from X and Y only, so it lies at Z = 0, while the piece lines below
        // keep their Z.
        Line graphObj = new Line(Start.X, Start.Y, End.X, End.Y);
        graphObj.ColorMethod = colorMethodType.byEntity;
        graphObj.Color = Color.FromArgb(50, Color.Blue);
        lst.Add(graphObj);

        foreach (Edge2 piece in Pieces)
        {
            Vector32 start = PointAt(piece.T1);
            // Each piece is drawn from its T1 point to its T0 point, so it runs opposite to the
            // parameter direction.
            Vector32 end = PointAt(piece.T0);

            Line g = new Line(start.X, start.Y, start.Z, end.X, end.Y, end.Z);
            g.LineWeightMethod = colorMethodType.byEntity;
            g.LineWeight = 2;
            g.ColorMethod = colorMethodType.byEntity;
            g.Color = Color.Blue;
            lst.Add(g);
        }
    }
}
