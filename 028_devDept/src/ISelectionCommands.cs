/// <summary>
/// Selection commands: clear, select all, invert, delete, copy and cut.
/// </summary>
internal interface ISelectionCommands
{
    void ClearSelection();
    void SelectAll();
    void InvertSelection();
    void DeleteSelected();
    void CopySelection();
    void CutSelection();
}
