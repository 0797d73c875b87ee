using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Graphics;

namespace devDept.Eyeshot
{
	/// <summary>
	/// The color and material an entity is drawn with when the scene is sorted for transparency,
	/// resolved by entity or by layer and carried down through block references; the wire color,
	/// the environment intensity and map come from the material.
	/// </summary>
	public class GfxAttributesColorAndMaterial : Environment.GfxAttributesColor
	{
		public float EnvironmentIntensity;

		public Color MaterialWireColor;

		public Material Material;

		public IEnvironment EnvironmentMap;

		protected GfxAttributesColorAndMaterial(GfxAttributesColorAndMaterial other) : base(other)
		{
			CopyMaterial(other);
		}

		/// <summary>
		/// Starts from <paramref name="defaultColor"/> with no material, and from the environment
		/// map of <paramref name="workspace"/> when there is one.
		/// </summary>
		internal GfxAttributesColorAndMaterial(Color defaultColor, LayerKeyedCollection layers, IWorkspaceInternal workspace) : base(defaultColor, layers)
		{
			MaterialWireColor = Color;
			EnvironmentMap = workspace?.EnvironmentMap;
		}

		/// <summary>
		/// Gets the color the entity has when rendered: the diffuse color of its material, or its
		/// own color when it has none.
		/// </summary>
		public Color RenderedColor => Material != null ? Material.Diffuse : Color;

		public bool IsMaterialTransparent()
		{
			return Material != null && Material.IsTransparent();
		}

		/// <summary>
		/// Takes the color and the material of <paramref name="entity"/> as its color method says:
		/// its own, or those of <paramref name="layer"/>. An empty or unknown material name leaves
		/// no material and the wire color of the plain color; a material without an environment
		/// texture keeps the map already set. Other color methods change nothing.
		/// </summary>
		public void Propagate(Entity entity, Layer layer, MaterialKeyedCollection materials)
		{
			string materialName;
			switch (entity.ColorMethod)
			{
				case colorMethodType.byEntity:
					materialName = entity.MaterialName;
					break;
				case colorMethodType.byLayer:
					materialName = layer.MaterialName;
					break;
				default:
					return;
			}

			ApplyEntityColor(entity, layer, materials);

			if (!string.IsNullOrEmpty(materialName) && materials.TryGetValue(materialName, out Material))
			{
				MaterialWireColor = Material.WireColor;
				EnvironmentIntensity = Material.Environment;
				if (Material.EnvironmentMappingTexture is IEnvironment map)
					EnvironmentMap = map;
			}
			else
			{
				Material = null;
				MaterialWireColor = Color;
			}
		}

		/// <summary>
		/// Takes the color, and the material with what comes from it when <paramref name="other"/>
		/// has them.
		/// </summary>
		public override void Assign(Environment.GfxAttributes other)
		{
			base.Assign(other);
			if (other is GfxAttributesColorAndMaterial withMaterial)
				CopyMaterial(withMaterial);
		}

		public override object Clone()
		{
			return new GfxAttributesColorAndMaterial(this);
		}

		private void CopyMaterial(GfxAttributesColorAndMaterial other)
		{
			Material = other.Material;
			MaterialWireColor = other.MaterialWireColor;
			EnvironmentIntensity = other.EnvironmentIntensity;
			EnvironmentMap = other.EnvironmentMap;
		}
	}
}
