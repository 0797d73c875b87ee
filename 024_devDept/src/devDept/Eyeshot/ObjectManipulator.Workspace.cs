using System.Linq;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot
{
    public partial class ObjectManipulator
    {
        /// <summary>The workspace whose selected entities the handles edit.</summary>
        internal Workspace OwnerWorkspace { get; set; }

        /// <summary>The viewport the handles were last compiled for.</summary>
        internal Viewport ParentViewport { get; set; }

        /// <summary>The environment whose selected entities the handles edit.</summary>
        internal Environment Owner { get; set; }

        /// <summary>
        /// Gets the handles ready to be drawn in <paramref name="owner"/>: they are compiled again
        /// before they are next drawn.
        /// </summary>
        internal void CompileNavigationSymbol(Environment owner, devDept.Graphics.TextureBase texture)
        {
            Owner = owner;
            foreach (Entity ent in Entities)
                ent.RegenMode = regenType.CompileOnly;
        }

        /// <summary>
        /// A mouse release ends the drag of a handle; true when one was being dragged.
        /// </summary>
        internal bool OnMouseUp(System.Windows.Forms.MouseEventArgs e, Viewport viewport)
        {
            bool wasDragging = Dragging;
            Dragging = false;
            return wasDragging;
        }

        /// <summary>
        /// Starts editing the entities selected in the owner workspace from the given
        /// transformation and shows the handles.
        /// </summary>
        public void Enable(Transformation initialTransformation)
        {
            Enable(initialTransformation, OwnerWorkspace.Document.Entities.Where(ent => ent.Selected).ToList());
        }

        /// <summary>Puts the handles on the workspace's layer of internal elements.</summary>
        internal void CheckAndFixDefaultLayerName(Workspace owner)
        {
            foreach (Entity ent in Entities)
                ent.LayerName = owner.Document.internalElementsLayerName;
        }
    }
}
