/*
 * Holds data read from an EntitySnapshot: an IndexRecord, two vector pairs, a scale, three int
 * pairs, a count and a fraction. Read consumes them in that order, checking a version word that is
 * present only when the snapshot scale is at least 9 and requiring the fraction to lie in 0 to 1.
 * Clone builds a new instance from record.Clone and CloneArray of each array.
 */
using System;

internal sealed class SplineData
{
    private IndexRecord record;
    private float[][] firstVectors;
    private float[][] secondVectors;
    private float scale;
    private int[] firstIndices;
    private int[] secondIndices;
    private int[] thirdIndices;
    private int count;
    private float fraction;

    public SplineData(IndexRecord record, float[][] firstVectors, float[][] secondVectors, float scale, int[] firstIndices, int[] secondIndices, int[] thirdIndices, int count, float fraction)
    {
        this.record = record;
        this.firstVectors = firstVectors;
        this.secondVectors = secondVectors;
        this.scale = scale;
        this.firstIndices = firstIndices;
        this.secondIndices = secondIndices;
        this.thirdIndices = thirdIndices;
        this.count = count;
        this.fraction = fraction;
    }

    public int Id()
    {
        return record.GetKind();
    }

    /// <summary>
    /// A new zero-length array on each call, unrelated to the stored data.
    /// </summary>
    public int[] GetEmptyIndices()
    {
        return new int[0];
    }

    public int[] GetIndices()
    {
        // Comes from the record, not from the three stored index arrays.
        return record.GetEntries();
    }

    public SplineData Clone()
    {
        return new SplineData(record.Clone(), DataConversion.CloneArray(firstVectors), DataConversion.CloneArray(secondVectors), scale, DataConversion.CloneArray(firstIndices), DataConversion.CloneArray(secondIndices), DataConversion.CloneArray(thirdIndices), count, fraction);
    }

    public static SplineData Read(EntitySnapshot snapshot)
    {
        ByteBuffer buffer = snapshot.GetSource();
        IndexRecord record = IndexRecord.Read(snapshot);
        int version = -1;
        if (snapshot.GetScale() >= 9d)
        {
            version = buffer.ReadUShortCount();
            // Only version 1 is accepted; any other value throws with the value appended.
            if (version != 1)
            {
                throw new ArgumentException(StringResolver.Lookup(966225575) + version.ToString());
            }
        }

        float[][] firstVectors = buffer.ReadVector3Pair();
        float[][] secondVectors = buffer.ReadVector3Pair();
        float scale = buffer.ReadFloat32();
        int[] firstIndices = buffer.ReadIntPair();
        int[] secondIndices = buffer.ReadIntPair();
        int[] thirdIndices = buffer.ReadIntPair();
        int count = buffer.ReadCount();
        float fraction = buffer.ReadFloat32();
        // Bounds are inclusive: 0 and 1 pass, while -0.1 or 1.5 throws with the value in the
        // message.
        if (fraction < 0f || fraction > 1f)
        {
            throw new ArgumentException(StringResolver.Lookup(966223975) + fraction.ToString());
        }

        return new SplineData(record, firstVectors, secondVectors, scale, firstIndices, secondIndices, thirdIndices, count, fraction);
    }
}
