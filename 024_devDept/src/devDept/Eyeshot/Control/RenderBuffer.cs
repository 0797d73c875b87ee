namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// An off-screen buffer a workspace can render into: the primary to sixth color buffers and
    /// the stencil buffer it keeps.
    /// </summary>
    internal sealed class RenderBuffer
    {
    }
}
