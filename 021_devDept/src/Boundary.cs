using System;

/// <summary>
/// The stretch of a path segment (SegmentSet) that a cutter touching one triangle must not enter:
/// ies..iet are the upper and lower path parameters, ieq and ier the contact points found there.
/// Empty until the first parameter is recorded.
/// </summary>
internal sealed class Boundary : IDisposable
{
    /// <summary>Contact point at the upper parameter.</summary>
    public ColoredPoint3D ieq = new ColoredPoint3D();

    /// <summary>Contact point at the lower parameter.</summary>
    public ColoredPoint3D ier = new ColoredPoint3D();

    /// <summary>Upper path parameter.</summary>
    public double ies;

    /// <summary>Lower path parameter.</summary>
    public double iet;

    private bool empty = true;

    public bool IsEmpty()
    {
        return empty;
    }

    /// <summary>
    /// Raises the upper end to t when t lies above it; the first value recorded sets both ends.
    /// </summary>
    public void ExtendUpper(double t, ColoredPoint3D contact)
    {
        if (empty)
        {
            SetBoth(t, contact);
            return;
        }
        if (t > ies)
        {
            ies = t;
            ieq = new ColoredPoint3D(contact);
        }
    }

    /// <summary>
    /// Lowers the lower end to t when t lies below it; the first value recorded sets both ends.
    /// </summary>
    public void ExtendLower(double t, ColoredPoint3D contact)
    {
        if (empty)
        {
            SetBoth(t, contact);
            return;
        }
        if (t < iet)
        {
            iet = t;
            ier = new ColoredPoint3D(contact);
        }
    }

    /// <summary>
    /// Widens the stretch so it covers t, moving whichever end t lies beyond.
    /// </summary>
    public void Extend(double t, ColoredPoint3D contact)
    {
        if (empty)
        {
            SetBoth(t, contact);
            return;
        }
        if (t > ies)
        {
            ies = t;
            ieq = new ColoredPoint3D(contact);
        }
        else if (t < iet)
        {
            iet = t;
            ier = new ColoredPoint3D(contact);
        }
    }

    /// <summary>
    /// Records t (as Extend does) only when the condition holds and the contact projects onto the
    /// edge that starts at origin and runs along direction; returns whether it was recorded.
    /// </summary>
    public bool TryExtendOnEdge(double t, ColoredPoint3D contact, Coord3 origin, Coord3 direction, bool condition)
    {
        if (!condition || !contact.IsProjectedOnSegment(origin, direction))
            return false;

        Extend(t, contact);
        return true;
    }

    /// <summary>True when the two stretches share at least one parameter.</summary>
    public bool Overlaps(Boundary other)
    {
        return !empty && !other.empty && other.iet <= ies && other.ies >= iet;
    }

    /// <summary>Widens this stretch to cover the other one as well.</summary>
    public void Merge(Boundary other)
    {
        if (other.empty)
            return;
        Extend(other.ies, other.ieq);
        Extend(other.iet, other.ier);
    }

    public void Dispose()
    {
    }

    private void SetBoth(double t, ColoredPoint3D contact)
    {
        ies = t;
        iet = t;
        ieq = new ColoredPoint3D(contact);
        ier = new ColoredPoint3D(contact);
        empty = false;
    }
}
