using devDept.Eyeshot.Control;

namespace devDept.Eyeshot
{
    public partial class ToolBar
    {
        /// <summary>
        /// Lifts the buttons left pressed or just released and redraws the workspace.
        /// </summary>
        internal void ReleaseButton(Workspace workspace)
        {
            foreach (ToolBarButton button in Buttons)
            {
                if (button.GetState() == ToolBarButton.ToolBarButtonState.Down || button.GetState() == ToolBarButton.ToolBarButtonState.Mouseup)
                    button.Release();
            }

            workspace.Invalidate();
        }
    }
}
