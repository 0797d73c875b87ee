/*
 * Supplies the helper types that Environment uses for drawing, selection and interaction state.
 * Small holder classes capture an owner and arguments so that one of their methods can be handed
 * over as a callback. ParentPathMatcher and its subclasses key per-path flags on a stack of
 * BlockReference parents, and their static helpers search a list by building a probe of the same
 * type. Snapshot types copy drawing-parameter or rotation state so that it can be written back
 * after a nested pass. Attribute subclasses resolve colour, material and line type per entity and
 * layer, and NestedEntity lets an entity selected inside block references be drawn on its own.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using devDept.Graphics;

namespace devDept.Eyeshot
{
	public abstract partial class Environment : EnvironmentBase
	{
		#region PreallocatedDelegates

		/// <summary>
		/// Captures the owning Environment and the dependency-property change so that
		/// RoutePropertyChanged can be attached as a plain handler. Both fields have to be set
		/// before the handler fires.
		/// </summary>
		private sealed class BorderChangeContext
		{
			public Environment Owner;

			public System.Windows.DependencyPropertyChangedEventArgs ChangedArgs;

			public BorderChangeContext()
			{
			}

			internal void RoutePropertyChanged(object sender, devDept.Graphics.UIRoutedEventArgs e)
			{
				// Ignores the incoming e and raises a new routed event instead, with Owner as the
				// source and the changed property from ChangedArgs. The original sender is passed
				// through unchanged.
				Environment.OnBorderSettingsChanged(sender, new devDept.Graphics.UIRoutedEventArgs(BorderSettings.PropertyChangedEvent, (object)Owner, ChangedArgs.Property));
			}
		}

		/// <summary>
		/// Holds an owner and a callback so that SignalAndInvoke can run as a parameterless
		/// delegate. The callback runs only after workSignal has been waited on.
		/// </summary>
		private sealed class WaitSignalInvoker
		{
			public Environment Owner;

			public ActionCallback Callback;

			public WaitSignalInvoker()
			{
			}

			internal void SignalAndInvoke()
			{
				// Blocks until workSignal is signalled. Set is then called right away, so that a
				// wait which consumed the signal does not leave the next waiter blocked.
				Owner.workSignal.WaitOne();
				Owner.workSignal.Set();
				Callback.Invoke();
			}
		}

		#endregion

		#region PreallocatedClasses

		/// <summary>
		/// Base for per-path records. Each instance is identified by a stack of parent block
		/// references. The static helpers make a probe of the same concrete type (T needs a
		/// parameterless constructor) and compare it with list entries through MatchesParents.
		/// </summary>
		internal abstract class ParentPathMatcher {
			/// <summary>
			/// A null stack and an empty stack both count as having no parents in HasParents2.
			/// </summary>
			internal System.Collections.Generic.Stack<devDept.Eyeshot.Entities.BlockReference> Parents2;
			public ParentPathMatcher() { }
			public ParentPathMatcher(System.Collections.Generic.Stack<devDept.Eyeshot.Entities.BlockReference> parents) { SetParents(parents); }
			public void SetParents(System.Collections.Generic.Stack<devDept.Eyeshot.Entities.BlockReference> parents) { Parents2 = parents; }
			public bool HasParents2() { return Parents2 != null && Parents2.Count > 0; }
			public bool MatchesParents(ParentPathMatcher other) {
				// A path with parents never matches a path without them. When both sides have
				// stacks, they match only if their elements are equal in enumeration order (top of
				// stack first), using default equality.
				if (HasParents2() && !other.HasParents2() || !HasParents2() && other.HasParents2()) return false;
				return System.Linq.Enumerable.SequenceEqual(Parents2, other.Parents2);
			}
			/// <summary>
			/// Returns false with match set to default when the list is null or the parents stack
			/// is null or empty. Otherwise it returns the first entry in list order whose path
			/// equals parents.
			/// </summary>
			internal static bool TryFindMatch<T>(System.Collections.Generic.Stack<devDept.Eyeshot.Entities.BlockReference> parents, System.Collections.Generic.List<T> list, out T match) where T : ParentPathMatcher, new() {
				match = default(T);
				if (list == null || parents == null || parents.Count == 0) return false;
				T objA = System.Activator.CreateInstance<T>();
				objA.SetParents(parents);
				foreach (T temp in list) { if (objA.MatchesParents(temp)) { match = temp; return true; } }
				return false;
			}
			/// <summary>
			/// Has no null guards, unlike the other helpers. When nothing matches, the probe itself
			/// is appended and returned, so the new entry keeps a reference to the caller's stack
			/// rather than a copy.
			/// </summary>
			internal static T FindOrAdd<T>(System.Collections.Generic.Stack<devDept.Eyeshot.Entities.BlockReference> parents, System.Collections.Generic.List<T> list) where T : ParentPathMatcher, new() {
				T objA = System.Activator.CreateInstance<T>();
				objA.SetParents(parents);
				foreach (T temp in list) { if (objA.MatchesParents(temp)) { return temp; } }
				list.Add(objA);  return objA;
			}
			/// <summary>
			/// Removes only the first matching entry. It returns right after RemoveAt, so the shift
			/// in indexes never affects the loop.
			/// </summary>
			internal static void RemoveMatch<T>(System.Collections.Generic.Stack<devDept.Eyeshot.Entities.BlockReference> parents, System.Collections.Generic.List<T> list) where T : ParentPathMatcher, new() {
				if (list == null || parents == null || parents.Count == 0) return;
				T objA = System.Activator.CreateInstance<T>();
				objA.SetParents(parents);
				for (int i = 0; i < list.Count; i++) { T temp = list[i]; if (objA.MatchesParents(temp)) { list.RemoveAt(i); return; } }
			}
			/// <summary>
			/// Returns the entry whose whole path equals the longest leading run of parents,
			/// counted from the top of the stack. For example, with parents enumerating [A,B,C] and
			/// entries [A], [A,B] and [B], [A] matches first (num=1), [A,B] then matches with 2,
			/// and [B] is skipped because 1 is not greater than 2, so [A,B] is returned. On equal
			/// lengths the earlier entry wins.
			/// </summary>
			internal static T FindBestMatch<T>(System.Collections.Generic.Stack<devDept.Eyeshot.Entities.BlockReference> parents, System.Collections.Generic.List<T> list) where T : ParentPathMatcher, new() {
				if (list == null || parents == null || parents.Count == 0) return default(T);
				// Starting at -1 lets an entry with an empty path (count 0) be chosen. Such an
				// entry matches any query and acts as the fallback.
				int num = -1;
				T objB;
				T objA2 = default(T);
				System.Collections.Generic.Stack<BlockReference> stack;
				foreach (T temp in list) {
					int count = temp.Parents2.Count;
					if (count > num) {
						// Take yields the top count elements, top first. Reversing them before
						// pushing rebuilds a stack that enumerates in that same order. An entry
						// longer than parents gets the whole stack here, so the lengths differ and
						// it cannot match.
						stack = new System.Collections.Generic.Stack<devDept.Eyeshot.Entities.BlockReference>(System.Linq.Enumerable.Reverse(System.Linq.Enumerable.Take(parents, count)));
						objB = System.Activator.CreateInstance<T>(); objB.SetParents(stack);
						if (temp.MatchesParents(objB)) { objA2 = temp; num = count; }
					}
				}
				return objA2;
			}
		}

		/// <summary>
		/// Per-path visibility record. Visible defaults to true when an entry is created, for
		/// example by FindOrAdd.
		/// </summary>
		internal sealed class VisibleParentPath : ParentPathMatcher { internal bool Visible = true; public VisibleParentPath() { } public VisibleParentPath(System.Collections.Generic.Stack<devDept.Eyeshot.Entities.BlockReference> parents) : base(parents) { } }
		/// <summary>
		/// Per-path selectability record. Selectable defaults to true for new entries.
		/// </summary>
		internal sealed class ParentPathSelectable : ParentPathMatcher { internal bool Selectable = true; public ParentPathSelectable() { } public ParentPathSelectable(System.Collections.Generic.Stack<devDept.Eyeshot.Entities.BlockReference> parents) : base(parents) { } }

		/// <summary>
		/// Pairs the visibility and shadow parameter objects so that both travel together as one
		/// state object.
		/// </summary>
		private sealed class EntityShadowContext<T> where T : devDept.Eyeshot.Entities.Entity {
			public Environment.ComputeEntitiesVisibilityParams<T> VisibilityParams;
			public DrawEntitiesShadowParams ShadowParams;
		}

		/// <summary>
		/// Records the fields of a draw-parameter object that a nested pass may change, so that
		/// Restore can put them back afterwards. Only the attributes are cloned. The transformation
		/// and entity list are kept as references, so changes made inside those objects are not
		/// undone.
		/// </summary>
		internal sealed class ParamsSnapshot<T> where T : devDept.Eyeshot.Entities.Entity {
			public Transformation SavedTransformation;
			public IList<T> SavedEntities;
			public GfxAttributes SavedAttributes;
			public bool SavedParentSelected;
			public bool SavedSimplify;
			public float SavedScreenToWorld;
			public bool SavedSelectionFlag;

			/// <summary>
			/// Overload resolution uses the static type. Passing a DrawForSelectionParams typed as
			/// DrawBaseParams skips saving SelectedItemBuilt.
			/// </summary>
			public ParamsSnapshot(Environment.DrawForSelectionParams<T> drawParams) : this((Environment.DrawBaseParams<T>)drawParams) { SavedSelectionFlag = drawParams.SelectedItemBuilt; }
			public ParamsSnapshot(Environment.DrawBaseParams<T> drawParams)
			{
				SavedTransformation = drawParams.GfxParams.Transformation;
				SavedEntities = drawParams.entList;
				// The clone keeps later changes to the live attributes out of the snapshot.
				SavedAttributes = (GfxAttributes)drawParams.GfxParams.Attributes.Clone();
				SavedParentSelected = drawParams.GfxParams.ParentSelected;
				SavedSimplify = drawParams.simplify;
				SavedScreenToWorld = drawParams.GfxParams.ScreenToWorld;
			}
			/// <summary>
			/// Restores the selection flag and then the base fields. As with the constructor, the
			/// base overload alone leaves SelectedItemBuilt untouched.
			/// </summary>
			public void Restore(Environment.DrawForSelectionParams<T> drawParams) { drawParams.SelectedItemBuilt = SavedSelectionFlag; Restore((Environment.DrawBaseParams<T>)drawParams); }
			public void Restore(Environment.DrawBaseParams<T> drawParams)
			{
				drawParams.GfxParams.Transformation = SavedTransformation;
				drawParams.GfxParams.ParentSelected = SavedParentSelected;
				drawParams.entList = SavedEntities;
				// Assigns the saved clone itself, not a fresh copy. If the snapshot is restored
				// twice, both restores share that one object.
				drawParams.GfxParams.Attributes = SavedAttributes;
				drawParams.simplify = SavedSimplify;
				drawParams.GfxParams.ScreenToWorld = SavedScreenToWorld;
			}
		}

		/// <summary>
		/// Value-type snapshot of the rotation mode, the rotation centre and the action mode, read
		/// from an environment and written back by Restore. Because it is a struct, each copy holds
		/// its own saved values.
		/// </summary>
		private struct RotationNavigator
		{
			#region Fields

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public rotationType RotationMode;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public actionType ActionMode3;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public rotationCenterType RotationCenter;

			#endregion

			#region Constructors

			public RotationNavigator(Environment environment)
			{
				RotationMode = environment.RotateSettingsInternal.RotationMode;
				ActionMode3 = environment.ActionMode;
				RotationCenter = environment.RotateSettingsInternal.RotationCenter;
			}

			#endregion

			#region Methods

			internal void Restore(Environment environment)
			{
				environment.RotateSettingsInternal.RotationMode = RotationMode;
				environment.RotateSettingsInternal.RotationCenter = RotationCenter;
				environment.ActionMode = ActionMode3;
			}

			#endregion
		}

		/// <summary>
		/// Keeps two independent last-seen flags. UpdateCursor uses LastState and DetectChange uses
		/// LastValue, so calling one does not affect what the other sees as a transition.
		/// </summary>
		internal sealed class CursorStateTracker
		{
			#region Fields

			internal bool LastValue;
			internal bool LastState;

			#endregion

			#region Methods

			internal void UpdateCursor(Environment environment, bool onCrosshairScrollBar)
			{
				// Acts only on transitions. Moving onto the crosshair scroll bar while not Moving
				// switches to the default cursor. Moving off it while an action is active restores
				// the action's cursor. Repeated calls with the same value change nothing.
				if (!environment.Moving && onCrosshairScrollBar && !LastState)
					environment.UpdateCursor(cursorType.Default);
				else if (!onCrosshairScrollBar && environment.ActionMode != actionType.None && LastState)
					environment.UpdateCursor(environment.GetCursorForAction());

				// Recorded on every call, even when no cursor change was made, so the next call
				// compares against the latest position.
				LastState = onCrosshairScrollBar;
			}

			internal void DetectChange(Environment environment, bool onCrosshairScrollBar, out bool newFocusOnChanged)
			{
				// XOR is true exactly when the value differs from the previous call. Since
				// LastValue starts false, a first call with false reports no change.
				newFocusOnChanged = onCrosshairScrollBar ^ LastValue;
				LastValue = onCrosshairScrollBar;
			}

			#endregion
		}

		#endregion

		#region DerivedClasses

		internal partial class DisplayNamedItem : ColoredWireAttributes
		{
			#region Constructors

			/// <summary>
			/// Stores the label in displayName, which later selects the material when the entity is
			/// not selected.
			/// </summary>
			public DisplayNamedItem(Color back, Color cross, string label, LayerKeyedCollection layerKeyedCollection) : base(back, cross, layerKeyedCollection) { displayName = label; }

			#endregion

			#region Methods

			internal override void ApplyEntityAttributes(Entity entity, Layer layer, MaterialKeyedCollection materialKeyedCollection)
			{
				base.ApplyEntityAttributes(entity, layer, materialKeyedCollection);
				// displayName is passed by reference, so each entity's attribute pass can replace
				// the stored name with one resolved from the entity and layer.
				GfxAttributesRendered.ResolveMaterialName(entity, layer, ref displayName);
			}

			public override object Clone() { return new DisplayNamedItem(this); }
			/// <summary>
			/// The argument is cast to DisplayNamedItem after base.Assign has already run. Any
			/// other GfxAttributes type throws at this point, with the base fields already copied.
			/// </summary>
			public override void Assign(GfxAttributes attributes) { base.Assign(attributes); displayName = ((DisplayNamedItem) attributes).displayName; }
			/// <summary>
			/// Selected entities pass a null name, so displayName plays no part in their material.
			/// Other entities look up their material by displayName.
			/// </summary>
			internal override Material __nce756f67b9417da891dbedfd(MaterialKeyedCollection materials, Material material, bool entitySelected, Environment environment, Entity entity) { if (entitySelected) return GetMaterial(materials, null, Color, material, entitySelected, environment, entity);	return GetMaterial(materials, displayName, Color, material, entitySelected, environment, entity); }
			/// <summary>
			/// Alpha comes from the Diffuse colour of the same material that the method above
			/// returns.
			/// </summary>
			internal override int GetColorAlpha(MaterialKeyedCollection materials, Material material, bool entitySelected, Environment environment, Entity entity) { return __nce756f67b9417da891dbedfd(materials, material, entitySelected, environment, entity).Diffuse.A; }

			#endregion
		}

		/// <summary>
		/// Draws on the stored RenderContext2 and ignores both arguments, so RenderContext2 must be
		/// set before DrawArrowHead is used as a callback.
		/// </summary>
		private sealed class ArrowHeadPainter
		{
			public devDept.Graphics.RenderContextBase RenderContext2;

			public ArrowHeadPainter()
			{
			}

			internal void DrawArrowHead(devDept.Graphics.RenderContextBase renderContext, object data)
			{
				// Open V with its tip at the origin and arms 6 units back along -X and 3 units up
				// and down in Y, so the head points along +X in the current model-view space.
				RenderContext2.DrawLineStrip(new devDept.Geometry.Point3D[3]
				{
					new devDept.Geometry.Point3D(-6.0, -3.0),
					new devDept.Geometry.Point3D(0.0, 0.0),
					new devDept.Geometry.Point3D(-6.0, 3.0)
				});
			}
		}

		/// <summary>
		/// Draw-entities parameters whose inner object is a plain DrawParams built from the
		/// environment's current Parents.
		/// </summary>
		internal sealed class DrawEntitiesWithAttributes : Environment.DrawEntitiesParams
		{
			public DrawEntitiesWithAttributes(Environment environment, Viewport viewport, float toleranceWorld, float toleranceScreen, IList<Entity> list, GfxAttributes attributes, bool parentSelected, bool simplify, ShaderParameters shaderParameters, bool visible, Transformation transformation, selectionStatusType checkForSelection, bool invalidateScreenBuffer) : base(environment, viewport, toleranceWorld, toleranceScreen, list, new DrawParams(environment.Parents), attributes, parentSelected, simplify, shaderParameters, visible, transformation, checkForSelection, invalidateScreenBuffer) { }
		}

		/// <summary>
		/// Colour attributes whose wire colour always follows the resolved fill colour.
		/// </summary>
		internal sealed class DefaultColorAttributes : ColoredWireAttributes
		{
			public DefaultColorAttributes() { }
			protected DefaultColorAttributes(DefaultColorAttributes source) : base((ColoredWireAttributes)source) { }
			public DefaultColorAttributes(Color back, Color cross, LayerKeyedCollection layerKeyedCollection) : base(back, cross, layerKeyedCollection) { }

			internal override void ApplyEntityAttributes(Entity entity, Layer layer, MaterialKeyedCollection materialKeyedCollection)
			{
				base.ApplyEntityAttributes(entity, layer, materialKeyedCollection);
				// Runs after the base resolution, so it overwrites any wire colour that the base
				// pass set.
				WireColor = Color;
			}

			public override object Clone() { return new DefaultColorAttributes(this); }
		}

		/// <summary>
		/// Same construction as DrawEntitiesWithAttributes. The type parameter only narrows the
		/// accepted attributes type at compile time.
		/// </summary>
		internal sealed class GenericDrawEntitiesParams<GfxAttr> : Environment.DrawEntitiesParams where GfxAttr : Environment.GfxAttributes
		{
			public GenericDrawEntitiesParams(Environment environment, Viewport viewport, float toleranceWorld, float toleranceScreen, IList<Entity> list, GfxAttr attributes, bool parentSelected, bool simplify, ShaderParameters shaderParameters, bool visible, Transformation transformation, selectionStatusType checkForSelection, bool invalidateScreenBuffer) : base(environment, viewport, toleranceWorld, toleranceScreen, list, new DrawParams(environment.Parents), attributes, parentSelected, simplify, shaderParameters, visible, transformation, checkForSelection, invalidateScreenBuffer) { }
		}

		internal sealed class NestedEntity : Entity
		{
			#region Fields

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private Transformation parentTransform;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal Entity InnerEntity;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal Stack<BlockReference> ParentStack = new Stack<BlockReference>();

			#endregion

			#region Constructors

			public NestedEntity(SelectedItem selectedItem, LayerKeyedCollection layers, BlockKeyedCollection blocks, MaterialKeyedCollection materials)
			{
				parentTransform = new Identity();
				// The selected item must be an Entity, otherwise this cast throws.
				InnerEntity = (Entity)selectedItem.Item;

				entityNature = InnerEntity.entityNature;

				Color = InnerEntity.Color;
				ColorMethod = InnerEntity.ColorMethod;

				MaterialName = InnerEntity.MaterialName;

				LineWeight = InnerEntity.LineWeight;
				LineWeightMethod = InnerEntity.LineWeightMethod;

				LineTypeName = InnerEntity.LineTypeName;
				LineTypeMethod = InnerEntity.LineTypeMethod;
				LineTypeScale = InnerEntity.LineTypeScale;

				LayerName = InnerEntity.LayerName;

				var attributes = new GfxAttributesRendered(layers);
				if (selectedItem.Parents.Count > 0)
				{
					// Reversing before pushing makes the new stack enumerate in the same order as
					// selectedItem.Parents, so ParentStack is an independent copy.
					ParentStack = new Stack<BlockReference>(selectedItem.Parents.Reverse());

					foreach (var p in ParentStack)
					{
						// Each parent's full transform is multiplied on the left. For parents
						// enumerating [A,B], the result is B*A*Identity, so the first enumerated
						// parent's transform is the rightmost factor.
						parentTransform = p.GetFullTransformation(blocks) * parentTransform;

						attributes.ApplyEntityAttributes(p, layers[p.LayerName], materials);
					}
				}
				// The entity's own attributes are applied last, after every parent, on the same
				// accumulator.
				attributes.ApplyEntityAttributes(this, layers[LayerName], materials);

				Color = attributes.Color;

				MaterialName = attributes.MaterialName;

				LineWeight = attributes.LineWeight;

				LineTypeName = attributes.LineTypeName;

				// With every method set to byEntity, later attribute passes take the values baked
				// in above instead of resolving them again through layer or parents.
				ColorMethod = colorMethodType.byEntity;
				LineTypeMethod = colorMethodType.byEntity;
				LineWeightMethod = colorMethodType.byEntity;
			}

			#endregion

			#region Methods-Helper

			internal delegate void DrawAction<T>(T drawParams) where T : DrawParams;

			/// <summary>
			/// Wraps one inner draw call. It pushes the model view and applies parentTransform,
			/// then swaps in ParentStack for the duration of the call. Buffered lines are flushed
			/// before Parents is restored and the model view popped, so lines the inner entity
			/// queued are emitted under the nested transform.
			/// </summary>
			private void DrawWithParents<T>(DrawAction<T> drawAction, T drawParams) where T : DrawParams
			{
				drawParams.RenderContext.PushModelView();
				drawParams.RenderContext.MultMatrixModelView(parentTransform);
				var parents = drawParams.Parents;
				drawParams.Parents = ParentStack;
				drawAction(drawParams);
				drawParams.RenderContext.EndDrawBufferedLines();
				drawParams.Parents = parents;
				drawParams.RenderContext.PopModelView();
			}

			internal override SelectionInfoItem GetSelectionInfoItem()
			{
				return InnerEntity.GetSelectionInfoItem();
			}

			internal override List<SelectionInfoItem> GetSelectionInfoItems()
			{
				return InnerEntity.GetSelectionInfoItems();
			}

			internal override bool IsSelectedWithParents(Stack<BlockReference> parents, selectionStatusType checkForSelection)
			{
				// Ignores the parents argument and checks selection along the proxy's own
				// ParentStack.
				return InnerEntity.IsSelectedWithParents(ParentStack, checkForSelection);
			}

			#endregion

			#region Methods-Graphics Draw

			protected internal override bool SelectedInternal()
			{
				return InnerEntity.SelectedInternal();
			}

			protected internal override void Draw(DrawParams data)
			{
				DrawWithParents(InnerEntity.Draw, data);
			}

			protected internal override void DrawEdges(DrawParams data)
			{
				DrawWithParents(InnerEntity.DrawEdges, data);
			}

			protected internal override void DrawSilhouettes(DrawSilhouettesParams data)
			{
				// Silhouettes also take the parent transform through data.Transformation,
				// alongside the model-view push in DrawWithParents. The previous value is put back
				// afterwards.
				var oldTransformation = data.Transformation;

				data.Transformation *= parentTransform;

				DrawWithParents(InnerEntity.DrawSilhouettes, data);

				data.Transformation = oldTransformation;
			}

			protected internal override void Render(RenderParams data)
			{
				DrawWithParents(InnerEntity.Render, data);
			}

			protected internal override void DrawIsocurves(DrawParams data)
			{
				DrawWithParents(InnerEntity.DrawIsocurves, data);
			}

			protected internal override void DrawFlatSelected(DrawParams data)
			{
				DrawWithParents(InnerEntity.DrawFlatSelected, data);
			}

			protected internal override void DrawForSelectionFaces(GfxDrawForSelectionParams data)
			{
				DrawWithParents(InnerEntity.DrawForSelectionFaces, data);
			}

			protected internal override void DrawForSelectionEdges(GfxDrawForSelectionParams data)
			{
				DrawWithParents(InnerEntity.DrawForSelectionEdges, data);
			}

			protected internal override void DrawForSelectionVertices(GfxDrawForSelectionParams data)
			{
				DrawWithParents(InnerEntity.DrawForSelectionVertices, data);
			}

			protected internal override void DrawSelectedVertices(DrawParams data)
			{
				DrawWithParents(InnerEntity.DrawSelectedVertices, data);
			}

			/// <summary>
			/// Line-weight setup is forwarded directly, with no transform or parent swap.
			/// </summary>
			protected internal override void SetLineWeightForSilhouettes(DrawSilhouettesParams data)
			{
				InnerEntity.SetLineWeightForSilhouettes(data);
			}

			protected internal override void SetLineWeightForEdges(DrawEdgesParams data)
			{
				InnerEntity.SetLineWeightForEdges(data);
			}

			#endregion

			#region Methods

			protected internal override bool IsVisibleAndInFrustum(Stack<BlockReference> parents, LayerKeyedCollection layers, attributeReferenceVisibilityType attributeReferenceVisibility)
			{
				// Uses ParentStack rather than the parents argument, so the frustum test follows
				// the selected instance's path.
				return InnerEntity.IsVisibleAndInFrustum(ParentStack, layers, attributeReferenceVisibility);
			}

			protected internal override bool IsVisible(Stack<BlockReference> parents, LayerKeyedCollection layers, attributeReferenceVisibilityType attributeReferenceVisibility)
			{
				// Unlike the frustum check above, this passes the caller's parents through.
				return InnerEntity.IsVisible(parents, layers, attributeReferenceVisibility);
			}

			protected internal override bool GetAllVertices(TraversalParams traversalParams, out IList<Point3D> vertexCollection)
			{
				return InnerEntity.GetAllVertices(traversalParams, out vertexCollection);
			}

			protected internal override bool ComputeBoundingBox(TraversalParams traversalParams, out Point3D boundingBoxMin, out Point3D boundingBoxMax)
			{
				// Pushing the parent transform makes the inner box come out in the parents' space.
				// The pop keeps traversalParams balanced for the caller.
				traversalParams.PushTransformation(parentTransform);

				var b = InnerEntity.ComputeBoundingBox(traversalParams, out boundingBoxMin, out boundingBoxMax);

				traversalParams.PopTransformation();

				return b;
			}

			protected internal override void ComputeOffsetOnCameraAxes(OffsetOnCameraAxesParams parameters)
			{
				// Same push and pop pattern as ComputeBoundingBox, so the camera-axis offsets
				// include the parent placement.
				parameters.PushTransformation(parentTransform);

				InnerEntity.ComputeOffsetOnCameraAxes(parameters);

				parameters.PopTransformation();
			}

			#endregion
		}

		/// <summary>
		/// Resolves colour and material from an entity or its layer and records the material's wire
		/// colour, environment intensity and environment map for rendering.
		/// </summary>
		internal sealed class MaterialGfxAttributes : GfxAttributesColor
		{
			#region Fields

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public float EnvironmentIntensity;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Color MaterialWireColor;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public Material Material;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public IEnvironment EnvironmentMap;

			#endregion

			#region Constructors

			protected MaterialGfxAttributes(MaterialGfxAttributes source)
			{
				CopyFrom(source);
			}
			public MaterialGfxAttributes(Color currentColor, LayerKeyedCollection layerKeyedCollection, Environment environment) : base(currentColor, layerKeyedCollection)
			{
				MaterialWireColor = Color;
				// With no environment, EnvironmentMap stays null until a material supplies a
				// texture.
				EnvironmentMap = environment != null ? environment.graphicsEnvironment : null;
			}
			[Obsolete("Use the constructor with the default color instead.")]
			public MaterialGfxAttributes(LayerKeyedCollection layerKeyedCollection, Environment environment) : this(Color.Black, layerKeyedCollection, environment) { }

			#endregion

			#region Methods

			/// <summary>
			/// Used by the copy constructor. It copies Material as well, which AssignMaterial does
			/// not.
			/// </summary>
			protected internal void CopyFrom(MaterialGfxAttributes source)
			{
				Init(source);
				MaterialWireColor = source.MaterialWireColor;
				EnvironmentIntensity = source.EnvironmentIntensity;
				EnvironmentMap = source.EnvironmentMap;
				Material = source.Material;
			}

			public bool HasTransparentMaterial()
			{
				return Material != null && Material.IsTransparent();
			}

			internal override void ApplyEntityAttributes(Entity entity, Layer layer, MaterialKeyedCollection materialKeyedCollection)
			{
				string text = null;
				// Any colour method other than byEntity or byLayer returns early, leaving every
				// field as the previous entity left it.
				switch (entity.ColorMethod)
				{
					case colorMethodType.byEntity:
						Color = entity.Color;
						text = entity.MaterialName;
						break;
					case colorMethodType.byLayer:
						Color = layer.Color;
						text = layer.MaterialName;
						break;
					default:
						return;
				}
				// TryGetValue writes straight into the Material field.
				if (!string.IsNullOrEmpty(text) && materialKeyedCollection.TryGetValue(text, out Material))
				{
					MaterialWireColor = Material.WireColor;
					EnvironmentIntensity = Material.Environment;
					// A material without an environment texture keeps the current EnvironmentMap.
					// A texture set by an earlier entity therefore carries over to later ones.
					if (Material.EnvironmentMappingTexture != null)
						EnvironmentMap = Material.EnvironmentMappingTexture;
				}
				else
				{
					MaterialWireColor = Color;
					// Needed when the name is empty, because the lookup is then skipped and
					// Material would keep the previous entity's value.
					Material = null;
				}
			}

			public override object Clone()
			{
				return new MaterialGfxAttributes(this);
			}

			/// <summary>
			/// Copies the base state and the three material-derived values but leaves Material
			/// itself unchanged.
			/// </summary>
			public void AssignMaterial(MaterialGfxAttributes source)
			{
				base.Assign(source);
				MaterialWireColor = source.MaterialWireColor;
				EnvironmentIntensity = source.EnvironmentIntensity;
				EnvironmentMap = source.EnvironmentMap;
			}

			#endregion
		}

		internal sealed class DrawDirectionEntitiesParams : Environment.DrawEntitiesParams
		{
			/// <summary>
			/// Same as the other draw-entities parameters, but the inner object is a
			/// DrawDirectionParams.
			/// </summary>
			public DrawDirectionEntitiesParams(Environment environment, Viewport viewport, float toleranceWorld, float toleranceScreen, IList<Entity> list, GfxAttributes attributes, bool parentSelected, bool simplify, ShaderParameters shaderParameters, bool visible, Transformation transformation, selectionStatusType checkForSelection, bool invalidateScreenBuffer) : base(environment, viewport, toleranceWorld, toleranceScreen, list, new DrawDirectionParams(environment.Parents), attributes, parentSelected, simplify, shaderParameters, visible, transformation, checkForSelection, invalidateScreenBuffer) { }
		}

		/// <summary>
		/// Resolves only the line type. It does not call the base, and AssignColor is a no-op, so
		/// colour is never changed through this type.
		/// </summary>
		internal class EntityColorizerBase : ColoredWireAttributes
		{
			public EntityColorizerBase() { }
			protected EntityColorizerBase(EntityColorizerBase source) : base((ColoredWireAttributes)source) { }
			public EntityColorizerBase(Color back, Color cross, LayerKeyedCollection layerKeyedCollection) : base(back, cross, layerKeyedCollection) { }

			internal override void ApplyEntityAttributes(Entity entity, Layer layer, MaterialKeyedCollection materialKeyedCollection)
			{
				// Line-type methods other than byEntity and byLayer leave LineTypeName unchanged.
				switch (entity.LineTypeMethod)
				{
					case colorMethodType.byEntity:
						LineTypeName = entity.LineTypeName;
						break;
					case colorMethodType.byLayer:
						LineTypeName = layer.LineTypeName;
						break;
				}
			}

			public override object Clone() { return new EntityColorizerBase(this); }

			public override void AssignColor(Color color) { }
		}

		internal sealed class DrawEdgesEntitiesParams : Environment.DrawEntitiesParams
		{
			/// <summary>
			/// Passes edgesLineWeight into the inner DrawEdgesParams. All other arguments go to the
			/// base unchanged.
			/// </summary>
			public DrawEdgesEntitiesParams(Environment environment, Viewport viewport, float edgesLineWeight, float toleranceWorld, float toleranceScreen, IList<Entity> list, GfxAttributes attributes, bool parentSelected, bool simplify, ShaderParameters shaderParameters, bool visible, Transformation transformation, selectionStatusType checkForSelection, bool invalidateScreenBuffer) : base(environment, viewport, toleranceWorld, toleranceScreen, list, new DrawEdgesParams(edgesLineWeight, environment.Parents), attributes, parentSelected, simplify, shaderParameters, visible, transformation, checkForSelection, invalidateScreenBuffer) { }
		}

		internal sealed class DrawSilhouettesEntitiesParams : Environment.DrawEntitiesParams
		{
			/// <summary>
			/// Silhouette passes run with a world tolerance of 0 and visible set to false.
			/// </summary>
			public DrawSilhouettesEntitiesParams(Environment environment, Viewport viewport, float toleranceScreen, IList<Entity> list, GfxAttributes attributes, bool parentSelected, bool simplify, ShaderParameters shaderParameters, Transformation transformation, double[] modelViewProj, int[] viewFrame, selectionStatusType checkForSelection, bool invalidateScreenBuffer, float silhouetteThickness, float edgeThickness) : base(environment, viewport, 0f, toleranceScreen, list, new DrawSilhouettesParams(environment.Parents), attributes, parentSelected, simplify, shaderParameters, false, transformation, checkForSelection, invalidateScreenBuffer)
			{
				// The cast relies on GfxParams being the DrawSilhouettesParams instance given to
				// the base constructor.
				DrawSilhouettesParams drawSilhouettesParams = (DrawSilhouettesParams)GfxParams;
				drawSilhouettesParams.ModelViewProj = modelViewProj;
				drawSilhouettesParams.ViewFrame = viewFrame;
				drawSilhouettesParams.Blocks = environment.GetAllBlocks();
				drawSilhouettesParams.ProjectionMode = viewport.Camera.ProjectionMode;
				drawSilhouettesParams.SilhoThickness = silhouetteThickness;
				drawSilhouettesParams.EdgeThickness = edgeThickness;
			}
		}

		/// <summary>
		/// Wireframe parameters that also carry the callbacks for the flat-shading passes. Only
		/// WireShaderPass is set here. The other callbacks are assigned by whoever builds the
		/// object.
		/// </summary>
		internal sealed class DrawFlatParams : DrawWireframeParams
		{
			#region Delegates

			public delegate void MulticolorCallback(shaderPrimitiveType primitiveType, DrawParams drawParams, Color color, string materialName, Color wireColor, bool selected, bool drawEdges);

			#endregion

			#region Fields

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public DrawFlatParams.MulticolorCallback PrimitiveDrawer;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public DrawEntityShaderCallback WireShaderPass;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public DrawEntityShaderCallback TransparentShaderPass;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public DrawEntityWireCallback LabelPass;

			#endregion

			#region Constructors

			public DrawFlatParams(Environment environment, Viewport viewport, float toleranceWorld, float toleranceScreen, IList<Entity> list, GfxAttributesWire attributes, bool parentSelected, bool simplify, ShaderParameters shaderParameters, DrawEntityShaderCallback wireShaderPass, bool visible, Transformation transformation, selectionStatusType checkForSelection, bool invalidateScreenBuffer) : base(environment, viewport, toleranceWorld, toleranceScreen, list, attributes, parentSelected, simplify, shaderParameters, visible, transformation, checkForSelection, invalidateScreenBuffer)
			{
				WireShaderPass = wireShaderPass;
			}

			#endregion
		}

		/// <summary>
		/// Holds the mouse event so that IsHit can serve as a per-toolbar predicate. It passes the
		/// cursor's X and Y to toolBar.tcg and returns that result.
		/// </summary>
		private sealed class ToolBarHitTester
		{
			public MouseEventArgs MouseArgs;

			public ToolBarHitTester()
			{
			}

			internal bool IsHit(ToolBar toolBar)
			{
				return toolBar.tcg(MouseArgs.X, MouseArgs.Y);
			}
		}

		/// <summary>
		/// Named-material attributes whose wire colour always follows the resolved colour.
		/// </summary>
		internal sealed class DefaultMaterialAttributes : DisplayNamedItem
		{
			public DefaultMaterialAttributes() { }
			protected DefaultMaterialAttributes(DefaultMaterialAttributes attributes) : base((DisplayNamedItem)attributes) { }
			public DefaultMaterialAttributes(Color back, Color cross, string label, LayerKeyedCollection layerKeyedCollection) : base(back, cross, label, layerKeyedCollection) { }

			internal override void ApplyEntityAttributes(Entity entity, Layer layer, MaterialKeyedCollection materialKeyedCollection)
			{
				base.ApplyEntityAttributes(entity, layer, materialKeyedCollection);
				WireColor = Color;
			}

			public override object Clone() { return new DefaultMaterialAttributes(this); }
		}

		internal sealed class WireMaterialAttributes : Environment.GfxAttributesWire
		{
			protected internal WireMaterialAttributes(GfxAttributesWire source) : base(source) { }
			public WireMaterialAttributes(LayerKeyedCollection layerKeyedCollection) : base(layerKeyedCollection) { }

			/// <summary>
			/// After the base pass, the material name is resolved locally. If a material with that
			/// name exists, its wire colour replaces Color. Otherwise Color keeps the base result.
			/// </summary>
			internal override void ApplyEntityAttributes(Entity entity, Layer layer, MaterialKeyedCollection materialKeyedCollection)
			{
				base.ApplyEntityAttributes(entity, layer, materialKeyedCollection);
				string labelText = null;
				GfxAttributesRendered.ResolveMaterialName(entity, layer, ref labelText);

				if (!string.IsNullOrEmpty(labelText) && materialKeyedCollection.TryGetValue(labelText, out Material material))	
					Color = material.WireColor;				
			}

			public override object Clone() { return new WireMaterialAttributes(this); }
		}

		/// <summary>
		/// Left unsealed because DrawFlatParams derives from it. The inner object is a plain
		/// DrawParams.
		/// </summary>
		internal class DrawWireframeParams : Environment.DrawEntitiesParams
		{
			public DrawWireframeParams(Environment environment, Viewport viewport, float toleranceWorld, float toleranceScreen, IList<Entity> list, GfxAttributesWire attributes, bool parentSelected, bool simplify, ShaderParameters shaderParameters, bool visible, Transformation transformation, selectionStatusType checkForSelection, bool invalidateScreenBuffer) : base(environment, viewport, toleranceWorld, toleranceScreen, list, new DrawParams(environment.Parents), attributes, parentSelected, simplify, shaderParameters, visible, transformation, checkForSelection, invalidateScreenBuffer) { }
		}

		/// <summary>
		/// Hidden-line parameters built on a RenderParams inner object. The pass callbacks and
		/// flags are filled in by the caller after construction.
		/// </summary>
		internal sealed class HiddenLinesDrawParams : Environment.DrawEntitiesParams
		{
			/// <summary>
			/// The handler reports through handled whether it dealt with the entity, and it may
			/// replace the entity through the ref parameter.
			/// </summary>
			internal delegate bool HiddenLinesCallback(HiddenLinesDrawParams drawParams, out bool handled, ref Entity entity, bool invalidateScreenBuffer);

			#region Fields

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public bool HasTransparentEntities;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public DrawEntityShaderCallback OpaqueShaderPass;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public DrawEntityShaderCallback LineShaderPass;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public DrawEntityShaderCallback SilhouetteShaderPass;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public HiddenLinesCallback TransparentHandler;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public ShaderParameters ShaderSettings;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public DrawTransparentEntityRenderedDelegate TransparentRenderCallback;

			#endregion

			#region Constructors

			public HiddenLinesDrawParams(Environment environment, Viewport viewport, float toleranceWorld, float toleranceScreen, IList<Entity> entityCollection, ColoredWireAttributes attributes, bool parentSelected, bool simplify, ShaderParameters shaderParameters, bool visible, Transformation transformation, selectionStatusType checkForSelection, bool invalidateScreenBuffer) : base(environment, viewport, toleranceWorld, toleranceScreen, entityCollection, new RenderParams(environment.Parents), attributes, parentSelected, simplify, shaderParameters, visible, transformation, checkForSelection, invalidateScreenBuffer)
			{
			}

			#endregion
		}

		/// <summary>
		/// Holds a single static instance whose methods can be bound once as delegates. The static
		/// Func fields are not assigned in this type.
		/// </summary>
		[Serializable]
		private sealed class PredicateCache
		{
			#region Methods

			internal bool IsToolBarVisible(ToolBar toolBar)
			{
				return toolBar.Visible;
			}

			internal int GetDelegateKey(KeyValuePair<int, Delegate> entry)
			{
				return entry.Key;
			}

			#endregion

			#region Fields

			public readonly static PredicateCache Instance;
			public static Func<Entity, bool> EntityFilter;
			public static Func<ToolBar, bool> ToolBarFilter;
			public static Func<KeyValuePair<int, Delegate>, int> DelegateKeySelector;

			#endregion

			#region Constructors

			static PredicateCache()
			{
				Instance = new PredicateCache();
			}

			public PredicateCache()
			{
			}

			#endregion
		}

		/// <summary>
		/// Holds a tag and its reference so that MatchesTag can be used as an entity predicate.
		/// </summary>
		private sealed class AttributeMatch
		{
			public KeyValuePair<string, AttributeReference> TagReference;

			public AttributeMatch()
			{
			}

			internal bool MatchesTag(Entity entity)
			{
				devDept.Eyeshot.Entities.Attribute attribute = entity as devDept.Eyeshot.Entities.Attribute;
				// Only Attribute entities can match, and the tag comparison uses string equality,
				// which is case-sensitive.
				return attribute != null && attribute.Tag == TagReference.Key;
			}
		}

		/// <summary>
		/// Resolves only Color. The colour comes from the entity or the layer according to the
		/// colour method, and a named material's wire colour replaces it when that material exists.
		/// </summary>
		internal sealed class ColorMethodAttributes : Environment.GfxAttributesColor
		{
			public ColorMethodAttributes() { }
			protected ColorMethodAttributes(GfxAttributesColor attributes) : base(attributes) { }
			public ColorMethodAttributes(Color currentColor, LayerKeyedCollection layerKeyedCollection) : base(currentColor, layerKeyedCollection) { }
			[Obsolete("Use the constructor with the default color instead.")]
			public ColorMethodAttributes(LayerKeyedCollection layerKeyedCollection) : this(Color.Black, layerKeyedCollection) { }

			internal override void ApplyEntityAttributes(Entity entity, Layer layer, MaterialKeyedCollection materialKeyedCollection)
			{
				string labelText = null;
				switch (entity.ColorMethod)
				{
					case colorMethodType.byEntity:
						Color = entity.Color;
						labelText = entity.MaterialName;
						break;
					case colorMethodType.byLayer:
						Color = layer.Color;
						labelText = layer.MaterialName;
						break;
					// Other colour methods return with Color unchanged from the previous entity.
					default:
						return;
				}
				if (!string.IsNullOrEmpty(labelText)
					&& materialKeyedCollection.TryGetValue(labelText, out Material material))
				{
					Color = material.WireColor;
				}
			}

			public override object Clone() { return new ColorMethodAttributes(this); }
		}

		#endregion
	}
}
