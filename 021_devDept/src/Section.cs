/// <summary>
/// Reads a surface record from an entity snapshot in a fixed order: an ArrayData block, a 4-byte
/// flags word, a length-prefixed wide string, a pair of 3-float vectors, a float tolerance and
/// three int pairs. When bit 0 of the flags is set, a second pair of 3-float vectors follows. The
/// constructor stores only its last argument, as transforms, so transforms is null when bit 0 is
/// clear.
/// </summary>
internal sealed class SurfaceMatrixSection {
    internal float[][] transforms;

    public SurfaceMatrixSection(ArrayData aMatrix, System.Int32 aFlags, System.String aSource,
        System.Single[][] aControlPoints, System.Single aDistanceTolerance, System.Int32[] aKnotsCountU,
        System.Int32[] aKnotsCountV, System.Int32[] aControlPointsCount, System.Single[][] values) {
        this.transforms = values;
    }


    public static SurfaceMatrixSection ReadSection(EntitySnapshot a) {
        ByteBuffer buffer = a.GetSource();
        int flags;
        float[][] TexCoordsControlPoints;
        ArrayData matrix = ArrayData.Read(a);
        flags = buffer.ReadCount();
        string source = buffer.ReadWideString();
        float[][] controlPoints = buffer.ReadVector3Pair();
        float distanceTolerance = buffer.ReadFloat32();
        int[] knotsCountU = buffer.ReadIntPair();
        int[] knotsCountV = buffer.ReadIntPair();
        int[] controlPointsCount = buffer.ReadIntPair();
        TexCoordsControlPoints = null;
        if ((flags & 1) != 0) {
            TexCoordsControlPoints = buffer.ReadVector3Pair();
        }

        return new SurfaceMatrixSection(matrix, flags, source, controlPoints, distanceTolerance, knotsCountU, knotsCountV, controlPointsCount, TexCoordsControlPoints);
    }
}
