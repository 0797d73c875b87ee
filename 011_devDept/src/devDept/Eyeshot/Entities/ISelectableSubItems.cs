using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <exclude />
	internal interface ISelectableSubItems
	{
		/// <exclude />
        selectionFilterType SelectionMode { get ; set ; }

		/// <exclude />
        void ResetSelectionMode();
	}
}
