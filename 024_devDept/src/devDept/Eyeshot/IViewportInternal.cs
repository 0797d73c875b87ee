namespace devDept.Eyeshot
{
    /// <summary>
    /// A viewport as the drawing code inside the library sees it: also the workspace it belongs to.
    /// </summary>
    internal interface IViewportInternal : IViewport
    {
        /// <summary>Workspace the viewport belongs to.</summary>
        IWorkspace parent { get; }
    }
}
