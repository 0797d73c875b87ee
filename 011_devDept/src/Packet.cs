/*
 * Reads a packet record from a ParameterBlock in one of two layouts, chosen by the block's scale.
 * From scale 9.0 on, a version that must be 1 and a length are followed by either part data or a
 * mesh set. Below 9.0, a version, an int length and a header are read, and the packet keeps none
 * of them, so both getters return null.
 */
using System;

internal sealed class Packet
{

    private MeshSet meshSet;
    private PartDataReader trailer;

    public Packet(int version, int length, QuadrupleInt header)
    {
    }

    public Packet(int version, long length, MeshSet meshSet, PartDataReader trailer)
    {
        this.meshSet = meshSet;
        this.trailer = trailer;
    }

    public MeshSet GetMeshSet()
    {
        return meshSet;
    }

    public PartDataReader GetTrailer()
    {
        return trailer;
    }

    public static Packet ReadPacket(ParameterBlock block)
    {
        // Defaults to the mesh-set path with deferred off.
        return ReadPacket(block, false, false, false);
    }

    public static Packet ReadPacket(ParameterBlock block, bool readParts, bool deferred, bool reserved)
    {
        ByteBuffer buffer = block.GetSource();
        int version;
        MeshSet meshSet;
        PartDataReader trailer;
        int legacyVersion;
        long length;
        if (block.GetScale() >= 9.0d)
        {
            version = buffer.ReadAlignedShort();
            if (version != 1)
            {
                throw new ArgumentException(StringResources.GetString(923153188) + version.ToString());
            }

            length = buffer.ReadAlignedLongLow();
            meshSet = null;
            trailer = null;
            // readParts selects the trailer path. Otherwise two bytes are skipped before the mesh
            // set, and the trailer stays null.
            if (readParts)
            {
                trailer = PartDataReader.Load(block, deferred);
            }
            else
            {
                buffer.ReadAlignedBytes(2);
                meshSet = MeshSet.Create(block, deferred);
            }

            return new Packet(version, length, meshSet, trailer);
        }

        legacyVersion = buffer.ReadAlignedShort();
        if (legacyVersion != 1)
        {
            throw new ArgumentException(StringResources.GetString(923153188) + legacyVersion.ToString());
        }

        int legacyLength = buffer.ReadAlignedInt();
        QuadrupleInt header = QuadrupleInt.ReadFrom(block);
        return new Packet(legacyVersion, legacyLength, header);
    }

}
