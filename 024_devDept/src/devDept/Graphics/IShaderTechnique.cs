namespace devDept.Graphics
{
    /// <summary>
    /// A shader technique of a render context. UpdatedInFrame tells whether its per-frame data was
    /// set in the frame being drawn; the workspace clears it at the start of each frame.
    /// </summary>
    public interface IShaderTechnique
    {
        bool UpdatedInFrame { get; set; }
    }
}
