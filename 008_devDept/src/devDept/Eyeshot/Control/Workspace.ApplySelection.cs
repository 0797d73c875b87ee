/*
 * Applies an area or pick selection to the sub-items of entities (Brep vertices, edges and faces,
 * composite-curve sub-curves, region sub-contours, sketch points and curves) and writes the
 * resulting added and removed lists into a SelectionChangedEventArgs. ApplySelection first clears
 * the sub-item selection of items already in the selection, for each kind enabled by the current
 * filter. It then runs a viewport pick restricted to each entity to add, finds or creates that
 * entity's per-kind selection records, and hands them to ApplySelectionByKind. ApplySelectionOf<T>
 * follows the same two passes for a single Edge or Vertex pass on Breps only. Both methods update
 * each picked entity's SelectionMode, and they assign new lists to the event args at the end.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
        private void ApplySelection(Viewport vp, System.Drawing.Rectangle selectionRectangle, bool previewSingleSelectedItem, bool addFullyEnclosedPickingVolumeEntities, SelectionChangedEventArgs e, bool firstPass, selectionStatusType selectionStatus, List<SelectedItem> entitiesToAdd, List<SelectedItem> itemsInSelection, List<SelectedItem> itemsToRemove)
        {
            selectionFilterType selectionMode = GetSelectionFilter();
            // Set when the filter has no edge or vertex kind; further down, an item that yielded
            // no cleared children is then removed whole instead of being left out of the removed
            // list.
            bool selectedItemIsNull = !HasEdgeOrVertexFilter();

            // Results go into fresh lists and are assigned to e only at the end, so entitiesToAdd
            // and itemsInSelection are not modified by this method.
            var finalItemsToRemove = new List<SelectedItem>();
            var finalEntitiesToAdd = new List<SelectedItem>();

            for (var i = 0; i < itemsInSelection.Count; i++)
            {
                var selectedItem = itemsInSelection[i];
                // Collects the sub-items cleared for this one item across all enabled kinds.
                var children = new List<SelectedSubItem>();

                if (selectedItem.Item is Brep brep)
                {
                    SelectionInfoSubItems info = null;

                    // Each kind is tested as its own bit, so a filter combining vertex, edge and
                    // face clears all three; info is overwritten by each lookup.
                    if ((selectionMode & selectionFilterType.Vertex) != 0)
                    {
                        // FindInstance looks up the record matching this item's Parents chain; a
                        // null result means there is nothing to clear for this kind.
                        info = SelectionInfoItemBase.FindInstance<SelectionInfoSubItems>(selectedItem.Parents, brep, null, brep.VerticesSelectionInfo);
                        if (info != null)
                            children.AddRange(Entity.ClearChildrenItemsSelection<SelectedVertex>(selectionStatus, selectedItem.Parents, selectedItem.Item, info.SubItems));
                    }

                    if ((selectionMode & selectionFilterType.Edge) != 0)
                    {
                        info = SelectionInfoItemBase.FindInstance<SelectionInfoSubItems>(selectedItem.Parents, brep, null, brep.EdgesSelectionInfo);
                        if (info != null)
                            children.AddRange(Entity.ClearChildrenItemsSelection<SelectedEdge>(selectionStatus, selectedItem.Parents, selectedItem.Item, info.SubItems));	
                    }

                    if ((selectionMode & selectionFilterType.Face) != 0)
                    {
                        info = SelectionInfoItemBase.FindInstance<SelectionInfoSubItems>(selectedItem.Parents, brep, null, brep.FacesSelectionInfo);
                        if (info != null)
                            children.AddRange(Entity.ClearChildrenItemsSelection<SelectedFace>(selectionStatus, selectedItem.Parents, selectedItem.Item, info.SubItems));

                        // Unlike the lookups above this uses FindInstanceOrCreate, so an
                        // inner-face record exists afterwards; it holds one sub-item array per
                        // entry of brep.Inners.
                        SelectionInfoSubItemsArray infoArray = SelectionInfoItemBase.FindInstanceOrCreate(selectedItem.Parents, brep, null, brep.InnerFacesSelectionInfo, -1, brep.Inners);
                        if (infoArray != null)
                        {
                            int innerLoopCount = brep.Inners.Length;
                            for (int j = 0; j < innerLoopCount; j++)
                            {
                                // Inner entry j is passed with index j + 1, e.g. the first inner
                                // (j = 0) goes in as 1.
                                int faceIndex = j + 1;
                                children.AddRange(Entity.ClearChildrenItemsSelection<SelectedFace>(selectionStatus, selectedItem.Parents, selectedItem.Item, infoArray.SubItems[j], faceIndex));
                            }
                        }
                    }

                    // The Brep's mode is reset after clearing; if the same Brep is also in
                    // entitiesToAdd, the add pass sets it again.
                    brep.ResetSelectionMode();
                }
                else if (selectedItem.Item is CompositeCurve)
                {
                    // Composite curves and regions use equality, not a bit test, so their
                    // sub-items are cleared only when the filter is exactly that single kind.
                    if (selectionMode == selectionFilterType.CompositeCurveSubCurve)
                    {
                        var info = SelectionInfoItemBase.FindInstance<SelectionInfoSubItems>(selectedItem.Parents, (CompositeCurve)selectedItem.Item, null, ((CompositeCurve)selectedItem.Item).SubCurvesSelectionInfo);
                        if (info != null)
                            children.AddRange(Entity.ClearChildrenItemsSelection<SelectedSubCurve>(selectionStatus, selectedItem.Parents, selectedItem.Item, info.SubItems));
                    }
                }
                else if (selectedItem.Item is Entities.Region)
                {
                    if (selectionMode == selectionFilterType.RegionSubContour)
                    {
                        var info = SelectionInfoItemBase.FindInstance<SelectionInfoSubItems>(selectedItem.Parents, (Entities.Region)selectedItem.Item, null, ((Entities.Region)selectedItem.Item).SubContoursSelectionInfo);
                        if (info != null)
                            children.AddRange(Entity.ClearChildrenItemsSelection<SelectedSubCurve>(selectionStatus, selectedItem.Parents, selectedItem.Item, info.SubItems));	
                    }
                }
                else if (selectedItem.Item is SketchEntity)
                {
                    var sketch = (SketchEntity) selectedItem.Item;

                    if ((selectionMode & selectionFilterType.SketchPoint) != 0)
                    {
                        var info = SelectionInfoItemBase.FindInstance<SelectionInfoSubItems>(selectedItem.Parents, sketch, null, sketch.SketchPointsSelectionInfo);
                        if (info != null)
                            children.AddRange(Entity.ClearChildrenItemsSelection<SelectedSketchPoint>(selectionStatus, selectedItem.Parents, selectedItem.Item, info.SubItems));	
                    }

                    if ((selectionMode & selectionFilterType.SketchCurve) != 0)
                    {
                        var info = SelectionInfoItemBase.FindInstance<SelectionInfoSubItems>(selectedItem.Parents, sketch, null, sketch.SketchCurvesSelectionInfo);
                        if (info != null)
                            children.AddRange(Entity.ClearChildrenItemsSelection<SelectedSketchCurve>(selectionStatus, selectedItem.Parents, selectedItem.Item, info.SubItems));	
                    }
                }
                else if (selectedItem.Item is ISelectableSubItems selectableSubItems)
                {
                    // Other entities that support sub-items only have their mode reset and
                    // contribute no children.
                    selectableSubItems.ResetSelectionMode();
                }

                // Cleared sub-items replace the parent in the removed list: a Brep with two
                // cleared edges adds those two edges and not the Brep. With no children, the item
                // itself is removed only when no edge or vertex filter is on.
                if (children.Count > 0)
                    finalItemsToRemove.AddRange(children);
                else if (selectedItemIsNull)
                    finalItemsToRemove.Add(selectedItem);
            }

            for (var i = 0; i < entitiesToAdd.Count; i++)
            {
                var selectedItem = entitiesToAdd[i];
				
				// Entities that are not a Brep, CompositeCurve, Region or SketchEntity are skipped
				// in the add pass.
				if (TryGetGeometry(selectedItem, out var brep, out var compositeCurve, out var region, out var sketchEntityFromSelection))
                {
                    var entities = new List<Entity>();
                    // An item with a parent chain is wrapped in a NestedEntity built from that
                    // chain before picking; a top-level item is picked directly.
                    if (selectedItem.Parents.Count > 0)
                        entities.Add(new NestedEntity(selectedItem, Layers, Blocks, WorkspaceMaterials, true));
                    else
                        entities.Add((Entity)selectedItem.Item);

                    var filter = ConvertFilterToFlag(selectionMode);

                    // Picks against this single entity inside the rectangle using the converted
                    // filter; the single-item preview flag is passed as false and handled after
                    // the call instead.
                    var items = GetSelectedItems(GetActiveViewport(), selectionRectangle, false, entities, filter, false, false, false);

                    if (items.Length <= 0)
                        continue;

                    // In preview mode only one hit survives: the hits are sorted by their own
                    // comparison and the first is kept, so three hits become one.
                    if (previewSingleSelectedItem && items.Length > 1)
                    {
                        Array.Sort(items);
                        items = new[] { items[0] };
                    }
                    SelectionInfoSubItems infoVertices = null;
                    SelectionInfoSubItems infoEdges = null;
                    SelectionInfoSubItems infoFaces = null;
                    SelectionInfoSubItems infoSubCurves = null;
                    SelectionInfoSubItems infoSubContours = null;
                    SelectionInfoSubItems infoSketchPoints = null;
                    SelectionInfoSubItems infoSketchCurves = null;
                    SelectionInfoSubItemsArray infoSubFacesArray = null;

                    // Gathers every record of the active kinds on this entity, not just the one
                    // for this parent chain; it later decides the entity's SelectionMode.
                    var infos = new List<SelectionInfoSubItems>();

                    // Sub-curve and sub-contour filters are exclusive cases; any other filter is
                    // tested bit by bit for the Brep and sketch kinds.
                    if (filter == DrawPass2.CompositeCurveSubCurve)
                    {
                        // FindInstanceOrCreate returns an existing record or a new one sized by
                        // the curve count; a found record may still have null SubItems, hence the
                        // InitSubItems call below with the same count.
                        infoSubCurves = SelectionInfoItemBase.FindInstanceOrCreate<SelectionInfoSubItems>(selectedItem.Parents, compositeCurve, null, compositeCurve.SubCurvesSelectionInfo, compositeCurve.CurveList.Count);
                        infos.AddRange(compositeCurve.SubCurvesSelectionInfo);
                        if (infoSubCurves.SubItems == null)
                            infoSubCurves.InitSubItems(compositeCurve.CurveList.Count);
                    }
                    else if (filter == DrawPass2.RegionSubContour)
                    {
                        infoSubContours = SelectionInfoItemBase.FindInstanceOrCreate<SelectionInfoSubItems>(selectedItem.Parents, region, null, region.SubContoursSelectionInfo, region.ContourList.Count);
                        infos.AddRange(region.SubContoursSelectionInfo);
                        if (infoSubContours.SubItems == null)
                            infoSubContours.InitSubItems(region.ContourList.Count);
                    }
                    else
                    {
                        if ((filter & DrawPass2.Vertex) != 0)
                        {
                            infoVertices = SelectionInfoItemBase.FindInstanceOrCreate<SelectionInfoSubItems>(selectedItem.Parents, brep, null, brep.VerticesSelectionInfo, brep.Vertices.Length);
                            infos.AddRange(brep.VerticesSelectionInfo);
                            if (infoVertices.SubItems == null)
                                infoVertices.InitSubItems(brep.Vertices.Length);
                        }

                        if ((filter & DrawPass2.Edge) != 0)
                        {
                            infoEdges = SelectionInfoItemBase.FindInstanceOrCreate<SelectionInfoSubItems>(selectedItem.Parents, brep, null, brep.EdgesSelectionInfo, brep.Edges.Length);
                            infos.AddRange(brep.EdgesSelectionInfo);
                            if (infoEdges.SubItems == null)
                                infoEdges.InitSubItems(brep.Edges.Length);
                        }

                        if ((filter & DrawPass2.Face) != 0)
                        {
                            infoFaces = SelectionInfoItemBase.FindInstanceOrCreate<SelectionInfoSubItems>(selectedItem.Parents, brep, null, brep.FacesSelectionInfo, ((Brep)selectedItem.Item).Faces.Length);
                            // Face mode also prepares the inner-face array, sized from
                            // brep.Inners.
                            infoSubFacesArray = SelectionInfoItemBase.FindInstanceOrCreate(selectedItem.Parents, brep, null, brep.InnerFacesSelectionInfo, -1, brep.Inners);
                            infos.AddRange(brep.FacesSelectionInfo);
                            if (infoFaces.SubItems == null)
                                infoFaces.InitSubItems(brep.Faces.Length);

                            if (infoSubFacesArray.SubItems == null)
                                infoSubFacesArray.InitSubItemsArray(brep.Inners);
                        }
                        if ((filter & DrawPass2.SketchPoint) != 0)
                        {
                            // Sketch points and curves are sized from the point and curve lists of
                            // the sketch.
                            var vertexCount = sketchEntityFromSelection.pointList.Length;
                            infoSketchPoints = SelectionInfoItemBase.FindInstanceOrCreate(selectedItem.Parents, sketchEntityFromSelection, null, sketchEntityFromSelection.SketchPointsSelectionInfo, vertexCount);
                            infos.AddRange(sketchEntityFromSelection.SketchPointsSelectionInfo);
                            if (infoSketchPoints.SubItems == null)
                                infoSketchPoints.InitSubItems(vertexCount);
                        }

                        if ((filter & DrawPass2.SketchCurve) != 0)
                        {
                            var curveCount = sketchEntityFromSelection.curveList.Length;
                            infoSketchCurves = SelectionInfoItemBase.FindInstanceOrCreate(selectedItem.Parents, sketchEntityFromSelection, null, sketchEntityFromSelection.SketchCurvesSelectionInfo, curveCount);
                            infos.AddRange(sketchEntityFromSelection.SketchCurvesSelectionInfo);
                            if (infoSketchCurves.SubItems == null)
                                infoSketchCurves.InitSubItems(curveCount);
                        }
                    }

                    // Every kind gets an entry, holding null for inactive kinds, so
                    // ApplySelectionByKind can read any key; only Face carries the inner-face
                    // array.
                    var panelInfos = new Dictionary<selectionFilterType, Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>>();

                    panelInfos[selectionFilterType.Vertex] = new Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>(infoVertices, null);
                    panelInfos[selectionFilterType.Edge] = new Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>(infoEdges, null);
                    panelInfos[selectionFilterType.Face] = new Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>(infoFaces, infoSubFacesArray);
                    panelInfos[selectionFilterType.CompositeCurveSubCurve] = new Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>(infoSubCurves, null);
                    panelInfos[selectionFilterType.RegionSubContour] = new Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>(infoSubContours, null);
                    panelInfos[selectionFilterType.SketchPoint] = new Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>(infoSketchPoints, null);
                    panelInfos[selectionFilterType.SketchCurve] = new Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>(infoSketchCurves, null);

                    // ApplySelectionByKind receives the pick hits, the records and the shared
                    // final lists, and is where hits become added or removed items.
                    ApplySelectionByKind(items, panelInfos, addFullyEnclosedPickingVolumeEntities, selectionStatus, firstPass, finalEntitiesToAdd, finalItemsToRemove);

                    // If any record of the active kinds still holds a selection, the entity takes
                    // the current filter as its mode; otherwise it falls back to whole-entity
                    // mode.
                    if (SelectionInfoSubItems.IsAnySelected(infos))
                        ((ISelectableSubItems)selectedItem.Item).SelectionMode = selectionMode;
                    else
                        ((ISelectableSubItems)selectedItem.Item).SelectionMode = selectionFilterType.Entity;

                    // The final lists accumulate across entities, so once any entity has produced
                    // a change, every later iteration also clears the cached inner selection
                    // image.
                    if (finalEntitiesToAdd.Count > 0 || finalItemsToRemove.Count > 0)
                        vp.Camera.ZBufferData.SelectionImage.InnerSelectionImage = null;
                }
            }
            // Any lists previously held by e are replaced, not merged.
            e.AddedItems = finalEntitiesToAdd;
            e.RemovedItems = finalItemsToRemove;
        }
        /// <summary>
        /// Tries the item as each of the four geometry types and returns true when any cast
        /// succeeds; callers read whichever out value matches the active filter.
        /// </summary>
        private static bool TryGetGeometry(SelectedItem selectedItem, out Brep brep, out CompositeCurve compositeCurve, out devDept.Eyeshot.Entities.Region region, out SketchEntity sketchEntityFromSelection)
        {
            ISelectableItem item = selectedItem.Item;
            brep = item as Brep;
            compositeCurve = item as CompositeCurve;
            region = item as devDept.Eyeshot.Entities.Region;
            sketchEntityFromSelection = item as SketchEntity;

            return brep != null || compositeCurve != null || region != null || sketchEntityFromSelection != null;
        }
        /// <summary>
        /// Single-kind variant in which T is the sub-item type to clear; selectionMode is compared
        /// directly with Edge and Vertex, and only Breps take part in the add pass.
        /// </summary>
        private void ApplySelectionOf<T>(Viewport vp, System.Drawing.Rectangle selectionRectangle, bool previewSingleSelectedItem, bool addFullyEnclosedPickingVolumeEntities, SelectionChangedEventArgs e, bool firstPass, selectionStatusType selectionStatus, List<SelectedItem> entitiesToAdd, List<SelectedItem> itemsInSelection, List<SelectedItem> itemsToRemove, DrawPass2 selectionMode) where T : SelectedSubItem, new()
        {
            var finalEntitiesToAdd = new List<SelectedItem>();

            var finalItemsToRemove = new List<SelectedItem>();

            for (var i = 0; i < itemsInSelection.Count; i++)
            {
                var selectedItem = itemsInSelection[i];
                // Stays null for non-Brep items or when no record is found, in which case the item
                // itself is removed; unlike ApplySelection, there is no edge or vertex gate.
                List<SelectedSubItem> children = null;

                if (selectedItem.Item is Brep)
                {
                    var selectedFace = (Brep)selectedItem.Item;
                    SelectionInfoSubItems info = null;

                    // Any mode other than Edge or Vertex leaves info null, so nothing is cleared.
                    if (selectionMode == DrawPass2.Edge)
                        info = SelectionInfoItemBase.FindInstance<SelectionInfoSubItems>(selectedItem.Parents, selectedFace, null, selectedFace.EdgesSelectionInfo);
                    else if (selectionMode == DrawPass2.Vertex)
                        info = SelectionInfoItemBase.FindInstance<SelectionInfoSubItems>(selectedItem.Parents, selectedFace, null, selectedFace.VerticesSelectionInfo);

                    if (info != null)
                        children = Entity.ClearChildrenItemsSelection<T>(selectionStatus, selectedItem.Parents, selectedItem.Item, info.SubItems);

                    selectedFace.ResetSelectionMode();
                }
                else if (selectedItem.Item is ISelectableSubItems)
                {
                    ((ISelectableSubItems)selectedItem.Item).ResetSelectionMode();
                }

                // Cleared sub-items go to the removed list in place of their parent; otherwise the
                // parent item is removed whole.
                if (children != null && children.Count > 0)
                    finalItemsToRemove.AddRange(children);
                else
                    finalItemsToRemove.Add(selectedItem);
            }

            for (var i = 0; i < entitiesToAdd.Count; i++)
            {
                var selectedItem = entitiesToAdd[i];

                if (selectedItem.Item is Brep)
                {
                    var brep = (Brep)selectedItem.Item;

                    var entities = new List<Entity>();
                    if (selectedItem.Parents.Count > 0)
                        entities.Add(new NestedEntity(selectedItem, Layers, Blocks, WorkspaceMaterials, true));
                    else
                        entities.Add((Entity)selectedItem.Item);

                    // Here the preview flag goes straight to the pick, with no sort-and-trim
                    // afterwards.
                    var items = GetSelectedItems(GetActiveViewport(), selectionRectangle, previewSingleSelectedItem, entities, selectionMode, false, false, false);

                    SelectionInfoSubItems info;
                    List<SelectionInfoSubItems> infos;
                    int loopCount = 0;

                    // Every mode other than Vertex is handled through the edge records and the
                    // edge count.
                    if (selectionMode != DrawPass2.Vertex)
                    {
                        info = SelectionInfoItemBase.FindInstanceOrCreate<SelectionInfoSubItems>(selectedItem.Parents, brep, null, brep.EdgesSelectionInfo, brep.Edges.Length);
                        infos = brep.EdgesSelectionInfo;
                        loopCount = brep.Edges.Length;
                    }
                    else
                    {
                        info = SelectionInfoItemBase.FindInstanceOrCreate<SelectionInfoSubItems>(selectedItem.Parents, brep, null, brep.VerticesSelectionInfo, brep.Vertices.Length);
                        infos = brep.VerticesSelectionInfo;
                        loopCount = brep.Vertices.Length;
                    }

                    // A found record may lack its array; it is sized to the edge or vertex count
                    // chosen above.
                    if (info.SubItems == null)
                        info.InitSubItems(loopCount);

                    // Passes null for the inner-face array, since only edges or vertices are
                    // handled here.
                    ApplySubItemSelection(items, info, null, addFullyEnclosedPickingVolumeEntities, selectionStatus, firstPass, finalEntitiesToAdd, finalItemsToRemove);

                    // ToSelectionFilter turns the pass into the entity mode; with nothing selected
                    // the Brep falls back to whole-entity mode.
                    if (SelectionInfoSubItems.IsAnySelected(infos))
                        ((ISelectableSubItems)brep).SelectionMode = ToSelectionFilter(selectionMode);
                    else
                        ((ISelectableSubItems)brep).SelectionMode = selectionFilterType.Entity;

                    // As in ApplySelection, the lists accumulate, so any earlier change keeps
                    // clearing the inner selection image.
                    if (finalEntitiesToAdd.Count > 0 || finalItemsToRemove.Count > 0)
                        vp.Camera.ZBufferData.SelectionImage.InnerSelectionImage = null;
                }
            }
            e.AddedItems = finalEntitiesToAdd;
            e.RemovedItems = finalItemsToRemove;
        }

        /// <summary>
        /// Maps Edge and Vertex to their filter values; every other pass, including combined flags,
        /// maps to Face.
        /// </summary>
        private selectionFilterType ToSelectionFilter(DrawPass2 match)
        {
            switch (match)
            {
                case DrawPass2.Edge:
                    return selectionFilterType.Edge;
                case DrawPass2.Vertex:
                    return selectionFilterType.Vertex;
                default:
                    return selectionFilterType.Face;
            }
        }
    }
}
