using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
	/// <summary>
	/// The layers of a model, reached by index or by name (ignoring case). The first layer is the
	/// default one, given to entities whose layer is missing.
	/// </summary>
	[Serializable]
	public class LayerKeyedCollection : EyeshotKeyedCollection<Layer>
	{
		public LayerKeyedCollection() : base(StringComparer.OrdinalIgnoreCase)
		{
		}

		public LayerKeyedCollection(IEnumerable<Layer> collection) : base(collection, StringComparer.OrdinalIgnoreCase)
		{
		}

		protected override string GetKeyForItem(Layer item)
		{
			return item.Name;
		}

		/// <summary>
		/// Gets the name of the default layer, the first one; empty when there is no layer.
		/// </summary>
		public string GetDefaultLayerName()
		{
			return Count > 0 ? this[0].Name : string.Empty;
		}

		/// <summary>
		/// Puts <paramref name="entity"/> on the default layer when its layer is not in the collection.
		/// </summary>
		internal void CheckAndFixDefaultLayerName(Entity entity)
		{
			if (string.IsNullOrEmpty(entity.LayerName) || !Contains(entity.LayerName))
				entity.LayerName = GetDefaultLayerName();
		}
	}
}
