/*
 * Applies sub-item selection (vertices, edges, faces, sub-curves, contours, sketch curves) to
 * entities during a pick, and fills the added and removed lists of a SelectionChangedEventArgs.
 * Each of the two core methods first walks the ignore list, clearing sub-item flags and recording
 * what was deselected. It then walks the selected list, picks sub-items inside the selection
 * rectangle on each entity, and records the changes that result. Selection state lives in
 * per-entity SelectionInfo lists keyed by parent chain, which are created and preallocated on
 * demand before flags are applied. ApplyItemSelection follows SelectionFilter, while the generic
 * ApplySubItemSelection takes an explicit mode and handles only Brep vertices or edges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Windows.Forms;
using devDept.Serialization;
using devDept.Graphics;

namespace devDept.Eyeshot.Control {
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager {

		#region ApplyItemSelection
		/// <summary>
		/// Core selection, used by both single and multiple selection.
		/// </summary>
		private void ApplyItemSelection(Viewport viewport, System.Drawing.Rectangle tempSelectionRegion, bool area, bool rubberBand, SelectionChangedEventArgs e, bool contextMenuSelection, selectionStatusType status, List<SelectedItem> selectedList, List<SelectedItem> ignoreList, List<SelectedItem> topLevelSelectedItems) {
			// The lists whose content needs to be updated, used by both single and multiple selection.
			var addedItems = new List<SelectedItem>();
			var removedItems = new List<SelectedItem>();

			// Computed once before the loop. When a custom filter is present, an entity with no
			// cleared children is not added to removedItems, so only sub-item deselections are
			// reported.
			bool noCustomFilter = !HasCustomSelectionFilter();

			// First pass: entities in the ignore list lose their sub-item selection. For each one,
			// the cleared sub-items of every kind the filter allows are gathered in temp0.
			foreach (var selectedItem in ignoreList) {
				var temp0 = new List<SelectedSubItem>();

				if (selectedItem.Item is Brep) {
					Brep brep = (Brep)selectedItem.Item;	// cache

					// Vertices
					if ((SelectionFilter & selectionFilterType.Vertex) != 0) {
						SelectionInfoSubItems temp = null;
						// FindInstance looks up the selection info matching this parent chain. A
						// null result means this instance has no tracked sub-items, so nothing is
						// cleared.
						if ((temp = SelectionInfoItemBase.FindInstance(selectedItem.Parents, brep, null, brep.VerticesSelectionInfo)) != null) {
							temp0.AddRange(Entity.ClearChildrenItemsSelection<SelectedVertex>(status, selectedItem.Parents, selectedItem.Item, temp.SubItems, 0));
						}
					}

					// Edges
					if ((SelectionFilter & selectionFilterType.Edge) != 0) {
						SelectionInfoSubItems temp = null;
						if ((temp = SelectionInfoItemBase.FindInstance(selectedItem.Parents, brep, null, brep.EdgesSelectionInfo)) != null) {
							temp0.AddRange(Entity.ClearChildrenItemsSelection<SelectedEdge>(status, selectedItem.Parents, selectedItem.Item, temp.SubItems, 0));
						}
					}

					// Faces
					if ((SelectionFilter & selectionFilterType.Face) != 0) {
						SelectionInfoSubItems temp = null;
						if ((temp = SelectionInfoItemBase.FindInstance(selectedItem.Parents, brep, null, brep.FacesSelectionInfo)) != null) {
							temp0.AddRange(Entity.ClearChildrenItemsSelection<SelectedFace>(status, selectedItem.Parents, selectedItem.Item, temp.SubItems, 0));
						}

						// Inner faces.
						var temp2 = SelectionInfoItemBase.FindInstanceOrCreate(selectedItem.Parents, brep, null, brep.InnerFacesSelectionInfo, -1, brep.Inners);
						// Unlike FindInstance, FindInstanceOrCreate creates the info if it is
						// missing. Inner faces are held as one sub-item list per inner, and they
						// are cleared with parent index i + 1, while the outer faces above use 0.
						if (temp2 != null) {
							for (int i = 0; i < brep.Inners.Length; i++) {
								var parent = i + 1;
								temp0.AddRange(Entity.ClearChildrenItemsSelection<SelectedFace>(status, selectedItem.Parents, selectedItem.Item, temp2.SubItems[i], parent));
							}
						}
					}

					// The Brep's selection mode is reset whether or not anything was cleared.
					brep.ResetSelectionMode();
				}
				else if (selectedItem.Item is CompositeCurve) {
					var composite = selectedItem.Item as CompositeCurve;

					// SubCurves
					if (SelectionFilter == selectionFilterType.SubCurve) {
						// SubCurve and Contour are tested with equality, not bitwise. These
						// branches therefore run only when the filter is exactly that single
						// value.
						SelectionInfoSubItems temp = null;
						if ((temp = SelectionInfoItemBase.FindInstance(selectedItem.Parents, composite, null, composite.SubCurvesSelectionInfo)) != null) {
							temp0.AddRange(Entity.ClearChildrenItemsSelection<SelectedSubCurve>(status, selectedItem.Parents, selectedItem.Item, temp.SubItems, 0));
						}
					}
				}
				else if (selectedItem.Item is Region region) {

					// Contours
					if (SelectionFilter == selectionFilterType.Contour) {
						var temp = SelectionInfoItemBase.FindInstance(selectedItem.Parents, region, null, region.SubContoursSelectionInfo);

						if (temp != null)
							temp0.AddRange(Entity.ClearChildrenItemsSelection<SelectedSubCurve>(status, selectedItem.Parents, selectedItem.Item, temp.SubItems, 0));
					}
				}
				else if(selectedItem.Item is SketchEntity sketchEntity) {

					// SketchCurves
					if ((SelectionFilter & selectionFilterType.SketchCurve) != 0 || (SelectionFilter & selectionFilterType.SketchCurveClosed) != 0) {
						SelectionInfoSubItems temp = null;
						if ((temp = SelectionInfoItemBase.FindInstance(selectedItem.Parents, sketchEntity, null, sketchEntity.SketchCurvesSelectionInfo)) != null) {
							temp0.AddRange(Entity.ClearChildrenItemsSelection<SelectedSketchCurve>(status, selectedItem.Parents, selectedItem.Item, temp.SubItems, 0));
						}
					}
				}
				else if (selectedItem.Item is ISelectableSubItems selectableEntity)
					selectableEntity.ResetSelectionMode();

				// If any children were cleared, those sub-items are reported. Otherwise the entity
				// itself is reported as removed so that it is still notified.
				if (temp0.Count > 0)
					removedItems.AddRange(temp0);
				else {
					if (noCustomFilter)
						removedItems.Add(selectedItem);	// notify the entity since no children are selected.
				}
			}

			// Second pass: each entity in selectedList is picked sub-item by sub-item inside
			// tempSelectionRegion. TryGetEntityParts limits this to Brep, CompositeCurve, Region
			// and SketchEntity items.
			for (int i = 0; i < selectedList.Count; i++) {
				var selectedItem = selectedList[i];
				if (TryGetEntityParts(selectedItem, out Brep brep, out CompositeCurve composite, out Region region, out SketchEntity sketch)) {
					// Select
					var items = new List<Entity>();

					// An item with a non-empty Parents chain is wrapped in a NestedEntity before
					// picking, while a top-level item is picked directly.
					if (selectedItem.Parents.Count > 0)
						items.Add(new NestedEntity(selectedItem, this.Layers, this.Blocks, this.Materials, true));
					else
						items.Add((Entity)selectedItem.Item);

					// mode translates the SelectionFilter flags into the SubItemKind used both by
					// picking and by the branches below.
					SubItemKind mode = ToSelectionFilterFlags(SelectionFilter);

					SelectedItem[] selectedItemsInBox;
					PickIndicesInRectangle(ActiveViewport(), tempSelectionRegion, area, items, mode, false, false, false, out selectedItemsInBox);

					// An empty pick skips every flag update for this entity, and its SelectionMode
					// is left untouched.
					if(selectedItemsInBox.Length != 0) {
						SelectionInfoSubItems brepUnityVertexInfo = null;
						SelectionInfoSubItems brepUnityEdgeInfo = null;
						SelectionInfoSubItems brepUnityFaceInfo = null;
						SelectionInfoSubItems unityCurveInfo = null;
						SelectionInfoSubItems contourInfo = null;
						SelectionInfoSubItems sketchCurveInfo = null;
						SelectionInfoSubItemsArray faceInnerInfo = null;

						// temp collects every selection info list of the kinds in use.
						// IsAnySelected later checks it to decide whether anything remains
						// selected on the entity.
						var temp = new List<SelectionInfoSubItems>();

						// The CompositeCurve and Region modes are exclusive. Otherwise the Brep
						// and sketch flags are tested independently, so a mode combining vertex
						// and edge prepares both infos.
						if (mode == SubItemKind.BrepUnity_Curve) {
							// The info for this parent chain is created if missing, and the
							// SubItems null check then allocates one slot per curve, for example 5
							// curves give 5 slots.
							unityCurveInfo = SelectionInfoItemBase.FindInstanceOrCreate(selectedItem.Parents, composite, null, composite.SubCurvesSelectionInfo, composite.CurveList.Count, null);
							temp.AddRange(composite.SubCurvesSelectionInfo);

							// Preallocate
							if (unityCurveInfo.SubItems == null)
								unityCurveInfo.InitSubItems(composite.CurveList.Count);
						}
						else if(mode == SubItemKind.BrepUnity_Contour) {
							contourInfo = SelectionInfoItemBase.FindInstanceOrCreate(selectedItem.Parents, region, null, region.SubContoursSelectionInfo, region.ContourList.Count, null);
							temp.AddRange(region.SubContoursSelectionInfo);

							// Preallocate
							if (contourInfo.SubItems == null)
								contourInfo.InitSubItems(region.ContourList.Count);
						}
						else {
							if ((mode & SubItemKind.BrepUnity_Vertex) != 0) {
								brepUnityVertexInfo = SelectionInfoItemBase.FindInstanceOrCreate(selectedItem.Parents, brep, null, brep.VerticesSelectionInfo, ((Entity)brep).Vertices.Length, null);
								temp.AddRange(brep.VerticesSelectionInfo);

								// Preallocate
								if (brepUnityVertexInfo.SubItems == null)
									brepUnityVertexInfo.InitSubItems(((Entity)brep).Vertices.Length);
							}

							if ((mode & SubItemKind.BrepUnity_Edge) != 0) {
								brepUnityEdgeInfo = SelectionInfoItemBase.FindInstanceOrCreate(selectedItem.Parents, brep, null, brep.EdgesSelectionInfo, brep.Edges.Length, null);
								temp.AddRange(brep.EdgesSelectionInfo);

								// Preallocate
								if (brepUnityEdgeInfo.SubItems == null)
									brepUnityEdgeInfo.InitSubItems(brep.Edges.Length);
							}

							if ((mode & SubItemKind.BrepUnity_Face) != 0) {
								brepUnityFaceInfo = SelectionInfoItemBase.FindInstanceOrCreate(selectedItem.Parents, brep, null, brep.FacesSelectionInfo, ((Brep)selectedItem.Item).Faces.Length, null);
								// Inner-face info is sized from brep.Inners (with -1 passed as the
								// count) and allocated per inner by InitSubItemsArray.
								faceInnerInfo = SelectionInfoItemBase.FindInstanceOrCreate(selectedItem.Parents, brep, null, brep.InnerFacesSelectionInfo, -1, brep.Inners);
								temp.AddRange(brep.FacesSelectionInfo);

								// Preallocate
								if (brepUnityFaceInfo.SubItems == null)
									brepUnityFaceInfo.InitSubItems(brep.Faces.Length);

								if (faceInnerInfo.SubItems == null)
									faceInnerInfo.InitSubItemsArray(brep.Inners);
							}

							// Either the open or the closed sketch-curve mode prepares the same
							// sketch-curve info list.
							if ((mode & SubItemKind.SketchUnity_Curve) != 0 || (mode & SubItemKind.SketchUnity_ClosedCurve) != 0) {
								var temp2 = sketch.CurveList.Count;
								sketchCurveInfo = SelectionInfoItemBase.FindInstanceOrCreate(selectedItem.Parents, sketch, null, sketch.SketchCurvesSelectionInfo, temp2, null);
								temp.AddRange(sketch.SketchCurvesSelectionInfo);

								// Preallocate
								if (sketchCurveInfo.SubItems == null)
									sketchCurveInfo.InitSubItems(temp2);
							}
						}

						// tempPool maps each filter kind to its info, which is null when that kind
						// is absent from mode. Only Face also carries the inner-face array.
						var tempPool = new Dictionary<selectionFilterType, Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>>();
						tempPool[selectionFilterType.Vertex] = new Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>(brepUnityVertexInfo, null);
						tempPool[selectionFilterType.Edge] = new Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>(brepUnityEdgeInfo, null);
						tempPool[selectionFilterType.Face] = new Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>(brepUnityFaceInfo, faceInnerInfo);
						tempPool[selectionFilterType.SubCurve] = new Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>(unityCurveInfo, null);
						tempPool[selectionFilterType.Contour] = new Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>(contourInfo, null);
						tempPool[selectionFilterType.SketchCurve] = new Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>(sketchCurveInfo, null);

						// Picked sub-items are routed through tempPool to their info lists.
						// Changes are appended to addedItems and removedItems, which accumulate
						// across all entities in the loop.
						ClassifySubItemSelection(selectedItemsInBox, tempPool, rubberBand, status, contextMenuSelection, addedItems, removedItems);

						// If any sub-item of the prepared kinds is still selected, SelectionMode
						// becomes the current filter so sub-items are drawn highlighted. Otherwise
						// the entity reverts to whole-entity mode.
						if (SelectionInfoSubItems.IsAnySelected(temp))
							((ISelectableSubItems)selectedItem.Item).SelectionMode = SelectionFilter; // Update to support highlighting of sub-items
						else
							((ISelectableSubItems)selectedItem.Item).SelectionMode = selectionFilterType.Entity; // Default

						// This tests the lists shared by all entities, so once any change has
						// happened, the inner selection image is cleared again for every later
						// entity with hits.
						if (addedItems.Count > 0 || removedItems.Count > 0)
							viewport.Camera.ZBufferData.SelectionImage.InnerSelectionImage = null; // Force full recalculation.
					}
				}
			}

			// The accumulated lists are handed to the event args and stay empty when nothing
			// changed.
			e.AddedItems = addedItems;
			e.RemovedItems = removedItems;
		}

		/// <summary>
		/// Tries each supported entity kind with a type test. Each non-matching out value is null,
		/// and the result is true when at least one kind matched.
		/// </summary>
		private static bool TryGetEntityParts(SelectedItem selectedItem, out Brep brep, out CompositeCurve cc, out Region reg, out SketchEntity sketchEntity) {
			var item = selectedItem.Item;

			brep = item as Brep;
			cc = item as CompositeCurve;
			reg = item as Region;
			sketchEntity = item as SketchEntity;

			var result = brep != null || cc != null || reg != null || sketchEntity != null;
			return result;
		}
		#endregion


		#region ApplySubItemSelection
		/// <summary>
		/// Core selection, used by both single and multiple selection. Generic version. Internal use only.
		/// </summary>
		/// <param name="mode">We want to pass the mode to avoid if checks that would have to be made at runtime each time.</param>
		private void ApplySubItemSelection<T>(Viewport viewport, System.Drawing.Rectangle tempSelectionRegion, bool area, bool rubberBand, SelectionChangedEventArgs e, bool contextMenuSelection, selectionStatusType status, List<SelectedItem> selectedList, List<SelectedItem> ignoreList, List<SelectedItem> topLevelSelectedItems, SubItemKind mode) where T : SelectedSubItem, new() {
			// The lists whose content needs to be updated, used by both single and multiple selection.
			var addedItems = new List<SelectedItem>();
			var removedItems = new List<SelectedItem>();

			// Unlike ApplyItemSelection, there is no custom-filter check here: every ignored
			// entity with no cleared children is reported as removed.
			foreach (var selectedItem in ignoreList) {
				var temp0 = new List<SelectedSubItem>();

				if (selectedItem.Item is Brep) {
					Brep brep = (Brep)selectedItem.Item;	// cache

					SelectionInfoSubItems temp = null;

					// Only the vertex and edge modes clear anything. Any other mode leaves temp0
					// empty, so the Brep itself is reported as removed.
					if (mode == SubItemKind.BrepUnity_Vertex) {
						// Vertices
						if ((temp = SelectionInfoItemBase.FindInstance(selectedItem.Parents, brep, null, brep.VerticesSelectionInfo)) != null) {
							// T decides the type of sub-item produced, so it has to correspond to
							// mode (vertex or edge).
							temp0.AddRange(Entity.ClearChildrenItemsSelection<T>(status, selectedItem.Parents, selectedItem.Item, temp.SubItems, 0));
						}
					}
					else if (mode == SubItemKind.BrepUnity_Edge) {
						// Edges
						if ((temp = SelectionInfoItemBase.FindInstance(selectedItem.Parents, brep, null, brep.EdgesSelectionInfo)) != null) {
							temp0.AddRange(Entity.ClearChildrenItemsSelection<T>(status, selectedItem.Parents, selectedItem.Item, temp.SubItems, 0));
						}
					}

					brep.ResetSelectionMode();
				}
				else if (selectedItem.Item is ISelectableSubItems selectableEntity)
					selectableEntity.ResetSelectionMode();

				if (temp0.Count > 0)
					removedItems.AddRange(temp0);
				else
					removedItems.Add(selectedItem);	// notify the entity since no children are selected.
			}

			for (int i = 0; i < selectedList.Count; i++) {
				var selectedItem = selectedList[i];

				// Only Brep items are picked here, and other entity types in selectedList are
				// skipped.
				if(selectedItem.Item is Brep brep) {
					// Select
					var items = new List<Entity>();

					if (selectedItem.Parents.Count > 0)
						items.Add(new NestedEntity(selectedItem, this.Layers, this.Blocks, this.Materials, true));
					else
						items.Add((Entity)selectedItem.Item);

					SelectedItem[] selectedItemsInBox;
					// There is no empty-pick check in this method. The info is still created and
					// preallocated, and SelectionMode is still updated, when selectedItemsInBox is
					// empty.
					PickIndicesInRectangle(ActiveViewport(), tempSelectionRegion, area, items, mode, false, false, false, out selectedItemsInBox);

					SelectionInfoSubItems subItemsInfo = null;

					int newSubLength = 0;
					List<SelectionInfoSubItems> temp = null;

					// Any mode other than vertex takes the edge branch, so a face mode, for
					// example, would prepare the edges' info.
					if (mode == SubItemKind.BrepUnity_Vertex) {
						subItemsInfo = SelectionInfoItemBase.FindInstanceOrCreate(selectedItem.Parents, brep, null, brep.VerticesSelectionInfo, ((Entity)brep).Vertices.Length, null);
						temp = brep.VerticesSelectionInfo;
						newSubLength = ((Entity)brep).Vertices.Length;
					}
					else {
						subItemsInfo = SelectionInfoItemBase.FindInstanceOrCreate(selectedItem.Parents, brep, null, brep.EdgesSelectionInfo, brep.Edges.Length, null);
						temp = brep.EdgesSelectionInfo;
						newSubLength = brep.Edges.Length;
					}

					// Preallocate
					if (subItemsInfo.SubItems == null)
						subItemsInfo.InitSubItems(newSubLength);

					// Null is passed for the inner-face array because only vertices and edges are
					// handled here.
					ApplySubItemFlags(selectedItemsInBox, subItemsInfo, null, rubberBand, status, contextMenuSelection, addedItems, removedItems);

					// temp holds every instance's info of this kind. SelectionMode therefore keeps
					// the sub-item filter while any instance of this Brep still has selected
					// sub-items.
					if (SelectionInfoSubItems.IsAnySelected(temp))
						((ISelectableSubItems)brep).SelectionMode = GetSelectionFilter(mode); // Update to support highlighting of sub-items
					else
						((ISelectableSubItems)brep).SelectionMode = selectionFilterType.Entity; // Default

					if (addedItems.Count > 0 || removedItems.Count > 0)
						viewport.Camera.ZBufferData.SelectionImage.InnerSelectionImage = null; // Force full recalculation.
				}
			}

			e.AddedItems = addedItems;
			e.RemovedItems = removedItems;
		}

		/// <summary>
		/// Maps a SubItemKind back to a filter value for SelectionMode. Every kind other than edge
		/// or vertex, including the curve kinds, yields Face.
		/// </summary>
		private selectionFilterType GetSelectionFilter(SubItemKind mode) {
			switch (mode) {
				case (SubItemKind.BrepUnity_Edge):
					return selectionFilterType.Edge;
				case (SubItemKind.BrepUnity_Vertex):
					return selectionFilterType.Vertex;
				default:
					return selectionFilterType.Face;
			}
		}
		#endregion
	}
}
