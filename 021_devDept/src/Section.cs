internal sealed class Section {
    internal float[][] transforms;

    public Section(ArrayData aMatrix, System.Int32 aFlags, System.String aSource,
        System.Single[][] aControlPoints, System.Single aDistanceTolerance, System.Int32[] aKnotsCountU,
        System.Int32[] aKnotsCountV, System.Int32[] aControlPointsCount, System.Single[][] values) {
        this.transforms = values;
    }


    public static Section ReadSection(EntitySnapshot a) {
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

        return new Section(matrix, flags, source, controlPoints, distanceTolerance, knotsCountU, knotsCountV, controlPointsCount, TexCoordsControlPoints);
    }
}
