using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Graphics;


namespace devDept.Eyeshot
{
	/// <summary>
	/// Represents a collection of Sheet objects.
	/// </summary>  
	[Serializable]
	public class SheetKeyedCollection : EyeshotDisposableKeyedCollection<Sheet>
	{
		/// <summary>
		/// Initializes a new instance of the SheetKeyedCollection class.
		/// </summary>
		public SheetKeyedCollection() : base(StringComparer.OrdinalIgnoreCase) {}

		/// <summary>
		/// Initializes a new instance of the SheetKeyedCollection class.
		/// </summary>
		/// <param name="collection">The collection whose elements are copied to the new list.</param>
		public SheetKeyedCollection(IEnumerable<Sheet> collection) : base(collection, StringComparer.OrdinalIgnoreCase) { }

		/// <summary>
		/// Yields null when Document_Get returns no DrawingDocument.
		/// </summary>
		internal RenderContextBase GetRenderContext()
		{
			return Document_Get<DrawingDocument>()?.RenderContext;
		}

		/// <summary>
		/// Extracts the key from the specified element.
		/// </summary>
		/// <param name="item">The element from which to extract the key.</param>
		/// <returns>The key for the specified element.</returns>
		protected override string GetKeyForItem(Sheet item)
		{
			// The collection compares keys with OrdinalIgnoreCase, so sheet names that differ only
			// in case are the same key.
			return item.Name;
		}

		/// <summary>
		/// Adds a Sheet.
		/// </summary>		
		/// <param name="units">Sheet units.</param>
		/// <param name="width">Sheet width.</param>
		/// <param name="height">Sheet height.</param>
		/// <param name="name">Sheet name.</param>
		/// <param name="angleProjection">Angle projection Type.</param>
		public Sheet Add(Geometry.linearUnitsType units, double width, double height, string name, angleProjectionType angleProjection)
		{
			Sheet item = new Sheet(units, width, height, name, angleProjection);

			Add(item);

			return item;
		}

		protected override bool AreEntitiesWith(HashSet<string> names, IList<Entities.Entity> entities)
		{
			return false;
		}

		protected override void RemoveItem(int index)
		{
			Sheet removed = Items[index];
			base.RemoveItem(index);

			// Removing the active sheet or the last sheet clears the drawing's active sheet, so it
			// never points at a sheet that is gone.
			if (Document is DrawingDocument drawing && (Items.Count == 0 || drawing.ActiveSheet == removed))
				drawing.ActiveSheet = null;
		}

		internal override void SetDocument(Document document)
		{
			// Detaching from a document disposes every sheet before the base class drops the
			// document.
			if (document == null)
				DisposeItems();

			base.SetDocument(document);
		}
	}
}
