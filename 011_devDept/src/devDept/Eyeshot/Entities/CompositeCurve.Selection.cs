namespace devDept.Eyeshot.Entities
{
    public partial class CompositeCurve
    {
        /// <summary>
        /// Tells whether any sub-curve is selected in any instance.
        /// </summary>
        internal bool IsAnySubCurveSelected()
        {
            return SelectionInfoSubItems.IsAnySelected(SubCurvesSelectionInfo);
        }

        /// <summary>
        /// Clears the selection of the sub-curves in all instances.
        /// </summary>
        internal void ClearSubCurvesSelectionForAllInstances()
        {
            if (IsAnySubCurveSelected())
                isDirtyForFlattenTree = true;

            SubCurvesSelectionInfo.Clear();
        }

        /// <summary>
        /// Clears the sub-curves selected with <paramref name="status"/>: a temporary clear only
        /// drops the highlight and keeps the permanent selection, any other clears it all.
        /// </summary>
        internal void ClearSubCurvesSelection(selectionStatusType status)
        {
            if (status == selectionStatusType.Temporary)
            {
                foreach (SelectionInfoSubItems item in SubCurvesSelectionInfo)
                    for (int i = 0; i < item.SubItems.Length; i++)
                        item.SubItems[i].UnsetFlag(status);
            }
            else
                SubCurvesSelectionInfo.Clear();

            isDirtyForFlattenTree = true;
        }
    }
}
