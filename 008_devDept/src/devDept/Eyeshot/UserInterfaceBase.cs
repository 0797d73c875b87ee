using System.Drawing;
using System.Windows;
using Size = System.Drawing.Size;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Base of the items drawn over a viewport (legends and the like): it knows its parent viewport,
    /// reports property changes and takes a snapshot of itself from the workspace's render context.
    /// </summary>
    public abstract class UserInterfaceBase : FrameworkElement, IUserInterfaceElement
    {
        /// <summary>
        /// Gets or sets the viewport this item was last drawn in.
        /// </summary>
        public Viewport ParentViewport { get; set; }

        private bool disposed;

        /// <summary>
        /// Gets whether this object is disposed (explicit, as derived items may name an event Disposed).
        /// </summary>
        bool IUserInterfaceElement.Disposed
        {
            get { return disposed; }
        }

        /// <summary>
        /// Overrides must call base.Dispose().
        /// </summary>
        public virtual void Dispose()
        {
            disposed = true;
        }

        /// <summary>
        /// Called after the update of any property (null when the whole item changed): the workspace of the
        /// parent viewport is asked to repaint.
        /// </summary>
        protected virtual void RaisePropertyChangedEvent(object source, DependencyProperty property)
        {
            ParentViewport?.ParentWorkspace?.Invalidate();
        }

        /// <summary>
        /// Gets the item's bounds in the control for the specified viewport.
        /// </summary>
        public abstract Rectangle GetBounds(Viewport viewport);

        /// <summary>
        /// Updates this item with the parameters of another one.
        /// </summary>
        public abstract void Update(IUserInterfaceElement another);

        /// <summary>
        /// Draws the item for a snapshot.
        /// </summary>
        protected abstract void DrawForBitmap(object drawSceneParams);

        /// <summary>
        /// Draws the item and copies its bounds, at most <paramref name="size"/>, from the render context into a bitmap.
        /// </summary>
        public virtual Image GetThumbnail(Viewport viewport, Size size, Color backgroundColor)
        {
            DrawForBitmap(null);

            var renderContext = viewport.ParentWorkspace.RenderContext;
            Rectangle bounds = GetBounds(viewport);
            int width = System.Math.Min(size.Width, bounds.Width);
            int height = System.Math.Min(size.Height, bounds.Height);
            var bitmap = new Bitmap(System.Math.Max(width, 1), System.Math.Max(height, 1));

            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    bitmap.SetPixel(x, y, renderContext.GetPixel(bounds.X + x, bounds.Y + y));

            return bitmap;
        }
    }
}
