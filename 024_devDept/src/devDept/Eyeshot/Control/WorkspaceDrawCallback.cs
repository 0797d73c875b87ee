using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// A drawing pass the workspace hands to entities and block references to draw their content.
    /// </summary>
    internal delegate void WorkspaceDrawCallback(DrawEntitiesParams data);
}
