using System.Windows.Forms;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The keys the workspace reacts to: selection, clipboard and grouping commands, zoom, and
    /// rotating, panning and walking the view.
    /// </summary>
    public class ShortcutKeysSettings
    {
        public ShortcutKeysSettings()
            : this(Keys.Control | Keys.A, Keys.Control | Keys.I, Keys.Delete, Keys.F, Keys.Add, Keys.Subtract, Keys.Control | Keys.C, Keys.Control | Keys.V, Keys.Control | Keys.X, Keys.Control | Keys.G, Keys.Control | Keys.U, Keys.Right, Keys.Up, Keys.Left, Keys.Down, Keys.Control | Keys.Right, Keys.Control | Keys.Up, Keys.Control | Keys.Left, Keys.Control | Keys.Down, Keys.Escape, Keys.D, Keys.A, Keys.E, Keys.Q, Keys.W, Keys.S)
        {
        }

        public ShortcutKeysSettings(Keys selectAll, Keys invertSelection, Keys deleteSelection, Keys zoomFit, Keys zoomIn, Keys zoomOut, Keys copySelection, Keys pasteSelection, Keys cutSelection, Keys groupSelection, Keys ungroupSelection, Keys rotateRight, Keys rotateUp, Keys rotateLeft, Keys rotateDown, Keys panRight, Keys panUp, Keys panLeft, Keys panDown, Keys cancelBackgroundWork, Keys navigationRight, Keys navigationLeft, Keys navigationUp, Keys navigationDown, Keys navigationForward, Keys navigationBackward)
        {
            SelectAll = selectAll;
            InvertSelection = invertSelection;
            DeleteSelection = deleteSelection;
            ZoomFit = zoomFit;
            ZoomIn = zoomIn;
            ZoomOut = zoomOut;
            CopySelection = copySelection;
            PasteSelection = pasteSelection;
            CutSelection = cutSelection;
            GroupSelection = groupSelection;
            UngroupSelection = ungroupSelection;
            RotateRight = rotateRight;
            RotateUp = rotateUp;
            RotateLeft = rotateLeft;
            RotateDown = rotateDown;
            PanRight = panRight;
            PanUp = panUp;
            PanLeft = panLeft;
            PanDown = panDown;
            CancelBackgroundWork = cancelBackgroundWork;
            NavigationRight = navigationRight;
            NavigationLeft = navigationLeft;
            NavigationUp = navigationUp;
            NavigationDown = navigationDown;
            NavigationForward = navigationForward;
            NavigationBackward = navigationBackward;
        }

        /// <summary>
        /// True when any key differs from the one the parameterless constructor sets.
        /// </summary>
        internal bool ShouldSerialize()
        {
            ShortcutKeysSettings defaults = new ShortcutKeysSettings();
            foreach (System.Reflection.PropertyInfo property in typeof(ShortcutKeysSettings).GetProperties())
            {
                if (!Equals(property.GetValue(this), property.GetValue(defaults)))
                    return true;
            }
            return false;
        }

        public Keys SelectAll { get; set; }

        public Keys InvertSelection { get; set; }

        public Keys DeleteSelection { get; set; }

        public Keys ZoomFit { get; set; }

        public Keys ZoomIn { get; set; }

        public Keys ZoomOut { get; set; }

        public Keys CopySelection { get; set; }

        public Keys PasteSelection { get; set; }

        public Keys CutSelection { get; set; }

        public Keys GroupSelection { get; set; }

        public Keys UngroupSelection { get; set; }

        public Keys RotateRight { get; set; }

        public Keys RotateUp { get; set; }

        public Keys RotateLeft { get; set; }

        public Keys RotateDown { get; set; }

        public Keys PanRight { get; set; }

        public Keys PanUp { get; set; }

        public Keys PanLeft { get; set; }

        public Keys PanDown { get; set; }

        public Keys CancelBackgroundWork { get; set; }

        public Keys NavigationRight { get; set; }

        public Keys NavigationLeft { get; set; }

        public Keys NavigationUp { get; set; }

        public Keys NavigationDown { get; set; }

        public Keys NavigationForward { get; set; }

        public Keys NavigationBackward { get; set; }
    }
}
