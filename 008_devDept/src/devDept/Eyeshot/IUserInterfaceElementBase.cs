namespace devDept.Eyeshot
{
    /// <summary>
    /// An item the mouse can aim at in a workspace: a viewport or one of the items drawn over it.
    /// </summary>
    public interface IUserInterfaceElementBase
    {
    }
}
