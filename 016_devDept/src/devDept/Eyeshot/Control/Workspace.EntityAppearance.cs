/*
 * Chooses render colors for entities and resolves their display color and line weight. The six
 * Apply methods share one signature, and each starts by setting the camera projection. When
 * selected, the chosen color takes the selection color's RGB but keeps the source color's alpha.
 * If asked, each method also records inside colors and a color mode in the draw parameters. The
 * static helpers resolve color and line weight by entity, by parent or by layer, and a set
 * material name makes the material's diffuse color win over a plain color.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System.Drawing;

namespace devDept.Eyeshot.Control
{
	public abstract partial class Workspace
	{
		private void ApplyLitWireframeMaterial(ShaderParameters shaderParams, DrawParams data, entityNatureType nature, Color entityColor, Material material, bool selected, Color selectionColor, bool setInsideColors)
		{
			SetCameraProjection(data.Viewport.Camera, selected);
			// A textured shader is bound only for unselected entities that have a texture image,
			// and an alpha map picks the alpha-texture variant. Selected entities skip the texture
			// and take the flat selection color.
			if (!selected && material.TextureImage != null)
			{
				ActiveRenderContext.SetShader(material.AlphaMapImage != null ? shaderType.BlinnPhongAlphaTextureHlr : shaderType.BlinnPhongTextureHlr, shaderParams, false);
				material.SetTexture(ActiveRenderContext);
			}
			Color color1 = selected ? material.Diffuse : material.Diffuse;
			// Keeping the material alpha preserves transparency under selection: diffuse alpha 100
			// with a red selection color gives red with alpha 100.
			Color color2 = selected ? Color.FromArgb((int)color1.A, selectionColor) : color1;
			if (selected && setInsideColors)
			{
				data.InsideColor = material.Diffuse;
				data.InsideSelectionColor = color2;
				data.ColorMode = colorType.Entity;
			}
			// Lighting is switched off, so the entity is drawn in one flat wireframe color whether
			// it is selected or not.
			data.RenderContext.SetLighting(false);
			data.RenderContext.SetColorWireframe(color2, false);
		}

		private void ApplySelectionMaterial(ShaderParameters shaderParams, DrawParams data, entityNatureType nature, Color entityColor, Material material, bool selected, Color selectionColor, bool setInsideColors)
		{
			SetCameraProjection(data.Viewport.Camera, selected);
			if (!selected && material.TextureImage != null)
			{
				ActiveRenderContext.SetShader(material.AlphaMapImage != null ? shaderType.BlinnPhongAlphaTextureHlrTransparency : shaderType.BlinnPhongTextureHlrTransparency, shaderParams, false);
				material.SetTexture(ActiveRenderContext);
			}
			if (selected)
			{
				Color color = material.Diffuse;
				Color color2 = Color.FromArgb((int)color.A, selectionColor);
				if (setInsideColors)
				{
					data.InsideColor = material.Diffuse;
					data.InsideSelectionColor = color2;
					data.ColorMode = colorType.SelMix;
				}
				data.RenderContext.SetColorWireframe(color2, false);
			}
			else
			{
				// Unselected entities get the material diffuse as front ambient color only.
				// Lighting is left as it is.
				data.RenderContext.SetMaterialFrontAmbient(material.Diffuse, false);
			}
		}

		private void ApplyFrontAndBackDiffuse(ShaderParameters shaderParams, DrawParams data, entityNatureType nature, Color entityColor, Material material, bool selected, Color selectionColor, bool setInsideColors)
		{
			SetCameraProjection(data.Viewport.Camera, selected);
			if (!selected && material.TextureImage != null)
			{
				ActiveRenderContext.SetShader(material.AlphaMapImage != null ? shaderType.BlinnPhongAlphaTextureHlrTransparency : shaderType.BlinnPhongTextureHlrTransparency, shaderParams, false);
				material.SetTexture(ActiveRenderContext);
			}
			Color color1 = selected ? material.Diffuse : material.Diffuse;
			Color color2 = selected ? Color.FromArgb((int)color1.A, selectionColor) : color1;
			if (selected)
			{
				data.RenderContext.SetColorWireframe(color2, false);
				if (setInsideColors)
				{
					data.InsideSelectionColor = color2;
					data.InsideColor = material.Diffuse;
					data.ColorMode = colorType.EntityMixSel;
				}
			}
			else
			{
				// Unselected entities get the diffuse color as front ambient, front diffuse and
				// back diffuse, so both faces show the material color.
				data.RenderContext.SetMaterialFrontAmbientAndDiffuse(color2, false);
				data.RenderContext.SetMaterialBackDiffuse(color2, false);
			}
		}

		private void ApplyAmbientColor(ShaderParameters shaderParams, DrawParams data, entityNatureType nature, Color entityColor, Material material, bool selected, Color selectionColor, bool setInsideColors)
		{
			SetCameraProjection(data.Viewport.Camera, selected);
			Color color = selected ? Color.FromArgb((int)entityColor.A, selectionColor) : entityColor;
			ActiveRenderContext.SetMaterialFrontAmbient(color, false);
			if (selected && setInsideColors)
			{
				data.InsideColor = entityColor;
				data.InsideSelectionColor = color;
				data.ColorMode = colorType.SelMix;
			}
		}

		private void ApplyShaderMaterialColor(ShaderParameters shaderParams, DrawParams data, entityNatureType nature, Color entityColor, Material material, bool selected, Color selectionColor, bool setInsideColors)
		{
			SetCameraProjection(data.Viewport.Camera, selected);
			// Same color rules as ApplyFrontAndBackDiffuse, but driven by the entity color rather
			// than the material. It binds no texture shader and sets colors on ActiveRenderContext
			// instead of data.RenderContext.
			Color color = selected ? Color.FromArgb((int)entityColor.A, selectionColor) : entityColor;
			if (selected)
			{
				ActiveRenderContext.SetColorWireframe(color, false);
				if (setInsideColors)
				{
					data.InsideColor = entityColor;
					data.InsideSelectionColor = color;
					data.ColorMode = colorType.EntityMixSel;
				}
			}
			else
			{
				ActiveRenderContext.SetMaterialFrontAmbientAndDiffuse(color, false);
				ActiveRenderContext.SetMaterialBackDiffuse(color, false);
			}
		}

		private void ApplyUnlitWireframe(ShaderParameters shaderParams, DrawParams data, entityNatureType nature, Color entityColor, Material material, bool selected, Color selectionColor, bool setInsideColors)
		{
			SetCameraProjection(data.Viewport.Camera, selected);
			Color val = selected ? Color.FromArgb((int)entityColor.A, selectionColor) : entityColor;
			// Lighting is turned off in both states. Inside colors use the Entity color mode here,
			// as in ApplyLitWireframeMaterial.
			data.RenderContext.SetLighting(false);
			ActiveRenderContext.SetColorWireframe(val, false);
			if (selected && setInsideColors)
			{
				data.InsideColor = entityColor;
				data.InsideSelectionColor = val;
				data.ColorMode = colorType.Entity;
			}
		}

		internal static bool IsEntityTransparent(Entity ent, LayerKeyedCollection layers, MaterialKeyedCollection mats, Workspace workspace)
		{
			// A resolved material decides transparency on its own. Only without one does the
			// entity color's alpha count, and any value below 255 means transparent. A null
			// workspace passes null defaults to both lookups.
			Material material = ent.GetMaterial(mats, layers, workspace?.DefaultMaterial);
			if (material != null)
			{
				return material.IsTransparent();
			}
			return ent.GetColor(layers, workspace?.Document.DefaultColor).A < 255;
		}

		internal static Color GetEntityDisplayColor(Entity ent, Entity parent, LayerKeyedCollection layers, MaterialKeyedCollection mats)
		{
			switch (ent.ColorMethod)
			{
			// byEntity: a non-empty material name wins over the entity's own color.
			case colorMethodType.byEntity:
				if (string.IsNullOrEmpty(ent.MaterialName))
				{
					return ent.Color;
				}
				return mats.GetItemFast(ent.MaterialName).Diffuse;
			// byParent recurses with a null parent, so resolution climbs one level only, and a
			// parent that is itself byParent falls back to its own layer. Without a parent the
			// entity's layer is used, as for every other method.
			case colorMethodType.byParent:
				if (parent != null)
				{
					return GetEntityDisplayColor(parent, null, layers, mats);
				}
				return GetLayerDisplayColor(layers.GetItemFast(ent.LayerName), mats);
			default:
				return GetLayerDisplayColor(layers.GetItemFast(ent.LayerName), mats);
			}
		}

		/// <summary>
		/// The single material is wrapped in a collection only when one is given. Layer lookups
		/// during resolution see only this one-item collection.
		/// </summary>
		internal static Color GetEntityDisplayColor(Entity ent, Entity parent, LayerKeyedCollection layers, Material m)
		{
			MaterialKeyedCollection materialKeyedCollection = new MaterialKeyedCollection();
			if (m != null)
			{
				materialKeyedCollection.Add(m);
			}
			return GetEntityDisplayColor(ent, parent, layers, materialKeyedCollection);
		}

		private static Color GetLayerDisplayColor(Layer lay, MaterialKeyedCollection mats)
		{
			// A layer with a material name shows that material's diffuse color. This lookup uses
			// the indexer rather than GetItemFast.
			if (string.IsNullOrEmpty(lay.MaterialName))
			{
				return lay.Color;
			}
			return mats[lay.MaterialName].Diffuse;
		}

		/// <summary>
		/// Returns the line weight for the specified entity.
		/// </summary>
		protected static float GetEntityLineWeight(Entity ent, Entity parent, LayerKeyedCollection layers)
		{
			// The layer weight is the default. It stays for byParent with no parent and for any
			// method other than byEntity and byParent.
			float result = layers[ent.LayerName].LineWeight;
			switch (ent.LineWeightMethod)
			{
				case colorMethodType.byEntity:
					result = ent.LineWeight;
					break;
				case colorMethodType.byParent:
					if (parent != null)
					{
						// Resolves the parent's weight with a null parent, so a parent that is
						// itself byParent ends on its layer weight.
						result = GetEntityLineWeight(parent, null, layers);
					}
					break;
			}
			return result;
		}
	}
}
