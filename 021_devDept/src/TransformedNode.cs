/*
 * A node that pairs a ModelSource with a 4x4 Transformation and a type code. It reports no child
 * or sub indices and takes its depth from the source. ReadFrom decodes one from a snapshot's byte
 * buffer in this order: the source, an optional type code, a 16-bit presence mask, then only the
 * matrix coefficients flagged in the mask, stored either all as floats or all as doubles. Copy
 * rebuilds the node from a copied source and a cloned transformation, then copies each block with
 * the new node as its owner.
 */
using System;
using devDept.Geometry;

internal sealed class TransformedNode : IndexedArrayBase
{
    private ModelSource modelSource;
    private int mlType;
    private Transformation transformation;

    public TransformedNode(ModelSource source, int _mlType, Transformation _transformation)
    {
        modelSource = source;
        mlType = _mlType;
        transformation = _transformation;
    }

    #region Overriden Abstract Methods

    public override int Depth
    {
        get { return modelSource.Depth; }
    }

    public override int[] GetChildIndices
    {
        get { return new int[0]; }
    }

    public override int[] GetSubIndices
    {
        get { return new int[0]; }
    }

    #endregion

    public Transformation GetTransform()
    {
        return transformation;
    }

    public override IndexedArrayBase Copy(IndexedArrayBase owner)
    {
        // Color and LineWeight are carried over, EntityData is set to the given owner, and each
        // block copy gets the new node as its owner.
        TransformedNode node = new TransformedNode(modelSource.Copy(), mlType, (Transformation)transformation.Clone());
        node.Color = Color;
        node.LineWeight = LineWeight;
        node.EntityData = owner;

        foreach (IndexedArrayBase block in Blocks)
        {
            node.AddBlock(block.Copy(node));
        }

        return node;
    }

    #region public static TransformedNode ReadFrom(EntitySnapshot snapshot, int length)

    public static TransformedNode ReadFrom(EntitySnapshot snapshot, int length)
    {
        float[] transformationCoeff;
        ByteBuffer buffer = snapshot.GetSource();
        int start = buffer.GetPosition();
        ModelSource source = ModelSource.Read(snapshot);
        int mlType = -1;
        // When snapshot.GetScale() is at least 9.5, a type code is read and must equal 1, or an
        // ArgumentException is thrown. Below that threshold mlType stays -1.
        if (snapshot.GetScale() >= 9.5)
        {
            mlType = buffer.ReadUShortCount();
            if (mlType != 1)
                throw new ArgumentException(StringResolver.Lookup(966225575) + mlType.ToString());
        }
        // Bit 15 of the mask flags coefficient 0 and bit 0 flags coefficient 15. Unflagged
        // coefficients keep their identity values.
        int flags = buffer.ReadUShort();
        transformationCoeff = new float[] {1, 0, 0, 0,
                                           0, 1, 0, 0,
                                           0, 0, 1, 0,
                                           0, 0, 0, 1 };
        // The remaining count is length minus what was consumed since start. If it equals 8 per
        // flagged coefficient, the values are doubles; otherwise they are floats. Example: with 3
        // flags set, 24 remaining means doubles and 12 means floats.
        int nbits = length - (buffer.GetPosition() - start);
        int bits = 0;
        bool hasDecimal = false;
        int testBits = flags;
        // Counts the set bits among the mask's top 16 bits. Only 16 shifts happen, so bits above
        // 16 in the int never reach the 0x8000 test.
        for (int i = 0; i < transformationCoeff.Length; i++)
        {
            if ((testBits & 0x8000) != 0)
                bits++;
            testBits = testBits << 1;
        }
        if (nbits == bits * 8)
            hasDecimal = true;

        for (int i = 0; i < transformationCoeff.Length; i++)
        {
            if ((flags & 0x8000) != 0)
            {
                if (hasDecimal)
                    transformationCoeff[i] = (float)buffer.ReadDouble64();
                else
                    transformationCoeff[i] = buffer.ReadFloat32();
            }
            flags = flags << 1;
        }

        // Coefficient i goes to row i%4, column i/4, so the buffer's column-by-column order
        // becomes row-major. For example, coefficient 12 ends up at row 0, column 3.
        Transformation transformation = new Transformation(
            new double[] {
                    transformationCoeff[ 0],transformationCoeff[ 4],transformationCoeff[ 8],transformationCoeff[12],
                    transformationCoeff[ 1],transformationCoeff[ 5],transformationCoeff[ 9],transformationCoeff[13],
                    transformationCoeff[ 2],transformationCoeff[ 6],transformationCoeff[10],transformationCoeff[14],
                    transformationCoeff[ 3],transformationCoeff[ 7],transformationCoeff[11],transformationCoeff[15]
                },
            true);

        return new TransformedNode(source, mlType, transformation);
    }
    #endregion
}
