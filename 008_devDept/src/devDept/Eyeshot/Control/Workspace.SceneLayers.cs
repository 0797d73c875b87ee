using devDept.Eyeshot.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Serialization;
using devDept.Graphics;
using System.Security.Permissions;
#if (NET40 || NET45 || NET462 || NET471 || NET48)
#endif
using System.Windows.Controls;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Main visualization area to display the entities in the model.
	/// </summary>
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
		internal void ComputeEntityVisibility(ComputeEntitiesVisibilityParams myParams, FrustumParams frustumParams)
		{
			if (!UpdateFrustumCulling(myParams, frustumParams)) { return; }
			var count = myParams.entities.Count;
			if ( myParams.animating || frustumParams.Frustum == null)
			{
				for (var i = 0; i < count; i++)
				{
					var ent = myParams.entities[i];
					ent.visibleAndInFrustum = ent.IsVisible(new Stack<BlockReference>(), Layers, AttributeReferenceVisibilityMode);
				}
			}
			else
			{
				for (var i = 0; i < count; i++)
				{
					var ent = myParams.entities[i];
					ent.visibleAndInFrustum = ent.IsVisible(new Stack<BlockReference>(), Layers, AttributeReferenceVisibilityMode) && ent.IsInFrustum(frustumParams);
				}
			}
		}

		private bool UpdateFrustumCulling(ComputeEntitiesVisibilityParams myParams, FrustumParams frustumParams)
		{
			if (!myParams.animating)
			{
				if (frustumParams.Frustum == null) { return false; }

				{
					Point3D[] corners;
					if (boundingBox.OverrideSceneExtents) { corners = Utility.GetBoundingBoxCorners(boundingBox.Min, boundingBox.Max); }
					else { corners = Utility.GetBoundingBoxCorners(myParams.entityGlobalMin, myParams.entityGlobalMax); }

					for (int i = 0; i < 8; i++)
					{
						if (!Utility.IsInFrustum(frustumParams.Frustum, corners[i], 0)) { break; }
						if (i == 7) { frustumParams.Frustum = null; }
					}
				}
			}
			return true;
		}

		[DebuggerStepThrough]
		internal int IndexOfViewport(Viewport viewport)
		{
			for (var i = 0; i < Viewports.Count; i++)
			{
				if (ReferenceEquals(Viewports[i], viewport))
				{
					return i;
				}
			}
			return -1;
		}

		private bool ShouldDrawVertexLayer(DrawSceneParams myParams)
		{
			if ((GetSelectionFilter() & selectionFilterType.Vertex) != 0)
				if (this.IsSelectionMode() || IsLocked() && IsSelectionMode(actionMode))
				{
					return !myParams.ZBufferOnly;
				}

			return false;
		}

		internal virtual void DrawSceneLayers(DrawSceneParams myParams)
		{
			var viewport = (Viewport)myParams.Viewport;
			var doVertices = viewport.ShowVertices;
			var simplify = myParams.Simplify;

			renderContext.SetLighting(false);
			renderContext.SetShader(shaderType.Basic, null, false);
			renderContext.SetState(depthStencilStateType.DepthTestLess);
			renderContext.SetColorWireframe(Color.Black, false);
#pragma warning disable CS0618 // Type or member is obsolete
			var skMode = ShouldDrawVertexLayer(myParams);

			if (doVertices | skMode)
			{
				DrawSelectionVertices(myParams, skMode, Eyeshot.selectionStatusType.Static);
			}
			if (showNormals)
			{
				var bgColor = GetActiveViewport().Background.GetContrastColor();
				renderContext.SetLineSize(1.0f, false, false);
				renderContext.SetColorWireframe(bgColor, false);
				var param = new DrawParams(viewport, myParams.Blocks, null)
				{
					LineWeightFactor = 1,
					SelectionLineWeightScaleFactor = 1.0f,
					Attributes = new GfxAttributes(bgColor),
					ParentSelected = false,
					SelectionStatus = myParams.SelectionStatus,
					PlanarReflections = false
				};
				var p = new DrawEntitiesParams(this, myParams.Entities, param, CanUseSmallSizeStill(false) ? new IsSmallParams(viewport) : null);
#pragma warning restore CS0618 // Type or member is obsolete
				if (ShouldDrawSeparately(myParams) && !myParams.isLastBatch && myParams.isProgressiveDrawing)
				{
					myParams.RenderContext.ProgDrawCompositingBase.BindTarget(ProgDrawCompositingBase.progDrawFrameBuffer.progMouseEventBuffer);
					DrawEntityNormals(p);
					myParams.RenderContext.ProgDrawCompositingBase.RestoreBuffers();
				}
				else
				{
					DrawEntityNormals(p);
				}
			}

			//draw the curve directions
			if (showCurveDirection)
			{
				GfxAttributes globalAttributes;
				if (viewport.displayMode == displayType.HiddenLines && HiddenLines.ColorMethod == hiddenLinesColorMethodType.SingleColor)
				{
					globalAttributes = new GfxAttributes(HiddenLines.WireColor);
				}
				else
				{
					globalAttributes = new GfxAttributesColor(Document.DefaultColor, Layers);
				}

#pragma warning disable CS0618 // Type or member is obsolete
				var param = new DrawParams(viewport, myParams.Blocks, myParams.ShaderParams)
				{
					LineWeightFactor = 1,
					Attributes = globalAttributes,
					ParentSelected = false,
					SelectionStatus = myParams.SelectionStatus,
					PlanarReflections = false
				};
				var p = new DrawEntitiesParams(this, myParams.Entities, param, CanUseSmallSizeStill(false) ? new IsSmallParams(viewport) : null, simplify);
#pragma warning restore CS0618 // Type or member is obsolete
				renderContext.SetShader(shaderType.Basic, null, false);
				IsSelectionChanged = true;
				if (ShouldDrawSeparately(myParams) && !myParams.isLastBatch && myParams.isProgressiveDrawing)
				{
					myParams.RenderContext.ProgDrawCompositingBase.BindTarget(ProgDrawCompositingBase.progDrawFrameBuffer.progMouseEventBuffer);
					DrawEntityList(p);
					myParams.RenderContext.ProgDrawCompositingBase.RestoreBuffers();
				}
				else
				{
					DrawEntityList(p);
				}

				if (((myParams.SelectionStatus == selectionStatusType.Static) && UseStaticSelectionCompositing(viewport)) || ((myParams.SelectionStatus == selectionStatusType.Dynamic) && UseDynamicSelectionCompositing(viewport)) )
				{
					p.DrawParams.WireSelectionColor = RenderContextBase.selectionWithoutHaloColor;
					bool s;
					p.DrawParams.IsDrawingForHaloStatic = s = myParams.SelectionStatus == selectionStatusType.Static;
					p.isDrawingStaticWithHalo = s;
					p.DrawParams.IsDrawingForHaloDynamic = s = myParams.SelectionStatus == selectionStatusType.Dynamic;
					p.isDrawingDynamicWithHalo = s;

					var sc = p.isDrawingDynamicWithHalo ? renderContext.dynamicSelectionCompositing : renderContext.staticSelectionCompositing;

					sc.SetTarget();
					DrawEntityList(p);
					sc.ResetTarget();
				}

				IsSelectionChanged = false;
			}
		}


		/// <summary>
		/// Draws the entity vertices
		/// </summary>
		private void DrawSelectionVertices(DrawSceneParams myParams, bool allVisible, selectionStatusType selectionStatus)
		{
			SetVertexSelectionState((Viewport)myParams.Viewport);

			var backColor = GetActiveViewport().Background;
			var globalAttributes = new GfxAttributes(backColor.GetContrastColor());
			var drawParams = new DrawParams(myParams.Viewport, myParams.Blocks, null)
			{
				LineWeightFactor = 1,
				SelectionLineWeightScaleFactor = 1,
				Attributes = globalAttributes,
				ParentSelected = false,
				SelectionStatus = allVisible ? selectionStatus : selectionStatusType.NotSelected,
				PlanarReflections = false
			};
			var myParams2 = new DrawEntitiesParams(this, myParams.Entities, drawParams, CanUseSmallSizeStill(false) ? new IsSmallParams(myParams.Viewport) : null);
			myParams2.DrawParams.ColorMode = colorType.FlatColor;

			myParams2.DrawParams.InsideSelectionColor = myParams2.DrawParams.SelectionColor = selectionStatus == selectionStatusType.Dynamic ? Selection.ColorDynamic : Selection.Color;
			if (ShouldDrawSeparately(myParams) && !myParams.isLastBatch && myParams.isProgressiveDrawing)
			{
				myParams.RenderContext.ProgDrawCompositingBase.BindTarget(ProgDrawCompositingBase.progDrawFrameBuffer.progMouseEventBuffer);
				DrawVertices(myParams2);
				myParams.RenderContext.ProgDrawCompositingBase.RestoreBuffers();
			}
			else
			{
				DrawVertices(myParams2);
			}

			var viewport = myParams.viewportInternal;
			if (((selectionStatus == selectionStatusType.Static) && UseStaticSelectionCompositing(viewport)) || ((selectionStatus == selectionStatusType.Dynamic) && UseDynamicSelectionCompositing(viewport)))
			{
				bool s;
				myParams2.DrawParams.IsDrawingForHaloStatic = s = selectionStatus == selectionStatusType.Static;
				myParams2.isDrawingStaticWithHalo = s;
				myParams2.DrawParams.IsDrawingForHaloDynamic = s = selectionStatus == selectionStatusType.Dynamic;
				myParams2.isDrawingDynamicWithHalo = s;

				var selCompositing = myParams2.isDrawingDynamicWithHalo ? renderContext.dynamicSelectionCompositing : renderContext.staticSelectionCompositing;
				selCompositing.SetTarget();
				SaveAndClearSelectionColors(out var outer, out var halo);
				myParams2.DrawParams.SelectionColor = selectionStatus == selectionStatusType.Dynamic ? Selection.ColorDynamic : Selection.Color;
				DrawVertices(myParams2);
				SetSelectionColors(outer, halo);
				selCompositing.ResetTarget();
			}

			renderContext.SetShader(shaderType.Basic, null, false);
		}

		private void SetVertexSelectionState(Viewport viewport)
		{
			renderContext.SetShader(shaderType.PointSelection, null, false);
			renderContext.SetPointSize(viewport.vertexSize * GetScalingLevel().Height, false);
			renderContext.SetState(rasterizerStateType.CCW_PolygonPoint_NoCullFace_NoPolygonOffset, false);
		}

		private void SetPointPreviewState(Viewport viewport)
		{
			renderContext.SetShader(shaderType.PointPreview, null, false);
			renderContext.SetPointSize(viewport.vertexSize * GetScalingLevel().Height, false);
			renderContext.SetState(rasterizerStateType.CCW_PolygonPoint_NoCullFace_NoPolygonOffset, false);
		}

		private void DrawEntityList(DrawEntitiesParams p)
		{
			var myParams = p.DrawParams;
			var attributes = (GfxAttributes)myParams.Attributes.Clone();
			renderContext.SetLighting(false);

			var blockRefStack = GetFullParentStack(myParams);

			for (var i = 0; i < p.entList.Count; i++)
			{
				var ent = p.entList[i];

				if (!IsEntityDrawable(p.simplify, ent, blockRefStack, p.smallParams)) { continue; }
				if (!ApplyEntityAttributes(p, ent, attributes, DrawEntityList)) { continue; }

				var selected = IsEntitySelected(myParams.ParentSelected, myParams, ent);
				var draw = ShouldDrawHighlight(selected, myParams);

				if (ShouldSkipEntity(draw, p)) { continue; }

				SetCameraProjection(myParams.Viewport.Camera, draw);
				ApplyWireframeSelectionColor(myParams, myParams.Attributes.GetColor(), draw);
				renderContext.SetLineSize(GetEntityLineWeight(ent, null, Layers), true);
				myParams.RenderContext = renderContext;
				ent.DrawDirection(myParams);
			}
		}

		private bool IsEntityDrawable(bool simplify, Entity ent,
			Stack<BlockReference> blockRefStack,
			IsSmallParams myParams)
		{
			if (!simplify && (myParams != null) && ent.IsSmall(myParams))
			{
				return false;
			}

			if (!simplify || HiddenEntities == null || ent is AttributeReferenceData || CurrentBlockReference != null)
			{
				return ent.IsVisibleAndInFrustum(blockRefStack, Layers, AttributeReferenceVisibilityMode);
			}

			return ent.visibleAndInFrustum;
		}

		internal bool IsEntitySelected<T>(bool selectionStatus, T myParams, Entity ent) where T : DrawParams
		{
			return selectionStatus || ent.IsSelected(myParams.Parents, myParams.SelectionStatus);
		}

		internal bool ShouldDrawHighlight<T>(bool selected, T myParams) where T : DrawParams
		{
			return selected && !myParams.ForceGray && !IsHaloSelectionPending(myParams);
		}

		private bool IsHaloSelectionPending<T>(T myParams) where T : DrawParams
		{
			var viewportInternal = myParams.viewportInternal;
			return !myParams.IsDrawingForHaloStatic && UseStaticSelectionCompositing(viewportInternal) && myParams.SelectionStatus == selectionStatusType.Static ||
				   !myParams.IsDrawingForHaloDynamic && UseDynamicSelectionCompositing(viewportInternal) && myParams.SelectionStatus == selectionStatusType.Dynamic;
		}

		private void PrepareShaderState(DrawSceneParams myParams, DisplayModeSettings displayMode, bool singleOp)
		{
			renderContext.InitializePreviousColors();

			SetRasterizerStateForDisplay(displayMode, singleOp);

			if (!renderContext.ShadersSupported) renderContext.ResetTextureEnvMode();
			else
			{
				renderContext.GetShaderAndEnable(myParams.ShaderParams);
				renderContext.UpdateConstantBufferPerFrame(myParams.ShaderParams);
			}
		}

		private void SetRasterizerStateForDisplay(DisplayModeSettings displayMode, bool hasTrianglesNormals)
		{
			var inverted = BackfaceOptions.ColorMethod == backfaceColorMethodType.EntityColor;
			var showInternalWires = displayMode.ShowEdges || (displayMode != null && displayMode.ShowInternalWires) | hasTrianglesNormals;
			showInternalWires &= !(displayMode.SilhouettesDrawingMode == silhouettesDrawingType.OnlySilhouettes);

			if (inverted)
			{
				if (showInternalWires)
				{
					RasterizerState = rasterizerStateType.CCW_PolygonFill_CullFaceBack_PolygonOffset_InvertTriangles;
				}
				else
				{
					RasterizerState = rasterizerStateType.CCW_PolygonFill_CullFaceBack_NoPolygonOffset_InvertTriangles;
				}
			}
			else
			{
				if (showInternalWires)
				{
					RasterizerState = rasterizerStateType.CCW_PolygonFill_CullFaceBack_PolygonOffset;
				}
				else
				{
					RasterizerState = rasterizerStateType.CCW_PolygonFill_CullFaceBack_NoPolygonOffset;
				}
			}
			renderContext.SetState(RasterizerState, false);
		}

		protected void PostRemoveJitteringForFastZPR(RenderContextBase renderContext)
		{
			renderContext.PopModelView();
		}

		protected void PreRemoveJitteringForFastZPR(DrawSceneParams myParams, bool removeSceneTransformation = false)
		{
			myParams.RenderContext.PushModelView();
			if (removeSceneTransformation) { myParams.Viewport.Camera.RemoveSceneTransformation(); }
			var smv = jitteringOffset;
			if (smv != null)
			{
				myParams.RenderContext.MultMatrixModelView(new Translation(smv.X, smv.Y, smv.Z));
			}
		}
		internal DisplayModeSettings GetDisplayModeSettings(displayType displayMode)
		{
			switch (displayMode)
			{
				case displayType.Wireframe: return WireframeDisplayConfig;
				case displayType.Flat: return FlatDisplayConfig;
				case displayType.Shaded: return ShadedDisplayConfig;
				case displayType.Rendered: return RenderedDisplayConfig;
				case displayType.HiddenLines: return HiddenLinesConfig;
				default: return ShadedDisplayConfig;
			}
		}

		protected virtual void DrawVertices(DrawEntitiesParams myParams)
		{
			if (myParams.DrawParams.SelectionStatus != selectionStatusType.NotSelected)
			{
				DrawSelectedVertexEntities(myParams);
				return;
			}

			var attributes = (GfxAttributes)myParams.DrawParams.Attributes.Clone();
			var blockRefStack = GetFullParentStack(myParams.DrawParams);

			for (var i = 0; i < myParams.entList.Count; i++)
			{
				var ent = myParams.entList[i];

				if (myParams.smallParams != null && ent.IsSmall(myParams.smallParams)) { continue; }
				if (!ent.IsVisibleAndInFrustum(blockRefStack, Layers, AttributeReferenceVisibilityMode)) { continue; }
				if (!ApplyEntityAttributes(myParams, ent, attributes, DrawVertices)) { continue; }

				var globalSelected = IsEntitySelected(myParams.DrawParams.ParentSelected, myParams.DrawParams, ent);
				var draw = ShouldDrawHighlight(globalSelected, myParams.DrawParams);

				myParams.selectionFound |= globalSelected;

				if (ShouldSkipEntity(draw, myParams)) { continue; }

				SetCameraProjection(myParams.DrawParams.Viewport.Camera, draw);

				var col = myParams.DrawParams.Attributes.GetColor(myParams.DrawParams.ForceGray, this,
					ent, false, myParams.shouldUseSeparateBuffers);
				SetWireframeColor(myParams.DrawParams, col, myParams.DrawParams.SelectionColor, draw);
				ent.DrawVertices(myParams.DrawParams);
			}
		}

		private void DrawSelectedVertexEntities(DrawEntitiesParams myParams)
		{
			var attributes = (GfxAttributes)myParams.DrawParams.Attributes.Clone();
			var blockRefStack = GetFullParentStack(myParams.DrawParams);

			for (var i = 0; i < myParams.entList.Count; i++)
			{
				var ent = myParams.entList[i];

				if (!ent.IsVisibleAndInFrustum(blockRefStack, Layers, AttributeReferenceVisibilityMode)) { continue; }
				if (!ApplyEntityAttributes(myParams, ent, attributes, DrawSelectedVertexEntities)) { continue; }

				var globalSelected = IsEntitySelected(myParams.DrawParams.ParentSelected, myParams.DrawParams, ent);
				var draw = ShouldDrawHighlight(globalSelected, myParams.DrawParams);

				myParams.selectionFound |= globalSelected;

				if (ShouldSkipEntity(draw, myParams)) { continue; }

				SetCameraProjection(myParams.DrawParams.Viewport.Camera, draw);

				var col = myParams.DrawParams.Attributes.GetColor(myParams.DrawParams.ForceGray, this,
					ent, false, myParams.shouldUseSeparateBuffers);
				SetWireframeColor(myParams.DrawParams, col, myParams.DrawParams.SelectionColor, draw);
				ent.DrawSelectedVertices(myParams.DrawParams);
			}
		}

		private void DrawEntityNormals(DrawEntitiesParams p)
		{
			var blockRefStack = GetFullParentStack(p.DrawParams);

			for (var i = 0; i < p.entList.Count; i++)
			{
				var ent = p.entList[i];

				if (p.smallParams != null && ent.IsSmall(p.smallParams)) { continue; }
				if (!ent.IsVisibleAndInFrustum(blockRefStack, Layers, AttributeReferenceVisibilityMode)) { continue; }

				if (ent is BlockReference)
				{
					((BlockReference)ent).Draw(p, DrawEntityNormals);
				}
				ent.DrawNormals(p.DrawParams);
			}
		}

		private bool HasLinearNature(Entity ent)
		{
			return ent.entityNature == entityNatureType.BrepNatureEntity ||
				ent.entityNature == entityNatureType.MeshNatureEntity ||
				ent.entityNature == entityNatureType.PolygonalMeshNatureEntity;
		}


		internal static void ApplyDrawForSelection(Entity that, DrawForSelectionParams myParams)
		{
			that.DrawForSelection(myParams);
		}
		internal static void ApplyDrawForSelectionFaces(Entity that, DrawForSelectionParams myParams)
		{
			that.DrawForSelectionFaces(myParams);
		}
		internal static void ApplyDrawForSelectionEdges(Entity that, DrawForSelectionParams myParams)
		{
			that.DrawForSelectionEdges(myParams);
		}
		internal static void ApplyDrawForSelectionVertices(Entity that, DrawForSelectionParams myParams)
		{
			that.DrawForSelectionVertices(myParams);
		}
		internal static void ApplyDrawForSelectionSubCurves(Entity that, DrawForSelectionParams myParams)
		{
			that.DrawForSelectionSubCurves(myParams);
		}
		internal static void ApplyDrawForSelectionSubContours(Entity that, DrawForSelectionParams myParams)
		{
			that.DrawForSelectionSubContours(myParams);
		}
		internal static void ApplyDrawForSelectionSketchPoints(Entity that, DrawForSelectionParams myParams)
		{
			that.DrawForSelectionSketchPoints(myParams);
		}
		internal static void ApplyDrawForSelectionSketchCurves(Entity that, DrawForSelectionParams myParams)
		{
			that.DrawForSelectionSketchCurves(myParams);
		}
		internal static void ApplyDrawForSelectionWireframe(Entity that, DrawForSelectionParams myParams)
		{
			that.DrawForSelectionWireframe(myParams);
		}

		/// <summary>
		/// Draws the Wireframe of the root objects
		/// </summary>
		private void DrawWireframeEntities(DrawEntitiesParams p)
		{
			var myParams = p.DrawParams;
			var globalAttributes = (GfxAttributesWire)myParams.Attributes.Clone();

			var numE = p.entList.Count;
			var curveInViewportUcsPlane = false;
			var blockRefStack = GetFullParentStack(p.DrawParams);

			for (var i = 0; i < numE; i++)
			{
				var ent = p.entList[i];

				if (!IsEntityDrawable(p.simplify, ent, blockRefStack, p.smallParams)) { continue; }
				if (!PrepareEntityAttributes(p, globalAttributes, ref ent, ref curveInViewportUcsPlane, DrawWireframeEntities)) { continue; }

				var col = myParams.Attributes.GetColor(myParams.ForceGray, this,
					ent, false, p.shouldUseSeparateBuffers);
				if (IsSkippedEntity(ent, p)) { continue; }
				if (IsHiddenByPass(ent, p)) { continue; }

				if ((col.A != 255) && !AccurateTransparency)
				{
					// draw gray wires only if not splitting transp parts
					if (!p.shouldUseSeparateBuffers || !NestedEntity.IsGrayMinFr(ent))
					{
						p.transparencyFound = true;
						continue;
					}
				}
				DrawWireframeEntity(p, curveInViewportUcsPlane, ent, col);
			}
			EndEntityDrawing();
		}

		private void DrawFlatEntities(DrawEntitiesParams p)
		{
			var myParams = p.DrawParams;
			var globalAttributes = (GfxAttributesWire)myParams.Attributes.Clone();

			var numE = p.entList.Count;
			var curveInViewportUcsPlane = false;
			var blockRefStack = GetFullParentStack(p.DrawParams);

			for (var i = GetVectorViewHdlCount(p); i < numE; i++)
			{
				var ent = p.entList[i];

				if (!IsEntityDrawable(p.simplify, ent, blockRefStack, p.smallParams)) { continue; }
				if (!PrepareEntityAttributes(p, globalAttributes, ref ent, ref curveInViewportUcsPlane, DrawFlatEntities)) { continue; }
				if (!PrepareEntityDrawing(p, curveInViewportUcsPlane, ent, true)) { continue; } // draw flat based on transparency
				if (IsSkippedEntity(ent, p)) { continue; }
				if (IsHiddenByPass(ent, p)) { continue; }
				if (ShouldSkipEntity(curveInViewportUcsPlane, p)) { continue; }
				if (IsSkippedForFlat(ent, p)) { continue; }

				if (curveInViewportUcsPlane || myParams.ForceGray || NestedEntity.IsGrayMinFr(ent))
				{
					if (p.isDrawingWithHalo)
					{
						GetHaloColors(ent, out var _, out var halo);
						renderContext.SetMaterialBackAmbient(halo);
					}
					ent.DrawFlatSelected(myParams);
				}
				else
				{
					ent.DrawFlat(myParams);
				}
			}
			EndEntityDrawing();
		}

		private void DrawFastTransparentEntities(DrawEntitiesParams p)
		{
			var myParams = p.DrawParams;
			var globalAttributes = (GfxAttributesWire)myParams.Attributes.Clone();

			var numE = p.entList.Count;
			var curveInViewportUcsPlane = false;
			var blockRefStack = GetFullParentStack(p.DrawParams);

			for (var i = GetVectorViewHdlCount(p); i < numE; i++)
			{
				var ent = p.entList[i];

				if (!ent.IsVisibleAndInFrustum(blockRefStack, Layers, AttributeReferenceVisibilityMode)) { continue; }
				if (!PrepareEntityAttributes(p, globalAttributes, ref ent, ref curveInViewportUcsPlane, DrawFastTransparentEntities)) { continue; }
				if (!PrepareEntityDrawing(p, curveInViewportUcsPlane, ent, false)) { continue; } // draw flat based on transparency
				if (IsSkippedEntity(ent, p)) { continue; }
				if (IsHiddenByPass(ent, p)) { continue; }
				if (ShouldSkipEntity(curveInViewportUcsPlane, p)) { continue; }
				if (IsSkippedForTransparency(ent, p)) { continue; }

				p.drawFastTransparencyEntityCallBack(myParams, ent, (GfxAttributesWire)myParams.Attributes);
			}
			EndEntityDrawing();
		}

		internal virtual void OnEntityDrawing(DrawEntitiesParams p, Entity ent, ref bool curveInViewportUcsPlane) { }
		private static void GetHaloColors(Entity ent, out Color wire, out Color outerHalo)
		{
			switch (ent.HaloMode)
			{
				case haloType.NoHalo:
					wire = RenderContextBase.selectionWithoutHaloColor;
					outerHalo = RenderContextBase.selectionWithoutHaloColor;
					break;

				case haloType.Halo:
					wire = RenderContextBase.selectionWithHaloColor;
					outerHalo = RenderContextBase.selectionWithHaloBackColor;
					break;

				case haloType.ThickHalo:
					wire = RenderContextBase.selectionWithThickHaloColor;
					outerHalo = RenderContextBase.selectionWithThickHaloBackColor;
					break;

				default:
					wire = RenderContextBase.selectionWithoutHaloColor;
					outerHalo = RenderContextBase.selectionWithoutHaloColor;
					break;
			}
		}


		/// <returns>True to keep drawing.</returns>
		private bool PrepareEntityDrawing(DrawEntitiesParams p, bool curveInViewportUcsPlane, Entity ent, bool isPolyBased)
		{
			var col = p.DrawParams.Attributes.GetColor(p.DrawParams.ForceGray, this,
				ent, false, p.shouldUseSeparateBuffers);

			var materialName = p.DrawParams.Attributes.MaterialName;

			var isTransparent = col.A != 255 ||
				(!string.IsNullOrEmpty(materialName) && WorkspaceMaterials[p.DrawParams.Attributes.MaterialName].IsTransparent());

			AdjustTransparency(ent, ref isTransparent);

			OnEntityDrawing(p, ent, ref curveInViewportUcsPlane);
			if (p.shouldUseSeparateBuffers)
			{
				isTransparent &= !NestedEntity.IsGrayMinFr(ent);
			}
			if (p.isDrawingWithHalo)
			{
				isTransparent &= !curveInViewportUcsPlane;
			}

			if (isPolyBased)
			{
				if (isTransparent && (!AccurateTransparency || ent.IsPolygonal()))
				{
					p.transparencyFound = true;
					return false;
				}
			}
			else
			{
				if (!isTransparent) { return false; }
			}
			var color = curveInViewportUcsPlane && ent.IsPolygonal() ? p.DrawParams.SelectionColor : p.DrawParams.WireSelectionColor;
			if (curveInViewportUcsPlane && p.isDrawingWithHalo)
			{
				GetHaloColors(ent, out color, out var _);
			}
			var primitiveType = ent.GetPrimitiveTypeForFlat(p.DrawParams);

			if (renderContext.ShadersSupported) p.DrawParams.ShaderParams.PrimitiveType = primitiveType;

			if (!renderContext.ShadersSupported) renderContext.CloseTexture(false);

			p.SetStatesFunc(primitiveType, p.DrawParams, col, materialName, color, curveInViewportUcsPlane, ent.SelectedInternal());

			return true;
		}

		private void ApplyPrimitiveStates(shaderPrimitiveType primitiveType, DrawParams myParams, Color color,
			string materialName, Color color2, bool curveInViewportUcsPlane, bool selectionStatus)
		{
			switch (primitiveType)
			{
				case shaderPrimitiveType.Solid:
				{
					renderContext.SetState(RasterizerState, false);
					SetMaterialShader(materialName, false, curveInViewportUcsPlane);
					break;
				}
				case shaderPrimitiveType.ThickLine:
				{
					renderContext.EnableThickLines();
					break;
				}
				case shaderPrimitiveType.Point:
				{
					renderContext.EnableThickPoints();
					break;
				}
			}
			SetCameraProjection(myParams.Viewport.Camera, curveInViewportUcsPlane);
			SetWireframeColor(myParams, color, color2, curveInViewportUcsPlane);
		}

		private void ApplyPrimitiveStatesSimple(shaderPrimitiveType primitiveType, DrawParams myParams, Color color,
			string materialName, Color color2, bool curveInViewportUcsPlane, bool selectionStatus)
		{
			switch (primitiveType)
			{
				case shaderPrimitiveType.Solid:
				{
					renderContext.SetState(RasterizerState, false);
					SetMaterialShader(materialName, false, curveInViewportUcsPlane);
					break;
				}
				case shaderPrimitiveType.ThickLine:
				{
					renderContext.EnableThickLines();
					break;
				}
				case shaderPrimitiveType.Point:
				{
					renderContext.EnableThickPoints();
					break;
				}
			}

			SetWireframeColorForInside(myParams, color, color2, curveInViewportUcsPlane);
		}

		/// <summary>
		/// Enables shaders and uses them for texture coordinates, normals and fragment shading.
		/// </summary>
		private void SetMaterialShader(string materialName, bool enableNormals,bool curveInViewportUcsPlane)
		{
			if (!string.IsNullOrEmpty(materialName) && !curveInViewportUcsPlane)
			{
				var mat = WorkspaceMaterials[materialName];
				if (mat.TextureImage != null)
				{
					mat.SetTexture(renderContext);
					if (mat.AlphaMapImage != null)
					{
						renderContext.SetShader(enableNormals ? shaderType.lighting_map_alpha_tex : shaderType.lighting_alpha_tex, null, false);
					}
					else
					{
						renderContext.SetShader(enableNormals ? shaderType.lighting_map_tex : shaderType.map_tex, null, false);
					}
				}
				else renderContext.SetShader(enableNormals ? shaderType.lighting : shaderType.Basic, null, false);
			}
			else
			{
				renderContext.SetShader(enableNormals ? shaderType.lighting : shaderType.Basic, null, false);
			}
		}
	}
}
