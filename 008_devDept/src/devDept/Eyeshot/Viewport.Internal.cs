namespace devDept.Eyeshot
{
    /// <summary>
    /// The viewport as the library's drawing code sees it: its workspace is the one it belongs to.
    /// </summary>
    public partial class Viewport : IViewportInternal
    {
        IWorkspace IViewportInternal.parent => ParentWorkspace;
    }
}
