using System.Collections.Generic;

namespace devDept.Eyeshot.Control.Labels
{
    /// <summary>
    /// The labels of a viewport.
    /// </summary>
    public class LabelList : List<Label>
    {
    }
}
