using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

internal sealed class MeshDataSet
{
    public MeshDataSet( System.Collections.Generic.IList<float> uvs, System.Collections.Generic.IList<float> normals, System.Collections.Generic.IList<double> extra, System.Collections.Generic.IList<double> points )
    {
        // uvs is accepted but not stored, so Read's uv list is dropped.
        singlePoints = normals;
        values = extra;
        offsets = points;
    }

    private System.Collections.Generic.IList<float> singlePoints;
    private System.Collections.Generic.IList<double> values;
    private System.Collections.Generic.IList<double> offsets;

    public System.Collections.Generic.IList<double> GetOffsets()
    {
        return offsets;
    }

    public System.Collections.Generic.IList<double> GetValues()
    {
        return values;
    }

    public System.Collections.Generic.IList<float> GetSinglePoints()
    {
        return singlePoints;
    }

    public static MeshDataSet Read(ParameterBlock block, int nUv, int nNorm, int nTexUv)
    {
        int i;

        ByteBuffer abtPointsChars = block.GetSource();
        int nC2 = abtPointsChars.ReadAlignedInt();
        int nstCount = abtPointsChars.ReadAlignedInt();

        float[] st;

        // A negative count marks raw floats of |count| bytes, while a positive one marks a
        // deflated block. For the deflated block the inflated length must equal nC2. Zero is
        // rejected.
        if (nstCount < 0)
        {
            nstCount *= -1;
            st = new float[nstCount / 4];
            for (int j = 0; j < st.Length; j++)
            {
                st[j] = abtPointsChars.ReadAlignedFloat();
            }
        }
        else if (nstCount > 0)
        {
            byte[] bytes = Codec.Inflate(abtPointsChars.ReadAlignedBytes(nstCount));

            if (bytes.Length != nC2)
            {
                throw new System.InvalidOperationException( StringResources.GetString(923153323) + nC2 + StringResources.GetString(923153260) + bytes.Length );
            }

            ByteBuffer abtST = ByteBuffer.Create(bytes.Length, abtPointsChars.owner);

            abtST.WriteBytes(bytes, 0, bytes.Length);
            abtST.Rewind();
            abtST.SetByteOrder(abtPointsChars.GetByteOrder());

            st = new float[bytes.Length / 4];
            for (int j = 0; j < st.Length; j++)
            {
                st[j] = abtST.ReadAlignedFloat();
            }
        }
        else
        {
            throw new ArgumentException( StringResources.GetString( 923153231 ) + nstCount );
        }

        System.Collections.Generic.List<float> uv = new System.Collections.Generic.List<float>();
        System.Collections.Generic.List<float> normals = new System.Collections.Generic.List<float>();
        System.Collections.Generic.List<double> ns = new System.Collections.Generic.List<double>();
        System.Collections.Generic.List<double> points = new System.Collections.Generic.List<double>();

        bool hasUV = nUv == 1;
        bool hasNormals = nNorm == 1;
        bool hasTextureUV = nTexUv == 1;

        i = 0;
        // Each vertex record is, in order: 2 uv floats if present, 3 normal floats if present, 3
        // extra floats if present, then 3 position floats. The stream length must be a whole
        // number of records, or indexing runs past the end.
        while (i < st.Length)
        {
            if (hasUV)
            {
                uv.Add(Convert.ToSingle(st[i++]));
                uv.Add(Convert.ToSingle(st[i++]));
            }

            if (hasNormals)
            {
                normals.Add(Convert.ToSingle(st[i++]));
                normals.Add(Convert.ToSingle(st[i++]));
                normals.Add(Convert.ToSingle(st[i++]));
            }

            if (hasTextureUV)
            {
                ns.Add(Convert.ToDouble(st[i++]));
                ns.Add(Convert.ToDouble(st[i++]));
                ns.Add(Convert.ToDouble(st[i++]));
            }

            points.Add(Convert.ToDouble(st[i++]));
            points.Add(Convert.ToDouble(st[i++]));
            points.Add(Convert.ToDouble(st[i++]));
        }

        return new MeshDataSet(uv, normals, ns, points);
    }
}
