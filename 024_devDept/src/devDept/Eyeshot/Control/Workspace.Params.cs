using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
	public abstract partial class Workspace
	{
		/// <summary>
		/// Sets the camera, color and material for one entity before its primitives are drawn.
		/// </summary>
		public delegate void WorkspaceSetMatrixAndColorFunc(ShaderParameters shaderParams, DrawParams drawParams, entityNatureType nature, Color color, Material material, bool selected, Color selectionColor, bool insideSelected);

		/// <summary>
		/// Parameters of a scene drawing pass of the workspace. The pass flags below are the
		/// workspace's own; the rest is shared with the older environment control.
		/// </summary>
		public class DrawSceneParams : devDept.Eyeshot.Environment.DrawSceneParams
		{
			#region Data

			/// <summary>
			/// True while the entities are drawn in batches over several frames.
			/// </summary>
			public bool isProgressiveDrawing;

			/// <summary>
			/// True when this is the last batch of a progressive drawing.
			/// </summary>
			public bool isLastBatch;

			/// <summary>
			/// True when the progressive drawing writes into separate buffers.
			/// </summary>
			public bool shouldUseSeparateBuffers;

			public bool selectionFound;

			public bool transparencyFound;

			public bool isDrawingStaticWithHalo;

			public bool isDrawingDynamicWithHalo;

			public bool ShowObjectManipulatorPreviewInScene;

			public bool isSketchActive;

			/// <summary>
			/// True to swap the back buffer once the scene is drawn.
			/// </summary>
			public bool SwapBuffer;

			public bool DesignTime;

			/// <summary>
			/// True when the drawn surface is read back (to a bitmap or a texture).
			/// </summary>
			public bool CaptureSurface;

			public bool Thumbnail;

			public bool SkipSsao;

			public bool SkipImageBasedSilho;

			public bool DrawLabels = true;

			public bool DrawLegends = true;

			/// <summary>
			/// Size of the target when it differs from the control's, empty otherwise.
			/// </summary>
			public RectangleF Rectangle;

			#endregion

			#region Properties

			/// <summary>
			/// Blocks to be drawn.
			/// </summary>
			public new BlockKeyedCollection Blocks
			{
				get { return base.Blocks; }
				set { SetBlocks(value); }
			}

			/// <summary>
			/// Workspace the viewport being drawn belongs to.
			/// </summary>
			public Workspace Workspace
			{
				get { return Viewport?.ParentWorkspace; }
			}

			internal IViewportInternal viewportInternal
			{
				get { return Viewport as IViewportInternal; }
			}

			/// <summary>
			/// True when only a user interface element is drawn.
			/// </summary>
			public bool IsUIElement
			{
				get { return UserInterfaceElement != null; }
			}

			#endregion

			#region Methods

			internal bool IsCurrentViewport()
			{
				return IsCurrentViewport(Workspace, Viewport);
			}

			/// <summary>
			/// Compares by reference with the workspace's active viewport.
			/// </summary>
			internal static bool IsCurrentViewport(Workspace workspace, Viewport viewport)
			{
				return viewport == workspace.GetActiveViewport();
			}

			/// <summary>
			/// A 4 bytes per pixel target keeps the alpha of the background.
			/// </summary>
			internal bool TransparentBackground()
			{
				return Bpp == 4;
			}

			#endregion
		}

		/// <summary>
		/// Parameters passed along while the workspace draws a list of entities.
		/// </summary>
		public class DrawEntitiesParams
		{
			public delegate bool SetHiddenLinesAttributesFunc(DrawEntitiesParams drawEntitiesParams, out bool selected, ref Entity ent, bool useDistanceAttribute);

			public delegate void DrawTransparentEntityDelegate(DrawParams drawParams, Entity ent, GfxAttributesWire attributes);

			#region Data

			public Workspace Workspace;

			/// <summary>
			/// Entities to draw.
			/// </summary>
			public IList<Entity> entList;

			public bool simplify;

			/// <summary>
			/// Parameters passed to the entities' draw methods.
			/// </summary>
			public DrawParams DrawParams;

			public ShaderParameters ShaderParams;

			public BlockKeyedCollection Blocks;

			public LayerKeyedCollection layers;

			/// <summary>
			/// Material of the entities without a material of their own.
			/// </summary>
			public Material defaultMaterial;

			public BoundingBoxSettings boundingBox;

			/// <summary>
			/// Scene extents, lights, camera and view frame the shadow maps are built from.
			/// </summary>
			public ShadowMapData.GfxShadowParams gfxShadowParams;

			public bool animating;

			/// <summary>
			/// Drawing methods only write into the Z-buffer.
			/// </summary>
			public bool drawZBufferOnly;

			public bool transparencyFound;

			public bool selectionFound;

			public bool frozenFound;

			public bool drawFrozen;

			public bool isProgressiveDrawing;

			public bool shouldUseSeparateBuffers;

			public bool isDrawingStaticWithHalo;

			public bool isDrawingDynamicWithHalo;

			public bool isDrawingSketchEntities;

			public bool isDrawingWireframeEntities;

			public bool UseMaterial;

			public bool SelectableOnly;

			public bool SelectInScope;

			public bool InScope;

			public DrawForSelectionEntityDelegate drawCallBack;

			public DrawTransparentEntityDelegate drawFastTransparencyEntityCallBack;

			internal DrawEntitiesCallbackParams.DrawPrimitiveDelegate SetStatesFunc;

			public WorkspaceSetMatrixAndColorFunc SetMatrixAndColorForPolygons;

			public WorkspaceSetMatrixAndColorFunc SetMatrixAndColorForWire;

			public WorkspaceSetMatrixAndColorFunc SetMatrixAndColorForText;

			public SetHiddenLinesAttributesFunc SetAttributesFunc;

			#endregion

			#region Constructors

			/// <summary>
			/// The draw parameters take the simplify flag, and the workspace's render context
			/// when they have none.
			/// </summary>
			public DrawEntitiesParams(Workspace workspace, IList<Entity> entList, DrawParams drawParams, bool simplify)
			{
				Workspace = workspace;
				this.entList = entList;
				this.simplify = simplify;
				DrawParams = drawParams;
				ShaderParams = drawParams.ShaderParams;
				Blocks = drawParams.Blocks;
				drawParams.Simplify = simplify;
				if (drawParams.RenderContext == null)
					drawParams.RenderContext = workspace.RenderContext;
			}

			#endregion

			#region Methods

			/// <summary>
			/// Index of the first active light that casts shadows, -1 when none does.
			/// </summary>
			public int GetFirstShadowLight()
			{
				for (int i = 0; i < gfxShadowParams.activeLights.Length; ++i)
				{
					if (gfxShadowParams.activeLights[i].YieldShadow)
						return i;
				}

				return -1;
			}

			#endregion

			#region Properties

			public bool isDrawingWithHalo
			{
				get { return isDrawingStaticWithHalo || isDrawingDynamicWithHalo; }
			}

			#endregion
		}

		/// <summary>
		/// Passed through the render context to the shadow map drawing callback.
		/// </summary>
		internal sealed class DrawForShadowMapParams
		{
			public ComputeEntitiesVisibilityParams<Entity> computeEntitiesVisibilityParams;

			public DrawEntitiesParams drawShadowParams;
		}
	}
}
