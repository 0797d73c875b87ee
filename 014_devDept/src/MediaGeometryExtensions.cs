/*
 * Converts a WPF Geometry into a GDI+ GraphicsPath: the geometry becomes a PathGeometry,
 * ToFillMode maps its fill rule, each figure is replayed segment by segment, and a non-identity
 * transform is applied last.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Media;

static class MediaGeometryExtensions
{
    internal static System.Drawing.Drawing2D.GraphicsPath ToGraphicsPath( this System.Windows.Media.Geometry geometry )
    {
        GraphicsPath p;

        PathGeometry pg = System.Windows.Media.PathGeometry.CreateFromGeometry( geometry );
        p = new GraphicsPath();
        p . FillMode = ToFillMode( pg . FillRule );

        foreach ( System.Windows.Media.PathFigure pathFigure in pg.Figures )
        {
            // An unfilled figure only triggers a yv.gru call and is still converted.
            if ( ! pathFigure . IsFilled )
            {
				yv.gru( StringTable.cyu(1542083484), new object[0] );
            }
            p.StartFigure();

            PointF current = uz.fur( pathFigure.StartPoint );

            foreach ( System.Windows.Media.PathSegment s in pathFigure.Segments )
            {
                // Each call receives the running point and returns the next one, chaining segments
                // end to start.
                current = uz.fup( s , current , p );
            }

            if ( pathFigure . IsClosed )
            {
                p.CloseFigure();
            }
        }

		if ( pg . Transform != null )
		{
			if ( ! pg . Transform . Value . IsIdentity )
			{
				p . Transform( uz.fur( pg . Transform . Value ) );
			}
		}
        return p;
    }

    internal static System.Drawing.Drawing2D.FillMode ToFillMode( this System.Windows.Media.FillRule fillRule )
    {
        return ( fillRule == System.Windows.Media.FillRule.EvenOdd ) ? System.Drawing.Drawing2D.FillMode.Alternate : System.Drawing.Drawing2D.FillMode.Winding;
    }
}
