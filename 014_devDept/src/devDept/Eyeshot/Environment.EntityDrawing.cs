using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
	public abstract partial class Environment : EnvironmentBase
	{
		/// <summary>
		/// Draw callback function.
		/// </summary>
		private void DrawEntitiesRendered(DrawEntitiesRenderedParams p)
		{
			// faster if cached
			GfxAttributesRendered attributes = (GfxAttributesRendered)p.GfxParams.Attributes.Clone();

			// The count is read once, so the loop walks exactly the entities present at entry.
			int count = p.entList.Count;

			// Written through ApplyRenderAttributes on every entity that reaches it, so its value
			// is always that of the entity about to be drawn.
			bool selected = false;
			bool stop = false;
			for (int i = 0; i < count; i++)
			{
				// The entity is passed by ref to ProcessRenderedEntity, so the object drawn below
				// is whatever that chain leaves in this variable.
				Entity ent = p.entList[i];

				// Function to eventually perform visibility and frustum culling.
				if (ProcessRenderedEntity(p, attributes, DrawEntitiesRendered, ref ent, ref selected, ref stop))
				{
					// A true result means "do not draw this entity"; the stop flag decides whether
					// to move to the next entity or abandon the rest of the list.
					if (!stop)
						continue;
					break;
				}

				// Draw function call
				if (selected || p.GfxParams.ForceGray)
					ent.DrawSelected(p.GfxParams);
				else
					ent.Render((RenderParams)p.GfxParams);
			}

			// Called once after the whole list, whether entities were drawn, skipped or the loop
			// was broken early.
			EndWireBuffer();
		}
		/// <summary>
		/// Draw callback function for transparency only.
		/// </summary>
		private void DrawFilteredEntitiesRendered(DrawEntitiesRenderedParams p)
		{
			// faster if cached
			GfxAttributesRendered attributes = (GfxAttributesRendered)p.GfxParams.Attributes.Clone();

			// Same walk as DrawEntitiesRendered, but this one draws only entities for which jxj()
			// is true.
			int count = p.entList.Count;

			bool selected = false;
			bool stop = false;
			for (int i = 0; i < count; i++)
			{
				// Block references met here are recursed into with this same filtered callback, so
				// nested entities get the same jxj() filter.
				Entity ent = p.entList[i];

				// Function to eventually perform visibility and frustum culling.
				if (ProcessRenderedEntity(p, attributes, DrawFilteredEntitiesRendered, ref ent, ref selected, ref stop))
				{
					// True from ProcessRenderedEntity means skip; a set stop flag ends the loop
					// instead of continuing.
					if (!stop)
						continue;
					break;
				}

				// Draw function call
				if (ent.jxj())
				{
					// Selected entities, or every entity when ForceGray is set, use DrawSelected
					// instead of Render.
					if (selected || p.GfxParams.ForceGray)
						ent.DrawSelected(p.GfxParams);
					else
						ent.Render((RenderParams)p.GfxParams);
				}
			}

			// Called once after the whole list.
			EndWireBuffer();
		}
		/// <summary>
		/// Function to eventually perform visibility and frustum culling.
		/// </summary>
		/// <param name="p"></param>
		/// <param name="attributes"></param>
		/// <param name="attDelegate"></param>
		/// <param name="ent"></param>
		/// <param name="selectedFlag"></param>
		/// <param name="stopFlag"></param>
		/// <returns></returns>
		private bool ProcessRenderedEntity(DrawEntitiesRenderedParams p, GfxAttributesRendered attributes, drawCallback<DrawEntitiesRenderedParams> attDelegate, ref Entity ent, ref bool selectedFlag, ref bool stopFlag)
		{
			// Check visibility of entity inside block and culling of block
			if (!ent.IsVisibleAndInFrustum(GetParentBlockStack(p.GfxParams), Layers, AttributeReferenceVisibilityMode))
			{
				// Culled entities clear the stop flag so the caller simply continues with the next
				// entity.
				stopFlag = false;
				// True means the caller must not draw this entity; false means all colors,
				// materials and shaders are set and it can be drawn.
				return true;
			}

			// entity inside block and attributes overwriting
			if (!CheckEntityTransparency(p, attributes, ent, attDelegate, out var hasColor, out var actualTransparent))
			{
				// False from the check covers both the shadow-pass filter and block references,
				// which CheckEntityTransparency has already drawn through attDelegate.
				return true;
			}
			// transparent entities are left to a later pass
			if (actualTransparent)
			{
				// With AccurateTransparency on, a transparent entity whose jxj() is false is drawn
				// in this pass; otherwise it is flagged in p.transparencyFound and skipped here.
				if (!AccurateTransparency || ent.jxj())
				{
					// Lets the caller know a later transparent pass has work to do.
					p.transparencyFound = true;
					return true;
				}
			}

			// if selected then override colors
			if (!ApplyRenderAttributes(p, hasColor, out selectedFlag, ref ent))
				return true;

			// The shader is set only after ApplyRenderAttributes has chosen colors and line weight
			// for this entity.
			if (p.GfxParams.RenderContext.ShadersSupported)
				ent.SetShader(p.GfxParams);

			return false;
		}
		/// <summary>
		/// Meets requirements to drawing (visibility, transparency, ...).
		/// Nothing more.
		/// </summary>
		/// <param name="p"></param>
		/// <param name="attributes"></param>
		/// <param name="ent"></param>
		/// <param name="attDelegate"></param>
		/// <param name="hasColorFlag"></param>
		/// <param name="actualTransparentFlag"></param>
		/// <returns></returns>
		private bool CheckEntityTransparency(DrawEntitiesRenderedParams p, GfxAttributesRendered attributes, Entity ent, drawCallback<DrawEntitiesRenderedParams> attDelegate, out bool hasColorFlag, out bool actualTransparentFlag)
		{
			// Both outputs are cleared first so that every early false return leaves them false.
			hasColorFlag = false;
			actualTransparentFlag = false;

			// during the shadow pass only transparent entities and block references are processed
			if (inShadowPass && !ent.jxj() && !(ent is BlockReference))
			{
				// During the shadow pass, entities with jxj() false that are not block references
				// are rejected before any attributes are applied.
				return false;
			}
			// Resets p.GfxParams.Attributes from the cached copy, applies this entity's
			// attributes, and returns false for block references after drawing their children
			// through attDelegate.
			if (!DispatchWireEntityDraw(p, ent, attributes, attDelegate))
				return false;

			// hasColorFlag is used later to match actual colors values for material and other pass
			hasColorFlag = UtilityEx.qki(ent);
			// Read after DispatchWireEntityDraw, so these attributes already include this entity's
			// layer and material overrides.
			GfxAttributesRendered attr = (GfxAttributesRendered)p.GfxParams.Attributes;
			if (hasColorFlag)
			{
				// The UtilityEx.qki result selects a material-based transparency test; otherwise
				// transparency is judged from the resolved color.
				actualTransparentFlag = attr.IsMaterialTransparentFor(Materials, GetDefaultMaterial(), p.GfxParams.ForceGray, this, ent);
			}
			else
			{
				actualTransparentFlag = attr.IsColorTransparent(p.GfxParams.ForceGray, this, ent);
			}

			// True means the entity is a plain, drawable entity and both output flags are valid.
			return true;
		}
		/// <summary>
		/// Evaluates if the entity is selected and picks drawing color.
		/// Nothing more.
		/// </summary>
		/// <param name="p"></param>
		/// <param name="hasColorFlag"></param>
		/// <param name="selected"></param>
		/// <param name="ent"></param>
		/// <returns></returns>
		private bool ApplyRenderAttributes(DrawEntitiesRenderedParams p, bool hasColorFlag, out bool selected, ref Entity ent)
		{
			// Stores the selection state both on the draw params and in the out argument used by
			// the caller.
			p.GfxParams.Selected = selected = IsEntitySelected(p.GfxParams.ParentSelected, p.GfxParams, ent);

			// The attributes already hold this entity's overrides, applied in
			// CheckEntityTransparency.
			GfxAttributesRendered attr = (GfxAttributesRendered)p.GfxParams.Attributes;

			// entity selection check to adjust lineweight
			ent.SetLineWeight(renderContext, (selected ? SelectionLineWeightScaleFactor * attr.LineWeight : attr.LineWeight) * p.GfxParams.LineWeightFactor);

			// Example for the line weight above: LineWeight 2, SelectionLineWeightScaleFactor 3
			// and LineWeightFactor 1 give 6 when selected and 2 otherwise.
			if (hasColorFlag)
			{
				// reset attributes primitive type
				if (p.GfxParams.ShaderParams != null)
					p.GfxParams.ShaderParams.PrimitiveType = shaderPrimitiveType.Polygon;
				// The material is stored on the RenderParams data, and the material helpers below
				// read it back from there.
				RenderParams renderParams = (RenderParams)p.GfxParams;
				// entity material from collection or material override
				renderParams.hqrData.Material = attr.GetMaterialFor(GetMaterials(), GetDefaultMaterial(), p.GfxParams.ForceGray, this, ent);

				// AccurateTransparency selects the helper that uses SelectionMaterial unchanged;
				// the other helper copies the entity material's diffuse alpha onto the selection
				// material.
				if (AccurateTransparency)
					ApplyRenderedSelectionMaterial(renderParams, ent.entityNature, ent.Color, selected, ent.SelectedInternal());
				else
					ApplyRenderedMaterial(renderParams, ent.entityNature, ent.Color, selected, ent.SelectedInternal());
			}
			else // no colors
			{
				// In this branch ShaderParams is used without a null check, so it must be set
				// whenever shaders are supported.
				if (renderContext.ShadersSupported)
				{
					// reset attributes primitive type
					p.GfxParams.ShaderParams.PrepareForWireframe();
					p.GfxParams.ShaderParams.PrimitiveType = ent.__ncaf0357e69efdd4daafdc6b5();
				}

				// No shader parameters or material are passed, so the color comes only from the
				// resolved entity color or from SelectionColor.
				SetShadedColors(null, p.GfxParams, ent.entityNature, attr.GetColor(p.GfxParams.ForceGray, this, ent, false), null, selected, p.GfxParams.SelectionColor, ent.SelectedInternal());
			}

			// Every path through this method reaches this line and returns true.
			return true;
		}

		/// <summary>
		/// Draw callback function.
		/// </summary>
		private void DrawFastTransparentEntities(DrawEntitiesRenderedParams p)
		{
			// faster if cached
			GfxAttributesRendered attributes = (GfxAttributesRendered)p.GfxParams.Attributes.Clone();

			// Count read once; the walk mirrors DrawEntitiesRendered but keeps only transparent
			// entities.
			int count = p.entList.Count;

			// Only ProcessTransparentEntity writes this flag; a true result with the flag set ends
			// the loop.
			bool stop = false;
			for (int i = 0; i < count; i++)
			{
				// Passed by ref so the drawn entity is the one the filter chain leaves here.
				Entity ent = p.entList[i];

				// Function to eventually perform visibility and frustum culling.
				if (ProcessTransparentEntity(p, attributes, DrawFastTransparentEntities, ref ent, ref stop))
				{
					if (!stop)
						continue;
					break;
				}

				// Draw function call
				p.drawFastTransparencyEntityCallBack((RenderParams)p.GfxParams, ent, (GfxAttributesRendered)p.GfxParams.Attributes);
			}
			// Called once after the list, including when the loop breaks early.
			EndWireBuffer();
		}
		/// <summary>
		/// Draws through the fast path only when jxj() is true; other entities are ignored.
		/// </summary>
		private void DrawFastWireEntity(RenderParams p, Entity ent, GfxAttributesWire attributes)
		{
			if (ent.jxj())
				DrawOrRenderFastEntity(p, ent, attributes);
		}
		/// <summary>
		/// ForceGray uses DrawFast, otherwise RenderFast; the attributes argument is not read.
		/// </summary>
		private void DrawOrRenderFastEntity(RenderParams p, Entity ent, GfxAttributesWire attributes)
		{
			if (p.ForceGray)
				ent.DrawFast(p);
			else
				ent.RenderFast(p);
		}
		/// <summary>
		/// Same jxj() gate as DrawFastWireEntity, but uses the full Draw or Render calls.
		/// </summary>
		private void DrawWireEntity(RenderParams p, Entity ent, GfxAttributesWire attributes)
		{
			if (ent.jxj())
				DrawOrRenderEntity(p, ent, attributes);
		}
		/// <summary>
		/// ForceGray draws with Draw; otherwise Render is used.
		/// </summary>
		private void DrawOrRenderEntity(RenderParams p, Entity ent, GfxAttributesWire attributes)
		{
			if (p.ForceGray)
				ent.Draw(p);
			else
				ent.Render(p);
		}

		/// <summary>
		/// Function to eventually perform visibility and frustum culling.
		/// </summary>
		/// <param name="p"></param>
		/// <param name="attributes"></param>
		/// <param name="attDelegate"></param>
		/// <param name="ent"></param>
		/// <param name="stopFlag"></param>
		/// <returns></returns>
		private bool ProcessTransparentEntity(DrawEntitiesRenderedParams p, GfxAttributesRendered attributes, drawCallback<DrawEntitiesRenderedParams> attDelegate, ref Entity ent, ref bool stopFlag)
		{
			// Check visibility of entity inside block and culling of block
			if (!ent.IsVisibleAndInFrustum(GetParentBlockStack(p.GfxParams), Layers, AttributeReferenceVisibilityMode))
			{
				// Culled entities clear the stop flag so the caller moves on to the next entity.
				stopFlag = false;
				return true;
			}

			// entity inside block and attributes overwriting
			if (!CheckEntityTransparency(p, attributes, ent, attDelegate, out var hasColor, out var actualTransparent))
				return true;
			// This is the inverse of the rendered pass: opaque entities are skipped, so only
			// transparent ones reach the drawing callback.
			if (!actualTransparent)
				return true;
			// Used for example for rendering the scene only to make reflection maps with environment mapping.
			// We always want to add to depth buffer visible objects regardless their transparency.
			if (p.drawZBufferOnly)
			{
				// The entity is drawn here, and returning true keeps the caller from drawing it a
				// second time.
				ent.DrawSelected(p.GfxParams);
				// Selection, line weight and shader setup are skipped for depth-only drawing.
				return true;
			}

			// if selected then override colors
			if (!ApplyRenderAttributes(p, hasColor, out var selected, ref ent))
				return true;

			if (p.GfxParams.RenderContext.ShadersSupported)
				ent.SetShader(p.GfxParams);

			// False tells DrawFastTransparentEntities to invoke
			// p.drawFastTransparencyEntityCallBack for this entity.
			return false;
		}

		/// <summary>
		/// Moves the block reference with the draw params; the camera argument is not read.
		/// </summary>
		internal void MoveBlockReference(CameraBase cam, BlockReference blRef, DrawParams p)
		{
			blRef.MoveTo(p);
		}

		/// <summary>
		/// Draw callback function.
		/// </summary>
		private void DrawEntitiesWithSelection(HiddenLinesDrawState p)
		{
			// faster if cached
			var attributes = (ColoredWireAttributes)p.GfxParams.Attributes.Clone();

			// Count read once before the walk.
			var count = p.entList.Count;
			// The parent block stack is fetched once and reused for every entity's visibility
			// test.
			var blockRefsParents = GetParentBlockStack(p.GfxParams);
			// Short-circuit order: culling comes first, then attribute application and block
			// recursion, and the transparency filter runs last.
			for (var i = 0; i < count; i++)
			{
				// The filter takes the entity by ref, so the entity passed to
				// onTransparentRendered is the one the filter leaves here.
				var ent = p.entList[i];
				bool selected;

				if (ent.IsVisibleAndInFrustum(blockRefsParents, Layers, AttributeReferenceVisibilityMode) &&
					DispatchWireEntityDraw(p, ent, attributes, DrawEntitiesWithSelection) &&
					p.transparentFilter(p, out selected, ref ent, false))
				{
					// opaquePass is false, so only entities the filter accepts as transparent get
					// here; depth-only mode draws them with DrawSelected and then still calls
					// onTransparentRendered.
					if (p.drawZBufferOnly)
						ent.DrawSelected(p.GfxParams);
					p.onTransparentRendered((RenderParams)p.GfxParams, ent, (GfxAttributesWire)p.GfxParams.Attributes);
				}
			}
			// Called once after all entities.
			EndWireBuffer();
		}

		/// <summary>
		/// The material variant is used only with the EntityMaterial color method and without
		/// ForceGray.
		/// </summary>
		private void DrawHiddenLinesEntity(RenderParams p, Entity ent, GfxAttributesWire attributes)
		{
			if (HiddenLines.ColorMethod == hiddenLinesColorMethodType.EntityMaterial && !p.ForceGray)
				ent.DrawHiddenLinesMaterial(p);
			else
				ent.DrawHiddenLines(p);
		}

		/// <summary>
		/// Evaluates if the entity is selected and picks drawing color and effectively paints the entity.
		/// Nothing more.
		/// </summary>
		/// <param name="p"></param>
		/// <param name="selected"></param>
		/// <param name="ent"></param>
		/// <param name="opaquePass"></param>
		/// <returns></returns>
		private bool ProcessShadedEntity(HiddenLinesDrawState p, out bool selected, ref Entity ent, bool opaquePass)
		{
			// The selection state is stored on the params and returned to the caller.
			p.GfxParams.Selected = selected = IsEntitySelected(p.GfxParams.ParentSelected, p.GfxParams, ent);

			// Selected polygon entities are fully handled in this branch and never reach
			// ProcessEntityByPrimitive.
			if (ent.__n5534e99ee16bb1fd8cee81d7() == shaderPrimitiveType.Polygon)
			{
				// Unselected polygons only switch lighting on here and are then colored and
				// filtered per primitive below.
				if (selected)
				{
					var attr = (ColoredWireAttributes)p.GfxParams.Attributes;
					// Inside this branch selected is already true, so the choice depends only on
					// jxj(): SelectionColor when true, WireSelectionColor otherwise.
					var wcolor = selected && ent.jxj() ? p.GfxParams.SelectionColor : p.GfxParams.WireSelectionColor;
					System.Drawing.Color polyWireColor = System.Drawing.Color.Empty;
					Graphics.Material material = null;

					// The transparent pass resolves a material, while the opaque pass resolves a
					// color; the other value stays Empty or null.
					if (p.isTransparentPass)
						material = attr.ResolveGrayMaterial(Materials, GetDefaultMaterial(), p.GfxParams.ForceGray, this, ent);
					else
						polyWireColor = attr.GetColor(p.GfxParams.ForceGray, this, ent, false);

					// SelectedInternal() chooses a lit Phong draw through shadowPass or an unlit
					// NoLights draw through fillPass.
					var skip = ent.SelectedInternal();
					if (skip)
					{
						renderContext.SetLighting(true);
						renderContext.SetShader(shaderType.Phong, null, false);
						p.shadowPass(p.shaderParams, p.GfxParams, ent.entityNature, polyWireColor, material, selected, wcolor, skip);
					}
					else
					{
						renderContext.SetLighting(false);
						renderContext.SetShader(shaderType.NoLights, null, false);
						p.fillPass(p.shaderParams, p.GfxParams, ent.entityNature, polyWireColor, material, selected, wcolor, skip);
					}
					// The texture is closed before returning so the next entity starts without it.
					renderContext.CloseTexture(false);
					// True tells the caller to draw the entity; selected polygons bypass
					// CheckTransparencyPass.
					return true;
				}

				// Lighting is enabled for unselected polygons, and ProcessEntityByPrimitive then
				// sets the shader.
				renderContext.SetLighting(true);
			}
			else
			{
				// Lines and points are drawn unlit.
				renderContext.SetLighting(false);
			}

			// This decides per primitive type whether the entity belongs to the current pass.
			return ProcessEntityByPrimitive(p, selected, ent, opaquePass);
		}
		/// <summary>
		/// Same contract as ProcessShadedEntity but without lighting setup or a special path for
		/// selected polygons.
		/// </summary>
		private bool ProcessEntitySelection(HiddenLinesDrawState p, out bool selected, ref Entity ent, bool opaquePass)
		{
			// Stores selection on the params and returns it to the caller.
			p.GfxParams.Selected = selected = IsEntitySelected(p.GfxParams.ParentSelected, p.GfxParams, ent);

			return ProcessEntityByPrimitive(p, selected, ent, opaquePass);
		}
		/// <summary>
		/// Resolves color and material per primitive type, rejects entities that belong to the
		/// other pass, and sets the shader and pass state for those it keeps.
		/// </summary>
		private bool ProcessEntityByPrimitive(HiddenLinesDrawState p, bool selected, Entity ent, bool opaquePass)
		{
			// These attributes already contain the entity overrides applied by
			// DispatchWireEntityDraw.
			var attr = (ColoredWireAttributes)p.GfxParams.Attributes;
			Graphics.Material material = null;

			// In the transparent pass a material is resolved up front only for entities whose
			// jxj() is true.
			if (p.isTransparentPass && ent.jxj())
				material = attr.ResolveGrayMaterial(Materials, GetDefaultMaterial(), p.GfxParams.ForceGray, this, ent);

			// White is the default color; in the transparent pass non-Text polygons keep it, so
			// only the material decides whether they are transparent.
			System.Drawing.Color polyWireColor = System.Drawing.Color.White;

			// Only Polygon, Line and Point primitive types have cases; any other value sets no
			// state and returns true.
			switch (ent.__n5534e99ee16bb1fd8cee81d7())
			{
				// Text uses the hidden-lines shader and outlinePass; other polygons use the
				// lighting shader and shadowPass.
				case shaderPrimitiveType.Polygon:
					// Corner case: Text is drawn with its own shader and color
					if (ent is Text)
					{
						// Text always resolves its material in the transparent pass, even when
						// jxj() is false.
						if (p.isTransparentPass)
							material = attr.ResolveGrayMaterial(Materials, GetDefaultMaterial(), p.GfxParams.ForceGray, this, ent);
						// Text always uses ResolveColor, in both the opaque and transparent
						// passes.
						polyWireColor = attr.ResolveColor(p.GfxParams.ForceGray, this, ent);

						// We need an additional check for Text
						if (!CheckTransparencyPass(p, ent, opaquePass, polyWireColor, material))
							return false;

						// The shader is set only after the pass check succeeds, so rejected
						// entities leave render state untouched.
						renderContext.SetShader(HiddenLinesShader, null, false);
						// Text is drawn with WireSelectionColor as its selection color.
						p.outlinePass(p.shaderParams, p.GfxParams, ent.entityNature, polyWireColor, material, selected, p.GfxParams.WireSelectionColor, ent.SelectedInternal());
					}
					else
					{
						// In the opaque pass the color comes from GetColor; in the transparent
						// pass it stays White.
						if (!p.isTransparentPass)
							polyWireColor = attr.GetColor(p.GfxParams.ForceGray, this, ent, false);

						// Rejected polygons return false before any shader is set.
						if (!CheckTransparencyPass(p, ent, opaquePass, polyWireColor, material))
							return false;

						// Non-Text polygons use the hidden-lines lighting shader with
						// SelectionColor.
						renderContext.SetShader(HiddenLinesLightingShader, null, false);
						p.shadowPass(p.shaderParams, p.GfxParams, ent.entityNature, polyWireColor, material, selected, p.GfxParams.SelectionColor, ent.SelectedInternal());
					}
					// Polygon case done; both sub-branches call their pass delegate before
					// reaching here.
					break;

				// A material resolved above can still make a line count as transparent, but
				// fillPass gets null in its place.
				case shaderPrimitiveType.Line:
					// The line color comes from ResolveColor whatever the pass.
					polyWireColor = attr.ResolveColor(p.GfxParams.ForceGray, this, ent);

					// Lines are filtered into the opaque or transparent pass by their color alpha
					// and by the material resolved above.
					if (!CheckTransparencyPass(p, ent, opaquePass, polyWireColor, material))
						return false;

					// Thick lines are enabled before fillPass draws the line.
					renderContext.EnableThickLines();
					// Lines use WireSelectionColor as their selection color.
					p.fillPass(p.shaderParams, p.GfxParams, ent.entityNature, polyWireColor, null, selected, p.GfxParams.WireSelectionColor, ent.SelectedInternal());
					// Line case done.
					break;

				// Points follow the line path but also switch lighting off.
				case shaderPrimitiveType.Point:
					// The point color comes from ResolveColor whatever the pass.
					polyWireColor = attr.ResolveColor(p.GfxParams.ForceGray, this, ent);

					// Same pass filter as lines: color alpha plus any resolved material.
					if (!CheckTransparencyPass(p, ent, opaquePass, polyWireColor, material))
						return false;

					// Points are drawn unlit.
					renderContext.SetLighting(false);
					// Thick points are enabled before fillPass draws the point.
					renderContext.EnableThickPoints();
					// Points also pass a null material and use WireSelectionColor.
					p.fillPass(p.shaderParams, p.GfxParams, ent.entityNature, polyWireColor, null, selected, p.GfxParams.WireSelectionColor, ent.SelectedInternal());
					// Point case done.
					break;
			}

			// True means the entity passed the pass check and its pass delegate has been called.
			return true;
		}
		/// <summary>
		/// Decides whether an entity belongs to the current pass; a false return means skip it in
		/// this pass.
		/// </summary>
		private bool CheckTransparencyPass(HiddenLinesDrawState p, Entity ent, bool opaquePass, System.Drawing.Color color, Graphics.Material material)
		{
			// Transparent means alpha other than 255 or a material reporting transparency; a null
			// material counts as opaque.
			bool bColorTransparent = color.A != 255 ||
				material?.IsTransparent() == true;

			// Example: alpha 128 in the opaque pass with AccurateTransparency off sets
			// transparencyFound and returns false; with AccurateTransparency on and jxj() false it
			// returns true and is drawn now.
			if (opaquePass)
			{
				if (bColorTransparent && (!AccurateTransparency || ent.jxj()))
				{
					// Tells the caller that a transparent pass is needed.
					p.transparencyFound = true;
					// The entity is deferred to the transparent pass.
					return false;
				}
			}
			else
			{
				// Example: alpha 255 with a null material in the transparent pass returns false,
				// since that entity was drawn in the opaque pass.
				if (!bColorTransparent)
					return false;
			}
			// True means draw this entity in the current pass.
			return true;
		}

		/// <summary>
		/// Callback for hiddenLines method.
		/// </summary>
		private void DrawHiddenLinesEntities(HiddenLinesDrawState p)
		{
			// faster if cached
			var attributes = (ColoredWireAttributes)p.GfxParams.Attributes.Clone();

			// Count read once before the walk.
			int count = p.entList.Count;
			// The parent block stack is fetched once and reused for every entity.
			var blockRefsParents = GetParentBlockStack(p.GfxParams);
			// Same short-circuit chain as DrawEntitiesWithSelection, but the filter is called with
			// opaquePass true.
			for (int i = 0; i < count; i++)
			{
				// Passed by ref to the filter, so the entity drawn below is the one it leaves.
				Entity ent = p.entList[i];
				// Filled by the filter through its out parameter.
				bool selected;

				if (ent.IsVisibleAndInFrustum(blockRefsParents, Layers, AttributeReferenceVisibilityMode) &&
					DispatchWireEntityDraw(p, ent, attributes, DrawHiddenLinesEntities) &&
					p.transparentFilter(p, out selected, ref ent, true))
				{
					// Unlike DrawHiddenLinesEntity, this checks selection and not ForceGray:
					// selected entities always use DrawHiddenLines.
					if (!selected && HiddenLines.ColorMethod == hiddenLinesColorMethodType.EntityMaterial)
						ent.DrawHiddenLinesMaterial((RenderParams)p.GfxParams);
					else
						ent.DrawHiddenLines(p.GfxParams);
				}
			}
			// Called once after all entities.
			EndWireBuffer();
		}

		/// <summary>
		/// Draws silhouettes of entities.
		/// </summary>
		private void DrawSilhouetteEntities(SilhouetteDrawContext p)
		{
			// Unlike the other callbacks, this one restores attributes and handles block
			// references inline instead of through a Dispatch* helper.
			var attributes = (GfxAttributes)p.GfxParams.Attributes.Clone();
			// Count read once before the walk.
			int count = p.entList.Count;
			// The parent block stack is fetched once and reused for every entity.
			System.Collections.Generic.Stack<BlockReference> beParents = GetParentBlockStack(p.GfxParams);
			// Invisible or culled entities are skipped without touching the attributes.
			for (int i = 0; i < count; i++)
			{
				// Each entity is read from the list in order.
				Entity ent = p.entList[i];
				if (ent.IsVisibleAndInFrustum(beParents, Layers, AttributeReferenceVisibilityMode))
				{
					// Restores the cached attributes before applying this entity's own, so
					// overrides from the previous entity do not carry over.
					p.GfxParams.Attributes.Assign(attributes);
					// The layer is looked up by the entity's LayerName.
					p.GfxParams.Attributes.ApplyEntityAttributes(ent, LayerCollection[ent.LayerName], Materials);

					// A null result means the entity is drawn directly below.
					BlockReference blRef = ent as BlockReference;

					// Nested entities come back into this same method through BlockReference.Draw.
					if (blRef != null) // entities nested in blockreferences
					{
						// The block reference itself is not drawn as a silhouette here.
						blRef.Draw(p, DrawSilhouetteEntities);
					}
					else
					{
						// Selection is computed against the parent's selection state.
						bool selected = IsEntitySelected(p.GfxParams.ParentSelected, p.GfxParams, ent);
						// Stored on the params before line weight and color are set.
						p.GfxParams.Selected = selected;

						// entity selection check to adjust lineweight
						ent.SetLineWeightForSilhouettes((DrawSilhouettesParams)p.GfxParams);

						// Silhouettes use WireSelectionColor; SetWireframeSelection also stores
						// selected on the params.
						SetWireframeSelection(p.GfxParams, p.GfxParams.Attributes.GetColor(p.GfxParams.ForceGray, this, ent, true), p.GfxParams.WireSelectionColor, selected);

						// Drawn last, after line weight and wireframe color are set.
						ent.DrawSilhouettes((DrawSilhouettesParams)p.GfxParams);
					}
				}
			}
		}

		/// <summary>
		/// Sets up multicolor drawing with ambient and diffuse material for the scene.
		/// </summary>
		private void SetupMulticolorDrawing(DrawSceneParams p)
		{
			// This begin call runs before the material setters below are assigned.
			renderContext.BeginDrawMulticolorWithAmbientAndDiffuse(p.ShaderParams);

			// Direct3D or a context without shaders uses the render context's front
			// ambient-and-diffuse setter; otherwise EntityList.kms.exu is used.
			if (renderContext.IsDirect3D || !renderContext.ShadersSupported)
				EntityList.kms.ewf = new oy.MaterialSetter(renderContext.SetMaterialFrontAmbientAndDiffuse);
			else
				EntityList.kms.ewf = new oy.MaterialSetter(EntityList.kms.exu);

			// The back-face setter is the same in every case.
			EntityList.kms.ewg = new oy.MaterialSetter(renderContext.SetMaterialBackAmbientAndDiffuse);

			// MulticolorMode is set only when shader parameters exist and the context is not
			// Direct3D.
			if (p.ShaderParams != null && !renderContext.IsDirect3D)
				p.ShaderParams.MulticolorMode = multiColorType.AmbientAndDiffuse;
		}

		/// <summary>
		/// Callback for shaded method.
		/// </summary>
		private void DrawEdgeEntities(EdgeDrawContext p)
		{
			// Copy of the incoming attributes, restored into the params by DispatchEntityDraw
			// before each entity.
			var attributes = (GfxAttributes)p.GfxParams.Attributes.Clone();
			// Count read once before the walk.
			int count = p.entList.Count;
			// The parent block stack is fetched once and reused for every entity.
			System.Collections.Generic.Stack<BlockReference> beParents = GetParentBlockStack(p.GfxParams);

			// Entities that are culled, or that are block references, are not drawn directly.
			for (int i = 0; i < count; i++)
			{
				// Each entity is read from the list in order.
				Entity ent = p.entList[i];
				// DispatchEntityDraw returns false for block references after recursing into them
				// with this callback.
				if (ent.IsVisibleAndInFrustum(beParents, Layers, AttributeReferenceVisibilityMode) &&
					DispatchEntityDraw(p, ent, attributes, DrawEdgeEntities))
				{
					// Selection is computed against the parent's selection state.
					bool selected = IsEntitySelected(p.GfxParams.ParentSelected, p.GfxParams, ent);
					// Stored on the params before the line weight is set.
					p.GfxParams.Selected = selected;

					// entity selection check to adjust lineweight
					ent.SetLineWeightForEdges((DrawEdgesParams)p.GfxParams);

					// Edges here use SelectionColor, while DrawVisibleEdgeEntities uses
					// WireSelectionColor.
					SetWireframeSelection(p.GfxParams, p.GfxParams.Attributes.GetColor(p.GfxParams.ForceGray, this, ent, true), p.GfxParams.SelectionColor, selected);

					// Drawn after line weight and wireframe color are set.
					ent.DrawEdges(p.GfxParams);
				}
			}
			// Called once after all entities.
			EndWireBuffer();
		}
		/// <summary>
		/// Callback for shaded method.
		/// </summary>
		private void DrawVisibleEdgeEntities(EdgeDrawContext p)
		{
			// Copy of the incoming attributes, restored by DispatchEntityDraw before each entity.
			var attributes = (GfxAttributes)p.GfxParams.Attributes.Clone();
			// Count read once before the walk.
			int count = p.entList.Count;
			// The parent block stack is fetched once and reused for every entity.
			System.Collections.Generic.Stack<BlockReference> beParents = GetParentBlockStack(p.GfxParams);

			// Entities must be visible and in the frustum, pass IsPolygonNature and not be block
			// references to be drawn directly.
			for (int i = 0; i < count; i++)
			{
				// Each entity is read from the list in order.
				Entity ent = p.entList[i];
				// IsPolygonNature is tested before DispatchEntityDraw, so entities that fail it
				// never get their attributes applied or their children dispatched.
				if (ent.IsVisibleAndInFrustum(beParents, Layers, AttributeReferenceVisibilityMode) &&
					IsPolygonNature(ent) &&
					DispatchEntityDraw(p, ent, attributes, DrawVisibleEdgeEntities))
				{
					// Selection is computed against the parent's selection state.
					bool selected = IsEntitySelected(p.GfxParams.ParentSelected, p.GfxParams, ent);
					// Stored on the params before the line weight is set.
					p.GfxParams.Selected = selected;

					// entity selection check to adjust lineweight
					ent.SetLineWeightForEdges((DrawEdgesParams)p.GfxParams);

					// ApplyWireframeColor takes the selection color from p.WireSelectionColor.
					ApplyWireframeColor(p.GfxParams, p.GfxParams.Attributes.GetColor(p.GfxParams.ForceGray, this, ent, true), selected);

					// Drawn after line weight and wireframe color are set.
					ent.DrawEdges(p.GfxParams);
				}
			}
			// Called once after all entities.
			EndWireBuffer();
		}
		/// <summary>
		/// Callback for shaded method.
		/// </summary>
		private void DrawIsocurveEntities<T>(GenericDrawParams<T> p) where T : GfxAttributes
		{
			// Copy of the incoming attributes, restored by DispatchEntityDraw before each entity.
			var attributes = (GfxAttributes)p.GfxParams.Attributes.Clone();
			// Count read once before the walk.
			int count = p.entList.Count;
			// The parent block stack is fetched once and reused for every entity.
			System.Collections.Generic.Stack<BlockReference> beParents = GetParentBlockStack(p.GfxParams);

			// The three guards below skip culled entities, entities that are not polygon in
			// nature, and block references.
			for (int i = 0; i < count; i++)
			{
				// Each entity is read from the list in order.
				Entity ent = p.entList[i];

				// Invisible or culled entities are skipped.
				if (!ent.IsVisibleAndInFrustum(beParents, Layers, AttributeReferenceVisibilityMode))
				{
					// Skip to the next entity.
					continue;
				}

				// Only entities that pass IsPolygonNature draw isocurves.
				if (!IsPolygonNature(ent))
				{
					// Skip to the next entity.
					continue;
				}

				// Block references recurse through this same generic callback and are then skipped
				// here.
				if (!DispatchEntityDraw(p, ent, attributes, DrawIsocurveEntities<T>))
				{
					// Skip to the next entity.
					continue;
				}

				// SetWireframeSelection also stores the computed selection on p.GfxParams.
				SetWireframeSelection(p.GfxParams, p.GfxParams.Attributes.GetColor(p.GfxParams.ForceGray, this, ent, true), p.GfxParams.WireSelectionColor, IsEntitySelected(p.GfxParams.ParentSelected, p.GfxParams, ent));
				// Entities with jxj() true, and Text, are drawn filled, unlit and back-face
				// culled; all others use thick lines in polygon line mode.
				if (ent.jxj() || ent is Text)
				{
					// Unlit shader for the filled case.
					renderContext.SetShader(shaderType.NoLights, null, false);
					// Filled, counter-clockwise front faces, back faces culled, no polygon offset.
					renderContext.SetState(rasterizerStateType.CCW_PolygonFill_CullFaceBack_NoPolygonOffset);
				}
				else
				{
					// Thick lines for the polygon-line-mode case.
					renderContext.EnableThickLinesInPolygonLineMode();
				}

				// Drawn after the shader and raster state are chosen.
				ent.DrawIsocurves(p.GfxParams);
			}
		}
		/// <summary>
		/// Callback for flat shading method.
		/// </summary>
		private void DrawFlatIsocurveEntities(PlainDrawParams p)
		{
			// Copy of the incoming attributes, restored by DispatchEntityDraw before each entity.
			var attributes = (GfxAttributes)p.GfxParams.Attributes.Clone();
			// Count read once before the walk.
			int count = p.entList.Count;
			// The parent block stack is fetched once and reused for every entity.
			System.Collections.Generic.Stack<BlockReference> beParents = GetParentBlockStack(p.GfxParams);

			// Same guards and state choices as DrawIsocurveEntities, ending with the flat-shading
			// isocurve call.
			for (int i = 0; i < count; i++)
			{
				// Each entity is read from the list in order.
				Entity ent = p.entList[i];

				// Invisible or culled entities are skipped.
				if (!ent.IsVisibleAndInFrustum(beParents, Layers, AttributeReferenceVisibilityMode))
				{
					// Skip to the next entity.
					continue;
				}

				// Only entities that pass IsPolygonNature draw isocurves.
				if (!IsPolygonNature(ent))
				{
					// Skip to the next entity.
					continue;
				}

				// Block references recurse through this same callback and are then skipped here.
				if (!DispatchEntityDraw(p, ent, attributes, DrawFlatIsocurveEntities))
				{
					// Skip to the next entity.
					continue;
				}

				// SetWireframeSelection also stores the computed selection on p.GfxParams.
				SetWireframeSelection(p.GfxParams, p.GfxParams.Attributes.GetColor(p.GfxParams.ForceGray, this, ent, true), p.GfxParams.WireSelectionColor, IsEntitySelected(p.GfxParams.ParentSelected, p.GfxParams, ent));
				// Same split as DrawIsocurveEntities: filled and unlit for jxj() or Text, thick
				// polygon lines otherwise.
				if (ent.jxj() || ent is Text)
				{
					// Unlit shader for the filled case.
					renderContext.SetShader(shaderType.NoLights, null, false);
					// Filled, counter-clockwise front faces, back faces culled, no polygon offset.
					renderContext.SetState(rasterizerStateType.CCW_PolygonFill_CullFaceBack_NoPolygonOffset);
				}
				else
				{
					// Thick lines for the polygon-line-mode case.
					renderContext.EnableThickLinesInPolygonLineMode();
				}

				// Drawn after the shader and raster state are chosen.
				ent.DrawIsocurvesForFlat(p.GfxParams);
			}
		}

		/// <summary>
		/// Resets the params' attributes from the caller's cached copy, then applies the entity's
		/// layer and material attributes. Returns false after drawing a block reference's children
		/// through callback, and true when the caller should draw the entity itself.
		/// </summary>
		private bool DispatchEntityDraw<T>(T p, Entity ent, GfxAttributes attributesTemp, drawCallback<T> callback) where T : DrawEntitiesParams
		{
			// Without this reset, overrides applied for one entity would remain for the next.
			p.GfxParams.Attributes.Assign(attributesTemp);
			// The layer is looked up by the entity's LayerName.
			p.GfxParams.Attributes.ApplyEntityAttributes(ent, LayerCollection[ent.LayerName], Materials);

			if (ent is BlockReference) // entities nested in blockreferences
			{
				((BlockReference)ent).Draw(p, callback);
				// The caller must not draw the block reference itself.
				return false;
			}
			// A plain entity: the caller draws it with the attributes now applied.
			return true;
		}
		/// <summary>
		/// Returns null for a null or empty line type name; otherwise looks the name up in the
		/// collection.
		/// </summary>
		internal static LinePattern GetLinePattern(LineTypeKeyedCollection LineTypes, string lineType)
		{
			// Only non-empty names reach the collection indexer.
			if (!string.IsNullOrEmpty(lineType))
				return LineTypes[lineType];
			// Null when no line type name is given.
			return null;
		}
		/// <summary>
		/// Same reset, apply and block-recursion steps as DispatchEntityDraw.
		/// </summary>
		private bool DispatchAttributeDraw<T>(T p, Entity ent, GfxAttributes attributesTemp, drawCallback<T> callback) where T : DrawEntitiesParams
		{
			// Restores the cached attributes before this entity's are applied.
			p.GfxParams.Attributes.Assign(attributesTemp);
			// The layer is looked up by the entity's LayerName.
			p.GfxParams.Attributes.ApplyEntityAttributes(ent, LayerCollection[ent.LayerName], Materials);

			// Block references recurse through callback.
			if (ent is BlockReference) // entities nested in blockreferences
			{
				((BlockReference)ent).Draw(p, callback);
				// The caller must not draw the block reference itself.
				return false;
			}
			// A plain entity: the caller draws it.
			return true;
		}
		/// <summary>
		/// Wire-attribute version of DispatchEntityDraw that also switches normal normalization on
		/// around a block reference's nested draw.
		/// </summary>
		private bool DispatchWireEntityDraw<T>(T p, Entity ent, GfxAttributesWire attributesTemp, drawCallback<T> callback) where T : DrawEntitiesParams
		{
			// Restores the cached attributes before this entity's are applied.
			p.GfxParams.Attributes.Assign(attributesTemp);
			// The layer is looked up by the entity's LayerName.
			p.GfxParams.Attributes.ApplyEntityAttributes(ent, LayerCollection[ent.LayerName], Materials);

			// Block references recurse through callback.
			if (ent is BlockReference) // entities nested in blockreferences
			{
				// Normalization is on only while the children are drawn, then switched off again.
				renderContext.NormalizeNormals(true);
				((BlockReference)ent).Draw(p, callback);
				// Switched back off once the nested draw returns.
				renderContext.NormalizeNormals(false);
				// The caller must not draw the block reference itself.
				return false;
			}
			// A plain entity: the caller draws it.
			return true;
		}

		/// <summary>
		/// Passes the Selected setup flag to the camera when selected and None otherwise; every
		/// color helper below calls this first.
		/// </summary>
		private void SetCameraSelectionMode(Camera camera, bool selected)
		{
			// The flag is chosen from the selected argument.
			camera.izy(selected ? Camera.CameraSetupFlags.Selected : Camera.CameraSetupFlags.None);
		}

		/// <summary>
		/// Sets the front ambient material to the selection color or the entity color.
		/// </summary>
		private void SetMaterialSelectionColors(DrawParams p, System.Drawing.Color color, System.Drawing.Color selectionColor, bool selected)
		{
			// Camera selection mode is set before any color work.
			SetCameraSelectionMode(p.Viewport.Camera, selected);

			// The front ambient material gets the selection color when selected, the entity color
			// otherwise.
			p.RenderContext.SetMaterialFrontAmbient(selected ? selectionColor : color, false);

			// Nothing on the params changes when the entity is not selected.
			if (selected)
			{
				// The normal color is kept alongside the selection color.
				p.InsideColor = color;
				// The selection color is recorded next to the normal color.
				p.InsideSelectionColor = selectionColor;
				// Wireframe selection color paired with front ambient material.
				p.ColorMode = colorType.ColorWireFrameSelected_ColorFrontMaterialAmbientNotSelected;
			}
		}
		/// <summary>
		/// Example: entity color with alpha 100 and a red selection color gives FromArgb(100, red),
		/// so selection keeps the entity's transparency.
		/// </summary>
		private void SetMaterialDiffuseSelection(DrawParams p, System.Drawing.Color color, System.Drawing.Color selectionColor, bool selected)
		{
			// Camera selection mode is set before any color work.
			SetCameraSelectionMode(p.Viewport.Camera, selected);

			// Only the alpha comes from the entity color when selected.
			System.Drawing.Color tempColor = selected ? System.Drawing.Color.FromArgb(color.A, selectionColor) : color;
			// Sets both front ambient and diffuse to the chosen color.
			p.RenderContext.SetMaterialFrontAmbientAndDiffuse(tempColor, false);

			// The recorded colors and mode change only when selected.
			if (selected)
			{
				// The recorded selection color is the alpha-adjusted one.
				p.InsideSelectionColor = tempColor;
				// The normal color is kept alongside it.
				p.InsideColor = color;

				// Wireframe selection color paired with front ambient-diffuse and back diffuse.
				p.ColorMode = colorType.ColorWireFrameSelected_ColorFrontMaterialAmbientDiffuse_ColorBackMaterialDiffuseNotSelected;
			}
		}

		/// <summary>
		/// Unlike SetWireframeSelectionAlpha, the selection color is used with its own alpha and
		/// selection is also stored on p.Selected.
		/// </summary>
		private void SetWireframeSelection(DrawParams p, System.Drawing.Color color, System.Drawing.Color selectionColor, bool selected)
		{
			// Camera selection mode is set before any color work.
			SetCameraSelectionMode(p.Viewport.Camera, selected);

			// Selection color when selected, entity color otherwise.
			System.Drawing.Color tempColor = selected ? selectionColor : color;
			// Applied as the wireframe color.
			p.RenderContext.SetColorWireframe(tempColor, false);

			// The params' selection state is kept in step with the color.
			p.Selected = selected;

			// The recorded colors and mode change only when selected.
			if (selected)
			{
				// The selection color is recorded as given.
				p.InsideSelectionColor = selectionColor;
				// The normal color is kept alongside it.
				p.InsideColor = color;

				// Wireframe color mode.
				p.ColorMode = colorType.Wireframe;
			}
		}
		/// <summary>
		/// Like SetWireframeSelection, but the selection color takes the entity color's alpha and
		/// p.Selected is left unchanged.
		/// </summary>
		private void SetWireframeSelectionAlpha(DrawParams p, System.Drawing.Color color, System.Drawing.Color selectionColor, bool selected)
		{
			// Camera selection mode is set before any color work.
			SetCameraSelectionMode(p.Viewport.Camera, selected);

			// Only the alpha comes from the entity color when selected.
			System.Drawing.Color tempColor = selected ? System.Drawing.Color.FromArgb(color.A, selectionColor) : color;
			// Applied as the wireframe color.
			p.RenderContext.SetColorWireframe(tempColor, false);

			// The recorded colors and mode change only when selected.
			if (selected)
			{
				// The normal color is kept.
				p.InsideColor = color;
				// The alpha-adjusted selection color is recorded next to it.
				p.InsideSelectionColor = tempColor;

				// Wireframe color mode.
				p.ColorMode = colorType.Wireframe;
			}
		}

		/// <summary>
		/// Hands the chosen color to SetNatureRenderState for the entity nature; the shader
		/// parameters and material arguments are not read.
		/// </summary>
		private void SetShadedColors(devDept.Graphics.ShaderParameters shParams, DrawParams p, entityNatureType entityNature, System.Drawing.Color color, devDept.Eyeshot.Material material, bool selected, System.Drawing.Color selectionColor, bool resizeSelected)
		{
			// Camera selection mode is set before any color work.
			SetCameraSelectionMode(p.Viewport.Camera, selected);

			// Here the selection color keeps its own alpha.
			SetNatureRenderState(renderContext, entityNature, selected ? selectionColor : color, selected, GetBackfaceSettings());

			// The recorded colors are set only when both selected and resizeSelected are true, and
			// the recorded selection color takes the entity color's alpha.
			if (selected & resizeSelected)
			{
				// Only the alpha comes from the entity color.
				p.InsideSelectionColor = System.Drawing.Color.FromArgb(color.A, selectionColor);
				// The normal color is kept alongside it.
				p.InsideColor = color;

				// Shaded color mode.
				p.ColorMode = colorType.Shaded;
			}
		}
		/// <summary>
		/// Like SetShadedColors but always records colors when selected, and passes the
		/// alpha-adjusted selection color to the render state.
		/// </summary>
		private void SetShadedSelectionColor(DrawParams p, entityNatureType entityNature, System.Drawing.Color color, bool selected, System.Drawing.Color selectionColor)
		{
			// Camera selection mode is set before any color work.
			SetCameraSelectionMode(p.Viewport.Camera, selected);

			// Only the alpha comes from the entity color when selected.
			System.Drawing.Color tempColor = selected ? System.Drawing.Color.FromArgb(color.A, selectionColor) : color;

			// The recorded colors and mode change only when selected.
			if (selected)
			{
				// The alpha-adjusted selection color is recorded.
				p.InsideSelectionColor = tempColor;
				// The normal color is kept alongside it.
				p.InsideColor = color;

				// Shaded color mode.
				p.ColorMode = colorType.Shaded;
			}

			// The render state is set after the colors are recorded.
			SetNatureRenderState(renderContext, entityNature, tempColor, selected, GetBackfaceSettings());
		}

		/// <summary>
		/// The color argument is not read; the entity material comes from p.hqrData.Material, set
		/// by ApplyRenderAttributes.
		/// </summary>
		private void ApplyRenderedMaterial(RenderParams p, entityNatureType entityNature, System.Drawing.Color color, bool selected, bool resizeSelected)
		{
			// Camera selection mode is set before any material work.
			SetCameraSelectionMode(p.Viewport.Camera, selected);

			// Unselected entities are lit with their own material.
			if (selected)
			{
				// The selection material's diffuse is saved so its shared value can be restored
				// below.
				var cc = p.SelectionMaterial.Diffuse;
				// The alpha is copied from the entity material. Example: entity diffuse alpha 80
				// turns the selection diffuse into alpha 80 with its own color.
				p.SelectionMaterial.Diffuse = System.Drawing.Color.FromArgb((int)p.hqrData.Material.Diffuse.A, p.SelectionMaterial.Diffuse);
				// Lighting uses the selection material while it carries the entity's alpha.
				SetPolygonLighting(p.RenderContext, entityNature, p.SelectionMaterial, selected, p);

				// The inside materials are recorded only when resizeSelected is true.
				if (resizeSelected)
				{
					// Cloned while the alpha is still adjusted, so the recorded copy keeps the
					// entity's alpha after the restore below.
					p.InsideSelectionMaterial = (Graphics.Material)p.SelectionMaterial.Clone();
					// The entity material is kept alongside the selection copy.
					p.InsideMaterial = p.hqrData.Material;

					// Rendered color mode.
					p.ColorMode = colorType.Rendered;
				}

				// restoring same diffuse color
				p.SelectionMaterial.Diffuse = cc;
			}
			else
				SetPolygonLighting(p.RenderContext, entityNature, p.hqrData.Material, selected, p);
		}
		/// <summary>
		/// Uses SelectionMaterial unchanged, with no alpha adjustment, and records the inside
		/// materials whenever resizeSelected is true, even for unselected entities.
		/// </summary>
		private void ApplyRenderedSelectionMaterial(RenderParams p, entityNatureType entityNature, System.Drawing.Color color, bool selected, bool resizeSelected)
		{
			// Camera selection mode is set before any material work.
			SetCameraSelectionMode(p.Viewport.Camera, selected);

			// Selection material when selected, entity material otherwise.
			Graphics.Material mat = selected ? p.SelectionMaterial : p.hqrData.Material;
			// The inside materials are recorded only when resizeSelected is true.
			if (resizeSelected)
			{
				// The same instance is stored, not a clone.
				p.InsideSelectionMaterial = mat;
				// The entity material is kept alongside it.
				p.InsideMaterial = p.hqrData.Material;

				// Rendered color mode.
				p.ColorMode = colorType.Rendered;
			}

			// Lighting is set after the inside materials are recorded.
			SetPolygonLighting(p.RenderContext, entityNature, mat, selected, p);
		}

		/// <summary>
		/// Like SetWireframeSelection, but the selection color is taken from p.WireSelectionColor.
		/// </summary>
		private void ApplyWireframeColor(DrawParams p, System.Drawing.Color color, bool selected)
		{
			// Camera selection mode is set before any color work.
			SetCameraSelectionMode(p.Viewport.Camera, selected);

			// Wire selection color when selected, entity color otherwise.
			renderContext.SetColorWireframe(selected ? p.WireSelectionColor : color, false);

			// The params' selection state is kept in step with the color.
			p.Selected = selected;

			// The recorded colors and mode change only when selected.
			if (selected)
			{
				// The wire selection color is recorded.
				p.InsideSelectionColor = p.WireSelectionColor;
				// The normal color is kept alongside it.
				p.InsideColor = color;

				// Wireframe color mode.
				p.ColorMode = colorType.Wireframe;
			}
		}

		/// <summary>
		/// material must not be null: its texture and diffuse are read on every path.
		/// </summary>
		private void ApplyTexturedColor(devDept.Graphics.ShaderParameters shParams, DrawParams p, entityNatureType entityNature, System.Drawing.Color color, devDept.Eyeshot.Material material, bool selected, System.Drawing.Color selectionColor, bool resizeSelected)
		{
			// Camera selection mode is set before any color work.
			SetCameraSelectionMode(p.Viewport.Camera, selected);

			// The textured shader is bound only for unselected entities whose material has a
			// texture image; an alpha map selects the alpha variant.
			if (!selected && material.TextureImage != null)
			{
				// The shader is chosen by whether the material has an alpha map image.
				renderContext.SetShader(material.AlphaMapImage != null ? shaderType.PhongTransparentTexturedWithAlpha : shaderType.PhongTransparent, shParams, false);
				// The texture is applied after the shader is set.
				material.SetTexture(renderContext);
			}

			// Selected entities get a wireframe color; unselected ones get the front ambient
			// material.
			if (selected)
			{
				// The material's diffuse supplies the alpha.
				System.Drawing.Color cc = material.Diffuse;
				// Selection color carrying the material diffuse alpha, e.g. diffuse alpha 128
				// gives FromArgb(128, selectionColor).
				System.Drawing.Color tempColor = System.Drawing.Color.FromArgb((int)cc.A, selectionColor);

				// The inside colors and mode are recorded only when resizeSelected is true.
				if (resizeSelected)
				{
					// The material diffuse is kept as the normal color.
					p.InsideColor = material.Diffuse;
					// The alpha-adjusted selection color is recorded next to it.
					p.InsideSelectionColor = tempColor;

					// Wireframe selection color paired with front ambient material.
					p.ColorMode = colorType.ColorWireFrameSelected_ColorFrontMaterialAmbientNotSelected;
				}

				// Applied as the wireframe color for selected entities.
				p.RenderContext.SetColorWireframe(tempColor, false);
			}
			else
				p.RenderContext.SetMaterialFrontAmbient(material.Diffuse, false);
		}
		/// <summary>
		/// Multicolor version of ApplyTexturedColor: unselected entities set front ambient-diffuse
		/// and back diffuse, not only front ambient.
		/// </summary>
		private void ApplyTexturedMulticolor(devDept.Graphics.ShaderParameters shParams, DrawParams p, entityNatureType entityNature, System.Drawing.Color color, devDept.Eyeshot.Material material, bool selected, System.Drawing.Color selectionColor, bool resizeSelected)
		{
			// Camera selection mode is set before any color work.
			SetCameraSelectionMode(p.Viewport.Camera, selected);

			// The textured shader is bound only for unselected entities whose material has a
			// texture image.
			if (!selected && material.TextureImage != null)
			{
				// The shader is chosen by whether the material has an alpha map image.
				renderContext.SetShader(material.AlphaMapImage != null ? shaderType.PhongTransparentTexturedWithAlpha : shaderType.PhongTransparent, shParams, false);
				// The texture is applied after the shader is set.
				material.SetTexture(renderContext);
			}

			// Selection color with the material's alpha when selected, the material diffuse
			// otherwise.
			System.Drawing.Color diffuse;
			// The choice depends only on selected.
			if (selected)
			{
				// The material's diffuse supplies the alpha.
				System.Drawing.Color cc = material.Diffuse;
				// Only the alpha is taken from the material.
				diffuse = System.Drawing.Color.FromArgb((int)cc.A, selectionColor);
			}
			else
			{
				// The material diffuse is used unchanged.
				diffuse = material.Diffuse;
			}

			// The inside colors and mode are recorded only when both selected and resizeSelected
			// are true.
			if (selected && resizeSelected)
			{
				// The material diffuse is kept as the normal color.
				p.InsideColor = material.Diffuse;
				// The chosen diffuse is recorded as the selection color.
				p.InsideSelectionColor = diffuse;

				// Wireframe selection color paired with front ambient-diffuse and back diffuse.
				p.ColorMode = colorType.ColorWireFrameSelected_ColorFrontMaterialAmbientDiffuse_ColorBackMaterialDiffuseNotSelected;
			}

			// Selected entities get a wireframe color; unselected ones get front and back
			// materials.
			if (selected)
			{
				// Applied as the wireframe color.
				p.RenderContext.SetColorWireframe(diffuse, false);
			}
			else
			{
				// The same diffuse goes to front ambient-and-diffuse and to back diffuse.
				p.RenderContext.SetMaterialFrontAmbientAndDiffuse(diffuse, false);
				// The back face gets the same diffuse as the front.
				p.RenderContext.SetMaterialBackDiffuse(diffuse, false);
			}
		}
	}
}
