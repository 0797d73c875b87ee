using System;
using System.Collections.Generic;
using devDept.Graphics;

namespace devDept.Eyeshot
{
	/// <summary>
	/// Sheets are keyed by name, compared ordinally and ignoring case, so "Sheet1" and "SHEET1" are
	/// the same key.
	/// </summary>
	[Serializable]
	public class SheetKeyedCollection : EyeshotDisposableKeyedCollection<Sheet>
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the SheetKeyedCollection class that is empty and uses a case-insensitive comparer for the key type.
		/// </summary>
		public SheetKeyedCollection() : base(StringComparer.OrdinalIgnoreCase) {}

        /// <summary>
        ///  Initializes a new instance of the SheetKeyedCollection class as a wrapper around the specified list.
        /// </summary>
        /// <param name="collection">The sheets to add.</param>
        public SheetKeyedCollection(IEnumerable<Sheet> collection) : base(collection, StringComparer.OrdinalIgnoreCase) { }

        #endregion
        
		internal RenderContextBase GetRenderContext()
		{
			// Null while the collection is not attached to an environment.
			return Environment?.renderContext;
		}

        ///<summary>
        /// Extracts an item's key.
        ///</summary>
        ///<param name="item">Item</param>   
        protected override string GetKeyForItem(Sheet item)
		{
			return item.Name;
		}

		public Sheet Add(Geometry.linearUnitsType units, double width, double height, string name)
		{
			// The new sheet is returned so callers can configure it after it has been keyed into
			// the collection.
			Sheet item = new Sheet(units, width, height, name);
			Add(item);
			return item;
		}

		protected override bool AreEntitiesWith(string name, IList<Entities.Entity> entities)
		{
			return false;
		}

        protected override void RemoveItem(int index)
		{
			Sheet removed = Items[index];
			base.RemoveItem(index);

			// The active sheet is cleared when it is removed or the last sheet goes and the environment is a
			// Drawings, so it never points at a removed sheet.
			var design = Environment as Drawings;
			if (design != null && (Items.Count == 0 || design.ActiveSheet == removed))
			{
				design.ActiveSheet = null;
			}
		}
	}
}
