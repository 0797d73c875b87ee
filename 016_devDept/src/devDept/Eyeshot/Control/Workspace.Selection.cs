/*
 * Implements box and polygon picking in the workspace and turns the hits into selection state and
 * event data. SelectWithinBox builds a FrustumParams from a screen rectangle, and SelectInFrustum
 * filters the entity list against it, recursing into isolated block references.
 * ApplySelectionItems then sets or inverts each entity's selection flag, spreads the change to
 * group siblings through ApplyGroupSelection, and fills the event args. For Mesh, Solid and Brep
 * entities, ApplySelection re-picks triangles or faces inside the box. GetFaceSelectedItems groups
 * triangles into cached FaceElement entries, and ApplySubItemFlags marks the matching per-face
 * SelectionInfo slots. Labels take a separate path that toggles Label.Selected directly.
 */
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Control.Labels;
using System;
using System.Collections.Generic;
using FaceElement = devDept.Eyeshot.Entities.Mesh.FaceElement;
using FaceCollection = devDept.Eyeshot.Entities.Mesh.FaceCollection;

namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, devDept.ISupportWorkManager
    {
        /// <summary>
        /// Works in two passes. It first clears face highlights from items that were highlighted
        /// before, then picks faces inside selectionBox for each face-selectable item in the
        /// visible selection. Faces whose flag ends up set are gathered as added, and everything
        /// cleared or unflagged is gathered as removed. At the end, both lists replace the contents
        /// of eventArgs rather than being appended to them.
        /// </summary>
        void ApplySelection(Viewport activeViewport, System.Drawing.Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool selectableOnly, selectionStatusType selectionFlag, List<SelectedItem> visibleWorkspaceSelection, List<SelectedItem> visibleWorkspaceHighlights, List<SelectedItem> crossingEntities)
        {
            var visibleSelectedItems = new List<SelectedItem>();

            var workspaceHighlightsToRemove = new List<SelectedItem>();
            // Each old highlight contributes the face sub-items it cleared when there are any;
            // otherwise the whole item is reported as removed.
            for (int i = 0; i < visibleWorkspaceHighlights.Count; i++)
            {
                var oldSelectedItem = visibleWorkspaceHighlights[i];
                List<SelectedSubItem> tmp = null;
                if (oldSelectedItem.Item is IFaceSelectable)
                {
                    // Only IFaceSelectable items have per-face state to clear, and resetting the
                    // selection mode returns the item to whole-item picking.
                    tmp = ((Entity)oldSelectedItem.Item).ClearSelectionFaces(oldSelectedItem.Parents, selectionFlag);
                    ((ISelectableSubItems)oldSelectedItem.Item).ResetSelectionMode();
                }

                if (tmp != null && tmp.Count > 0)
                    workspaceHighlightsToRemove.AddRange(tmp);
                else
                    workspaceHighlightsToRemove.Add(oldSelectedItem);
            }

            for (int i = 0; i < visibleWorkspaceSelection.Count; i++)
            {
                var curSelectedItem = visibleWorkspaceSelection[i];
                if (curSelectedItem.Item is IFaceSelectable)
                {
                    var tempList = new List<Entity>();
                    // An item reached through block references is wrapped in a NestedEntity built
                    // from its Parents, so picking sees it with its parent chain; a top-level item
                    // is picked as itself.
                    if (curSelectedItem.Parents.Count > 0)
                    {
                        var entity = new NestedEntity(curSelectedItem, Layers, Blocks, Materials, hasSameChildrenVisibility: true);
                        tempList.Add(entity);
                    }
                    else
                        tempList.Add((Entity)curSelectedItem.Item);

                    SelectedItem[] curSelectedItems = null;
                    SelectionInfoSubItems curSelectionInfo = null;
                    SelectionInfoSubItemsArray innerSelectionInfo = null;
                    // For a Brep, the picked faces come straight from the out array of
                    // PickIndicesInRectangle. Its selection info is found or created twice: once
                    // for the outer faces, sized by Faces.Length, and once for the inner shells,
                    // built from Inners. Both SubItems arrays are initialised when missing, so
                    // later indexing by face index does not hit a null array.
                    if (curSelectedItem.Item is Brep)
                    {
                        PickIndicesInRectangle(ActiveViewport(), selectionBox, firstOnly, tempList, SubItemKind.Faces, false, false, false, out curSelectedItems);

                        curSelectionInfo = SelectionInfoItemBase.FindInstanceOrCreate(curSelectedItem.Parents, curSelectedItem.Item, null, ((Brep)curSelectedItem.Item).FacesSelectionInfo, ((Brep)curSelectedItem.Item).Faces.Length, null);
                        innerSelectionInfo = SelectionInfoItemBase.FindInstanceOrCreate(curSelectedItem.Parents, curSelectedItem.Item, null, ((Brep)curSelectedItem.Item).InnerFacesSelectionInfo, -1, ((Brep)curSelectedItem.Item).Inners);

                        if (curSelectionInfo.SubItems == null)
                            curSelectionInfo.InitSubItems(((Brep)curSelectedItem.Item).Faces.Length);

                        if (innerSelectionInfo.SubItems == null)
                            innerSelectionInfo.InitSubItemsArray(((Brep)curSelectedItem.Item).Inners);
                    }
                    else if (curSelectedItem.Item is IFaceSelectable)
                    {
                        // Performing selection
                        var selectedIndices = PickIndicesInRectangle(ActiveViewport(), selectionBox, firstOnly, tempList, SubItemKind.Faces, false, false, false, out _);

                        // This branch is reached only for Mesh and Solid, because
                        // GetFaceSelectedItems throws for any other IFaceSelectable. The cast to
                        // Mesh below therefore only runs for meshes.
                        var list = GetFaceSelectedItems(selectionFlag, selectedIndices, curSelectedItem);
                        curSelectedItems = list.ToArray();

                        FaceCollection faceCollection = null;
                        List<SelectionInfoSubItems> itemSelectionInfo = null;
                        if (curSelectedItem.Item is Solid)
                        {
                            faceCollection = ((Solid)curSelectedItem.Item).Faces;
                            itemSelectionInfo = ((Solid)curSelectedItem.Item).FacesSelectionInfo;
                        }
                        else
                        {
                            faceCollection = ((Mesh)curSelectedItem.Item).Faces;
                            itemSelectionInfo = ((Mesh)curSelectedItem.Item).FacesSelectionInfo;
                        }

                        // Mesh and Solid faces have no inner-shell info, so innerSelectionInfo
                        // stays null and GetSubItemInfos grows the flat SubItems array on demand.
                        curSelectionInfo = SelectionInfoItemBase.FindInstanceOrCreate(curSelectedItem.Parents, curSelectedItem.Item, null, itemSelectionInfo, faceCollection.Count, null);
                    }

                    // Flags are applied only when picking produced an array of selected face
                    // items.
                    if (curSelectedItems != null)
                        ApplyFaceSelectionMode(invert, selectableOnly, selectionFlag, crossingEntities, curSelectedItem, curSelectedItems, curSelectionInfo, innerSelectionInfo, visibleSelectedItems, workspaceHighlightsToRemove);

                    if (visibleWorkspaceSelection.Count > 0 || visibleWorkspaceHighlights.Count > 0)
                        activeViewport.Camera.ZBufferData.SelectionImage.InnerSelectionImage = null;
                }
            }

            // The lists are assigned, not merged, so any items the caller had already placed in
            // eventArgs are discarded.
            eventArgs.AddedItems = visibleSelectedItems;
            eventArgs.RemovedItems = workspaceHighlightsToRemove;
        }

        /// <summary>
        /// Groups picked triangle indices into whole faces and returns one SelectedFace per
        /// distinct face. Example: picked [7,3,4] with face A = [3,4,5] and face B = [7,8]. Sorting
        /// gives [3,4,7]. Triangle 3 is found in A, which removes 3 and 4 and leaves [7]. Triangle
        /// 7 is found in B, which removes 7 and leaves []. The result is two SelectedFace items.
        /// </summary>
        List<SelectedItem> GetFaceSelectedItems(selectionStatusType flag, int[] selectedTriangles, SelectedItem curSelectedItem)
        {
            var faceSelectable = (IFaceSelectable)curSelectedItem.Item;
            var resultList = new List<SelectedItem>();

            var sortedTriangles = new List<int>(selectedTriangles);
            // Sorting lets BinarySearch locate and remove pending triangles, and makes
            // sortedTriangles[0] the smallest index still pending.
            sortedTriangles.Sort();

            FaceCollection faces;
            if (faceSelectable is Solid)
            {
                // The face cache is created lazily and bound to sceneDocument the first time a
                // Solid is face-picked; the Mesh branch below does the same.
                if (((Solid)faceSelectable).Faces == null)
                {
                    ((Solid)faceSelectable).Faces = new FaceCollection();
                    ((Solid)faceSelectable).Faces.SetDocument(sceneDocument);
                }

                faces = ((Solid)faceSelectable).Faces;
            }
            else if (faceSelectable is Mesh)
            {
                if (((Mesh)faceSelectable).Faces == null)
                {
                    ((Mesh)faceSelectable).Faces = new FaceCollection();
                    ((Mesh)faceSelectable).Faces.SetDocument(sceneDocument);
                }

                faces = ((Mesh)faceSelectable).Faces;
            }
            else throw new EyeshotException(ResourceStrings.GetString(-557844));

            // Each pass takes the smallest pending triangle, finds or computes the face containing
            // it, and removes all of that face's triangles from the pending list.
            while (sortedTriangles.Count > 0)
            {
                List<int> triangles = null;

                if (faces != null && sortedTriangles.Count > 0)
                    // Looking in the cached selected faces for one containing the selected triangle
                    for (int i = 0; i < faces.Count; i++)
                    {
                        // BinarySearch on a face's Triangles depends on that list being sorted;
                        // faces created in this method are sorted before they are stored.
                        if (faces[i].Triangles.BinarySearch(sortedTriangles[0]) >= 0)
                        {
                            triangles = faces[i].Triangles;
                            break;
                        }
                    }

                // On a cache miss, the face is computed from the entity at FaceDetailLevel.
                if (triangles == null)
                {
                    if (faceSelectable is Solid)
                        triangles = ((Solid)faceSelectable).GetFaceTriangles(sortedTriangles[0], FaceDetailLevel);
                    else
                        triangles = ((Mesh)faceSelectable).GetFaceTriangles(sortedTriangles[0], FaceDetailLevel);
                    // Sorting puts the smallest triangle first, and FindFaceElementIndex uses that
                    // first triangle as the face's key.
                    triangles.Sort();
                }

                // An empty triangle list removes nothing and yields no result item.
                if (triangles.Count > 0)
                {
                    for (int i = 0; i < triangles.Count; i++)
                    {
                        var index = sortedTriangles.BinarySearch(triangles[i]);
                        if (index >= 0)
                            sortedTriangles.RemoveAt(index);

                        // Stops scanning the face as soon as every picked triangle is accounted
                        // for.
                        if (sortedTriangles.Count == 0)
                            break;
                    }

                    // The face is identified by its smallest triangle index, matching how
                    // FindFaceElementIndex compares entries.
                    var triangleHashCode = triangles[0];
                    var faceId = FindFaceElementIndex(faces, triangleHashCode);
                    // A new face is appended to the cache and compiled with ActiveRenderContext so
                    // it can be drawn as selected; its id is then the last index in the
                    // collection.
                    if (faceId < 0)
                    {
                        var face = new FaceElement(triangles);
                        faces.Add(face);

                        if (faceSelectable is Solid)
                            ((Solid)faceSelectable).CompileSelectedFace(ActiveRenderContext, face);
                        else
                            ((Mesh)faceSelectable).CompileSelectedFace(ActiveRenderContext, face);

                        faceId = faces.Count - 1;
                    }

                    // A face's triangles are removed from the pending list once it is found, so
                    // within one call it produces a single SelectedFace.
                    resultList.Add(new SelectedFace(curSelectedItem.Parents, curSelectedItem.Item, faceId));
                }
            }

            return resultList;
        }

        /// <summary>
        /// After the flags are updated, the entity switches to Face selection mode while any face
        /// remains selected, and falls back to Item mode once none do.
        /// </summary>
        void ApplyFaceSelectionMode(bool invert, bool ignoreSilentGroup, selectionStatusType selectionFlag, List<SelectedItem> visibleSelectedItems, SelectedItem curSelectedItem, SelectedItem[] selectedItems, SelectionInfoSubItems curSelectionInfo, SelectionInfoSubItemsArray innerSelectionInfo, List<SelectedItem> visibleSelectedItemsToAdd, List<SelectedItem> visibleSelectedItemsToRemove)
        {
            ApplySubItemFlags(selectedItems, curSelectionInfo, innerSelectionInfo, invert, selectionFlag, ignoreSilentGroup, visibleSelectedItemsToAdd, visibleSelectedItemsToRemove);

            // Managing hatch selection
            var face = (IFaceSelectable)curSelectedItem.Item;
            face.SelectionMode = face.IsAnyFaceSelected() ? selectionFilterType.Face : selectionFilterType.Item;
        }

        /// <summary>
        /// For each picked sub-item this sets or inverts the flag in its SelectionInfo slot, then
        /// sorts the sub-item by the resulting state. With invert set, a face that was already
        /// flagged ends up cleared and goes to the removed list.
        /// </summary>
        void ApplySubItemFlags(SelectedItem[] selectedItems, SelectionInfoSubItems curSelectionInfo, SelectionInfoSubItemsArray innerSelectionInfo, bool invert, selectionStatusType selectionFlag, bool ignoreSilentGroup, List<SelectedItem> visibleSelectedItemsToAdd, List<SelectedItem> visibleSelectedItemsToRemove)
        {
            for (int j = 0; j < selectedItems.Length; j++)
            {
                var selection = (SelectedSubItem)selectedItems[j];
                var index = selection.Index;
                var subInfoslist = GetSubItemInfos(selection, curSelectionInfo, innerSelectionInfo);

                ApplySubItemFlag(index, subInfoslist, invert, selectionFlag, ignoreSilentGroup);

                if (subInfoslist[index].IsFlagSet(selectionFlag))
                    visibleSelectedItemsToAdd.Add(selection);
                else
                    visibleSelectedItemsToRemove.Add(selection);
            }
        }

        /// <summary>
        /// Same flag-and-classify loop as ApplySubItemFlags, except the info pair is chosen by the
        /// sub-item's type: vertex to Vertex, edge to Curve, face to Face, sub-curve to SubCurve,
        /// contour to Contour, and sketch curve to SketchCurve. A filter key missing from the
        /// dictionary makes its indexer throw KeyNotFoundException.
        /// </summary>
        void ClassifySubItemSelection(SelectedItem[] selectedItems, Dictionary<selectionFilterType, Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>> selectionInfoItems, bool invert, selectionStatusType flag, bool ignoreSilentGroup, List<SelectedItem> visibleSelectedItemsToAdd, List<SelectedItem> visibleSelectedItemsToRemove)
        {
            for (int j = 0; j < selectedItems.Length; j++)
            {
                var selectedItem = (SelectedSubItem)selectedItems[j];
                var index = selectedItem.Index;
                SelectionInfo[] subInfoslist = null;

                if (selectedItem is SelectedVertex selectedVertex)
                {
                    var selectedVertexData = selectionInfoItems[selectionFilterType.Vertex];
                    subInfoslist = GetSubItemInfos(selectedItem, selectedVertexData.Item1, selectedVertexData.Item2);
                }
                else if (selectedItem is SelectedEdge selectedEdge)
                {
                    var selectedEdgeData = selectionInfoItems[selectionFilterType.Curve];
                    subInfoslist = GetSubItemInfos(selectedItem, selectedEdgeData.Item1, selectedEdgeData.Item2);
                }
                else if (selectedItem is SelectedFace selectedFace)
                {
                    var selectedFaceData = selectionInfoItems[selectionFilterType.Face];
                    subInfoslist = GetSubItemInfos(selectedItem, selectedFaceData.Item1, selectedFaceData.Item2);
                }
                else if (selectedItem is SelectedSubCurve selectedSubcurve)
                {
                    var selectedSubCurveData = selectionInfoItems[selectionFilterType.SubCurve];
                    subInfoslist = GetSubItemInfos(selectedItem, selectedSubCurveData.Item1, selectedSubCurveData.Item2);
                }
                else if (selectedItem is SelectedContour selectedContour)
                {
                    var selectedContourData = selectionInfoItems[selectionFilterType.Contour];
                    subInfoslist = GetSubItemInfos(selectedItem, selectedContourData.Item1, selectedContourData.Item2);
                }
                else if (selectedItem is SelectedSketchCurve selectedSketchCurve)
                {
                    var selectedSketchCurveData = selectionInfoItems[selectionFilterType.SketchCurve];
                    subInfoslist = GetSubItemInfos(selectedItem, selectedSketchCurveData.Item1, selectedSketchCurveData.Item2);
                }

                ApplySubItemFlag(index, subInfoslist, invert, flag, ignoreSilentGroup);

                if (subInfoslist[index].IsFlagSet(flag))
                    visibleSelectedItemsToAdd.Add(selectedItem);
                else
                    visibleSelectedItemsToRemove.Add(selectedItem);
            }
        }

        /// <summary>
        /// Returns the SelectionInfo array that holds the sub-item's slot. Without inner info,
        /// SubItems is created or resized to at least Index + 1, and Array.Resize keeps the
        /// existing entries. With inner info, ShellIndex 0 means the outer array and ShellIndex n
        /// means inner array n - 1; for example, ShellIndex 2 reads innerSelectionInfo.SubItems[1].
        /// </summary>
        SelectionInfo[] GetSubItemInfos(SelectedSubItem curSelectedItem, SelectionInfoSubItems curSelectionInfo, SelectionInfoSubItemsArray innerSelectionInfo)
        {
            if (innerSelectionInfo == null)
            {
                if (curSelectionInfo.SubItems == null)
                    curSelectionInfo.SubItems = new SelectionInfo[curSelectedItem.Index + 1];
                else if (curSelectionInfo.SubItems.Length <= curSelectedItem.Index + 1)
                    Array.Resize(ref curSelectionInfo.SubItems, curSelectedItem.Index + 1);
            }
            else if (((SelectedFace)curSelectedItem).ShellIndex > 0)
                return innerSelectionInfo.SubItems[((SelectedFace)curSelectedItem).ShellIndex - 1];

            return curSelectionInfo.SubItems;
        }

        /// <summary>
        /// With invert, the flag toggles, so a repeated inverted pick restores the earlier state;
        /// without it, the flag is set and a repeat has no further effect.
        /// </summary>
        void ApplySubItemFlag(int selIndex, SelectionInfo[] subInfoslist, bool invert, selectionStatusType flag, bool ignoreSilentGroup)
        {
            if (invert)
                subInfoslist[selIndex].InvertFlag(flag);
            else
                subInfoslist[selIndex].SetFlag(flag);
        }

        /// <summary>
        /// Linear scan that matches a face by its first triangle. It returns -1 when no face
        /// matches, and that result prompts the caller to add a new face.
        /// </summary>
        int FindFaceElementIndex(EyeshotDisposableCollection<FaceElement> faces, int triangleId)
        {
            for (int i = 0; i < faces.Count; i++)
            {
                if (faces[i].Triangles[0] == triangleId)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Spreads a selection change to the other members of each affected group.
        /// ApplySelectionItems passes its added list as visibleWorkspaceSelection and its removed
        /// list as crossingEntities, so siblings land in the matching result list.
        /// </summary>
        void ApplyGroupSelection(bool invert, List<SelectedItem> visibleWorkspaceSelection, List<SelectedItem> crossingEntities, selectionStatusType selectionFlag)
        {
            var visited = new HashSet<Entity>(visibleWorkspaceSelection.Count);
            visibleWorkspaceSelection.ForEach(x => visited.Add((Entity)x.Item));

            // During highlighting, groups of entities in the second list are not expanded.
            if (selectionFlag != selectionStatusType.Highlighted)
                crossingEntities.ForEach(x => visited.Add((Entity)x.Item));

            // Tracks group indices already expanded so that each group is processed once, however
            // many of its members were picked.
            var handled = new HashSet<int>();

            foreach (var ent in visited)
            {
                var group = ent.GroupIndex;
                // A GroupIndex of -1 means the entity belongs to no group.
                if (group != -1 && handled.Add(group))
                {
                    foreach (var i in CurrentBlock.Groups[group])
                    {
                        var sibling = Entities[i];

                        // Members that were picked directly already had their flag changed by the
                        // caller, so only the other members are touched here.
                        if (!visited.Contains(sibling))
                        {
                            var selectedItem = new SelectedItem(sibling);
                            // Under invert, a sibling counts as added when it is Selected after
                            // the toggle and as removed otherwise.
                            if (invert)
                            {
                                sibling._selectionInfo.SelectionInfo.InvertFlag(selectionFlag);
                                if (sibling.Selected)
                                    visibleWorkspaceSelection.Add(selectedItem);
                                else
                                    crossingEntities.Add(selectedItem);
                            }
                            else
                            {
                                sibling._selectionInfo.SelectionInfo.SetFlag(selectionFlag);
                                visibleWorkspaceSelection.Add(selectedItem);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Processes the input selection box and selects all visible labels in the visible entities list.
        /// </summary>
        /// <param name="selectionBox">Screen coordinates of the area to which selection has to be applied.</param>
        /// <param name="firstOnly">If true stops selecting at the first entity found inside the selection box.</param>
        /// <param name="invert">Inverts items selection.</param>
        /// <param name="eventArgs">Selection changed event args class.</param>
        /// <param name="selectableOnly">When true it ignores not selectable entities.</param>
        public virtual void ProcessSelectionVisibleOnlyLabels(System.Drawing.Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool selectableOnly = true)
        {
            // Picks labels, not entities, from the Entities list inside the selection box,
            // honouring firstOnly and selectableOnly.
            PickIndicesInRectangle(ActiveViewport(), selectionBox, firstOnly, Entities, SubItemKind.Labels, selectableOnly, false, false, out var selectedLabels);

            var _ = ActiveViewport().ActiveVisualStyle;

            for (int i = 0; i < selectedLabels.Length; i++)
            {
                var l = (Label)selectedLabels[i].Item;
                // Invert toggles each label's state; otherwise every picked label becomes
                // selected. Results are appended to eventArgs, keeping whatever the lists already
                // held.
                if (invert)
                    l.Selected = !l.Selected;
                else
                    l.Selected = true;

                if (l.Selected)
                    eventArgs.AddedItems.Add(selectedLabels[i]);
                else
                    eventArgs.RemovedItems.Add(selectedLabels[i]);
            }
        }

        /// <summary>
        /// Processes the input selection box and selects all visible entities in the visible entities list.
        /// </summary>
        /// <param name="selectionBox">Screen coordinates of the area to which selection has to be applied.</param>
        /// <param name="firstOnly">If true stops selecting at the first entity found inside the selection box.</param>
        /// <param name="invert">Inverts items selection.</param>
        /// <param name="eventArgs">Selection changed event args class.</param>
        /// <param name="selectableOnly">When true it ignores not selectable entities.</param>
        public virtual void ProcessSelection(System.Drawing.Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool selectableOnly = true)
        {
            int[] _;
            // The index array is not needed here. A null result, which occurs when the box has no
            // window coordinates, becomes an empty array so the loop below sees no items.
            var selectedItems = GetCrossingEntities(selectionBox, firstOnly, out _, selectableOnly) ?? Array.Empty<SelectedItem>();

            // preSelected false means this applies the real selection flag rather than a
            // highlight.
            ApplySelectionItems(invert, selectedItems, eventArgs, false);
        }

        bool IsTransformAction() =>
            IsTransformActionType(ActionMode);

        /// <summary>
        /// Counts the four sub-item picking modes (vertices, faces, edges, sub-curves) as transform
        /// actions.
        /// </summary>
        static bool IsTransformActionType(actionType actionMode) =>
            actionMode == actionType.SelectVertices ||
            actionMode == actionType.SelectFaces ||
            actionMode == actionType.SelectEdges ||
            actionMode == actionType.SelectSubCurves;

        /// <summary>
        /// While one of those modes is active, any filter other than Item puts ApplySelectionItems
        /// into a report-only mode.
        /// </summary>
        bool IsFilterBlockedByAction(selectionFilterType selectionMode) =>
            selectionMode != selectionFilterType.Item && IsTransformAction();

        /// <summary>
        /// The flag comes from GetSelectionFlag(preSelected). In report-only mode, items are listed
        /// as added but their flags and groups stay untouched. The removed list starts as a copy of
        /// args.RemovedItems, so earlier removals are kept.
        /// </summary>
        internal void ApplySelectionItems(bool invert, IList<SelectedItem> selectedItems, SelectionChangedEventArgs args, bool preSelected)
        {
            var selectionFlag = SelectionInfo.GetSelectionFlag(preSelected);
            var inSelectionMode = this.IsFilterBlockedByAction(SelectionFilter);

            var crossingEntities = new List<SelectedItem>();
            var removedItems = new List<SelectedItem>(args.RemovedItems);
            for (int i = 0; i < selectedItems.Count; i++)
            {
                var curSelectedItem = selectedItems[i];
                SelectionInfoItem entSelInfo = null;
                // Only entities carry SelectionInfoItem state; any other kind of item throws.
                if (curSelectedItem.Item is Entity entity)
                    entSelInfo = entity.GetSelectionInfo(curSelectedItem.Parents);
                else
                    throw new EyeshotException(ResourceStrings.GetString(-580497));
                
                // A real selection first clears a leftover highlight status to None, so setting or
                // inverting starts from an unhighlighted state.
                if (!preSelected && entSelInfo.SelectionInfo._selectionStatus == selectionStatusType.Highlighted)
                    entSelInfo.SelectionInfo._selectionStatus = selectionStatusType.None;

                if (invert)
                {
                    // Under invert, an item that is already selected is reported as removed when
                    // flags are being changed; in report-only mode every item is reported as
                    // added.
                    if (curSelectedItem.Item.GetSelection(curSelectedItem.Parents) && !inSelectionMode)
                        removedItems.Add(curSelectedItem);
                    else
                        crossingEntities.Add(curSelectedItem);

                    if (!inSelectionMode)
                        entSelInfo.SelectionInfo.InvertFlag(selectionFlag);
                }
                else
                {
                    crossingEntities.Add(curSelectedItem);
                    if (!inSelectionMode)
                        entSelInfo.SelectionInfo.SetFlag(selectionFlag);
                }
            }

            // Group propagation runs only when AssemblySelectionState has its default value and
            // flags were actually changed.
            if (AssemblySelectionState == default && !inSelectionMode)
                ApplyGroupSelection(invert, crossingEntities, removedItems, selectionFlag);

            args.SetItems(crossingEntities, removedItems);

            // Only a real selection that changed something clears caches; highlight passes never
            // do.
            if (!preSelected)
            {
                if (crossingEntities.Count > 0 || removedItems.Count > 0)
                    ClearCaches(true);
            }
        }

        /// <summary>
        /// Returns visible items crossing the selection polygon given as argument.
        /// </summary>
        /// <param name="screenSelectionPolygon">Selection polygon.</param>
        /// <param name="firstOnly">If true only the first item is selected.</param>
        /// <param name="selectedIndices">List of the indices referring to the Entities list.</param>
        /// <param name="selectableOnly">It does not return not selectable entities.</param>
        /// <param name="accParentTransform">Parents accumulated matrixs.</param>
        /// <returns>An array of SelectedItem items.</returns>
        public SelectedItem[] GetCrossingEntitiesByPolygon(System.Collections.Generic.IList<Geometry.Point2D> screenSelectionPolygon, bool firstOnly, out int[] selectedIndices, bool selectableOnly = true, Geometry.Transformation accParentTransform = null)
        {
            var drawEventArgs = new WorkspaceUndoStack();
            // Delegates polygon picking to WorkspaceUndoStack.SelectItemsInPolygon, using the
            // SelectVisibleByPickBox action.
            return drawEventArgs.SelectItemsInPolygon(this, screenSelectionPolygon, false, null, false, firstOnly, selectableOnly, out selectedIndices, actionType.SelectVisibleByPickBox);
        }

        /// <summary>
        /// Returns visible items crossing the input selection box.
        /// </summary>
        /// <param name="selectionBox">Box coordinates.</param>
        /// <param name="firstOnly">If true the entity search ends at the first entity found.</param>
        /// <param name="selectedIndices">List of the indices referring to the Entities list.</param>
        /// <param name="selectableOnly">It does not return not selectable entities.</param>
        /// <returns>An array of SelectedItem items.</returns>
        public SelectedItem[] GetCrossingEntities(System.Drawing.Rectangle selectionBox, bool firstOnly, out int[] selectedIndices, bool selectableOnly = true)
        {
            // Works on the current entities with the block stack transformation, passes BlockStack
            // as the parent chain, and tests each entity with IEntityInternal.IsCrossing.
            selectedIndices = SelectWithinBox(
                    selectionBox,
                    GetCurrentEntities(),
                    firstOnly,
                    selectableOnly,
                    GetBlockStackTransformation(),
                    out var tmp,
                    (a, b) => ((IEntityInternal)a).IsCrossing(b),
                    BlockStack);

            return tmp;
        }

        public virtual SelectedItem[] GetCrossingEntities(System.Drawing.Rectangle selectionBox, IList<Entity> entList, bool firstOnly, out int[] selectedIndices, bool selectableOnly = true, Geometry.Transformation accParentTransform = null)
        {
            // This overload uses the given list and transform, tests crossing with
            // DefaultToolBarFilters.Instance.IsCrossingFrustum, and passes no parent stack.
            selectedIndices = SelectWithinBox(selectionBox, entList, firstOnly, selectableOnly, accParentTransform, out var selectedItems, DefaultToolBarFilters.Instance.IsCrossingFrustum, null);

            return selectedItems;
        }

        /// <summary>
        /// Turns the screen box into window coordinates and a FrustumParams, then delegates to
        /// SelectInFrustum with checkInScreen set.
        /// </summary>
        int[] SelectWithinBox(System.Drawing.Rectangle box, IList<Entity> entitiesList, bool firstOnly, bool selectableOnly, Geometry.Transformation accParentTransform, out SelectedItem[] entitiesInWindow, IsInScreenDelegate isInScreen, Stack<BlockReference> parents)
        {
            entitiesInWindow = null;
            CheckWatermark();

            var activeViewport = ActiveViewport();
            var rect = activeViewport.getWindowCoordinates(box, out var p);
            // When no window rectangle can be computed, the result is an empty index array and
            // entitiesInWindow stays null.
            if (rect == null)
                return System.Array.Empty<int>();

            // Leaf selection is enabled when assemblySelection is Leaf, which makes
            // SelectInFrustum return fp.LeafSelectionInfo.
            var fp = new FrustumParams(rect, p, activeViewport.CameraPosition, activeViewport.CameraTarget, null, MaxPatternRepetitions, this, accParentTransform)
            {
                IsLeafSelection = assemblySelection == assemblySelectionType.Leaf,
                FirstOnly = firstOnly,
            };

            if (parents != null)
                fp.Parents = Geometry.Utility.CloneStack(parents);

            return SelectInFrustum(fp, entitiesList, selectableOnly, out entitiesInWindow, isInScreen, true);
        }

        /// <summary>
        /// Filters the entities in order: the block-reference or isolation check, selectability on
        /// Layers (including non-selectable entities when selectableOnly is false), the frustum
        /// test when checkInScreen is set, and the branch-node check. The isInScreen delegate then
        /// records the entity's index. This method is also passed as the callback for recursion
        /// into block references.
        /// </summary>
        int[] SelectInFrustum(FrustumParams fp, IList<Entity> entitiesList, bool selectableOnly, out SelectedItem[] selectedItems, IsInScreenDelegate isInScreen, bool checkInScreen)
        {
            System.Collections.Generic.List<int> returnList = new System.Collections.Generic.List<int>();

            selectedItems = null;
            var entitiesInWindowList = new List<SelectedItem>();

            bool isIsolated = IsIsolated();

            for (int i = 0; i < entitiesList.Count; i++)
            {
                Entity _entity = entitiesList[i];

                if (!IsBlockReferenceOrIsolated(fp, _entity))
                    continue;

                if (!_entity.IsSelectable(Layers, !selectableOnly))
                    continue;

                if (checkInScreen && !_entity.IsInFrustum(fp))
                    continue;

                if (AllBranchNodesAreBlockReferences(_entity, fp.Blocks))
                    continue;

                // In isolation without leaf selection, a block reference not visible in isolation
                // is searched inside, and its inner hits are added instead of the reference
                // itself.
                if (!fp.IsLeafSelection && isIsolated)
                {
                    if (_entity is BlockReference subAssembly && !IsVisibleInIsolation(fp, _entity))
                    {
                        subAssembly.GetEntitiesInPolygon(fp, selectableOnly, out var innerSelectedItems, isInScreen, checkInScreen, SelectInFrustum);

                        entitiesInWindowList.AddRange(innerSelectedItems);
                        // The scan carries on after inner hits unless firstOnly is set and
                        // something was found, in which case the whole scan stops.
                        if (innerSelectedItems.Length == 0 || !fp.FirstOnly)
                            continue;

                        break;
                    }
                }

                if (isInScreen.Invoke(_entity, fp))
                {
                    returnList.Add(i);

                    // With firstOnly set, the first entity accepted by isInScreen ends the loop,
                    // so at most one index is returned.
                    if (fp.FirstOnly)
                        break;
                }
            }

            // Leaf selection returns the hits gathered in fp and no index array.
            if (fp.IsLeafSelection)
            {
                selectedItems = fp.LeafSelectionInfo.ToArray();
                return null;
            }

            // Inner hits from isolated block references come first, followed by the directly hit
            // entities converted with fp.Parents.
            entitiesInWindowList.AddRange(SelectedItem.ConvertIndicesToItems(returnList, fp.Parents, entitiesList));

            selectedItems = entitiesInWindowList.ToArray();

            // Indices are returned only outside isolation; in isolation the result is null and the
            // caller must rely on selectedItems.
            if (!isIsolated)
                return returnList.ToArray();

            return null;
        }
    }
}
