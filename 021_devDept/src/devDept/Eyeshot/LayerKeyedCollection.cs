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
		/// Whether a layer other than the default one is in the collection.
		/// </summary>
		public bool AtLeastOneExplicitLayer()
		{
			foreach (Layer layer in this)
				if (!string.Equals(layer.Name, Layer.DefaultLayerName, StringComparison.OrdinalIgnoreCase))
					return true;
			return false;
		}

		/// <summary>
		/// Gets the name of the default layer, the first one; empty when there is no layer.
		/// </summary>
		public string GetDefaultLayerName()
		{
			return Count > 0 ? this[0].Name : string.Empty;
		}

		/// <summary>
		/// Gets the layer named <paramref name="name"/>, or the default layer (the first) when the
		/// collection has no layer by that name.
		/// </summary>
		internal Layer GetLayerOrDefault(string name)
		{
			return !string.IsNullOrEmpty(name) && Contains(name) ? this[name] : this[0];
		}

		/// <summary>
		/// Tells whether the default layer (the first) is visible; true when there is no layer.
		/// </summary>
		internal bool SelectedLayerStaysOn()
		{
			return Count == 0 || this[0].Visible;
		}

		/// <summary>
		/// Makes sure the layer of <paramref name="entity"/> is in the collection: an entity with no
		/// layer goes on the default one, and a layer named by the entity but missing is added,
		/// visible as given by <paramref name="visible"/>.
		/// </summary>
		internal void SelectLayerAccordingToEntityLayerName(Entity entity, bool visible)
		{
			if (string.IsNullOrEmpty(entity.LayerName))
				entity.LayerName = GetDefaultLayerName();
			else if (!Contains(entity.LayerName))
				Add(new Layer(entity.LayerName, System.Drawing.Color.Black, visible));
		}

		/// <summary>
		/// Puts <paramref name="entity"/> on the default layer when its layer is not in the collection.
		/// </summary>
		internal void CheckAndFixDefaultLayerName(Entity entity)
		{
			if (string.IsNullOrEmpty(entity.LayerName) || !Contains(entity.LayerName))
				entity.LayerName = GetDefaultLayerName();
		}

		/// <summary>
		/// Puts every one of <paramref name="entities"/> on the layer named <paramref name="layerName"/>;
		/// nothing happens for a null collection.
		/// </summary>
		internal static void UpdateEntitiesLayerName(IEnumerable<Entity> entities, string layerName)
		{
			if (entities == null)
				return;

			foreach (Entity entity in entities)
				entity.LayerName = layerName;
		}

		/// <summary>
		/// Puts <paramref name="entity"/>, when there is one, on the layer named <paramref name="layerName"/>.
		/// </summary>
		internal static void UpdateEntitiesLayerName(Entity entity, string layerName)
		{
			if (entity != null)
				entity.LayerName = layerName;
		}

		/// <summary>
		/// Ends a batch of additions: every layer the given entities name is made sure to be in the
		/// collection, visible as given by <paramref name="visible"/>; nothing happens for null.
		/// </summary>
		internal void EndUpdate(IEnumerable<Entity> entities, bool visible)
		{
			if (entities == null)
				return;

			foreach (Entity entity in entities)
				SelectLayerAccordingToEntityLayerName(entity, visible);
		}

		/// <summary>
		/// Releases the drawing resources of the layers; a layer holds none of its own, its
		/// entities free theirs.
		/// </summary>
		internal void FinalizeSymbolResources()
		{
		}
	}
}
