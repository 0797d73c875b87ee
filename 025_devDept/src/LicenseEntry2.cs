using System;
using System.Net;

/// <summary>
/// An address range of an IP-range licence, from start to end inclusive. An entry belongs to at
/// most one collection, which it keeps in its owner field.
/// </summary>
[Serializable]
internal sealed class LicenseEntry2
{
    private readonly IPAddress start;
    private readonly IPAddress end;

    internal UsageLimitCollection dje_zDRSJ3UC9_ejd;

    public LicenseEntry2(IPAddress start, IPAddress end)
    {
        this.start = start;
        this.end = end;
    }

    public IPAddress GetStart()
    {
        return start;
    }

    public IPAddress GetEnd()
    {
        return end;
    }

    /// <summary>
    /// True when the address lies between start and end, compared byte by byte from the most
    /// significant one; an address of another family never matches.
    /// </summary>
    public bool Matches(IPAddress address)
    {
        if (address == null || start == null || end == null)
            return false;

        byte[] value = address.GetAddressBytes();
        byte[] low = start.GetAddressBytes();
        byte[] high = end.GetAddressBytes();
        if (value.Length != low.Length || value.Length != high.Length)
            return false;

        return Compare(value, low) >= 0 && Compare(value, high) <= 0;
    }

    private static int Compare(byte[] a, byte[] b)
    {
        for (int i = 0; i < a.Length; i++)
        {
            if (a[i] != b[i])
                return a[i] < b[i] ? -1 : 1;
        }
        return 0;
    }
}
