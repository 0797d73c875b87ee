using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

internal sealed class DistributionAdapter : ValueSource
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public CircularArc Source = new CircularArc();

    public DistributionAdapter( CircularArc arc )
    {
        Source = new CircularArc(arc);
    }

    public override DistributionKind CreateModel()
    {
        return DistributionKind.Arc;
    }

    public override double GetScale()
    {
        return Source.GetArcLength();
    }

    public override Vector32 Sample( double t )
    {
        return new Vector32( Source.PointAt(t) );
    }
}
