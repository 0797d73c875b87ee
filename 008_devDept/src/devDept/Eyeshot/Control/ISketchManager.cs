using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
    /// <summary>
    /// What the library asks of the sketch manager of a Design: the sketch being edited, trimming
    /// at the mouse, and its part in copy and paste.
    /// </summary>
    internal interface ISketchManager
    {
        SketchEntity SketchEntity { get; }

        bool TrimInternal(System.Drawing.Point mousePosition, bool firstFlag, bool secondFlag, List<Entity> firstList, List<Entity> secondList);

        bool ShouldSkipEntityForCopyAndPaste(Entity entity);

        void CopySelection(EntityList.DataForCopyAndPaste data, HashSet<string> firstSet, HashSet<string> secondSet, HashSet<string> thirdSet, HashSet<string> fourthSet, HashSet<string> fifthSet, bool flag);

        void Paste(EntityList.DataForCopyAndPaste data);

        double screenToWorldInvariantFactor { get; }
    }
}
