using System.Collections.Generic;
using devDept.Eyeshot.Control;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The buttons of a <see cref="ToolBar"/>, in order.
    /// </summary>
    public class ToolBarButtonList : List<ToolBarButton>
    {
    }
}
