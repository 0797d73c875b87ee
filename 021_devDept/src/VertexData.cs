/*
 * Reads interleaved per-vertex float data from an entity snapshot, stored either raw or
 * compressed, and splits it into separate lists according to three flags. Each vertex holds
 * optional groups in a fixed order: two floats under flag b, three under c and three under d.
 * Every vertex ends with three position values. ReadVertexData builds the lists and hands them to
 * the constructor, which is the only place the fields are set.
 */
using System;

internal sealed class VertexData {
    private System.Collections.Generic.IList<float> normals;
    private System.Collections.Generic.IList<double> tangents;
    private System.Collections.Generic.IList<double> positions;

    /// <summary>
    /// The fields take the second, third and fourth arguments, so GetNormals returns the
    /// three-per-vertex list filled under flag c.
    /// </summary>
    public VertexData(System.Collections.Generic.IList<System.Single> aNormal,
        System.Collections.Generic.IList<System.Single> aTexCoords1,
        System.Collections.Generic.IList<System.Double> aTexCoords2,
        System.Collections.Generic.IList<System.Double> aPosition) {
        this.normals = aTexCoords1;
        this.tangents = aTexCoords2;
        this.positions = aPosition;
    }


    public System.Collections.Generic.IList<double> GetPositions() {
        return this.positions;
    }

    public System.Collections.Generic.IList<double> GetTangents() {
        return this.tangents;
    }

    public System.Collections.Generic.IList<float> GetNormals() {
        return this.normals;
    }


    public static VertexData ReadVertexData(EntitySnapshot a, int b, int c, int d) {
        ByteBuffer buffer = a.GetSource();
        // Expected byte length of the decompressed data; only the compressed branch checks it.
        int zLength = buffer.ReadCount();
        int vectorCount = buffer.ReadCount();
        float[] zVector = null;
        // A negative size means raw floats, and its magnitude is the byte count. Example: -48
        // gives 48 bytes and so 12 floats.
        if (vectorCount < 0) {
            vectorCount = vectorCount * (-1);
            // Negating int.MinValue overflows back to itself, so this second check catches it.
            if (vectorCount < 0) {
                throw new System.ArgumentException(StringResolver.Lookup(966225612) + vectorCount);
            }
            // Rounds the byte count down to whole floats before the owner check.
            buffer.EnsureAvailable(vectorCount / 4 * 4);
            zVector = new float[vectorCount / 4];
            for (int i = 0; i < zVector.Length; i++) {
                zVector[i] = buffer.ReadFloat32();
            }
        } else {
            if (vectorCount > 0) {
                // A positive size is the length of the compressed bytes, and the decompressed
                // length must equal zLength.
                byte[] nCompCont = DataConversion.Decompress(buffer.ReadByteArray(vectorCount));
                if (nCompCont.Length != zLength) {
                    throw new System.InvalidOperationException(StringResolver.Lookup(966225696) + zLength + StringResolver.Lookup(966225647) + nCompCont.Length);
                } else {
                    // The decoded bytes go into a new buffer that shares this buffer's owner; it
                    // is written and then rewound so the floats are read from the start.
                    ByteBuffer auxBuff = ByteBuffer.CreateWithOwner(nCompCont.Length, buffer.owner);
                    auxBuff.WriteBytes(nCompCont, 0, nCompCont.Length);
                    auxBuff.Rewind();
                    auxBuff.SetEndianness(buffer.GetEndianness());
                    zVector = new float[nCompCont.Length / 4];
                    for (int i = 0; i < zVector.Length; i++) {
                        zVector[i] = auxBuff.ReadFloat32();
                    }
                }
            } else {
                // A size of zero is rejected.
                throw new System.ArgumentException(StringResolver.Lookup(966225612) + vectorCount);
            }
        }

        System.Collections.Generic.IList<float> normal = new System.Collections.Generic.List<float>();
        System.Collections.Generic.IList<float> texCoords1 = new System.Collections.Generic.List<float>();
        System.Collections.Generic.IList<double> texCoords2 = new System.Collections.Generic.List<double>();
        System.Collections.Generic.IList<double> position = new System.Collections.Generic.List<double>();

        // Only the value 1 enables a group; any other value leaves it out.
        bool hasPosition = b == 1;
        bool hasTexCoord1 = c == 1;
        bool hasTexCoord2 = d == 1;

        // Each vertex takes 3 + 2b + 3c + 3d floats. Example: b=1, c=0 and d=1 give 8, so 16
        // floats make 2 vertices. A length that is not a whole number of vertices runs past the
        // array and throws IndexOutOfRangeException.
        int j = 0;
        while (j < zVector.Length) {
            if (hasPosition) {
                normal.Add(System.Convert.ToSingle(zVector[j++]));
                normal.Add(System.Convert.ToSingle(zVector[j++]));
            }

            if (hasTexCoord1) {
                texCoords1.Add(System.Convert.ToSingle(zVector[j++]));
                texCoords1.Add(System.Convert.ToSingle(zVector[j++]));
                texCoords1.Add(System.Convert.ToSingle(zVector[j++]));
            }

            if (hasTexCoord2) {
                texCoords2.Add(System.Convert.ToDouble(zVector[j++]));
                texCoords2.Add(System.Convert.ToDouble(zVector[j++]));
                texCoords2.Add(System.Convert.ToDouble(zVector[j++]));
            }

            position.Add(System.Convert.ToDouble(zVector[j++]));
            position.Add(System.Convert.ToDouble(zVector[j++]));
            position.Add(System.Convert.ToDouble(zVector[j++]));
        }

        return new VertexData(normal, texCoords1, texCoords2, position);
    }
}
