using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Control
{
	public partial class Drawing
	{
		/// <summary>
		/// Removes from the picked items the hidden-line segments of views that are not in scope:
		/// outside its scope a view is picked as a whole, not by its segments.
		/// </summary>
		internal void TrySelectAnnotation(Rectangle selectionBox, bool firstOnly, bool selectableOnly, bool temporarySelection, ref SelectedItem[] selectedItems)
		{
			var kept = new List<SelectedItem>(selectedItems.Length);
			foreach (SelectedItem item in selectedItems)
			{
				if (item.Parents != null && item.Parents.Count > 0 && item.Parents.Peek() is VectorView view && !view.inScope)
				{
					Block block;
					if (Blocks.TryGetValue(view.BlockName, out block))
					{
						int index = block.Entities.IndexOf(item.Item as Entity);
						if (index >= 0 && index < view.hdlCount)
							continue;
					}
				}
				kept.Add(item);
			}
			selectedItems = kept.ToArray();
		}
	}
}
