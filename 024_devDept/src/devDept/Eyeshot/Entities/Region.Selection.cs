using System.Collections.Generic;

namespace devDept.Eyeshot.Entities
{
    public partial class Region
    {
        /// <summary>
        /// The per instance selection of the contours, one slot per contour of <see cref="ContourList"/>.
        /// </summary>
        internal List<SelectionInfoSubItems> SubContoursSelectionInfo { get; } = new List<SelectionInfoSubItems>();
    }
}
