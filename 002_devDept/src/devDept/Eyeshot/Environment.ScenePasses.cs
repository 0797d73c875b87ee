/*
 * Per-frame scene passes. Entity visibleInFrame flags are computed from the viewport, the layers
 * and the frustum. The shaded, wireframe, backface-colored and hidden-lines passes each build a
 * params object, draw a first pass and the AfterScene grids, and run DrawTransparentPass when the
 * params report transparency. In fast simplified mode with HighlightedEntities set, each pass
 * first draws the highlighted entities and then swaps the entity list before its main pass. Render
 * state is pushed or set around each pass and restored afterwards, and lights turned off by
 * SaveLightsForMulticolor are restored by RestoreLightStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Graphics;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using System.Drawing;
namespace devDept.Eyeshot
{
   public abstract partial class Environment:EnvironmentBase
   {
      /// <summary>
      /// Tunes renderCount, the number of pending entities to draw, from the last measured render
      /// time in renderStopwatch, using cameraDistance as the target time and throttleBounds as a
      /// low/high visible-count pair. It does nothing unless CanSimplifyScene holds.
      /// </summary>
      private void UpdateSimplifyThrottle(Environment.DrawSceneParams sceneParams) {
         TimeSpan timeSpan=renderStopwatch.Elapsed;
         double num=timeSpan.TotalMilliseconds;
         int items;
         if(CanSimplifyScene(sceneParams)) {
            // The first six adjustments always apply. After that, the time must differ from the
            // target by more than 10%. For example, with a target of 20 ms, times between 18 and
            // 22 ms leave the state alone.
            if(throttleAdjustments<6||Math.Abs(num-cameraDistance)>cameraDistance*0.1) {
               // Counts the entities marked visible this frame by the visibility methods below.
               items=sceneParams.Entities.Count((e)=>e.visibleInFrame);
               if(num<cameraDistance) {
                  // Faster than target: the low bound becomes 90% of the visible count (200 items
                  // gives 200 - trunc(20.0) = 180). renderCount then grows by the gap to the high
                  // bound, scaled by the relative slack. With high bound 260, target 20 and time
                  // 10, that is trunc(60 * 0.5) = 30.
                  throttleBounds[0]=items-(int)Math.Truncate((double)((float)items*0.1f));
                  renderCount+=(int)Math.Truncate((throttleBounds[1]-items)*((cameraDistance-num)/cameraDistance));
               }else {
                  // Slower than target: the high bound becomes 110% of the visible count (200
                  // gives 220). renderCount shrinks by the gap to the low bound times 1 -
                  // target/time. With low bound 180, target 20 and time 40, that is trunc(20 *
                  // 0.5) = 10.
                  throttleBounds[1]=items+(int)Math.Truncate((double)((float)items*0.1f));
                  renderCount-=(int)Math.Truncate((items-throttleBounds[0])*(1.0-cameraDistance/num));
               }
               // Caps renderCount from above at the number of pending entities.
               if(renderCount>PendingEntities.Count) {
                  renderCount = PendingEntities.Count;
               }
               throttleAdjustments++;
            }
         }
      }
      /// <summary>
      /// Draws edges and silhouettes for the effective display mode after refreshing the per-frame
      /// constant buffer, then leaves culling disabled.
      /// </summary>
      internal void DrawScene2(Environment.DrawSceneParams sceneParams) {
         renderContext.UpdateConstantBufferPerFrame(sceneParams.ShaderParams);
         DisplayModeSettings displayModeSettings=GetDisplayModeSettings(sceneParams.Viewport.EffectiveDisplayMode);
         // Skipped in hidden-lines mode with dashed hidden lines on. The dashed branch of
         // DrawHiddenLines draws its own stippled and solid edges and silhouettes.
         if(sceneParams.Viewport.EffectiveDisplayMode!=displayType.HiddenLines||!HiddenLines.DashedHiddenLines) {
            renderContext.SetState(depthStencilStateType.DefaultDisableStencilReplace);
            DrawEdges(sceneParams,displayModeSettings,false);
            // Silhouettes follow ShouldDrawEdges and are left out during the fast simplified
            // drawing that SimplifyOnFastZPR reports. The push/pop keeps the shader bound before
            // the silhouettes.
            if(ShouldDrawEdges(sceneParams.Viewport,sceneParams.PlanarReflections,sceneParams.Simplify,displayModeSettings)&&!SimplifyOnFastZPR(sceneParams)) {
               renderContext.PushShader();
               DrawSilhouettes(sceneParams,displayModeSettings,false);
               renderContext.PopShader();
            }
         }
         renderContext.SetState(rasterizerStateType.DefaultDisableCullFasce);
      }
      /// <summary>
      /// Simplification needs the Simplify flag, a refresh counter other than the default one and a
      /// non-null PendingEntities list, which UpdateSimplifyThrottle clamps against.
      /// </summary>
      private bool CanSimplifyScene(Environment.DrawSceneParams sceneParams) {
         return sceneParams.Simplify&&GetRefreshCounter()!=GetDefaultCounter()&&PendingEntities!=null;
      }
      /// <summary>
      /// True only when Turbo is enabled and the scene is simplified or the viewport is being
      /// interacted with. Every pass below uses this to choose the highlighted-entities split.
      /// </summary>
      protected bool SimplifyOnFastZPR(Environment.DrawSceneParams myParams) {
         bool result;
         if(Turbo.Enabled) {
            result = myParams.Simplify||myParams.Viewport.IsInteracting();
         }else {
            result = false;
         }
         return result;
      }
      /// <summary>
      /// Same test as the scene overload, read from the per-entity draw params and their viewport.
      /// </summary>
      protected bool SimplifyOnFastZPR<T>(Environment.DrawBaseParams<T> myParams) where T : Entity {
         bool result;
         if(Turbo.Enabled) {
            result = myParams.simplify||myParams.GfxParams.Viewport.IsInteracting();
         }else {
            result = false;
         }
         return result;
      }
      /// <summary>
      /// Decides whether silhouettes go with the edges. The function returns false when planar
      /// reflections are drawn or ShouldDrawSilhouettes fails. Otherwise edges must be shown, or
      /// the effective mode must be hidden lines.
      /// </summary>
      private bool ShouldDrawEdges(Viewport viewport,bool planarReflections,bool simplify,DisplayModeSettings settings) {
         if(!planarReflections&&ShouldDrawSilhouettes(settings,simplify)) {
            bool flag=settings.ShowEdges;
            if(!flag) {
               flag = viewport.EffectiveDisplayMode==displayType.HiddenLines;
            }
            if(flag) {
               bool result;
               // Here the configured DisplayMode, not the effective one, is checked. For example,
               // Flat with a per-entity edge color method returns false, while any non-Flat mode
               // returns true.
               if(viewport.DisplayMode!=displayType.Flat) {
                  result = true;
               }else {
                  result = settings.EdgeColorMethod==edgeColorMethodType.SingleColor;
               }
               return result;
            }
         }
         return false;
      }
      /// <summary>
      /// Uses the settings for the viewport's configured DisplayMode. DrawScene2 uses
      /// EffectiveDisplayMode instead.
      /// </summary>
      internal void DrawSceneInDisplayMode(Environment.DrawSceneParams sceneParams,bool flag,Environment.DrawSceneOptions options,bool skipGrid) {
         DrawSceneInDisplayMode(sceneParams,flag,options,skipGrid,GetDisplayModeSettings(sceneParams.Viewport.DisplayMode));
      }
      /// <summary>
      /// Creates attributes of type T. Inside a block reference they inherit its accumulated parent
      /// attributes; otherwise they start from the display color and the layers.
      /// </summary>
      private T CreateGfxAttributes<T>() where T : Environment.GfxAttributes, new() {
         T attributes=Activator.CreateInstance<T>();
         if(CurrentBlockReference!=null) {
            attributes.Init(CurrentBlockReference.AccumulatedParentsAttributes);
         }else {
            attributes.Init(GetDisplayColor(),Layers);
         }
         return attributes;
      }
      /// <summary>
      /// Shaded pass: a first pass over the entities, the AfterScene grids, then alpha-blended
      /// transparent entities drawn with DrawZBufferOrFlat through DrawTransparentPass.
      /// </summary>
      private void DrawShadedEntities(Environment.DrawSceneParams sceneParams,DisplayModeSettings settings,bool flag,bool skipGrid,Environment.GfxAttributesWire attributes) {
         InitializeDisplayMode(sceneParams,settings,flag);
         // The last three arguments pass an identity transform, the selection status and the
         // planar reflections flag. ColorMode and Layers are then set on the shared graphics
         // params.
         Environment.ShadedParams shadedParams=new Environment.ShadedParams(this,sceneParams.Viewport,sceneParams.LineWeightFactor,SelectionLineWeightScaleFactor,sceneParams.Entities,attributes,false,sceneParams.Simplify,sceneParams.ShaderParams,false,new Identity(),sceneParams.SelectionStatus,sceneParams.PlanarReflections);
         shadedParams.GfxParams.ColorMode = colorType.Shaded;
         shadedParams.GfxParams.Layers = Layers;
         shadedParams.smallParams = sceneParams.SmallParams;
         // Keeps the original list and ForceGray so that every list swap below can be undone after
         // its pass.
         IList<Entity> entList=shadedParams.entList;
         bool forceGray=shadedParams.GfxParams.ForceGray;
         // Fast split: the highlighted entities are drawn first, between the jitter-removal calls.
         // When the builder stack is not empty, that pass is forced gray.
         if(SimplifyOnFastZPR(sceneParams)&&HighlightedEntities!=null) {
            if(HasParentBlocks()) {
               shadedParams.GfxParams.ForceGray = true;
            }
            shadedParams.entList = HighlightedEntities;
            PreRemoveJitteringForFastZPR(sceneParams,false);
            DrawTransparentEntities(shadedParams);
            PostRemoveJitteringForFastZPR(sceneParams.RenderContext);
            // After the highlighted pass, the main pass gets a copy of the entities of the block
            // named by the top of Parents, with the saved ForceGray. Without parent blocks it gets
            // an empty list.
            shadedParams.entList = entList;
            if(HasParentBlocks()) {
               shadedParams.GfxParams.ForceGray = forceGray;
               shadedParams.entList = new List<Entity>(Blocks[Parents.Peek().BlockName].Entities);
            }else {
               shadedParams.entList = new List<Entity>();
            }
         }
         // The main first pass. The transparencyFound flag read by HasTransparentEntities is
         // checked only after this call.
         DrawTransparentEntities(shadedParams);
         shadedParams.entList = entList;
         // In shaded mode the grid goes after the opaque pass and before the blended transparent
         // pass.
         if(!skipGrid) {
            sceneParams.Viewport.DrawGrids(Grid.GridDrawPass.AfterScene,sceneParams.PlanarReflections,GetGridOptions());
         }
         if(SimplifyOnFastZPR(sceneParams)) {
            _ = GetSecondaryBlocks().Count;
         }
         // No transparent pass while drawing for depth. With hardware acceleration and a backface
         // method other than SingleColor, entities draw through DrawFast; otherwise through
         // DrawEntity.
         if(!renderContext.IsDrawingForDepth&&HasTransparentEntities(shadedParams)) {
            if(controlData.isHardwareAccelerated&&currentBackface.ColorMethod!=backfaceColorMethodType.SingleColor) {
               shadedParams.drawEntityCallback = new Environment.DrawSceneState((drawParams,entity,entityAttributes) => {
                  entity.DrawFast(drawParams);
               });
            }else {
               shadedParams.drawEntityCallback = new Environment.DrawSceneState(DrawEntity);
            }
            // The same highlighted-then-block split as above, repeated for the transparent pass.
            // Here PreRemoveJitteringForFastZPR is called with true.
            if(SimplifyOnFastZPR(sceneParams)&&HighlightedEntities!=null) {
               if(HasParentBlocks()) {
                  shadedParams.GfxParams.ForceGray = true;
               }
               shadedParams.entList = HighlightedEntities;
               PreRemoveJitteringForFastZPR(sceneParams,true);
               DrawTransparentPass<Environment.ShadedParams>(shadedParams,new Environment.drawCallback<Environment.ShadedParams>(DrawZBufferOrFlat));
               PostRemoveJitteringForFastZPR(shadedParams.GfxParams.RenderContext);
               shadedParams.entList = entList;
               if(HasParentBlocks()) {
                  shadedParams.GfxParams.ForceGray = forceGray;
                  shadedParams.entList = new List<Entity>(Blocks[Parents.Peek().BlockName].Entities);
               }else {
                  shadedParams.entList = new List<Entity>();
               }
            }
            DrawTransparentPass<Environment.ShadedParams>(shadedParams,new Environment.drawCallback<Environment.ShadedParams>(DrawZBufferOrFlat));
            // Restores the caller's list, which the split may have replaced.
            shadedParams.entList = entList;
         }
      }
      /// <summary>
      /// Reads the builder stack, not Parents, even though the list swaps index Blocks by
      /// Parents.Peek().
      /// </summary>
      private bool HasParentBlocks() {
         return GetBuilderStack().Count>0;
      }
      /// <summary>
      /// Returns HighlightedEntities only in fast mode, with an empty builder stack and a non-null
      /// highlighted list. In all other cases it returns the given entities.
      /// </summary>
      private IList<Entity> SelectEntityListForDraw(Environment.DrawSceneParams sceneParams,IList<Entity> entities) {
         if(!SimplifyOnFastZPR(sceneParams)||GetBuilderStack().Count!=0||HighlightedEntities==null) {
            return entities;
         }
         return HighlightedEntities;
      }
      /// <summary>
      /// Wireframe pass with lighting off. Wires are collected and drawn once. Transparent wires
      /// get a second blended pass only when AccurateTransparency is off, and the grid comes last.
      /// </summary>
      private void DrawWireframeEntities(Environment.DrawSceneParams sceneParams,bool skipGrid,Environment.GfxAttributesWire attributes) {
         Environment.DrawEntitiesWireParams wireParams=new Environment.DrawEntitiesWireParams(this,sceneParams.Viewport,sceneParams.LineWeightFactor,SelectionLineWeightScaleFactor,sceneParams.Entities,attributes,false,sceneParams.Simplify,sceneParams.ShaderParams,false,new Identity(),sceneParams.SelectionStatus,sceneParams.PlanarReflections);
         wireParams.GfxParams.Layers = Layers;
         wireParams.GfxParams.ColorMode = colorType.Wireframe;
         wireParams.simplify = sceneParams.Simplify;
         renderContext.SetLighting(false);
         IList<Entity> entList=wireParams.entList;
         bool forceGray=wireParams.GfxParams.ForceGray;
         // Highlighted-first split, as in the shaded pass, around CollectTransparentWires.
         if(SimplifyOnFastZPR(sceneParams)&&HighlightedEntities!=null) {
            if(HasParentBlocks()) {
               wireParams.GfxParams.ForceGray = true;
            }
            wireParams.entList = HighlightedEntities;
            PreRemoveJitteringForFastZPR(sceneParams,false);
            CollectTransparentWires(wireParams);
            PostRemoveJitteringForFastZPR(sceneParams.RenderContext);
            wireParams.entList = entList;
            if(HasParentBlocks()) {
               wireParams.GfxParams.ForceGray = forceGray;
               wireParams.entList = new List<Entity>(Blocks[Parents.Peek().BlockName].Entities);
            }else {
               wireParams.entList = new List<Entity>();
            }
         }
         // smallParams is assigned here, after the highlighted pass, and before the main
         // collection.
         wireParams.smallParams = sceneParams.SmallParams;
         CollectTransparentWires(wireParams);
         wireParams.entList = entList;
         // transparencyFound is read from the params after collection. The blend and depth states
         // set here are reset to Default and DefaultDisableStencilReplace below.
         if(!AccurateTransparency&&wireParams.transparencyFound) {
            renderContext.SetState(depthStencilStateType.DefaultEnableDepthReplaceStencil);
            renderContext.SetState(blendStateType.AlphaBlend);
            if(SimplifyOnFastZPR(sceneParams)&&HighlightedEntities!=null) {
               if(HasParentBlocks()) {
                  wireParams.GfxParams.ForceGray = true;
               }
               wireParams.entList = HighlightedEntities;
               PreRemoveJitteringForFastZPR(sceneParams,false);
               DrawWireframePass(wireParams);
               PostRemoveJitteringForFastZPR(sceneParams.RenderContext);
               wireParams.entList = entList;
               if(HasParentBlocks()) {
                  wireParams.GfxParams.ForceGray = forceGray;
                  wireParams.entList = new List<Entity>(Blocks[Parents.Peek().BlockName].Entities);
               }else {
                  wireParams.entList = new List<Entity>();
               }
            }
            DrawWireframePass(wireParams);
            wireParams.entList = entList;
            renderContext.SetState(blendStateType.Default);
            renderContext.SetState(depthStencilStateType.DefaultDisableStencilReplace);
         }
         // Unlike the shaded pass, the wireframe grid is drawn after the transparent wires.
         if(!skipGrid) {
            sceneParams.Viewport.DrawGrids(Grid.GridDrawPass.AfterScene,sceneParams.PlanarReflections,GetGridOptions());
         }
      }
      /// <summary>
      /// Backface-colored flat pass. A per-primitive callback sets shader and color, selected
      /// entities go through DrawFlatSelectionPass, and transparent ones through
      /// DrawFlatTransparencyPass. Lights are restored at the end if they were saved.
      /// </summary>
      private void DrawBackfaceColoredEntities<T>(Environment.DrawSceneParams sceneParams,DisplayModeSettings settings,bool flag,bool skipGrid,T attributes) where T:Environment.GfxAttributesWire {
         renderContext.InitializePreviousColors();
         UpdateRasterizerState(settings,flag);
         // The initial list already comes from SelectEntityListForDraw. Without parent blocks in
         // fast mode, the saved list is therefore HighlightedEntities.
         Environment.DrawEntitiesCallbackParams callbackParams=new Environment.DrawEntitiesCallbackParams(this,sceneParams.Viewport,sceneParams.LineWeightFactor,SelectionLineWeightScaleFactor,SelectEntityListForDraw(sceneParams,sceneParams.Entities),attributes,false,sceneParams.Simplify,sceneParams.ShaderParams,null,false,new Identity(),sceneParams.SelectionStatus,sceneParams.PlanarReflections);
         callbackParams.GfxParams.Layers = Layers;
         callbackParams.GfxParams.BackFaceColorMethod = currentBackface.ColorMethod;
         callbackParams.smallParams = sceneParams.SmallParams;
         // Stays null unless the CustomColor branch saves the lights. The restore at the end of
         // the method depends on that.
         bool[] lightStatus=null;
         // CustomColor: all lights are switched off and a white ambient with the backface color is
         // set. Lit surfaces are then colored by that ambient and by each primitive's color.
         if(currentBackface.ColorMethod==backfaceColorMethodType.CustomColor) {
            SaveLightsForMulticolor(sceneParams.ShaderParams,ref lightStatus);
            callbackParams.drawPrimitive = new Environment.DrawEntitiesCallbackParams.DrawPrimitiveDelegate((primitiveType,drawParams,color,materialName,wireColor,selected,highlighted) => {
               switch (primitiveType) {
               case shaderPrimitiveType.Basic3d:
               // A surface that is selected and not highlighted uses the unlit vertex-color
               // shader. All other surfaces are lit with their material shader.
               if(selected&&!highlighted) {
                  renderContext.SetLighting(false);
                  renderContext.SetShader(shaderType.PVertexColorPNoLight,null,false);
                  SetUnlitPrimitiveColor(drawParams,color,wireColor,selected);
               }else {
                  renderContext.SetLighting(true);
                  SetLitPrimitiveColor(drawParams,color,wireColor,selected);
                  SetMaterialShader(materialName,true,selected);
               }
               break;
               case shaderPrimitiveType.Lines3d:
               renderContext.SetLighting(false);
               renderContext.EnableThickLines();
               SetUnlitPrimitiveColor(drawParams,color,wireColor,selected);
               break;
               case shaderPrimitiveType.Points3d:
               renderContext.SetLighting(false);
               renderContext.EnableThickPoints();
               SetUnlitPrimitiveColor(drawParams,color,wireColor,selected);
               break;
               }
            });
         }else {
            // Other backface methods draw every primitive unlit. Surfaces also reapply the
            // rasterizerState field, which the lambda reads at call time, not at creation.
            renderContext.SetLighting(false);
            callbackParams.drawPrimitive = new Environment.DrawEntitiesCallbackParams.DrawPrimitiveDelegate((shaderPrimitiveType primitiveType,DrawParams drawParams,Color color,string materialName,Color wireColor,bool selected,bool highlighted) => {
               switch(primitiveType) {
               case shaderPrimitiveType.Basic3d:
               renderContext.SetState(rasterizerState);
               SetMaterialShader(materialName,false,selected);
               break;
               case shaderPrimitiveType.Lines3d:
               renderContext.EnableThickLines();
               break;
               case shaderPrimitiveType.Points3d:
               renderContext.EnableThickPoints();
               break;
               }
               SetUnlitPrimitiveColor(drawParams,color,wireColor,selected);
            });
            // Lighting is turned off in the shader params only when shaders are supported.
            if(renderContext.ShadersSupported) {
               callbackParams.GfxParams.ShaderParams.Lighting = false;
            }
         }
         IList<Entity> entList=callbackParams.entList;
         bool forceGray=callbackParams.GfxParams.ForceGray;
         if(SimplifyOnFastZPR(sceneParams)&&HighlightedEntities!=null) {
            if(HasParentBlocks()) {
               callbackParams.GfxParams.ForceGray = true;
            }
            callbackParams.entList = HighlightedEntities;
            PreRemoveJitteringForFastZPR(sceneParams,false);
            DrawFlatSelectionPass(callbackParams);
            PostRemoveJitteringForFastZPR(sceneParams.RenderContext);
            callbackParams.entList = entList;
            if(HasParentBlocks()) {
               callbackParams.GfxParams.ForceGray = forceGray;
               callbackParams.entList = new List<Entity>(Blocks[Parents.Peek().BlockName].Entities);
            }else {
               callbackParams.entList = new List<Entity>();
            }
         }
         // Main selection pass. The highlighted split above may have replaced its list with a copy
         // of the block's entities or an empty list.
         DrawFlatSelectionPass(callbackParams);
         callbackParams.entList = entList;
         // Transparent pass: the fast or full flat entity drawer is chosen by the same
         // hardware/backface test as the shaded pass.
         if(!renderContext.IsDrawingForDepth&&HasTransparentEntities(callbackParams)) {
            if(controlData.isHardwareAccelerated&&currentBackface.ColorMethod!=backfaceColorMethodType.SingleColor) {
               callbackParams.drawSceneState = new Environment.DrawSceneState(DrawFlatFastEntity);
            }else {
               callbackParams.drawSceneState = new Environment.DrawSceneState(DrawFlatEntity);
            }
            // The primitive callback is replaced for the transparent pass. Outside CustomColor,
            // the rasterizerState field is set to disable culling before SetShaderPrimitive is
            // used.
            if(currentBackface.ColorMethod==backfaceColorMethodType.CustomColor) {
               callbackParams.drawPrimitive = new Environment.DrawEntitiesCallbackParams.DrawPrimitiveDelegate(DrawFlatPrimitive);
            }else {
               rasterizerState=rasterizerStateType.DefaultDisableCullFasce;
               callbackParams.drawPrimitive = new Environment.DrawEntitiesCallbackParams.DrawPrimitiveDelegate(SetShaderPrimitive);
            }
            if(SimplifyOnFastZPR(sceneParams)&&HighlightedEntities!=null) {
               if(HasParentBlocks()) {
                  callbackParams.GfxParams.ForceGray = true;
               }
               callbackParams.entList = HighlightedEntities;
               PreRemoveJitteringForFastZPR(sceneParams,true);
               DrawTransparentPass<Environment.DrawEntitiesCallbackParams>(callbackParams,new Environment.drawCallback<Environment.DrawEntitiesCallbackParams>(DrawFlatTransparencyPass));
               PostRemoveJitteringForFastZPR(callbackParams.GfxParams.RenderContext);
               callbackParams.entList = entList;
               if(HasParentBlocks()) {
                  callbackParams.GfxParams.ForceGray = forceGray;
                  callbackParams.entList = new List<Entity>(Blocks[Parents.Peek().BlockName].Entities);
               }else {
                  callbackParams.entList = new List<Entity>();
               }
            }
            DrawTransparentPass<Environment.DrawEntitiesCallbackParams>(callbackParams,new Environment.drawCallback<Environment.DrawEntitiesCallbackParams>(DrawFlatTransparencyPass));
            callbackParams.entList = entList;
         }
         if(!skipGrid) {
            sceneParams.Viewport.DrawGrids(Grid.GridDrawPass.AfterScene,sceneParams.PlanarReflections,GetGridOptions());
         }
         // Non-null only after SaveLightsForMulticolor ran in the CustomColor branch.
         if(lightStatus!=null) {
            RestoreLightStatus(sceneParams.ShaderParams,lightStatus);
         }
      }
      /// <summary>
      /// Undoes SaveLightsForMulticolor. The ambient goes back to the background color, the
      /// multicolor mode ends, and each light gets its saved Active state. ActiveLights must not
      /// have grown since the save, because lightStatus has the length taken at that time.
      /// </summary>
      private void RestoreLightStatus(ShaderParameters shaderParams,bool[] lightStatus) {
         renderContext.SetSceneAmbient(Utility.ColorToFloatArray(BackgroundColor));
         renderContext.EndDrawMulticolorWithAmbientAndDiffuse(shaderParams);
         for(int i=0;i<renderContext.ActiveLights.Length;i++) {
            renderContext.ActiveLights[i].Active = lightStatus[i];
            renderContext.SetLightStatus(i,lightStatus[i]);
         }
      }
      /// <summary>
      /// Records each light's Active flag into a new lightStatus array for the caller and switches
      /// the light off. It then sets a full white ambient and the backface color as the back
      /// ambient material, and begins multicolor drawing with ambient and diffuse.
      /// </summary>
      private void SaveLightsForMulticolor(ShaderParameters shaderParams,ref bool[] lightStatus) {
         renderContext.SetLighting(true);
         lightStatus=new bool[renderContext.ActiveLights.Length];
         for(int i=0;i<renderContext.ActiveLights.Length;i++) {
            lightStatus[i] = renderContext.ActiveLights[i].Active;
            renderContext.ActiveLights[i].Active = false;
            renderContext.SetLightStatus(i,false);
         }
         float[] ambient=new float[4]{
            1f,
            1f,
            1f,
            1f
         };
         renderContext.SetSceneAmbient(ambient);
         renderContext.SetMaterialBackAmbient(currentBackface.Color,false);
         renderContext.BeginDrawMulticolorWithAmbientAndDiffuse(shaderParams);
         ShaderParameters shaderParameters=shaderParams;
         // With shader params, lighting is forced on. The params are pushed only into those of the
         // two standard shaders that are compiled, and then the shader is enabled and the
         // per-frame buffer updated.
         if(shaderParameters!=null) {
            shaderParameters.Lighting = true;
            if(((IShader)StandardShaders[shaderType.PTextureLight]).IsCompiled) {
               ((IShader)StandardShaders[shaderType.PTextureLight]).SetParameters((object)shaderParams);
            }
            if(((IShader)StandardShaders[shaderType.FhadingFeedback]).IsCompiled) {
               ((IShader)StandardShaders[shaderType.FhadingFeedback]).SetParameters((object)shaderParams);
            }
            renderContext.GetShaderAndEnable(shaderParams);
            renderContext.UpdateConstantBufferPerFrame(shaderParams);
         }
      }
      /// <summary>
      /// Scales R, G and B by 0.8 with truncation and keeps alpha. For example, 255 becomes 204,
      /// 200 becomes 160, and 1 becomes 0.
      /// </summary>
      internal Color DarkenColor(Color color) {
         return Color.FromArgb((int)color.A,(int)(color.R*0.8),(int)(color.G*0.8),(int)(color.B*0.8));
      }
      /// <summary>
      /// Runs the callback once with depth testing, stencil replacement and alpha blending,
      /// restoring the previous blend and depth states afterwards. When the z-buffer pass flag is
      /// set, it runs the callback a second time with color writes masked to write depth only.
      /// </summary>
      internal void DrawTransparentPass<T>(T drawParams,Environment.drawCallback<T> callback) where T : Environment.DrawEntitiesParams {
         renderContext.PushDepthStencilState();
         renderContext.SetState(depthStencilStateType.DefaultEnableDepthReplaceStencil);
         renderContext.PushBlendState();
         renderContext.SetState(blendStateType.AlphaBlend);
         renderContext.ProcessClippingPlanesVisibility(ClippingPlanes,true);
         // Culling is disabled when hardware accelerated or when Backface (not currentBackface) is
         // SingleColor. Otherwise the cull-disabled variant that replaces stencil is used.
         if(controlData.isHardwareAccelerated||Backface.ColorMethod==backfaceColorMethodType.SingleColor) {
            renderContext.SetState(rasterizerStateType.DefaultDisableCullFasce);
         }else {
            renderContext.SetState(rasterizerStateType.DefaultDisableCullReplaceStencil);
         }
         IList<Entity> list=null;
         // With AccurateTransparency the callback sees only the parent scene block reference on
         // top of the builder stack, so that stack must not be empty here. The original list is
         // put back after the call.
         if(AccurateTransparency) {
            list = drawParams.entList;
            drawParams.entList=new Entity[]{GetBuilderStack().Peek().ParentSceneBlockReference};
         }
         // Refreshes the per-frame constant buffer with null params before the callback draws.
         renderContext.UpdateConstantBufferPerFrame(null);
         callback(drawParams);
         if(AccurateTransparency) {
            drawParams.entList = list;
         }
         // The rasterizer state is set, not popped, and the blend and depth states are popped in
         // reverse order of their pushes.
         renderContext.SetState(rasterizerStateType.DefaultDisableCullReplaceStencil);
         renderContext.PopBlendState();
         renderContext.PopDepthStencilState();
         // The depth-only rerun happens under the popped depth state. drawZBufferOnly is saved and
         // restored, so a caller's value survives the pass.
         if(IsZBufferPassActive()) {
            renderContext.SetColorMask(colorMaskFlags.None);
            bool zBufferOnly=drawParams.drawZBufferOnly;
            drawParams.drawZBufferOnly=true;
            callback(drawParams);
            drawParams.drawZBufferOnly=zBufferOnly;
            renderContext.SetColorMask(colorMaskFlags.Red | colorMaskFlags.Green | colorMaskFlags.Blue | colorMaskFlags.Alpha);
         }
      }
      /// <summary>
      /// Reads the same flag that SetZBufferPassActive writes. DrawTransparentPass checks it to
      /// decide on the depth-only rerun.
      /// </summary>
      internal bool IsZBufferPassActive() {
         return isRasterizerDirty;
      }
      internal void SetZBufferPassActive(bool active) {
         isRasterizerDirty=active;
      }
      /// <summary>
      /// Needs transparencyFound from an earlier pass. When AccurateTransparency is on, it also
      /// needs a current block reference.
      /// </summary>
      private bool HasTransparentEntities(Environment.DrawEntitiesParams drawParams) {
         return (!AccurateTransparency||CurrentBlockReference!=null)&&drawParams.transparencyFound;
      }
      /// <summary>
      /// Hidden-lines pass. Face, edge and wire color setters are chosen from the lighting and
      /// backface settings. After a first pass and the grid, transparent entities and accurate
      /// transparency are drawn, and optionally the hidden edges as dashed lines behind the depth
      /// buffer with visible edges solid.
      /// </summary>
      private void DrawHiddenLines(Environment.DrawSceneParams sceneParams,DisplayModeSettings settings,IList<Entity> entities,bool skipGrid) {
         Environment.HiddenLinesParams hiddenLinesParams;
         Environment.FastDrawContext faceColorSetter=null;
         Environment.FastDrawContext wireColorSetter;
         Environment.FastDrawContext edgeColorSetter=null;
         wireColorSetter=null;
         Environment.GfxAttributesHiddenLines attributes=CreateHiddenLinesAttributes();
         // These defaults hold when no branch below replaces the shader type or the entity drawer.
         currentShaderType = shaderType.PVertexColorPNoLight;
         Environment.HiddenLinesParams.DrawEntityDelegate drawEntityHandler = new Environment.HiddenLinesParams.DrawEntityDelegate(DrawHiddenLinesEntity);
         // Lit hidden lines: SingleColor and EntityMaterial share a material-based face setter,
         // and EntityColor colors everything per entity. For any other color method the face and
         // wire setters stay null.
         if(currentHiddenLines.Lighting) {
            switch(HiddenLines.ColorMethod) {
            case hiddenLinesColorMethodType.SingleColor:
            case hiddenLinesColorMethodType.EntityMaterial:
            faceColorSetter = new Environment.FastDrawContext((shaderParams,drawParams,nature,color,material,selected,selectionColor,inside) => {
               SetHiddenLinesShader(drawParams.Viewport.Camera,selected);
               // Only polygon and rich-polygon natures get lighting and materials. All natures
               // still get the hidden-lines shader.
               if(nature==entityNatureType.Polygon||nature==entityNatureType.RichPolygon) {
                  renderContext.SetLighting(true);
                  if(material != null) {
                     // A selected face keeps its material's alpha but takes the selection color.
                     // The shared selection material's diffuse is swapped in for ApplyMaterial and
                     // restored right after.
                     if(selected) {
                        Color diffuse=drawParams.SelectionMaterial.Diffuse;
                        drawParams.SelectionMaterial.Diffuse = Color.FromArgb((int)material.Diffuse.A,selectionColor);
                        ApplyMaterial(renderContext,drawParams.SelectionMaterial,selected,drawParams);
                        drawParams.SelectionMaterial.Diffuse=diffuse;
                        // For inside faces, the selection and inside materials are stored on the
                        // draw params and the color mode switches to Rendered.
                        if(inside) {
                           drawParams.InsideSelectionMaterial=drawParams.SelectionMaterial;
                           drawParams.InsideMaterial = material;
                           drawParams.ColorMode = colorType.Rendered;
                        }
                     }else {
                        // Textured materials switch to the textured lit shader before the material
                        // is applied.
                        if(material.TextureImage!=null) {
                           renderContext.SetShader(shaderType.PTextureLight,shaderParams,false);
                        }
                        ApplyMaterial(renderContext,material,selected,drawParams);
                     }
                  }
               }
            });
            wireColorSetter = new Environment.FastDrawContext(SetEntityColor);
            break;
            case hiddenLinesColorMethodType.EntityColor:
            faceColorSetter = new Environment.FastDrawContext(SetEntityColor);
            wireColorSetter=new Environment.FastDrawContext(SetEntityColor);
            break;
            }
            // Edges are colored like wires in the lit case.
            edgeColorSetter = wireColorSetter;
         }else if(currentBackface.ColorMethod == backfaceColorMethodType.CustomColor) {
            // Unlit with CustomColor backfaces: faces use backface material or single colors, and
            // edges share the face setter. Entities go through the backface-specific drawer with
            // the Gouraud unlit shader.
            if(HiddenLines.ColorMethod == hiddenLinesColorMethodType.EntityMaterial) {
               faceColorSetter = new Environment.FastDrawContext(SetBackfaceMaterialColor);
            }else {
               faceColorSetter = new Environment.FastDrawContext(SetBackfaceSingleColor);
            }
            edgeColorSetter = faceColorSetter;
            currentShaderType = shaderType.GouraudNoLight;
            wireColorSetter = new Environment.FastDrawContext(SetSingleColor);
            drawEntityHandler = new Environment.HiddenLinesParams.DrawEntityDelegate(DrawHiddenLinesBackfaceEntity);
         }else {
            // Unlit otherwise: faces use material or single color, and wires and edges use entity
            // colors.
            if(HiddenLines.ColorMethod == hiddenLinesColorMethodType.EntityMaterial) {
               faceColorSetter = new Environment.FastDrawContext(SetMaterialColor);
            }else {
               faceColorSetter = new Environment.FastDrawContext(SetSingleColor);
            }
            wireColorSetter = new Environment.FastDrawContext(SetEntityColor);
            edgeColorSetter = wireColorSetter;
         }
         // When lighting is on or backfaces use CustomColor, the default shader is Gouraud without
         // lighting and ShaderParams.Lighting is set to true. Otherwise the vertex-color shader is
         // used and ShaderParams.Lighting is false.
         renderContext.InitializePreviousColorsHiddenLines(currentHiddenLines.ColorMethod == hiddenLinesColorMethodType.SingleColor);
         renderContext.SetState(depthStencilStateType.DefaultDisableStencilReplace);
         renderContext.SetLighting(currentHiddenLines.Lighting);
         if(currentHiddenLines.Lighting||currentBackface.ColorMethod == backfaceColorMethodType.CustomColor) {
            defaultShaderType = shaderType.GouraudNoLight;
            if(sceneParams.ShaderParams!=null) {
               sceneParams.ShaderParams.Lighting = true;
            }
         }else {
            defaultShaderType = shaderType.PVertexColorPNoLight;
            if(sceneParams.ShaderParams != null) {
               sceneParams.ShaderParams.Lighting = false;
            }
         }
         UpdateRasterizerState(settings,true);
         // Point and line size are the wire thickness times the scene weight factor (for example 2
         // × 1.5 = 3). The params are built with factor 1, and the dashed branch puts the scene
         // factor back.
         float num=currentHiddenLines.WireThickness * sceneParams.LineWeightFactor;
         sceneParams.RenderContext.SetPointSize(num,false,false);
         sceneParams.RenderContext.SetLineSize(num,false,false);
         Environment.HiddenLinesParams createdParams=new Environment.HiddenLinesParams(this,sceneParams.Viewport,1f,SelectionLineWeightScaleFactor,entities,attributes,false,sceneParams.Simplify,sceneParams.ShaderParams,false,new Identity(),sceneParams.SelectionStatus,sceneParams.PlanarReflections);
         createdParams.drawFaceColor = faceColorSetter;
         createdParams.drawEdgeColor = edgeColorSetter;
         createdParams.drawWireColor = wireColorSetter;
         createdParams.shaderParams = sceneParams.ShaderParams;
         createdParams.drawEntity = drawEntityHandler;
         // Material use follows HiddenLines.ColorMethod, while the earlier setter choice reads
         // currentHiddenLines for lighting.
         createdParams.useEntityMaterial = (HiddenLines.ColorMethod == hiddenLinesColorMethodType.EntityMaterial);
         hiddenLinesParams = createdParams;
         hiddenLinesParams.GfxParams.Layers = Layers;
         ((RenderParams)hiddenLinesParams.GfxParams).materials = Materials2;
         bool[] lightStatus=null;
         // Lights are saved only for CustomColor backfaces without hidden-lines lighting. That is
         // the same condition that switches transparent faces to the backface setters below.
         if(currentBackface.ColorMethod == backfaceColorMethodType.CustomColor && !currentHiddenLines.Lighting) {
            SaveLightsForMulticolor(sceneParams.ShaderParams,ref lightStatus);
         }
         IList<Entity> entList=hiddenLinesParams.entList;
         bool forceGray=hiddenLinesParams.GfxParams.ForceGray;
         // Highlighted-first split around the hidden-lines entity pass, as in the other display
         // modes.
         if(SimplifyOnFastZPR(sceneParams)&&HighlightedEntities!=null) {
            if(HasParentBlocks()) {
               hiddenLinesParams.GfxParams.ForceGray = true;
            }
            hiddenLinesParams.entList = HighlightedEntities;
            PreRemoveJitteringForFastZPR(sceneParams,false);
            DrawHiddenLinesEntities(hiddenLinesParams);
            PostRemoveJitteringForFastZPR(sceneParams.RenderContext);
            hiddenLinesParams.entList = entList;
            if(HasParentBlocks()) {
               hiddenLinesParams.GfxParams.ForceGray = forceGray;
               hiddenLinesParams.entList = new List<Entity>(Blocks[Parents.Peek().BlockName].Entities);
            }else {
               hiddenLinesParams.entList = new List<Entity>();
            }
         }
         hiddenLinesParams.smallParams = sceneParams.SmallParams;
         DrawHiddenLinesEntities(hiddenLinesParams);
         hiddenLinesParams.entList = entList;
         if(!skipGrid) {
            sceneParams.Viewport.DrawGrids(Grid.GridDrawPass.AfterScene,sceneParams.PlanarReflections,GetGridOptions());
         }
         // All transparency and dashed-line work is skipped while drawing for depth.
         if(!renderContext.IsDrawingForDepth) {
            if(HasTransparentEntities(hiddenLinesParams)) {
               // The transparent entity drawer uses the same hardware/backface test as the other
               // passes.
               if(controlData.isHardwareAccelerated&&currentBackface.ColorMethod != backfaceColorMethodType.SingleColor) {
                  hiddenLinesParams.drawTransparentEntity = new Environment.DrawTransparentEntityRenderedDelegate(DrawTransparentEntityFast);
               }else {
                  hiddenLinesParams.drawTransparentEntity = new Environment.DrawTransparentEntityRenderedDelegate(DrawTransparentEntityRendered);
               }
               // In that case lighting is turned on and faces and wires get the transparent
               // backface setters. For other settings the first-pass setters are reused.
               if(currentBackface.ColorMethod == backfaceColorMethodType.CustomColor && !currentHiddenLines.Lighting) {
                  renderContext.SetLighting(true);
                  if(HiddenLines.ColorMethod == hiddenLinesColorMethodType.EntityMaterial) {
                     faceColorSetter = new Environment.FastDrawContext(SetTransparentBackfaceMaterialColor);
                  }else {
                     faceColorSetter = new Environment.FastDrawContext(SetTransparentBackfaceSingleColor);
                  }
                  currentShaderType = shaderType.GouraudNoLight;
                  wireColorSetter = new Environment.FastDrawContext(SetTransparentBackfaceSingleColor);
               }
               hiddenLinesParams.drawFaceColor = faceColorSetter;
               hiddenLinesParams.drawWireColor = wireColorSetter;
               if(SimplifyOnFastZPR(sceneParams) && HighlightedEntities != null) {
                  if(HasParentBlocks()) {
                     hiddenLinesParams.GfxParams.ForceGray = true;
                  }
                  hiddenLinesParams.entList = HighlightedEntities;
                  PreRemoveJitteringForFastZPR(sceneParams,true);
                  DrawTransparentPass<Environment.HiddenLinesParams>(hiddenLinesParams,new Environment.drawCallback<Environment.HiddenLinesParams>(DrawHiddenLinesTransparentPass));
                  PostRemoveJitteringForFastZPR(sceneParams.RenderContext);
                  hiddenLinesParams.entList = entList;
                  if(HasParentBlocks()) {
                     hiddenLinesParams.GfxParams.ForceGray = forceGray;
                     hiddenLinesParams.entList = new List<Entity>(Blocks[Parents.Peek().BlockName].Entities);
                  }else {
                     hiddenLinesParams.entList = new List<Entity>();
                  }
               }
               DrawTransparentPass<Environment.HiddenLinesParams>(hiddenLinesParams,new Environment.drawCallback<Environment.HiddenLinesParams>(DrawHiddenLinesTransparentPass));
               hiddenLinesParams.entList = entList;
            }
            // Accurate transparency is drawn separately, except with a single hidden-lines color.
            // Lighting is re-enabled first if the first pass used it.
            if(AccurateTransparency&&currentHiddenLines.ColorMethod != hiddenLinesColorMethodType.SingleColor) {
               if(currentHiddenLines.Lighting || currentBackface.ColorMethod == backfaceColorMethodType.CustomColor) {
                  renderContext.SetLighting(true);
               }
               DrawAccurateTransparentHiddenLines(sceneParams,hiddenLinesParams.GfxParams.SelectionColor);
            }
            // Dashed hidden lines: first fill the depth buffer, then draw stippled edges where
            // depth is greater (behind surfaces), then solid edges where depth is less or equal.
            if(currentHiddenLines.DashedHiddenLines) {
               // Without accurate transparency, transparent entities are drawn depth-only with
               // color writes off. Their occlusion then counts when the edges are split.
               if(!AccurateTransparency) {
                  renderContext.SetState(blendStateType.NoColorWrite);
                  hiddenLinesParams.drawTransparentEntity = new Environment.DrawTransparentEntityRenderedDelegate(DrawTransparentEntityRendered);
                  hiddenLinesParams.GfxParams.LineWeightFactor = sceneParams.LineWeightFactor;
                  hiddenLinesParams.GfxParams.SelectionLineWeightScaleFactor = SelectionLineWeightScaleFactor;
                  hiddenLinesParams.drawZBufferOnly = true;
                  hiddenLinesParams.drawFaceColor = faceColorSetter;
                  hiddenLinesParams.drawWireColor = wireColorSetter;
                  DrawHiddenLinesTransparentPass(hiddenLinesParams);
                  renderContext.SetState(blendStateType.Default);
               }
               renderContext.SetLighting(false);
               renderContext.SetState(depthStencilStateType.DepthTestGreater);
               bool flag=ShouldDrawSilhouettes(settings,sceneParams.Simplify);
               // Stippling uses the configured dashed pattern and the current camera.
               renderContext.SetLineStipple(3,currentHiddenLines.DashedHiddenLinesPattern,sceneParams.Viewport.Camera);
               renderContext.EnableLineStipple(true);
               DrawEdges(sceneParams,settings,true);
               if(flag&&!SimplifyOnFastZPR(sceneParams)) {
                  DrawSilhouettes(sceneParams,settings,true);
               }
               renderContext.EnableLineStipple(false);
               // Second edge pass, solid and unstippled. The silhouettes in it draw with culling
               // off.
               renderContext.SetState(depthStencilStateType.DepthTestLessEqual);
               DrawEdges(sceneParams,settings,false);
               if(flag&&!SimplifyOnFastZPR(sceneParams)) {
                  renderContext.SetState(rasterizerStateType.DefaultDisableCullNone);
                  DrawSilhouettes(sceneParams,settings,false);
               }
               renderContext.EnableLineStipple(false);
               renderContext.SetState(depthStencilStateType.DefaultDisableStencilReplace);
            }
         }
         if(lightStatus!=null) {
            RestoreLightStatus(sceneParams.ShaderParams,lightStatus);
         }
         // Leaves culling off after the pass.
         renderContext.SetState(rasterizerStateType.DefaultDisableCullNone);
      }
      /// <summary>
      /// True when silhouettes are enabled and either the scene is not simplified or the mode is
      /// Always.
      /// </summary>
      private bool ShouldDrawSilhouettes(DisplayModeSettings settings,bool simplify) {
         return settings.SilhouettesDrawingMode!=silhouettesDrawingType.None&&(!simplify||settings.SilhouettesDrawingMode==silhouettesDrawingType.Always);
      }
      /// <summary>
      /// Builds the frustum of the indexed viewport, with the flag passed to GetFrustum, and runs
      /// the full visibility test with the current Turbo setting.
      /// </summary>
      internal void ComputeEntitiesVisibility<T>(Environment.ComputeEntitiesVisibilityParams<T> visibilityParams,bool flag) where T : Entity {
         FrustumParams frustumParams=new FrustumParams(viewportList[visibilityParams.viewportIndex].GetFrustum(flag),this);
         ComputeEntitiesVisibility(visibilityParams,frustumParams,Turbo.Enabled);
      }
      /// <summary>
      /// Sets visibleInFrame for each entity. When TestSceneInFrustum fails, it returns early and
      /// every flag keeps its previous value.
      /// </summary>
      internal void ComputeEntitiesVisibility<T>(Environment.ComputeEntitiesVisibilityParams<T> visibilityParams,FrustumParams frustumParams,bool turbo) where T : Entity {
         if(!TestSceneInFrustum(visibilityParams,frustumParams)) {
            return;
         }
         int count=visibilityParams.entities.Count;
         // While animating, or without a frustum, only viewport and layer visibility count.
         if(visibilityParams.animating||frustumParams.Frustum == null) {
            for(int i=0;i<count;i++) {
               Entity entity = visibilityParams.entities[i];
               entity.visibleInFrame = entity.IsVisibleInViewport(visibilityParams.viewportIndex,LayerCollection);
            }
            return;
         }
         // Otherwise an entity is visible only if it passes both the viewport/layer test and the
         // frustum test.
         for(int j=0;j<count;j++) {
            Entity entity = visibilityParams.entities[j];
            entity.visibleInFrame = (entity.IsVisibleInViewport(visibilityParams.viewportIndex,LayerCollection) && entity.IsInFrustum(frustumParams));
         }
      }
      /// <summary>
      /// Overwrites visibleInFrame from the frustum alone, ignoring viewport and layer visibility.
      /// The flags stay unchanged if the scene test fails.
      /// </summary>
      internal void ApplyFrustumVisibility<T>(Environment.ComputeEntitiesVisibilityParams<T> visibilityParams,FrustumParams frustumParams) where T : Entity {
         if(!TestSceneInFrustum(visibilityParams,frustumParams)) {
            return;
         }
         if(frustumParams.Frustum!=null) {
            foreach(Entity entity in visibilityParams.entities) {
               entity.visibleInFrame = entity.IsInFrustum(frustumParams);
            }
         }else {
            // Without a frustum, every entity is marked visible.
            foreach(Entity entity2 in visibilityParams.entities) {
               entity2.visibleInFrame=true;
            }
         }
      }
      /// <summary>
      /// Propagates a visible block reference's flag to each entity that GetEntities returns for
      /// it. Invisible entities and non-block entities are left alone.
      /// </summary>
      private void MarkBlockChildrenVisible(Entity entity) {
         if(entity.visibleInFrame) {
            BlockReference blockReference=entity as BlockReference;
            if(blockReference!=null) {
               foreach(Entity child in blockReference.GetEntities(Blocks,null)) {
                  child.visibleInFrame=true;
               }
            }
         }
      }
      /// <summary>
      /// Same frustum construction as ComputeEntitiesVisibility, but the flags are set by
      /// UpdateEntitiesVisibility.
      /// </summary>
      internal void ComputeVisibilityByViewport<T>(Environment.ComputeEntitiesVisibilityParams<T> visibilityParams,bool flag) where T : Entity {
         FrustumParams frustumParams=new FrustumParams(viewportList[visibilityParams.viewportIndex].GetFrustum(flag),this);
         UpdateEntitiesVisibility(visibilityParams,frustumParams);
      }
   }
}
