namespace devDept.Eyeshot.Entities
{
    public partial class Region
    {
        /// <summary>
        /// Tells whether any contour is selected in any instance.
        /// </summary>
        internal bool IsAnySubContourSelected()
        {
            return SelectionInfoSubItems.IsAnySelected(SubContoursSelectionInfo);
        }

        /// <summary>
        /// Clears the selection of the contours in all instances.
        /// </summary>
        internal void ClearSubContoursSelectionForAllInstances()
        {
            if (IsAnySubContourSelected())
                isDirtyForFlattenTree = true;

            SubContoursSelectionInfo.Clear();
        }

        /// <summary>
        /// Clears the contours selected with <paramref name="status"/>: a temporary clear only
        /// drops the highlight and keeps the permanent selection, any other clears it all.
        /// </summary>
        internal void ClearSubContoursSelection(selectionStatusType status)
        {
            if (status == selectionStatusType.Temporary)
            {
                foreach (SelectionInfoSubItems item in SubContoursSelectionInfo)
                    for (int i = 0; i < item.SubItems.Length; i++)
                        item.SubItems[i].UnsetFlag(status);
            }
            else
                SubContoursSelectionInfo.Clear();

            isDirtyForFlattenTree = true;
        }
    }
}
