/*
 * Draws an environment's entity lists in each display pass: rendered and transparent, hidden
 * lines, wire, silhouettes, edges and isocurves. Each list walker clones the incoming graphic
 * attributes as a snapshot. Per entity it restores that snapshot, applies the entity's own and
 * layer attributes, and then does one of two things. A block reference is recursed into by passing
 * the walker itself as the callback; any other entity gets selection, line weight, shader and
 * color set before its draw method is called. The Set* helpers put the camera into invert mode for
 * selected entities, choose the entity's color or material or the selection one, and record both
 * as inside values when needed.
 */
using System;
using System.Collections.Generic;
using s=System.Drawing;
using System.Xml.Serialization;
using g=devDept.Geometry;

using b=devDept.Graphics;
using devDept.Eyeshot.Entities;
using sg=System.Collections.Generic;

namespace devDept.Eyeshot
{
	/// <summary>
	/// Abstract class representing a 3D object made by multiple <see cref="Entity">Entities</see>.
	/// </summary>
	public abstract partial class Environment : EnvironmentBase
	{
		#region Methods

		/// <summary>
		/// Returns false when the entity is to be skipped. In a transparency pass that is anything
		/// that is neither a surface nor a block reference. A block reference is also skipped,
		/// because ApplyWireAttributesAndDraw has already drawn it recursively through the
		/// callback. Otherwise e tells whether the entity is block-like, and f whether it is
		/// transparent: judged by material for block-like entities and by color for the rest.
		/// </summary>
		private bool ResolveEntityTransparency(DrawEntitiesRenderedParams a,GfxAttributesRendered b,Entity c,drawCallback<DrawEntitiesRenderedParams> d,out bool e,out bool f)
		{
			e=false;
			f=false;
			if(TransparencyPass && !c.IsSurface() && !(c is BlockReference)) return false;
			if(!ApplyWireAttributesAndDraw(a,c,b,d)) return false;
			e=g::UtilityEx.IsBlockLike(c);
			// The attributes are read back from GfxParams after ApplyWireAttributesAndDraw applied
			// this entity's values, not from the b snapshot.
			GfxAttributesRendered gfx=(GfxAttributesRendered)a.GfxParams.Attributes;
			if(e) f=gfx.IsMaterialTransparent(Materials,GetDefaultMaterial(),a.GfxParams.ForceGray,this,c);
			else f=gfx.IsColorTransparent(a.GfxParams.ForceGray,this,c);
			return true;
		}
		/// <summary>
		/// Sets the entity's selection flag, line weight, and either material or wire color before
		/// drawing. b picks the material path, which is taken for block-like entities, and c
		/// returns the selection state. Always returns true.
		/// </summary>
		private bool RenderEntityPass(DrawEntitiesRenderedParams a,bool b,out bool c,ref Entity d)
		{
			DrawParams gfx=a.GfxParams;
			gfx.Selected=c=IsEntitySelected(gfx.ParentSelected,gfx,d);
			GfxAttributesRendered atr=(GfxAttributesRendered)gfx.Attributes;
			// Selected entities have their weight scaled by SelectionLineWeightScaleFactor before
			// the global factor. For example, weight 2, scale 1.5 and LineWeightFactor 1 give 3;
			// unselected, the result stays 2.
			d.SetLineWeight(renderContext,(c?SelectionLineWeightScaleFactor*atr.LineWeight:atr.LineWeight)*gfx.LineWeightFactor);
			if(b)
			{
				if(gfx.ShaderParams!=null) gfx.ShaderParams.PrimitiveType=b::shaderPrimitiveType.Undefined;
				RenderParams rendGfx=(RenderParams)gfx;
				// The rendered material is kept in hqrData, where both SetRenderedMaterialFor*
				// helpers read it back.
				rendGfx.hqrData.Material=atr.GetRenderedMaterial(Materials2,GetDefaultMaterial(),gfx.ForceGray,this,d);
				// With AccurateTransparency the selection material is used as it is; the other
				// helper first copies the rendered material's alpha into it.
				if(AccurateTransparency)
					SetRenderedMaterialForTransparency(rendGfx,d.entityNature,d.Color,c,d.SelectedInternal());
				else
					SetRenderedMaterialForRender(rendGfx,d.entityNature,d.Color,c,d.SelectedInternal());
			}
			else
			{
				if(renderContext.ShadersSupported)
				{
					gfx.ShaderParams.PrepareForWireframe();
					gfx.ShaderParams.PrimitiveType=d.GetShaderPrimitiveType();
				}
				SetShadedColor(null,gfx,d.entityNature,atr.GetColor(gfx.ForceGray,this,d,false),null,c,a.GfxParams.SelectionColor,d.SelectedInternal());
			}
			return true;
		}
		/// <summary>
		/// DrawEntityRendered prepares each entity and returns false only when the entity is ready;
		/// the fast transparency callback then draws it with the attributes just applied. Entities
		/// reported as handled are passed over, such as invisible, opaque or block reference ones.
		/// Block contents re-enter this method as the callback.
		/// </summary>
		private void DrawTransparentEntities(DrawEntitiesRenderedParams a)
		{
			// The clone is the snapshot each entity's attributes are rebuilt from, since applying
			// entity attributes overwrites GfxParams.Attributes.
			GfxAttributesRendered tmpAtr=(GfxAttributesRendered)a.GfxParams.Attributes.Clone();
			int drawEntCount=a.entList.Count;
			bool endDrawextMulticolor=false;
			for(int i=0;i<drawEntCount;i++)
			{
				Entity tmpEnt=a.entList[i];
				if(DrawEntityRendered(a,tmpAtr,new drawCallback<DrawEntitiesRenderedParams>(DrawTransparentEntities),ref tmpEnt,ref endDrawextMulticolor))
				{
					if(endDrawextMulticolor)
						break;
					continue;
				}
				else a.drawFastTransparencyEntityCallBack((RenderParams)a.GfxParams,tmpEnt,(GfxAttributesRendered)a.GfxParams.Attributes);
			}
			EndWireframeBuffer();
		}
		/// <summary>
		/// Only surfaces are passed on; other entities are not drawn here. DrawWireWhenVisible
		/// applies the same filter.
		/// </summary>
		private void DrawFastWhenVisible(RenderParams a,Entity b,GfxAttributesWire c)
		{
			if(b.IsSurface())
				DrawFastOrRender(a,b,c);
		}


		/// <summary>
		/// Forced gray draws through DrawFast, otherwise through RenderFast. DrawOrRenderWire makes
		/// the same choice between Draw and Render.
		/// </summary>
		private void DrawFastOrRender(RenderParams a,Entity b,GfxAttributesWire c)
		{
			if(a.ForceGray) b.DrawFast(a);
			else b.RenderFast(a);
		}
		private void DrawWireWhenVisible(RenderParams a,Entity b,GfxAttributesWire c)
		{
			if(b.IsSurface())
				DrawOrRenderWire(a,b,c);
		}

		private void DrawOrRenderWire(RenderParams a,Entity b,GfxAttributesWire c)
		{
			if(a.ForceGray) b.Draw(a);
			else b.Render(a);
		}

		/// <summary>
		/// Returns true when the caller should move on without drawing, and false when the entity
		/// is ready. Ready means visible, not skipped by ResolveEntityTransparency, transparent,
		/// outside a depth-only pass, and with selection, line weight, material or color and shader
		/// set. d is cleared for invisible entities.
		/// </summary>
		private bool DrawEntityRendered(DrawEntitiesRenderedParams a,GfxAttributesRendered b,drawCallback<DrawEntitiesRenderedParams> cb,ref Entity c,ref bool d)
		{
			if(!IsEntityVisible(a.simplify,c,GetFullParents(a.GfxParams),a.smallParams))
			{
				d=false;
				return true;
			}
			bool flag1,cadColor;
			if(!ResolveEntityTransparency(a,b,c,cb,out flag1,out cadColor)) return true;
			// The second output is the transparency flag, so only transparent entities go further.
			if(!cadColor) return true;
			// A depth-only pass writes the entity through DrawSelected and stops, so no material
			// or color is set up.
			if(a.drawZBufferOnly)
			{
				c.DrawSelected(a.GfxParams);
				return true;
			}
			bool b2;
			if(!RenderEntityPass(a,flag1,out b2,ref c))
				return true;
			if(a.GfxParams.RenderContext.ShadersSupported)
				c.SetShader(a.GfxParams);
			return false;
		}

		/// <summary>
		/// Visibility here uses IsVisibleAndInFrustum with layers and the attribute reference mode,
		/// not the simplify and small-entity test. TransparentHandler, called with false, must
		/// accept and prepare the entity before it is drawn.
		/// </summary>
		private void DrawWireEntities(HiddenLinesDrawParams a)
		{
			int i;
			Entity tmpEnt;

			ColoredWireAttributes tmpAtr=(ColoredWireAttributes)a.GfxParams.Attributes.Clone();
			int drawEntCount=a.entList.Count;
			Stack<BlockReference> parentList=GetFullParents(a.GfxParams);
			for(i=0;i<drawEntCount;i++)
			{
                tmpEnt=a.entList[i];

                bool selected;
				if(tmpEnt.IsVisibleAndInFrustum(parentList,Layers,AttributeReferenceVisibilityMode) && ApplyWireAttributesAndDraw(a,tmpEnt,tmpAtr,new drawCallback<HiddenLinesDrawParams>(DrawWireEntities)) && a.TransparentHandler(a,out selected,ref tmpEnt, false))
				{
					// In a depth-only pass the entity gets a selected-style draw and skips the
					// render callback.
					if(a.drawZBufferOnly)
					{
						tmpEnt.DrawSelected(a.GfxParams);
					}
					else
					{
						a.TransparentRenderCallback((RenderParams)a.GfxParams,tmpEnt,(GfxAttributesWire)a.GfxParams.Attributes);
					}
				}
			}
			EndWireframeBuffer();
		}


		/// <summary>
		/// The material variant is used only when the color method is EntityMaterial and gray is
		/// not forced. DrawHiddenLinesEntity applies the same rule to the non-fast methods.
		/// </summary>
		private void DrawHiddenLinesFastEntity(RenderParams a,Entity b,GfxAttributesWire c)
		{
			if(HiddenLines.ColorMethod==hiddenLinesColorMethodType.EntityMaterial && !a.ForceGray)
				b.DrawHiddenLinesMaterialFast(a);
			else b.DrawHiddenLinesFast(a);
		}

		private void DrawHiddenLinesEntity(RenderParams a,Entity b,GfxAttributesWire c)
		{
			if(HiddenLines.ColorMethod==hiddenLinesColorMethodType.EntityMaterial && !a.ForceGray)
				b.DrawHiddenLinesMaterial(a);
			else b.DrawHiddenLines(a);
		}

		/// <summary>
		/// Prepares one entity for the shaded hidden-line pass and returns whether it is to be
		/// drawn, with b2 giving its selection. A selected entity of Undefined primitive type is
		/// handled fully here with its own shader pass. Other entities go through
		/// DrawEntityByPrimitive: unselected Undefined ones with lighting on, other primitive types
		/// with lighting off.
		/// </summary>
		private bool DrawShadedWithSelection(HiddenLinesDrawParams a,out bool b2,ref Entity b,bool d)
		{
			a.GfxParams.Selected=b2=IsEntitySelected(a.GfxParams.ParentSelected,a.GfxParams,b);

			if(b.GetPrimitiveType() == b::shaderPrimitiveType.Undefined)
			{
				if(b2) //if selected
				{
					ColoredWireAttributes tmpAtr1=(ColoredWireAttributes)a.GfxParams.Attributes;

					// b2 is true here, so surfaces take SelectionColor and other entities take
					// WireSelectionColor.
					s::Color col=b2 && b.IsSurface() ? a.GfxParams.SelectionColor : a.GfxParams.WireSelectionColor;
					s::Color tmpCol=s::Color.Empty;
					b::Material tmpMat=null;
					// With transparent entities in the scene the material carries the color and
					// tmpCol stays empty; otherwise only a color is passed.
					if(a.HasTransparentEntities)
						tmpMat=tmpAtr1.GetEntityMaterial(Materials,GetDefaultMaterial(),a.GfxParams.ForceGray,this,b);
					else tmpCol=tmpAtr1.GetColor(a.GfxParams.ForceGray,this,b,false);

					bool b3=b.SelectedInternal();

					// Internally selected entities get a lit right-facing shader and the opaque
					// pass; the rest get an unlit flat shader and the silhouette pass.
					if(b3)
					{
						renderContext.SetLighting(true);
						renderContext.SetShader(b::shaderType.RightFacingLinear,null,false);
						a.OpaqueShaderPass(a.ShaderSettings,a.GfxParams,b.entityNature,tmpCol,tmpMat,b2,col,b3);
					}
					else
					{
						renderContext.SetLighting(false);
						renderContext.SetShader(b::shaderType.Flat,null,false);
						a.SilhouetteShaderPass(a.ShaderSettings,a.GfxParams,b.entityNature,tmpCol,tmpMat,b2,col,b3);
					}
					renderContext.CloseTexture(false);
					return true;
				}
				else
				{
					renderContext.SetLighting(true);
				}
			}
			else renderContext.SetLighting(false);

			return DrawEntityByPrimitive(a,b2,b,d);
		}

		private bool DrawEntityWithSelection(HiddenLinesDrawParams a,out bool b2,ref Entity b,bool d)
		{
			a.GfxParams.Selected=b2=IsEntitySelected(a.GfxParams.ParentSelected,a.GfxParams,b);
			return DrawEntityByPrimitive(a,b2,b,d);
		}

		/// <summary>
		/// Picks shader and colors by primitive type and hands them to the matching shader pass of
		/// a. Returns false when ShouldSkipForTransparency rejects the entity for this pass.
		/// Otherwise returns true, including for primitive types outside the switch, which get no
		/// setup.
		/// </summary>
		private bool DrawEntityByPrimitive(HiddenLinesDrawParams a,bool b2,Entity b,bool d)
		{
			ColoredWireAttributes tmpAtr=(ColoredWireAttributes)a.GfxParams.Attributes;

			b::Material tmpMat=null;
			// A material is looked up only when the scene has transparent entities, and then only
			// for surfaces; text gets one in its own case.
			if(a.HasTransparentEntities)
			{
				if(b.IsSurface())
					tmpMat=tmpAtr.GetEntityMaterial(Materials,GetDefaultMaterial(),a.GfxParams.ForceGray,this,b);
			}

			// White stays for non-text Undefined entities in a transparent scene. Their look comes
			// from tmpMat, and white's full alpha leaves the transparency test to the material
			// alone.
			s::Color tmpCol=s::Color.White;

			switch(b.GetPrimitiveType())
			{
				case b::shaderPrimitiveType.Undefined:
					
					// Text uses the current shader and the line pass with WireSelectionColor.
					// Other Undefined entities use the lighting shader and the opaque pass with
					// SelectionColor.
					if(b is Text)
					{
						if(a.HasTransparentEntities) tmpMat=tmpAtr.GetEntityMaterial(Materials,GetDefaultMaterial(),a.GfxParams.ForceGray,this,b);
						tmpCol=tmpAtr.GetEntityColor(a.GfxParams.ForceGray,this,b);
						if(!ShouldSkipForTransparency(a,b,d,tmpCol,tmpMat)) return false;
						renderContext.SetShader(CurrentShaderType,null,false);
						a.LineShaderPass(a.ShaderSettings,a.GfxParams,b.entityNature,tmpCol,tmpMat,b2,a.GfxParams.WireSelectionColor,b.SelectedInternal());
					}
					else
					{
						if(!a.HasTransparentEntities) tmpCol=tmpAtr.GetColor(a.GfxParams.ForceGray,this,b,false);
						if(!ShouldSkipForTransparency(a,b,d,tmpCol,tmpMat)) return false;
						renderContext.SetShader(LightingShaderType,null,false);
						a.OpaqueShaderPass(a.ShaderSettings,a.GfxParams,b.entityNature,tmpCol,tmpMat,b2,a.GfxParams.SelectionColor,b.SelectedInternal());
					}
					break;
				// Lines and points pass a null material to the silhouette pass, though tmpMat
				// still takes part in the transparency test.
				case b::shaderPrimitiveType.Line:
					tmpCol=tmpAtr.GetEntityColor(a.GfxParams.ForceGray,this,b);
					if(!ShouldSkipForTransparency(a,b,d,tmpCol,tmpMat)) return false;
					renderContext.EnableThickLines();
					a.SilhouetteShaderPass(a.ShaderSettings,a.GfxParams,b.entityNature,tmpCol,null,b2,a.GfxParams.WireSelectionColor,b.SelectedInternal());
					break;
				case b::shaderPrimitiveType.Point:
					tmpCol=tmpAtr.GetEntityColor(a.GfxParams.ForceGray,this,b);
					if(!ShouldSkipForTransparency(a,b,d,tmpCol,tmpMat)) return false;
					renderContext.SetLighting(false);
					renderContext.EnableThickPoints();
					a.SilhouetteShaderPass(a.ShaderSettings,a.GfxParams,b.entityNature,tmpCol,null,b2,a.GfxParams.WireSelectionColor,b.SelectedInternal());
					break;
			}
			return true;
		}

		/// <summary>
		/// Returns true when the entity is to be drawn in the current pass; it counts as
		/// transparent when the color alpha is below 255 or the material is transparent. With d
		/// true, a transparent entity is rejected and a.transparencyFound is set, unless
		/// AccurateTransparency is on and the entity is not a surface. With d false, every opaque
		/// entity is rejected. Example: alpha 128, d true, AccurateTransparency off gives
		/// transparencyFound true and a false result.
		/// </summary>
		private bool ShouldSkipForTransparency(HiddenLinesDrawParams a,Entity b,bool d,s::Color col,b::Material mat)
		{
			bool isTransparent=col.A!=255 || (mat!=null && mat.IsTransparent());
			if(d)
			{
				if(isTransparent && (!AccurateTransparency || b.IsSurface()))
				{
					a.transparencyFound=true;
					return false;
				}
			}
			else if(!isTransparent) return false;
			return true;
		}

		/// <summary>
		/// TransparentHandler, called with true, reports selection through flag1. Unselected
		/// entities use their material when the color method is EntityMaterial; selected ones
		/// always go through DrawHiddenLines.
		/// </summary>
		private void DrawHiddenLinesWithSelection(HiddenLinesDrawParams a)
		{
			int i;
			Entity tmpEnt;
			
			ColoredWireAttributes tmpAtr=(ColoredWireAttributes)a.GfxParams.Attributes.Clone();
			int drawEntCount=a.entList.Count;
			Stack<BlockReference> parentList=GetFullParents(a.GfxParams);
			for(i=0;i<drawEntCount;i++)
			{
				tmpEnt=a.entList[i];
                bool flag1;
				if(IsEntityVisible(a.simplify,tmpEnt,parentList,a.smallParams) && ApplyWireAttributesAndDraw(a,tmpEnt,tmpAtr,new drawCallback<HiddenLinesDrawParams>(DrawHiddenLinesWithSelection)) &&  a.TransparentHandler(a,out flag1,ref tmpEnt,true))
				{
					if(!flag1 && HiddenLines.ColorMethod==hiddenLinesColorMethodType.EntityMaterial)
						tmpEnt.DrawHiddenLinesMaterial((RenderParams)a.GfxParams);
					else
						tmpEnt.DrawHiddenLines(a.GfxParams);
				}
			}
			EndWireframeBuffer();
		}
		

		/// <summary>
		/// Unlike most walkers it does not end the wireframe buffer. Non-block entities are drawn
		/// with silhouette line weight and their wire color, or WireSelectionColor when selected.
		/// </summary>
		private void DrawSilhouettesEntities(DrawSilhouettesEntitiesParams a)
		{
			Entity tmpEnt;
			GfxAttributes tmpAtr=(GfxAttributes)a.GfxParams.Attributes.Clone();
			int drawEntCount=a.entList.Count;
			Stack<BlockReference> parentList=GetFullParents(a.GfxParams);
			for(int i=0;i<drawEntCount;i++)
			{
				tmpEnt=a.entList[i];
				if(IsEntityVisible(a.simplify,tmpEnt,parentList,a.smallParams)==false)	continue;

				// Restoring the snapshot first keeps the previous entity's attributes from
				// carrying over.
				a.GfxParams.Attributes.Assign(tmpAtr);
				a.GfxParams.Attributes.ApplyEntityAttributes(tmpEnt,LayerTable[tmpEnt.LayerName],Materials);

				if(tmpEnt is BlockReference)
				{
					((BlockReference)tmpEnt).Draw<DrawSilhouettesEntitiesParams>(a,new drawCallback<DrawSilhouettesEntitiesParams>(DrawSilhouettesEntities));
				}
				else
				{
					bool selected=IsEntitySelected(a.GfxParams.ParentSelected,a.GfxParams,tmpEnt);
					a.GfxParams.Selected=selected;

					tmpEnt.SetLineWeightForSilhouettes((DrawSilhouettesParams)a.GfxParams);

					SetWireSelectionColors(a.GfxParams,a.GfxParams.Attributes.GetColor(a.GfxParams.ForceGray,this,tmpEnt,true),a.GfxParams.WireSelectionColor,selected);
					tmpEnt.DrawSilhouettes((DrawSilhouettesParams)a.GfxParams);
				}
			}
		}
		/// <summary>
		/// The front setter is the render context's ambient-and-diffuse setter under Direct3D or
		/// without shaders, and Callbacks.SetFrontMaterial otherwise. The back setter is always the
		/// context's ambient-and-diffuse one. Shader multicolor mode is then disabled outside
		/// Direct3D.
		/// </summary>
		private void BeginMulticolorDraw(DrawSceneParams a)
		{
			renderContext.BeginDrawMulticolorWithAmbientAndDiffuse(a.ShaderParams);
			if(renderContext.IsDirect3D || !renderContext.ShadersSupported)
				Callbacks.frontColorSetter=renderContext.SetMaterialFrontAmbientAndDiffuse;
			else Callbacks.frontColorSetter=Callbacks.SetFrontMaterial;
			Callbacks.backColorSetter=renderContext.SetMaterialBackAmbientAndDiffuse;

			if(a.ShaderParams!=null && !renderContext.IsDirect3D) 
				a.ShaderParams.MulticolorMode=b.multiColorType.Disabled;
		}
		
		/// <summary>
		/// Same flow as the silhouette walker, but it colors selected entities with SelectionColor
		/// and ends the wireframe buffer after the loop.
		/// </summary>
		private void DrawEdgesEntities(DrawEdgesEntitiesParams a)
		{
			Entity tmpEnt;
			GfxAttributes tmpAtr=(GfxAttributes)a.GfxParams.Attributes.Clone();
			int drawEntCount=a.entList.Count;
			Stack<BlockReference> parentList=GetFullParents(a.GfxParams);
			for(int i=0;i<drawEntCount;i++)
			{
				tmpEnt=a.entList[i];
				if(IsEntityVisible(a.simplify,tmpEnt,parentList,a.smallParams)==false)	continue;

				if(ApplyAttributesAndDrawBlock(a,tmpEnt,tmpAtr,new drawCallback<DrawEdgesEntitiesParams>(DrawEdgesEntities)))
				{
					bool selected=IsEntitySelected(a.GfxParams.ParentSelected,a.GfxParams,tmpEnt);
					a.GfxParams.Selected=selected;

					tmpEnt.SetLineWeightForEdges((DrawEdgesParams)a.GfxParams);

					SetWireSelectionColors(a.GfxParams,a.GfxParams.Attributes.GetColor(a.GfxParams.ForceGray,this,tmpEnt,true),a.GfxParams.SelectionColor,selected);
					tmpEnt.DrawEdges(a.GfxParams);
				}
				
			} //foreach entity
			EndWireframeBuffer();
		}

		/// <summary>
		/// Draws edges of polygon-nature entities only, starting past the leading entries of an
		/// enclosing VectorView.
		/// </summary>
		private void DrawEdgesDrawings(DrawEdgesEntitiesParams a)
		{
			Entity tmpEnt;
			GfxAttributes tmpAtr=(GfxAttributes)a.GfxParams.Attributes.Clone();
			int drawEntCount=a.entList.Count;
			Stack<BlockReference> parentList=GetFullParents(a.GfxParams);
			for(int i=GetVectorViewStartIndex(a);i<drawEntCount;i++)
            {
                tmpEnt=a.entList[i];
				if(IsEntityVisible(a.simplify,tmpEnt,parentList,a.smallParams)==false) continue;
				if(IsPolygonNature(tmpEnt)==false) continue;

				if(ApplyAttributesAndDrawBlock(a,tmpEnt,tmpAtr,new drawCallback<DrawEdgesEntitiesParams>(DrawEdgesDrawings)))
				{
					// Inside a VectorView of a Drawings environment nothing shows as selected.
					// SetWireframeSelection then colors selected entities with WireSelectionColor.
					bool selected=!(a.Environment is Drawings && a.GfxParams.Parents.Count>0 && a.GfxParams.Parents.Peek() is VectorView) && IsEntitySelected(a.GfxParams.ParentSelected,a.GfxParams,tmpEnt);
					a.GfxParams.Selected=selected;

					tmpEnt.SetLineWeightForEdges((DrawEdgesParams)a.GfxParams);

					SetWireframeSelection(a.GfxParams,a.GfxParams.Attributes.GetColor(a.GfxParams.ForceGray,this,tmpEnt,true),selected);
					tmpEnt.DrawEdges(a.GfxParams);
				}
			} //foreach entity
			EndWireframeBuffer();
		}

		/// <summary>
		/// Handles polygon-nature entities only. Surfaces and text use the flat shader with
		/// polyline fill; other entities use thick lines in polygon line mode. The selection result
		/// is stored through SetWireSelectionColors.
		/// </summary>
		private void DrawIsocurvesEntities<T>(GenericDrawEntitiesParams<T> a) where T : GfxAttributes
		{
			int i;
			Entity tmpEnt;
			GfxAttributes tmpAtr=(GfxAttributes)a.GfxParams.Attributes.Clone();
			int drawEntCount=a.entList.Count;
			Stack<BlockReference> parentList=GetFullParents(a.GfxParams);
			for(i=0;i<drawEntCount;i++)
			{
				tmpEnt=a.entList[i];
				if(IsEntityVisible(a.simplify,tmpEnt,parentList,a.smallParams)==false)	continue;
				if(IsPolygonNature(tmpEnt)==false) continue;

				if(ApplyAttributesAndDrawBlock(a,tmpEnt,tmpAtr,new drawCallback<GenericDrawEntitiesParams<T>>(DrawIsocurvesEntities<T>)))
				{
					SetWireSelectionColors(a.GfxParams,a.GfxParams.Attributes.GetColor(a.GfxParams.ForceGray,this,tmpEnt,true),a.GfxParams.WireSelectionColor,IsEntitySelected(a.GfxParams.ParentSelected,a.GfxParams,tmpEnt));

					if(tmpEnt.IsSurface() || tmpEnt is Text)
					{
						renderContext.SetShader(b::shaderType.Flat,null,false);
						renderContext.SetState(b::rasterizerStateType.PolylineFill);
					}
					else
					{
						renderContext.EnableThickLinesInPolygonLineMode();
					}
					tmpEnt.DrawIsocurves(a.GfxParams);
				}
				
			} //foreach tmpEnt
		}


		/// <summary>
		/// Same flow as DrawIsocurvesEntities, but it starts at the VectorView start index and
		/// draws through DrawIsocurvesForFlat.
		/// </summary>
		private void DrawFlatIsocurvesEntities(DrawEntitiesWithAttributes a)
		{
			int i;
			Entity tmpEnt;
			GfxAttributes tmpAtr=(GfxAttributes)a.GfxParams.Attributes.Clone();
			int drawEntCount=a.entList.Count;
			Stack<BlockReference> parentList=GetFullParents(a.GfxParams);
			for(i=GetVectorViewStartIndex(a);i<drawEntCount;i++)
			{
				tmpEnt=a.entList[i];
				if(IsEntityVisible(a.simplify,tmpEnt,parentList,a.smallParams)==false)	continue;
				if(IsPolygonNature(tmpEnt)==false) continue;

				if(ApplyAttributesAndDrawBlock(a,tmpEnt,tmpAtr,new drawCallback<DrawEntitiesWithAttributes>(DrawFlatIsocurvesEntities)))
				{
					SetWireSelectionColors(a.GfxParams,a.GfxParams.Attributes.GetColor(a.GfxParams.ForceGray,this,tmpEnt,true),a.GfxParams.WireSelectionColor,IsEntitySelected(a.GfxParams.ParentSelected,a.GfxParams,tmpEnt));

					if(tmpEnt.IsSurface() || tmpEnt is Text)
					{
						renderContext.SetShader(b::shaderType.Flat,null,false);
						renderContext.SetState(b::rasterizerStateType.PolylineFill);
					}
					else
					{
						renderContext.EnableThickLinesInPolygonLineMode();
					}
					tmpEnt.DrawIsocurvesForFlat(a.GfxParams);
				}
				
			} //foreach tmpEnt
		}

		/// <summary>
		/// Returns the top parent's hdlCount when the environment is Drawings and the top of the
		/// parent stack is a VectorView, else 0. Example: hdlCount 4 makes the walkers start at
		/// entry 4, leaving entries 0 to 3 undrawn in that pass.
		/// </summary>
		private static int GetVectorViewStartIndex<T>(DrawBaseParams<T> a) where T : Entity
		{
			if(a.Environment is Drawings && a.GfxParams.Parents.Count>0)
			{
				VectorView vec=a.GfxParams.Parents.Peek() as VectorView;
				if(vec!=null) return vec.hdlCount;
			}
			return 0;
		}

		/// <summary>
		/// Copies the attributes form the entity to the gfxAttributes and then either draws the block or entity depending on its type.
		/// </summary>
		private bool ApplyAttributesAndDrawBlock<T>(T a,Entity b,GfxAttributes c,drawCallback<T> d) where T : DrawEntitiesParams
		{
			// Assign runs first, so the entity's values are layered on the caller's snapshot
			// rather than on what the previous entity left.
			a.GfxParams.Attributes.Assign(c);
			a.GfxParams.Attributes.ApplyEntityAttributes(b,LayerTable[b.LayerName],Materials);

			// A block reference is drawn here through the callback, and false tells the caller not
			// to draw it again.
			if(b is BlockReference)
			{
				((BlockReference)b).Draw<T>(a,d);
				return false;
			}
			return true;
		}

		/// <summary>
		/// A null or empty name yields null without indexing the collection.
		/// </summary>
		internal static LinePattern FindLineType(LineTypeKeyedCollection a,string b)
		{
			return string.IsNullOrEmpty(b) ? null : a[b];
		}

		/// <summary>
		/// Copies the attributes form the entity to the gfxAttributes and then either draws the block or entity depending on its type.
		/// </summary>
		private bool ApplyAttributesAndDrawBlockCopy<T>(T a,Entity b,GfxAttributes c,drawCallback<T> d) where T : DrawEntitiesParams
		{
			a.GfxParams.Attributes.Assign(c);
			a.GfxParams.Attributes.ApplyEntityAttributes(b,LayerTable[b.LayerName],Materials);
			if(b is BlockReference)
			{
				((BlockReference)b).Draw<T>(a,d);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Copies the attributes form the entity to the gfxAttributes and then either draws the block or entity depending on its type.
		/// </summary>
		private bool ApplyWireAttributesAndDraw<T>(T a,Entity b,GfxAttributesWire c,drawCallback<T> d) where T : DrawEntitiesParams
		{
			a.GfxParams.Attributes.Assign(c);
			a.GfxParams.Attributes.ApplyEntityAttributes(b,LayerTable[b.LayerName],Materials);
			if(b is BlockReference)
			{
				// Normal normalization is on only around the recursive block draw, so the caller's
				// own entities draw with it off.
				renderContext.NormalizeNormals(true);
				((BlockReference)b).Draw<T>(a,d);
				renderContext.NormalizeNormals(false);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Every selection helper below starts here: selected entities set the camera to Invert
		/// mode, others to No mode.
		/// </summary>
		private void SetCameraSelection(Camera a,bool b)
		{
			a.SetMode(b ? Camera.CameraMode.Invert : Camera.CameraMode.No);
		}

		/// <summary>
		/// Sets the front ambient material to c when selected, else to b. When selected it also
		/// records both colors as inside colors with the matching mode.
		/// </summary>
		private void SetFaceSelectionColors(DrawParams a,s::Color b,s::Color c,bool d)
		{
			SetCameraSelection(a.Viewport.Camera,d);
			a.RenderContext.SetMaterialFrontAmbient(d ? c : b,false);
			if(d)
			{
				a.InsideColor=b;
				a.InsideSelectionColor=c;
				a.ColorMode=colorType.ColorWireFrameSelected_ColorFrontMaterialAmbientNotSelected;
			}
		}

		private void SetShadedSelectionColors(DrawParams a,s::Color b,s::Color c,bool d)
		{
			SetCameraSelection(a.Viewport.Camera,d);
			// The selection color keeps the entity's alpha. Example: entity (128, 200, 0, 0) with
			// a yellow selection gives (128, 255, 255, 0), so transparency survives selection.
			s::Color col=d ? s::Color.FromArgb(b.A,c) : b;
			a.RenderContext.SetMaterialFrontAmbientAndDiffuse(col,false);
			if(d)
			{
				a.InsideSelectionColor=col;
				a.InsideColor=b;
				a.ColorMode=colorType.ColorWireFrameSelected_ColorFrontMaterialAmbientDiffuse_ColorBackMaterialDiffuseNotSelected;
			}
		}

		private void SetWireSelectionColors(DrawParams a,s::Color b,s::Color c,bool d)
		{
			SetCameraSelection(a.Viewport.Camera,d);
			a.RenderContext.SetColorWireframe(d ? c : b,false);
			a.Selected=d;
			if(d)
			{
				a.InsideColor=b;
				a.InsideSelectionColor=c;
				a.ColorMode=colorType.Wireframe;
			}
		}

		/// <summary>
		/// Like SetWireSelectionColors, but the selection color keeps b's alpha and a.Selected is
		/// left unchanged.
		/// </summary>
		private void SetWireSelectionAlpha(DrawParams a,s::Color b,s::Color c,bool d)
		{
			SetCameraSelection(a.Viewport.Camera,d);
			s::Color col=d ? s::Color.FromArgb(b.A,c) : b;
			a.RenderContext.SetColorWireframe(col,false);
			if(d)
			{
				a.InsideColor=b;
				a.InsideSelectionColor=col;
				a.ColorMode=colorType.Wireframe;
			}
		}

		/// <summary>
		/// Lights the entity with g when selected, else with d. Inside colors are recorded only
		/// when f and h are both true.
		/// </summary>
		private void SetShadedColor(
			b::ShaderParameters a,
			DrawParams b,
			entityNatureType c,
			s::Color d,
			b::Material e,
			bool f,
			s::Color g,
			bool h)
		{
			SetCameraSelection(b.Viewport.Camera,f);
			SetEntityLighting(renderContext,c,f ? g : d,f,Backface);
			if(f && h)
			{
				b.InsideSelectionColor=s::Color.FromArgb(d.A,g);
				b.InsideColor=d;
				b.ColorMode=colorType.Shaded;
			}
		}

		/// <summary>
		/// Like SetShadedColor, but inside colors are recorded whenever d is true.
		/// </summary>
		private void SetShadedSelectionInside(DrawParams a,entityNatureType b,s::Color c,bool d,s::Color e)
		{
			SetCameraSelection(a.Viewport.Camera,d);
			s::Color tmp=d ? s::Color.FromArgb(c.A,e) : c;
			if(d)
			{
				a.InsideSelectionColor=tmp;
				a.InsideColor=c;
				a.ColorMode=colorType.Shaded;
			}
			SetEntityLighting(renderContext,b,tmp,d,Backface);
		}

		/// <summary>
		/// Turns lighting on for Polygon and RichPolygon entities and sets a material only when e
		/// is non-null. A selected entity gets SelectionMaterial, with its diffuse temporarily set
		/// to g's RGB and e's alpha and then restored. An unselected textured material switches to
		/// the MaterialFrontAmbient shader first.
		/// </summary>
		private void SetRenderedMaterial(
			b::ShaderParameters a,
			DrawParams b,
			entityNatureType c,
			s::Color d,
			b::Material e,
			bool f,
			s::Color g,
			bool h)
		{
			SetCameraSelection(b.Viewport.Camera,f);

			if(c==entityNatureType.Polygon || c==entityNatureType.RichPolygon)
			{
				renderContext.SetLighting(true);
				if(e!=null)
				{
					if(f)
					{
						s::Color tmp=b.SelectionMaterial.Diffuse;
						b.SelectionMaterial.Diffuse=s::Color.FromArgb(e.Diffuse.A,g);
						SetMaterialForContext(renderContext,b.SelectionMaterial,f,b);
						b.SelectionMaterial.Diffuse=tmp;

						if(h)
						{
							b.InsideSelectionMaterial=b.SelectionMaterial;
							b.InsideMaterial=e;
							b.ColorMode=colorType.Rendered;
						}
					}
					else //set material to render
					{
						if(e.TextureImage!=null) renderContext.SetShader(b::shaderType.MaterialFrontAmbient,a,false);
						SetMaterialForContext(renderContext,e,f,b);
					}
				}
			}
		}

		/// <summary>
		/// When selected, SelectionMaterial takes the hqrData material's alpha while it is applied.
		/// The clone kept as inside selection material retains that alpha after the diffuse is
		/// restored. Unselected entities get the hqrData material directly.
		/// </summary>
		private void SetRenderedMaterialForRender(RenderParams a,entityNatureType b,s::Color c,bool d,bool e)
		{
			SetCameraSelection(a.Viewport.Camera,d);
			if(d)
			{
					s::Color tmp=a.SelectionMaterial.Diffuse;
					a.SelectionMaterial.Diffuse=s::Color.FromArgb(a.hqrData.Material.Diffuse.A,a.SelectionMaterial.Diffuse);
					ApplyPolygonMaterial(a.RenderContext,b,a.SelectionMaterial,d,a);
					if(e)
					{
					a.InsideSelectionMaterial=(b::Material)a.SelectionMaterial.Clone();
						a.InsideMaterial=a.hqrData.Material;
						a.ColorMode=colorType.Rendered;
					}
					a.SelectionMaterial.Diffuse=tmp;
			}
			else ApplyPolygonMaterial(a.RenderContext,b,a.hqrData.Material,d,a);
		}

		/// <summary>
		/// Leaves SelectionMaterial's alpha untouched, and records inside materials whenever e is
		/// true, selected or not.
		/// </summary>
		private void SetRenderedMaterialForTransparency(RenderParams a,entityNatureType b,s::Color c,bool d,bool e)
		{
			SetCameraSelection(a.Viewport.Camera,d);
			b::Material tmp=d ? a.SelectionMaterial : a.hqrData.Material;
			if(e)
			{
				a.InsideSelectionMaterial=tmp;
				a.InsideMaterial=a.hqrData.Material;
				a.ColorMode=colorType.Rendered;
			}
			ApplyPolygonMaterial(a.RenderContext,b,tmp,d,a);
		}

		/// <summary>
		/// Like SetWireSelectionColors, with the selection color always taken from
		/// a.WireSelectionColor.
		/// </summary>
		private void SetWireframeSelection(DrawParams a,s::Color b,bool c)
		{
			SetCameraSelection(a.Viewport.Camera,c);
			renderContext.SetColorWireframe(c ? a.WireSelectionColor : b,false);
			a.Selected=c;
			if(c)
			{
				a.InsideSelectionColor=a.WireSelectionColor;
				a.InsideColor=b;
				a.ColorMode=colorType.Wireframe;
			}
		}

		/// <summary>
		/// e must be non-null, since its diffuse is read on every call. An unselected textured
		/// material gets the material shader, or its alpha-map variant, and its texture bound. The
		/// wire color is the diffuse, or the selection RGB with the diffuse alpha when selected.
		/// </summary>
		private void SetTexturedWireframe(
			b::ShaderParameters a,
			DrawParams b,
			entityNatureType c,
			s::Color d,
			b::Material e,
			bool f,
			s::Color g,
			bool h)
		{
			SetCameraSelection(b.Viewport.Camera,f);

			if(!f && e.TextureImage!=null)
			{
				renderContext.SetShader(e.AlphaMapImage!=null ? b::shaderType.AlphaMapMaterial : b::shaderType.Material,a,false);
				e.SetTexture(renderContext);
			}

			s::Color tmp=f ? s::Color.FromArgb(e.Diffuse.A,g) : e.Diffuse;
			if(f && h)
			{
				b.InsideColor=e.Diffuse;
				b.InsideSelectionColor=tmp;
				b.ColorMode=colorType.Wireframe;
			}
			b.RenderContext.SetColorWireframe(tmp,false);
		}

		/// <summary>
		/// Same texture setup with the front-ambient shader variants, and e must again be non-null.
		/// Selected entities get a wire color; unselected ones get a front ambient material of the
		/// diffuse.
		/// </summary>
		private void SetTexturedShaded(
			b::ShaderParameters a,
			DrawParams b,
			entityNatureType c,
			s::Color d,
			b::Material e,
			bool f,
			s::Color g,
			bool h)
		{
			SetCameraSelection(b.Viewport.Camera,f);

			if(!f && e.TextureImage!=null)
			{
				renderContext.SetShader(
					e.AlphaMapImage!=null ? b::shaderType.AlphaMapMaterialFrontAmbient : b::shaderType.MaterialFrontAmbient,a,false);
				e.SetTexture(renderContext);
			}

			if(f)
			{
				s::Color tmp=e.Diffuse;
				s::Color col=s::Color.FromArgb(tmp.A,g);
				if(h)
				{
					b.InsideColor=e.Diffuse;
					b.InsideSelectionColor=col;
					b.ColorMode=colorType.ColorWireFrameSelected_ColorFrontMaterialAmbientNotSelected;
				}
				b.RenderContext.SetColorWireframe(col,false);
			}
			else b.RenderContext.SetMaterialFrontAmbient(e.Diffuse,false);
		}

		/// <summary>
		/// A selected entity gets a wire color of g's RGB with d's alpha. An unselected one has
		/// both the front ambient-and-diffuse and back diffuse materials set to d.
		/// </summary>
		private void SetMulticolorShaded(
			b::ShaderParameters a,
			DrawParams b,
			entityNatureType c,
			s::Color d,
			b::Material e,
			bool f,
			s::Color g,
			bool h)
		{
			SetCameraSelection(b.Viewport.Camera,f);
			s::Color tmp=f ? s::Color.FromArgb(d.A,g) : d;
			if(f)
			{
				renderContext.SetColorWireframe(tmp,false);
				if(h)
				{
					b.InsideColor=d;
					b.InsideSelectionColor=tmp;
					b.ColorMode=colorType.ColorWireFrameSelected_ColorFrontMaterialAmbientDiffuse_ColorBackMaterialDiffuseNotSelected;
				}
			}
			else
			{
				renderContext.SetMaterialFrontAmbientAndDiffuse(tmp,false);
				renderContext.SetMaterialBackDiffuse(tmp,false);
			}
		}

		#endregion
	}
}
