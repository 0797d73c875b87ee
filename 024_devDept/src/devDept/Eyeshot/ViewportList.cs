using System.Collections.Generic;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The viewports of a workspace, in layout order.
    /// </summary>
    public class ViewportList : List<Viewport>
    {
        public ViewportList(object owner)
        {
            Owner = owner;
        }

        /// <summary>The control the viewports belong to.</summary>
        public object Owner { get; private set; }

        /// <summary>
        /// Gives the list, and the viewports in it, to the workspace <paramref name="owner"/>.
        /// </summary>
        internal void SetOwner(Control.Workspace owner)
        {
            Owner = owner;
            foreach (Viewport viewport in this)
                viewport.ParentWorkspace = owner;
        }
    }
}
