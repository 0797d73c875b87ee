namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// An entity whose faces can be selected one by one, besides the entity as a whole.
    /// </summary>
    public interface IFaceSelectable
    {
        /// <summary>
        /// Whether the entity is selected as a whole or by its faces (or other sub-items).
        /// </summary>
        selectionFilterType SelectionMode { get; set; }

        /// <summary>
        /// Tells if any face is selected, in any block reference instance of the entity.
        /// </summary>
        bool IsAnyFaceSelected();

        /// <summary>
        /// Clears the face selection of every block reference instance of the entity.
        /// </summary>
        void ClearFacesSelectionForAllInstances();
    }
}
