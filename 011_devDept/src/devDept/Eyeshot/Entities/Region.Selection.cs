using System.Collections.Generic;

namespace devDept.Eyeshot.Entities
{
    public partial class Region
    {
        /// <summary>
        /// Selection state of the contours, one entry per block reference path the region is
        /// reached through, one sub-item per contour.
        /// </summary>
        internal List<SelectionInfoSubItems> SubContoursSelectionInfo { get; } = new List<SelectionInfoSubItems>();

        /// <summary>
        /// True when a contour is selected in any instance of the region.
        /// </summary>
        public bool IsAnySubContourSelected()
        {
            return SelectionInfoSubItems.IsAnySelected(SubContoursSelectionInfo);
        }

        /// <summary>
        /// A temporary clear only drops the temporary flag of each contour; any other clears the
        /// contour selection of every instance.
        /// </summary>
        public void ClearSubContoursSelection(selectionStatusType status)
        {
            if (status == selectionStatusType.Temporary)
            {
                foreach (SelectionInfoSubItems info in SubContoursSelectionInfo)
                    for (int i = 0; i < info.SubItems.Length; i++)
                        info.SubItems[i].UnsetFlag(status);
            }
            else
                SubContoursSelectionInfo.Clear();
        }

        /// <summary>
        /// Clears the contour selection of every instance.
        /// </summary>
        public void ClearSubContoursSelectionForAllInstances()
        {
            SubContoursSelectionInfo.Clear();
        }
    }
}
