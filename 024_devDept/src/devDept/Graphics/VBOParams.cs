namespace devDept.Graphics
{
    /// <summary>
    /// Buffer parameters of untextured geometry: indices, vertices and normals only.
    /// </summary>
    public class VBOParams : VBOParamsBase
    {
    }
}
