using System.Drawing;

namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// A toolbar button the control supplies: it draws its own icon when no image is set.
    /// </summary>
    public abstract class DefaultToolBarButton : ToolBarButton
    {
        protected DefaultToolBarButton(Image image, string name, string toolTipText, styleType styleMode, bool visible, bool enabled)
            : base(image, name, toolTipText, styleMode, visible, enabled)
        {
        }

        /// <summary>Default buttons are shown.</summary>
        public static bool GetDefaultVisible()
        {
            return true;
        }

        /// <summary>Default buttons are enabled.</summary>
        public static bool GetDefaultEnabled()
        {
            return true;
        }

        /// <summary>The workspace's own buttons are default buttons.</summary>
        internal override bool IsDefaultButton()
        {
            return true;
        }

        /// <summary>Whether the button works with the current workspace.</summary>
        internal virtual bool IsSupported()
        {
            return true;
        }

        /// <summary>Draws the button's icon in the given rectangle.</summary>
        protected virtual void DrawImage(System.Drawing.Graphics g, Workspace workspace, int x, int y, int width, int height)
        {
            if (Image != null)
                DrawImage(g, Image, x, y, width, height);
        }

        /// <summary>Draws the button's icon in the given rectangle of a toolbar of an Environment.</summary>
        protected virtual void DrawImage(System.Drawing.Graphics g, Environment environment, int x, int y, int width, int height)
        {
            if (Image != null)
                DrawImage(g, Image, x, y, width, height);
        }

        /// <summary>Whether the button moves the view (previous, next and the like); none of the base buttons does.</summary>
        internal virtual bool IsNavigationButton()
        {
            return false;
        }

        protected void DrawImage(System.Drawing.Graphics g, Image image, int x, int y, int width, int height)
        {
            g.DrawImage(image, x, y, width, height);
        }
    }
}
