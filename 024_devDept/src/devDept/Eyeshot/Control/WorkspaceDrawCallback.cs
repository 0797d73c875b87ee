using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// A drawing pass the workspace hands to entities and block references to draw their content.
    /// </summary>
    internal delegate void WorkspaceDrawCallback(Workspace.DrawEntitiesParams data);
}

namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// A selection drawing pass the workspace hands to block references to draw their content
    /// in false colors.
    /// </summary>
    public delegate void WorkspaceDrawForSelectionCallback(Workspace.DrawEntitiesParams data);
}

namespace devDept.Eyeshot
{
    /// <summary>
    /// Tells whether an entity lies in the screen region or frustum the data describes.
    /// </summary>
    public delegate bool IsInScreenDelegate(Entities.Entity entity, object data);
}
