using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

internal sealed class StreamHeader
{
    private SplineData _spline;
    private int _firstCode;
    private int _secondCode;
    private int _thirdCode;
    private IntQuad _quad;
    public StreamHeader(SplineData spline, int firstCode, int secondCode, int thirdCode, IntQuad quad)
    {
        _spline = spline;
        _firstCode = firstCode;
        _secondCode = secondCode;
        _thirdCode = thirdCode;
        _quad = quad;
    }
    public StreamHeader(SplineData spline, int version, long offset, IntQuad quad, long extra)
    {
        _spline = spline;
        _quad = quad;
    }
    public int GetCodeCount()
    {
        return _spline.Id();
    }
    public int[] GetIndexList()
    {
        return _spline.GetEmptyIndices();
    }
    public int[] GetOffsetList()
    {
        return _spline.GetIndices();
    }
    public StreamHeader Clone()
    {
        return new StreamHeader(_spline.Clone(), _firstCode, _secondCode, _thirdCode, _quad != null ? _quad.Clone() : null);
    }
    public static StreamHeader Read(EntitySnapshot snapshot, bool skipCodes)
    {
        ByteBuffer buffer = snapshot.GetSource();
        int version, first, second, third;
        SplineData spline = SplineData.Read(snapshot);
        long extra;
        IntQuad quad;
        // Snapshots at scale 9.0 or above use a newer layout: a version from 0 to 2, an offset,
        // bounds, and an extra long that is present unless the version is 1. Older snapshots use
        // three codes and a quad instead.
        if (snapshot.GetScale() >= 9.0)
        {
            version = buffer.ReadUShortCount();
            if (version < 0 || version > 2)
            {
                throw new ArgumentException(StringResolver.Lookup(966225575) + version.ToString());
            }
            long offset = buffer.ReadLongValue();
            IntQuad bounds = IntQuad.ReadFrom(snapshot);
            extra = -1L;
            if (version != 1)
            {
                extra = buffer.ReadLongValue();
            }
            return new StreamHeader(spline, version, offset, bounds, extra);
        }
        first = -1;
        second = -1;
        third = -1;
        quad = null;
        // When skipCodes is set, nothing past the spline is read. The codes stay at -1 and the
        // quad stays null, and Clone allows for a null quad.
        if (!skipCodes)
        {
            first = buffer.ReadCount();
            // Each of the three codes must be between 0 and 3 inclusive. A value outside that
            // range stops the read with an exception.
            if (first < 0 || first > 3)
            {
                throw new ArgumentException(StringResolver.Lookup(966223935) + first.ToString());
            }
            second = buffer.ReadCount();
            if (second < 0 || second > 3)
            {
                throw new ArgumentException(StringResolver.Lookup(966223892) + second.ToString());
            }
            third = buffer.ReadCount();
            if (third < 0 || third > 3)
            {
                throw new ArgumentException(StringResolver.Lookup(966224837) + third.ToString());
            }
            quad = IntQuad.ReadFrom(snapshot);
        }
        return new StreamHeader(spline, first, second, third, quad);
    }
}
