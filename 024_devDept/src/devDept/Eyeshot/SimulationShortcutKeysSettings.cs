using System.Windows.Forms;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The workspace keys plus those that start and pause a simulation.
    /// </summary>
    public class SimulationShortcutKeysSettings : ShortcutKeysSettings
    {
        public SimulationShortcutKeysSettings(Keys selectAll, Keys invertSelection, Keys deleteSelection, Keys zoomFit, Keys zoomIn, Keys zoomOut, Keys copySelection, Keys pasteSelection, Keys cutSelection, Keys groupSelection, Keys ungroupSelection, Keys rotateRight, Keys rotateUp, Keys rotateLeft, Keys rotateDown, Keys panRight, Keys panUp, Keys panLeft, Keys panDown, Keys cancelBackgroundWork, Keys navigationRight, Keys navigationLeft, Keys navigationUp, Keys navigationDown, Keys navigationForward, Keys navigationBackward, Keys start, Keys pause)
            : base(selectAll, invertSelection, deleteSelection, zoomFit, zoomIn, zoomOut, copySelection, pasteSelection, cutSelection, groupSelection, ungroupSelection, rotateRight, rotateUp, rotateLeft, rotateDown, panRight, panUp, panLeft, panDown, cancelBackgroundWork, navigationRight, navigationLeft, navigationUp, navigationDown, navigationForward, navigationBackward)
        {
            Start = start;
            Pause = pause;
        }

        public Keys Start { get; set; }

        public Keys Pause { get; set; }
    }
}
