namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// How Mesh.CutWithPlane treats the section left by the cutting plane.
    /// </summary>
    internal enum CutMode
    {
        /// <summary>
        /// Caps the section only when the mesh is closed.
        /// </summary>
        CloseIfClosed,

        /// <summary>
        /// Caps the section whether or not the mesh is closed.
        /// </summary>
        CloseAnyway,

        /// <summary>
        /// Leaves the section open.
        /// </summary>
        DoNotClose
    }
}
