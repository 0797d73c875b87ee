using System.Collections.Generic;

namespace devDept.Eyeshot.Entities
{
    public partial class CompositeCurve
    {
        /// <summary>
        /// The per instance selection of the sub-curves, one slot per curve of <see cref="CurveList"/>.
        /// </summary>
        internal List<SelectionInfoSubItems> SubCurvesSelectionInfo { get; } = new List<SelectionInfoSubItems>();
    }
}
