namespace devDept.Graphics
{
    /// <summary>
    /// The arrays a vertex buffer is built from: vertex coordinates (numberOfCoordPerVertex floats
    /// each), optional normals and indices, and the kind of primitive they make.
    /// </summary>
    public class VBOParamsBase
    {
        public int[] indices;

        public float[] vertices;

        public float[] normals;

        public int numberOfCoordPerVertex = 3;

        public primitiveType primitiveMode;
    }
}
