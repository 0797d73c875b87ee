using System.Windows.Forms;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The workspace keys plus those that start, pause and step a manufacturing simulation.
    /// </summary>
    public class ManufactureShortcutKeysSettings : ShortcutKeysSettings
    {
        public ManufactureShortcutKeysSettings(Keys selectAll, Keys invertSelection, Keys deleteSelection, Keys zoomFit, Keys zoomIn, Keys zoomOut, Keys copySelection, Keys pasteSelection, Keys cutSelection, Keys groupSelection, Keys ungroupSelection, Keys rotateRight, Keys rotateUp, Keys rotateLeft, Keys rotateDown, Keys panRight, Keys panUp, Keys panLeft, Keys panDown, Keys cancelBackgroundWork, Keys navigationRight, Keys navigationLeft, Keys navigationUp, Keys navigationDown, Keys navigationForward, Keys navigationBackward, Keys start, Keys pause, Keys next, Keys previous)
            : base(selectAll, invertSelection, deleteSelection, zoomFit, zoomIn, zoomOut, copySelection, pasteSelection, cutSelection, groupSelection, ungroupSelection, rotateRight, rotateUp, rotateLeft, rotateDown, panRight, panUp, panLeft, panDown, cancelBackgroundWork, navigationRight, navigationLeft, navigationUp, navigationDown, navigationForward, navigationBackward)
        {
            Start = start;
            Pause = pause;
            Next = next;
            Previous = previous;
        }

        public Keys Start { get; set; }

        public Keys Pause { get; set; }

        public Keys Next { get; set; }

        public Keys Previous { get; set; }
    }
}
