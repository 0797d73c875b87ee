using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
	public abstract partial class Workspace
	{
		/// <summary>
		/// Wraps an entity reached through block references so it can be drawn and picked on its
		/// own. The inherited attributes are resolved when the wrapper is made, and each draw runs
		/// the wrapped entity under its own parent path and block transformation.
		/// </summary>
		internal sealed class NestedEntity : Entity
		{
			#region Fields

			/// <summary>
			/// The wrapped entity.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal Entity entity;

			/// <summary>
			/// The block transformations from the top level down to the entity, or null for an
			/// entity at top level.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private Transformation parentTransformation;

			/// <summary>
			/// The block references the entity is nested in, the innermost on top.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal Stack<BlockReference> parents;

			/// <summary>
			/// Set when a block reference above the entity is selected, so the entity draws as
			/// selected too.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private bool parentSelected;

			#endregion

			#region Constructors

			/// <summary>
			/// Wraps a selected item nested in blocks. The block transformations are multiplied
			/// and the attributes propagated from the outermost reference down to the entity.
			/// </summary>
			/// <param name="hasSameChildrenVisibility">The wrapped item is shown as its parents show it; the wrapper keeps no visibility of its own.</param>
			public NestedEntity(SelectedItem selectedItem, LayerKeyedCollection layers, BlockKeyedCollection blocks, MaterialKeyedCollection materials, bool hasSameChildrenVisibility)
			{
				entity = (Entity)selectedItem.Item;
				parents = new Stack<BlockReference>(selectedItem.Parents.Reverse());

				Transformation transformation = new Identity();
				var attributes = new GfxAttributesRendered(Color.Black, layers);

				// The stack enumerates from the innermost reference, so it is walked reversed.
				foreach (BlockReference br in parents.Reverse())
				{
					transformation = transformation * br.GetFullTransformation(blocks, null);
					attributes.ApplyEntityColor(br, layers.GetItemFast(br.LayerName), materials);
				}

				parentTransformation = transformation;
				attributes.ApplyEntityColor(entity, layers.GetItemFast(entity.LayerName), materials);

				CopyAttributes(attributes);
			}

			/// <summary>
			/// Wraps an entity of the flattened tree. The attributes are copied at once, because the
			/// caller reuses the same instance for the next entity, and so is the parent path.
			/// </summary>
			/// <param name="transformation">The block transformations down to the entity; null at top level.</param>
			/// <param name="scaleFactor">The largest scale factor of the transformation.</param>
			/// <param name="parentSelected">Whether a block reference above the entity is selected.</param>
			/// <param name="selectedAsBlock">Whether the entity is selected through its block rather than on its own.</param>
			/// <param name="forceGray">Whether the entity is drawn grayed out.</param>
			public NestedEntity(Entity entity, GfxAttributes attributes, Stack<BlockReference> parents, Transformation transformation, double scaleFactor, bool parentSelected, bool selectedAsBlock, bool forceGray)
			{
				this.entity = entity;
				this.parents = new Stack<BlockReference>(parents.Reverse());
				parentTransformation = transformation;
				this.parentSelected = parentSelected;
				ForceGray = forceGray;

				CopyAttributes(attributes);
			}

			#endregion

			#region Properties

			/// <summary>
			/// Whether the entity is drawn grayed out, as one outside the isolated objects.
			/// </summary>
			internal bool ForceGray { get; }

			#endregion

			#region Methods

			/// <summary>
			/// Whether the entity is a nested one that is drawn grayed out.
			/// </summary>
			internal static bool IsGrayMinFr(Entity ent)
			{
				return ent is NestedEntity nested && nested.ForceGray;
			}

			/// <summary>
			/// Takes the resolved attributes as the entity's own, so they are not looked up again
			/// by layer or parent.
			/// </summary>
			private void CopyAttributes(GfxAttributes attributes)
			{
				entityNature = entity.entityNature;
				LayerName = entity.LayerName;

				Color = attributes.GetColor();
				MaterialName = attributes.MaterialName;
				LineWeight = attributes.LineWeight;
				LineTypeName = attributes.LineTypeName;
				LineTypeScale = entity.LineTypeScale;

				ColorMethod = colorMethodType.byEntity;
				LineTypeMethod = colorMethodType.byEntity;
				LineWeightMethod = colorMethodType.byEntity;
			}

			private delegate void DrawAction<T>(T data) where T : DrawParams;

			/// <summary>
			/// Draws the wrapped entity with the block transformation pushed and this entity's
			/// parent path in place of the caller's; both are put back afterwards.
			/// </summary>
			private void DrawWithParents<T>(DrawAction<T> draw, T data) where T : DrawParams
			{
				if (parentTransformation != null)
				{
					data.RenderContext.PushModelView();
					data.RenderContext.MultMatrixModelView(parentTransformation);
				}

				Stack<BlockReference> callerParents = data.Parents;
				data.Parents = parents;

				draw(data);

				// Buffered lines are flushed while the nested matrix and path still apply.
				data.RenderContext.EndDrawBufferedLines();
				data.Parents = callerParents;

				if (parentTransformation != null)
					data.RenderContext.PopModelView();
			}

			internal override bool IsSelected(Stack<BlockReference> parents, selectionStatusType status)
			{
				// The entity's own parent path is used, not the one passed in.
				return parentSelected || entity.IsSelected(this.parents, status);
			}

			protected internal override bool SelectedInternal()
			{
				return entity.SelectedInternal();
			}

			protected internal override void Draw(DrawParams data)
			{
				DrawWithParents(entity.Draw, data);
			}

			protected internal override void DrawSelected(DrawParams data)
			{
				DrawWithParents(entity.DrawSelected, data);
			}

			protected internal override void DrawWireframe(DrawParams data)
			{
				DrawWithParents(entity.DrawWireframe, data);
			}

			protected internal override void DrawFlat(DrawParams data)
			{
				DrawWithParents(entity.DrawFlat, data);
			}

			protected internal override void DrawHiddenLines(DrawParams data)
			{
				DrawWithParents(entity.DrawHiddenLines, data);
			}

			protected internal override void DrawHiddenLinesFast(DrawParams data)
			{
				DrawWithParents(entity.DrawHiddenLinesFast, data);
			}

			protected internal override void DrawEdges(DrawParams data)
			{
				DrawWithParents(entity.DrawEdges, data);
			}

			protected internal override void DrawNormals(DrawParams data)
			{
				DrawWithParents(entity.DrawNormals, data);
			}

			protected internal override void DrawIsocurves(DrawParams data)
			{
				DrawWithParents(entity.DrawIsocurves, data);
			}

			protected internal override void DrawSelectedVertices(DrawParams data)
			{
				DrawWithParents(entity.DrawSelectedVertices, data);
			}

			protected internal override void DrawDirection(DrawParams data)
			{
				DrawWithParents(entity.DrawDirection, data);
			}

			protected internal override void Render(RenderParams data)
			{
				DrawWithParents(entity.Render, data);
			}

			protected internal override void DrawForShadow(RenderParams data)
			{
				DrawWithParents(entity.DrawForShadow, data);
			}

			protected internal override void DrawSilhouettes(DrawSilhouettesParams data)
			{
				// Silhouettes also read data.Transformation, so it takes the block transformation
				// too while the entity draws.
				Transformation transformation = data.Transformation;

				if (parentTransformation != null)
					data.Transformation = transformation * parentTransformation;

				DrawWithParents(entity.DrawSilhouettes, data);

				data.Transformation = transformation;
			}

			protected internal override void DrawForSelection(GfxDrawForSelectionParams data)
			{
				DrawWithParents(entity.DrawForSelection, data);
			}

			protected internal override void DrawForSelectionWireframe(GfxDrawForSelectionParams data)
			{
				DrawWithParents(entity.DrawForSelectionWireframe, data);
			}

			protected internal override void DrawForSelectionFaces(GfxDrawForSelectionParams data)
			{
				DrawWithParents(entity.DrawForSelectionFaces, data);
			}

			protected internal override void DrawForSelectionEdges(GfxDrawForSelectionParams data)
			{
				DrawWithParents(entity.DrawForSelectionEdges, data);
			}

			protected internal override void DrawForSelectionVertices(GfxDrawForSelectionParams data)
			{
				DrawWithParents(entity.DrawForSelectionVertices, data);
			}

			protected internal override void SetShader(DrawParams data)
			{
				entity.SetShader(data);
			}

			protected internal override void SetLineWeightForEdges(DrawParams data)
			{
				entity.SetLineWeightForEdges(data);
			}

			protected internal override void SetLineWeightForSilhouettes(DrawSilhouettesParams data)
			{
				entity.SetLineWeightForSilhouettes(data);
			}

			public override object Clone()
			{
				return MemberwiseClone();
			}

			#endregion
		}
	}
}
