using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

internal sealed class SectionHeader
{
    /// <summary>
    /// Stores only the packet, which GetPayload returns as is.
    /// </summary>
    public SectionHeader(ExtendedHeader auaRawKnots, Packet dluRawDoubles, int nuaRawKnots, MatrixBlock dltRawChars )
    {
        luaRawDoubles = dluRawDoubles;
    }

    public Packet GetPayload()
    {
        return luaRawDoubles;
    }

    private Packet luaRawDoubles;

    /// <summary>
    /// Reads the fields in stream order, so the steps must not be reordered.
    /// </summary>
    public static SectionHeader Read(ParameterBlock block)
    {
        ExtendedHeader auaRawKnots = null;

        // At scale 9 or above an extended header comes first.
        if (block.GetScale() >= 9)
            auaRawKnots = ExtendedHeader.Read(block);

        Packet luaRawDoubles = Packet.ReadPacket(block, false, true, false);
        int nuaRawKnots = block.GetSource().ReadAlignedShort();

        // Any count other than 1 throws ArgumentException, with the count appended to the message.
        if (nuaRawKnots != 1)
        {
            throw new ArgumentException(StringResources.GetString(923153188) + nuaRawKnots);
        }

        MatrixBlock dltRawChars = null;

        // Below scale 9 a matrix block follows.
        if (block.GetScale() < 9)
            dltRawChars = MatrixBlock.Read(block);

        return new SectionHeader(auaRawKnots, luaRawDoubles, nuaRawKnots, dltRawChars);
    }
}

