using System;

/// <summary>
/// The stretch of a path segment (SegmentSet) that a cutter touching one triangle must not enter:
/// Upper..Lower are the upper and lower path parameters, UpperContact and LowerContact the contact points found there.
/// Empty until the first parameter is recorded.
/// </summary>
internal sealed class Boundary : IDisposable
{
    /// <summary>Contact point at the upper parameter.</summary>
    public ColoredPoint3D UpperContact = new ColoredPoint3D();

    /// <summary>Contact point at the lower parameter.</summary>
    public ColoredPoint3D LowerContact = new ColoredPoint3D();

    /// <summary>Upper path parameter.</summary>
    public double Upper;

    /// <summary>Lower path parameter.</summary>
    public double Lower;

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
        if (t > Upper)
        {
            Upper = t;
            UpperContact = new ColoredPoint3D(contact);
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
        if (t < Lower)
        {
            Lower = t;
            LowerContact = new ColoredPoint3D(contact);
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
        if (t > Upper)
        {
            Upper = t;
            UpperContact = new ColoredPoint3D(contact);
        }
        else if (t < Lower)
        {
            Lower = t;
            LowerContact = new ColoredPoint3D(contact);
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
        return !empty && !other.empty && other.Lower <= Upper && other.Upper >= Lower;
    }

    /// <summary>Widens this stretch to cover the other one as well.</summary>
    public void Merge(Boundary other)
    {
        if (other.empty)
            return;
        Extend(other.Upper, other.UpperContact);
        Extend(other.Lower, other.LowerContact);
    }

    public void Dispose()
    {
    }

    private void SetBoth(double t, ColoredPoint3D contact)
    {
        Upper = t;
        Lower = t;
        UpperContact = new ColoredPoint3D(contact);
        LowerContact = new ColoredPoint3D(contact);
        empty = false;
    }
}
