namespace devDept.Graphics
{
    /// <summary>
    /// Buffer parameters of textured geometry: indices, vertices and normals with two texture
    /// coordinates per vertex.
    /// </summary>
    public class VBOParamsTexture : VBOParamsBase
    {
        public float[] TextureCoordinates;
    }
}
