using System;
using System.Collections.Generic;
using devDept.Graphics;

namespace devDept.Eyeshot
{
	/// <summary>
	/// The materials of a model, reached by index or by name (ignoring case).
	/// </summary>
	[Serializable]
	public class MaterialKeyedCollection : EyeshotKeyedCollection<Material>
	{
		public MaterialKeyedCollection() : base(StringComparer.OrdinalIgnoreCase)
		{
		}

		public MaterialKeyedCollection(IEnumerable<Material> collection) : base(collection, StringComparer.OrdinalIgnoreCase)
		{
		}

		protected override string GetKeyForItem(Material item)
		{
			return item.Name;
		}

		/// <summary>
		/// Makes the textures of every material in the drawing context of the document; does
		/// nothing while the collection belongs to no document.
		/// </summary>
		internal void InitializeGraphicsResources()
		{
			RenderContextBase renderContext = Document?.RenderContext;
			if (renderContext == null)
				return;

			foreach (Material material in Items)
				material.SetTexture(renderContext);
		}

		/// <summary>
		/// Makes the textures of every material again in the drawing context of <paramref name="environment"/>.
		/// </summary>
		internal void Regen(Environment environment)
		{
			if (environment.renderContext == null)
				return;

			foreach (Material material in Items)
				material.SetTexture(environment.renderContext);
		}

		/// <summary>
		/// Releases the textures of every material.
		/// </summary>
		internal void FinalizeSymbolResources()
		{
			foreach (Material material in Items)
			{
				material.Texture?.Dispose();
				material.AlphaMap?.Dispose();
				material.EnvironmentMappingTexture?.Dispose();
			}
		}
	}
}
