/*
 * Holds a distance tolerance and compares the distance between two points with it through
 * BoundarySearch.IsDistanceAbove.
 */
using System;

internal sealed class Tolerance
{
    #region [      Private variables    ]

    private Double tolerance;

    #endregion

    #region [    Constructors   ]

    public Tolerance(Double _normeps)
    {
        tolerance = _normeps;
    }

    #endregion

    #region [    Public methods   ]

    public Double GetTolerance() => tolerance;

    #endregion

    #region [      Internal methods    ]

    internal Boolean IsOutsideTolerance(BoundarySearch core_boundary, Double[] eps_vect, Double[] red_eps_vect, ScalarBox cell_eps_vect, ScalarBox red_cell_eps_vect)
    {
        UInt32 _index_DUMMY = UInt32.MaxValue;
        // UInt32.MaxValue as the face index makes IsDistanceAbove locate both faces itself. The
        // result is true when the measured distance is not above the tolerance, and false when
        // tracing fails.
        return !core_boundary.IsDistanceAbove(eps_vect, _index_DUMMY, cell_eps_vect, red_eps_vect, _index_DUMMY, red_cell_eps_vect, this.tolerance);
    }

    #endregion

}
