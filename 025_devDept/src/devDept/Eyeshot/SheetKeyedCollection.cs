using System;
using System.Collections.Generic;
using devDept.Graphics;

namespace devDept.Eyeshot
{
	/// <summary>
	/// Keyed collection of sheets.
	/// </summary>
	[Serializable]
	public class SheetKeyedCollection : EyeshotDisposableKeyedCollection<Sheet>
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public SheetKeyedCollection() :	base(StringComparer.OrdinalIgnoreCase) { }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="collection"></param>
		public SheetKeyedCollection(IEnumerable<Sheet> collection) :
			base(collection, StringComparer.OrdinalIgnoreCase) { }

		/// <summary>
		/// Null when the collection is not attached to a control, so callers must handle a missing
		/// render context.
		/// </summary>
		internal RenderContextBase GetRenderContext() => PrivateGetControl()?.RenderContext;

		/// <summary>
		/// Gets the key for an item
		/// </summary>
		/// <param name="item">Item whose key is to be provided</param>
		/// <returns>Item's key</returns>
		protected override string GetKeyForItem(Sheet item) =>
			item.Name;

		/// <summary>
		/// Adds a new sheet.
		/// </summary>
		/// <param name="units">Sheet units.</param>
		/// <param name="width">Sheet width.</param>
		/// <param name="height">Sheet height.</param>
		/// <param name="name">Sheet name.</param>
		/// <returns>Sheet that was added</returns>
		public Sheet Add(Geometry.linearUnitsType units, double width, double height, string name) {
			// The name becomes the key, compared without regard to case, so a name differing only
			// in case from an existing sheet fails on Add.
			Sheet s = new Sheet(units, width, height, name);
			Add(s);
			return s;
		}

		/// <summary>
		/// Checks if there are entities with the specified name.
		/// </summary>
		/// <param name="name">Name to check.</param>
		/// <param name="entities">Collection of items to be cleaned up.</param>
		/// <returns>True if an entity with the specified name exists.</returns>
		protected override bool AreEntitiesWith(string name, IList<Entities.Entity> entities) => false;

		/// <summary>
		/// Overriden so that when removing the active or the last sheet it makes ActiveSheet null
		/// </summary>
		/// <param name="index">Item index.</param>
		protected override void RemoveItem(int index) {
			// The item is removed first so that the count checked below already reflects the
			// removal.
			Sheet removed = Items[index];
			base.RemoveItem(index);

			// Only a drawing document tracks an active sheet; once the active or the last sheet is
			// gone it must not keep pointing at the removed one.
			if (Document is DrawingDocument drwDoc) {
				if (Items.Count == 0 || drwDoc.ActiveSheet == removed)
					drwDoc.ActiveSheet = null;
			}
		}

		/// <summary>
		/// Detaching from a document resets internal state before the base stores the null
		/// document.
		/// </summary>
		internal override void PrivateSetDocument(Document doc) {
			if (doc == null)
                PrivateReset();

            base.PrivateSetDocument(doc);
        }
	}
}
