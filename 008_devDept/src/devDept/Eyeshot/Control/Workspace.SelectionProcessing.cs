/*
 * Turns a screen selection rectangle into selection-state changes on workspace entities, their
 * faces and labels, and reports them through SelectionChangedEventArgs. ProcessSelection first
 * calls GetCrossingEntities, which tests each visible entity against frustum planes built from the
 * rectangle. The hits, either as entity indices or as leaf items of an assembly, then go to
 * ApplySelectionItems, which sets or toggles each entity's selection flag, extends the change to
 * the entity's group and fills the event's lists. ApplySelectionChanges works at face level: it
 * clears the faces of removed items, and for added face-selectable entities it picks faces inside
 * the box, grouping picked mesh triangles into faces through SelectFaces. Face and other sub-item
 * flags live in SelectionInfo arrays that FindInstanceOrCreate looks up by parent chain and item,
 * and that GetSelectionInfos locates or grows before any flag is written.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept;
using devDept.Eyeshot;
using devDept.Eyeshot.Control.Labels;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
        #region Actions

        /// <summary>
        /// Rebuilds the event's added and removed lists at face level. Removed items are reported
        /// as their cleared faces, or as whole items when no face was cleared. Added
        /// face-selectable items are re-picked inside selectionBox, and their faces are flagged.
        /// </summary>
        private void ApplySelectionChanges(Viewport viewport, Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool selectableOnly, selectionStatusType selectionFlag, List<SelectedItem> add, List<SelectedItem> removed, List<SelectedItem> leafSelectionInfo)
        {
            // Fresh lists: the event's lists are replaced, not extended, when the method ends.
            List<SelectedItem> toAdd = new List<SelectedItem>();
            List<SelectedItem> toRemove = new List<SelectedItem>();
            for (int i = 0; i < removed.Count; i++)
            {
                SelectedItem si = (SelectedItem)removed[i];
                List<SelectedSubItem> removedFaces = null;
                if (si.Item is IFaceSelectable)
                {
                    // ClearSelectionFaces returns the face sub-items whose selectionFlag it
                    // cleared. ResetSelectionMode then puts the entity back out of face mode.
                    removedFaces = ((Entity)si.Item).ClearSelectionFaces(si.Parents, selectionFlag);
                    ((ISelectableSubItems)si.Item).ResetSelectionMode();
                }
                // A face-selectable entity with no selected faces, and any other kind of item, is
                // reported as a whole.
                if (removedFaces != null && removedFaces.Count > 0)
                {
                    toRemove.AddRange(removedFaces);
                }
                else
                {
                    toRemove.Add(si);
                }
            }
            // Only items implementing IFaceSelectable are processed in this loop. Other added
            // items are not copied into toAdd.
            for (int i = 0; i < add.Count; i++)
            {
                SelectedItem si = (SelectedItem)add[i];
                if (si.Item is IFaceSelectable)
                {
                    List<Entity> entities = new List<Entity>();
                    // An item reached through parents is wrapped in a NestedEntity built from the
                    // item, its parent chain, layers, blocks and materials, so the single-entity
                    // pick below receives that wrapper instead of the bare entity.
                    if (si.Parents.Count > 0) entities.Add(new NestedEntity(si, Layers, Blocks, WorkspaceMaterials, true));
                    else entities.Add((Entity)si.Item);

                    SelectedItem[] faces = null;
                    SelectionInfoSubItems subInfo = null;
                    SelectionInfoSubItemsArray subInnerInfo = null;
                    if (si.Item is Brep)
                    {
                        // For a Brep the picker returns face sub-items directly, limited to this
                        // one entity.
                        faces = GetSelectedItems(GetActiveViewport(), selectionBox, firstOnly, entities, DrawPass2.Entities, false, false, false);
                        // Finds or creates the selection info for the outer faces, sized by
                        // Faces.Length. The next call does the same for the inner shells (Inners),
                        // passing -1 as its size.
                        subInfo = SelectionInfoItemBase.FindInstanceOrCreate<SelectionInfoSubItems>(si.Parents, si.Item, null,
                            ((Brep)si.Item).FacesSelectionInfo, ((Brep)si.Item).Faces.Length, null);

                        subInnerInfo = SelectionInfoItemBase.FindInstanceOrCreate<SelectionInfoSubItemsArray>(si.Parents, si.Item, null,
                            ((Brep)si.Item).InnerFacesSelectionInfo, -1, ((Brep)si.Item).Inners);
                        // Both arrays must be allocated here, because GetSelectionInfos does not
                        // grow them when an inner-info object is supplied.
                        if (subInfo.SubItems == null) subInfo.InitSubItems(((Brep)si.Item).Faces.Length);
                        if (subInnerInfo.SubItems == null) subInnerInfo.InitSubItemsArray(((Brep)si.Item).Inners);
                    }
                    else if (si.Item is IFaceSelectable)
                    {
                        // For Solid and Mesh the pick yields triangle indices, not faces.
                        // SelectFaces groups them into face elements and returns one SelectedFace
                        // per face.
                        var toAddFacesIndices = PickEntityIndices(GetActiveViewport(), selectionBox, firstOnly, entities, DrawPass2.Entities, false, false, false, out _);

                        faces = SelectFaces(selectionFlag, toAddFacesIndices, si).ToArray();

                        Mesh.FaceCollection myFaces = null;
                        List<SelectionInfoSubItems> faceSelectionInfo = null;

                        if (si.Item is Solid)
                        {
                            myFaces = ((Solid)si.Item).Faces;
                            faceSelectionInfo = ((Solid)si.Item).FacesSelectionInfo;
                        }
                        else
                        {
                            myFaces = ((Mesh)si.Item).Faces;
                            faceSelectionInfo = ((Mesh)si.Item).FacesSelectionInfo;
                        }
                        // The selection info is sized by the face collection after SelectFaces,
                        // which may have appended new faces to it.
                        subInfo = SelectionInfoItemBase.FindInstanceOrCreate<SelectionInfoSubItems>(si.Parents, si.Item, null, faceSelectionInfo, myFaces.Count, null);
                    }
                    if (faces != null)
                    {
                        // leafSelectionInfo is passed as UpdateFaceSelectionMode's add parameter.
                        // Newly flagged faces land in toAdd and unflagged ones in toRemove.
                        UpdateFaceSelectionMode(invert, selectableOnly, selectionFlag, leafSelectionInfo, si, faces, subInfo, subInnerInfo, toAdd, toRemove);
                    }

                    // Drops the camera's cached inner selection image whenever anything was added
                    // or removed, so face highlighting is redrawn from the new flags.
                    if (removed.Count > 0 || add.Count > 0) viewport.Camera.ZBufferData.SelectionImage.InnerSelectionImage = null;
                }
            }

            eventArgs.AddedItems = toAdd;
            eventArgs.RemovedItems = toRemove;
        }

        /// <summary>
        /// Maps picked triangle indices to faces of the entity's face collection, creating and
        /// compiling a face when none starts with the face's first triangle. Returns one
        /// SelectedFace per distinct face touched.
        /// </summary>
        private List<SelectedSubItem> SelectFaces(selectionStatusType sfilter, int[] indices, SelectedItem parent)
        {
            var faces = (IFaceSelectable)parent.Item;
            var tmp = new List<int>(indices);
            // The working copy is sorted because triangles are removed from it by binary search.
            tmp.Sort();

            Mesh.FaceCollection collection;

            if (faces is Solid)
            {
                // Creates the face collection on first use and attaches it with SetDocument before
                // faces are searched or added.
                if (((Solid)faces).Faces == null)
                {
                    ((Solid)faces).Faces = new Mesh.FaceCollection();
                    ((Solid)faces).Faces.SetDocument(antc);
                }
                collection = ((Solid)faces).Faces;
            }
            else if (faces is Mesh)
            {
                if (((Mesh)faces).Faces == null)
                {
                    ((Mesh)faces).Faces = new Mesh.FaceCollection();
                    ((Mesh)faces).Faces.SetDocument(antc);
                }
                collection = ((Mesh)faces).Faces;
            }
            else throw new EyeshotException(ResourceStrings.GetString(984764601));

            var selectedFaces = new List<SelectedSubItem>();

            // Each pass consumes every picked triangle of one face. Example: picks [7,3,4] sort to
            // [3,4,7]. If face 0 holds [3,4,5], triangles 3 and 4 are removed and face 0 is
            // reported. If 7 is in no face and GetFaceTriangles(7) gives [6,7,8], a new face is
            // appended and reported at index Count-1.
            while (tmp.Count > 0)
            {
                //search for existing triangle
                List<int> searching = null;

                if (collection != null && tmp.Count > 0)
                {
                    for (int i = 0; i < collection.Count; i++)
                    {
                        // BinarySearch on a face's Triangles assumes that list is sorted
                        // ascending, as the fallback sorting below guarantees for faces created
                        // here.
                        if (collection[i].Triangles.BinarySearch(tmp[0]) >= 0)
                        {
                            searching = collection[i].Triangles;
                            break;
                        }
                    }
                }

                //fallback
                if (searching == null)
                {
                    // No stored face contains the triangle, so the face's triangles are computed
                    // from the geometry at the current tessellation tolerance.
                    if (faces is Solid) searching = ((Solid)faces).GetFaceTriangles(tmp[0], GetTessellationTolerance());
                    else searching = ((Mesh)faces).GetFaceTriangles(tmp[0], GetTessellationTolerance());
                    // Sorting makes searching[0] the smallest triangle, which FindFaceIndex uses
                    // as the face's key.
                    searching.Sort();
                }

                if (searching.Count > 0)
                {
                    //remove found triangles
                    for (int i = 0; i < searching.Count; i++)
                    {
                        int result = tmp.BinarySearch(searching[i]);
                        if (result >= 0) tmp.RemoveAt(result);
                        // Stops early once every picked triangle has been accounted for.
                        if (tmp.Count == 0) break;
                    }

                    //search face by first triangle index
                    var firstIndex = searching[0];
                    // A face is identified by its first triangle, so a computed face matching a
                    // stored one is reused instead of duplicated.
                    var foundIndex = FindFaceIndex(collection, firstIndex);

                    if (foundIndex < 0)
                    {
                        //add face
                        var newFace = new Mesh.FaceElement(searching);
                        // The new face is compiled for selection display, with aplg passed
                        // through, before its index is reported.
                        collection.Add(newFace);
                        if (faces is Solid)
                        {
                            ((Solid)faces).CompileSelectedFace(aplg, newFace);
                        }
                        else
                        {
                            ((Mesh)faces).CompileSelectedFace(aplg, newFace);
                        }
                        foundIndex = collection.Count - 1;
                    }

                    selectedFaces.Add(new SelectedFace(parent.Parents, parent.Item, foundIndex));
                }
            }

            return selectedFaces;
        }

        /// <summary>
        /// Flags the picked faces. It then switches the entity to face selection mode while any of
        /// its faces is still selected, and back to entity mode when none is.
        /// </summary>
        private void UpdateFaceSelectionMode(bool invert, bool selectableOnly, selectionStatusType selectionFlag, List<SelectedItem> add, SelectedItem selectedItem, SelectedItem[] faces, SelectionInfoSubItems selectionSubInfo, SelectionInfoSubItemsArray selectionSubInnerInfo, List<SelectedItem> toAdd, List<SelectedItem> toRemove)
        {
            ApplySubItemSelection(faces, selectionSubInfo, selectionSubInnerInfo, invert, selectionFlag, selectableOnly, toAdd, toRemove);
            var isf = (IFaceSelectable)selectedItem.Item;
            if (isf.IsAnyFaceSelected()) isf.SelectionMode = selectionFilterType.Face;
            else isf.SelectionMode = selectionFilterType.Entity;
        }

        /// <summary>
        /// For each face, picks the outer or inner-shell flag array, sets or toggles selectionFlag,
        /// and reports the face by its resulting state. With invert, an already-selected face
        /// becomes unselected and goes to toRemove.
        /// </summary>
        private void ApplySubItemSelection(SelectedItem[] faces, SelectionInfoSubItems selInfo, SelectionInfoSubItemsArray selInnerInfo, bool invert, selectionStatusType selectionFlag, bool selectableOnly, List<SelectedItem> toAdd, List<SelectedItem> toRemove)
        {
            for (int i = 0; i < faces.Length; i++)
            {
                var selFace = (SelectedSubItem)faces[i];
                var index = selFace.Index;
                var subInfo = GetSelectionInfos(selFace, selInfo, selInnerInfo);
                ApplyItemFlag(index, subInfo, invert, selectionFlag, selectableOnly);
                if (subInfo[index].IsFlagSet(selectionFlag)) toAdd.Add(selFace);
                else toRemove.Add(selFace);
            }
        }

        /// <summary>
        /// Same as ApplySubItemSelection, but chooses the info pair by the sub-item's runtime type.
        /// Each entry must be one of the seven handled types, and dictInfo must hold a pair for
        /// every kind that occurs, otherwise the lookup throws.
        /// </summary>
        private void ApplySelectionByKind(SelectedItem[] entities, Dictionary<selectionFilterType, Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>> dictInfo, bool invert, selectionStatusType selectionFlag, bool selectableOnly, List<SelectedItem> toAdd, List<SelectedItem> toRemove)
        {
            for (int i = 0; i < entities.Length; i++)
            {
                var selEntity = (SelectedSubItem)entities[i];
                var index = selEntity.Index;
                SelectionInfo[] subInfo = null;
                switch (selEntity)
                {
                    case SelectedVertex _:
                        var v = dictInfo[selectionFilterType.Vertex];
                        subInfo = GetSelectionInfos(selEntity, v.Item1, v.Item2);
                        break;
                    case SelectedEdge _:
                        var e = dictInfo[selectionFilterType.Edge];
                        subInfo = GetSelectionInfos(selEntity, e.Item1, e.Item2);
                        break;
                    case SelectedFace _:
                        var f = dictInfo[selectionFilterType.Face];
                        subInfo = GetSelectionInfos(selEntity, f.Item1, f.Item2);
                        break;
                    case SelectedSubCurve _:
                        var sc = dictInfo[selectionFilterType.SubCurve];
                        subInfo = GetSelectionInfos(selEntity, sc.Item1, sc.Item2);
                        break;
                    case SelectedContour _:
                        var con = dictInfo[selectionFilterType.Contour];
                        subInfo = GetSelectionInfos(selEntity, con.Item1, con.Item2);
                        break;
                    case SelectedSketchPoint _:
                        var sp = dictInfo[selectionFilterType.SketchPoint];
                        subInfo = GetSelectionInfos(selEntity, sp.Item1, sp.Item2);
                        break;
                    case SelectedSketchCurve _:
                        var sketchCurve = dictInfo[selectionFilterType.SketchCurve];
                        subInfo = GetSelectionInfos(selEntity, sketchCurve.Item1, sketchCurve.Item2);
                        break;
                }
                ApplyItemFlag(index, subInfo, invert, selectionFlag, selectableOnly);
                // The list is chosen by the flag state after the change, so a toggle can land an
                // item in either list.
                if (subInfo[index].IsFlagSet(selectionFlag)) toAdd.Add(selEntity);
                else toRemove.Add(selEntity);
            }
        }


        /// <summary>
        /// Get selection array from the hierarchy or generate it when the information cannot be found
        /// </summary>
        private SelectionInfo[] GetSelectionInfos(SelectedSubItem selItem, SelectionInfoSubItems selInfo, SelectionInfoSubItemsArray selInnerInfo)
        {
            // Without inner-shell info the flat array is created or grown to Index + 1 elements.
            // For Index 5 and length 3 it becomes length 6, so element 5 is writable.
            if (selInnerInfo == null)
            {
                if (selInfo.SubItems == null) selInfo.SubItems = new SelectionInfo[selItem.Index + 1];
                else if (selInfo.SubItems.Length <= selItem.Index + 1) Array.Resize(ref selInfo.SubItems, selItem.Index + 1);
            }
            else if (((SelectedFace)selItem).ShellIndex > 0) return selInnerInfo.SubItems[((SelectedFace)selItem).ShellIndex - 1];

            return selInfo.SubItems;
        }

        /// <summary>
        /// invert toggles selectionFlag on element i. Otherwise the flag is set, so repeated
        /// non-inverting picks leave the element selected.
        /// </summary>
        private void ApplyItemFlag(int i, SelectionInfo[] selInfo, bool invert, selectionStatusType selectionFlag, bool selectableOnly)
        {
            if (invert) selInfo[i].InvertFlag(selectionFlag);
            else selInfo[i].SetFlag(selectionFlag);
        }
        /// <summary>
        /// Get the FaceIndex from a triangle index of the face
        /// </summary>
        private int FindFaceIndex(Mesh.FaceCollection faces, int index)
        {
            // Linear scan comparing each face's first triangle. It assumes every face has at least
            // one triangle and returns -1 when none matches.
            for (int i = 0; i < faces.Count; i++)
            {
                if (faces[i].Triangles[0] == index) return i;
            }

            return -1;
        }

        /// <summary>
        /// Spreads a selection change to the other entities of the picked entity's group. Its add
        /// parameter receives the caller's invert value. Items outside any group (GroupIndex -1)
        /// and non-entities return at once.
        /// </summary>
        private void ApplyGroupSelection(SelectedItem si, bool add, List<SelectedItem> toAdd, List<SelectedItem> toRemove, selectionStatusType selFlag)
        {
            if (!(si.Item is Entity ent)) return;
            var groupIndex = ent.GroupIndex;
            if (groupIndex == -1) return;

            var groups = CurrentBlock.Groups;
            IList<Entity> entities = Entities;

            // For an item inside a block reference, the group and entity index come from the block
            // of the last parent, not from the current block.
            if (si.HasParents())
            {
                var block = Blocks[si.Parents.Last().BlockName];
                groups = block.Groups;
                entities = block.Entities;
            }

            // Invert the whole group selection status
            var group = groups[groupIndex];
            // When toggling, every other member's flag is inverted and the member is reported by
            // its new Selected state. The picked entity is skipped because the caller already
            // toggled it.
            if (add)
            {
                foreach (var i in group)
                {
                    var e = entities[i];
                    if (e == ent) continue;
                    e._selectionInfo.SelectionInfo.InvertFlag(selFlag);
                    var newItem = new SelectedItem(si.Parents, e);
                    if (e.Selected) toAdd.Add(newItem);
                    else toRemove.Add(newItem);
                }
            }
            else
            {
                // When setting, the flag is set on every member, the picked one included, but only
                // the other members are reported as added.
                foreach (var i in group)
                {
                    var e = entities[i];
                    e._selectionInfo.SelectionInfo.SetFlag(selFlag);
                    if (e != ent) toAdd.Add(new SelectedItem(si.Parents, e));
                }
            }
        }
        /// <summary>
        /// Picks labels crossing the box and sets or toggles Selected on each. Each label goes to
        /// AddedItems or RemovedItems by its resulting state, so both lists must already exist.
        /// </summary>
        public virtual void ProcessSelectionVisibleOnlyLabels(Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool selectableOnly = true)
        {
            var crossedLabels = GetSelectedItems(GetActiveViewport(), selectionBox, firstOnly, Entities, DrawPass2.Labels, selectableOnly, false, false);

            for (int i = 0; i < crossedLabels.Length; i++)
            {
                var l = (Label)crossedLabels[i].Item;

                if (invert) l.Selected = !l.Selected;
                else l.Selected = true;

                if (l.Selected) eventArgs.AddedItems.Add(crossedLabels[i]);
                else eventArgs.RemovedItems.Add(crossedLabels[i]);
            }
        }


        [Obsolete("Use the overload with the SelectionChangedEventArgs parameter.")]
        public virtual void ProcessSelection(Rectangle selectionBox, bool firstOnly, bool invert, out int[] added, List<int> removed, bool selectableOnly = true)
        {
            // The legacy index list becomes the event's initial removed items. Results are
            // converted back to indices afterwards, with added returned as a fresh array.
            var args = new SelectionChangedEventArgs(null, SelectedItem.ConvertIndicesToItems(removed, GetSelectionEntities()));
            ProcessSelection(selectionBox, firstOnly, invert, args, selectableOnly);
            GetSelectionIndices(args, out added, removed);
        }

        public virtual void ProcessSelection(Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool selectableOnly = true)
        {
            var indices = GetCrossingEntities(selectionBox, firstOnly, out var leafSelectionInfo, selectableOnly);

            // In Leaf assembly mode, the per-leaf items gathered during crossing are used.
            // Otherwise indices are converted to items against the selection entities, with anyd
            // passed through.
            var selectionInfo = GetAssemblySelection() == assemblySelectionType.Leaf ? leafSelectionInfo : SelectedItem.ConvertIndicesToItems(indices, anyd, GetSelectionEntities());

            ApplySelectionItems(invert, selectionInfo, eventArgs, false);
        }

        private bool IsSelectionMode()
        {
            return IsSelectionMode(ActionMode);
        }

        private static bool IsSelectionMode(actionType actionMode)
        {
            // Only these four visible-selection action modes count as selection modes.
            return actionMode == actionType.SelectVisibleByPickDynamic
                || actionMode == actionType.SelectVisibleByPick
                || actionMode == actionType.SelectVisibleByPolygon
                || actionMode == actionType.SelectVisibleByBox;
        }

        private bool IsFilteredSelection(selectionFilterType selectionFilter)
        {
            // A sub-entity filter (vertex, edge, face, and so on) matters only while one of those
            // modes is active.
            return selectionFilter != selectionFilterType.Entity && IsSelectionMode();
        }

        /// <summary>
        /// Sets or toggles the entity-level flag for each item and fills the event through
        /// SetItems. In filtered mode, entity flags are left untouched and every item goes to the
        /// list named removed.
        /// </summary>
        internal void ApplySelectionItems(bool invert, IList<SelectedItem> selectionInfo, SelectionChangedEventArgs eventArgs, bool singleSelection)
        {
            var selectionFlag = SelectionInfo.GetSelectionFlag(singleSelection);

            var selectMode = IsFilteredSelection(GetSelectionFilter());

            var removed = new List<SelectedItem>();
            // Despite their names, removed gathers items that end up selected, and add, seeded
            // with the event's existing RemovedItems, gathers items being deselected.
            var add = new List<SelectedItem>(eventArgs.RemovedItems);

            for (int i = 0; i < selectionInfo.Count; i++)
            {
                var e = selectionInfo[i];
                SelectionInfoItem si = null;

                if (e.Item is Entity ent) si = ent.GetSelectionInfo(e.Parents);
                else throw new EyeshotException(ResourceStrings.GetString(984975997));

                // Outside single selection, a FirstSelected status is reset to Unselected before
                // the flag is applied.
                if (!singleSelection && si.SelectionInfo._selectionStatus == selectionStatusType.FirstSelected) si.SelectionInfo._selectionStatus = selectionStatusType.Unselected;

                if (invert)
                {
                    // The current state is read before the toggle: a selected item is heading for
                    // deselection, so it goes to add.
                    if (e.Item.GetSelection(e.Parents) && !selectMode) add.Add(e);
                    else removed.Add(e);

                    if (!selectMode) si.SelectionInfo.InvertFlag(selectionFlag);
                }
                else
                {
                    removed.Add(e);
                    if (!selectMode) si.SelectionInfo.SetFlag(selectionFlag);
                }

                if (GetAssemblySelection() == assemblySelectionType.Leaf && !selectMode)
                {
                    // removed is passed as toAdd and add as toRemove, matching the meaning of each
                    // list here.
                    ApplyGroupSelection(e, invert, removed, add, selectionFlag);
                }
            }

            eventArgs.SetItems(removed, add);

            if (!singleSelection)
            {
                if (removed.Count > 0 || add.Count > 0)
                {
                    // The flatten cache is reset only for multi-selection that changed something.
                    ResetFlattenCache(true);
                }
            }
        }

        /// <summary>
        /// Evaluates all the crossing <see cref="Entity">entities</see> with the given selection rectangle.
        /// </summary>
        /// <param name="selectionBox"></param>
        /// <param name="selectableOnly">Set to <span class="keyword">false</span> to select also entities not selectable.</param>
        /// <returns><see cref="int"/> array containing the crossing <see cref="Entity">entity</see> indices.</returns>
        public int[] GetAllCrossingEntities(Rectangle selectionBox, bool selectableOnly = true)
        {
            // With firstOnly false, every crossing entity is returned, and the leaf info is
            // discarded.
            return GetCrossingEntities(selectionBox, false, out var selectionInfo, selectableOnly);
        }

        /// <summary>
        /// Evaluates all the crossing <see cref="Entity">entities</see> with the given selection rectangle.
        /// </summary>
        /// <param name="selectionBox"></param>
        /// <param name="selectableOnly">Set to <span class="keyword">false</span> to select also entities not selectable.</param>
        /// <returns><see cref="SelectedItem"/> array containing the crossing items.</returns>
        public SelectedItem[] GetAllCrossingEntitiesLeaf(Rectangle selectionBox, bool selectableOnly = true)
        {
            var ids = GetCrossingEntities(selectionBox, false, out var selectionInfo, selectableOnly);

            // anyc decides the form: in Leaf mode the gathered leaf items are returned, otherwise
            // the indices are converted to items.
            return anyc == assemblySelectionType.Leaf ? selectionInfo.ToArray() : SelectedItem.ConvertIndicesToItems(ids, anyd, GetSelectionEntities()).ToArray();
        }

        /// <summary>
        /// Evaluates the crossing <see cref="Entity">entities</see> with the given selection rectangle.
        /// </summary>
        /// <param name="selectionBox"></param>
        /// <param name="firstOnly">Set to <span class="keyword">true</span> to return the closest entity only.</param>
        /// <param name="selectableOnly">Set to <span class="keyword">false</span> to select also entities not selectable.</param>
        /// <returns><see cref="int"/> array containing the crossing <see cref="Entity">entity</see> indices.</returns>
        protected virtual int[] GetCrossingEntities(Rectangle selectionBox, bool firstOnly, bool selectableOnly = true)
        {
            return GetCrossingEntities(selectionBox, firstOnly, out _, selectableOnly);
        }
        /// <summary>
        /// Returns indices into GetSelectionEntities of the entities crossing the box.
        /// leafSelectionInfo stays null only when no frustum can be built.
        /// </summary>
        protected virtual int[] GetCrossingEntities(Rectangle selectionBox, bool firstOnly, out List<SelectedItem> leafSelectionInfo, bool selectableOnly = true)
        {
            leafSelectionInfo = null;

            var indicesTmp = new List<int>();

            var viewport = GetActiveViewport();

            // annk builds the frustum plane equations from the rectangle. A null result yields an
            // empty array.
            var eqs = viewport.annk(selectionBox, out var crossSegments);

            if (eqs == null) return indicesTmp.ToArray();

            var ents = GetSelectionEntities();

            // The frustum parameters travel to each entity and collect leaf items as a side effect
            // when IsLeafSelection is set.
            var par = new FrustumParams(eqs, crossSegments, viewport.anha, viewport.ango, null, MaxPatternRepetitions, this, GetSelectionTransformation())
            {
                IsLeafSelection = GetAssemblySelection() == assemblySelectionType.Leaf,
                FirstOnly = firstOnly,
            };

            // Small-size culling is enabled only when CanUseSmallSizeStill allows it. Entities
            // judged small are then skipped.
            if (CanUseSmallSizeStill(false)) par.SmallParams = new IsSmallParams(viewport);

            for (int i = 0; i < ents.Count; i++)
            {
                var e = ents[i];

                var layer = Layers[e.LayerName];

                if (par.SmallParams != null && e.IsSmall(par.SmallParams))
                    continue;

                // The cheap visibility, selectable and lock checks run before the frustum tests,
                // which are skipped for rejected entities.
                if (!layer.Visible || !e.Visible) continue;

                if (selectableOnly && (!e.Selectable || layer.Locked)) continue;

                if (!e.IsInFrustum(par))
                    continue;

                if (!e.IsCrossing(par))
                    continue;

                indicesTmp.Add(i);

                // firstOnly stops at the first crossing entity in list order and returns a single
                // index.
                if (firstOnly)
                {
                    leafSelectionInfo = par.LeafSelectionInfo;
                    return indicesTmp.ToArray();
                }
            }

            leafSelectionInfo = par.LeafSelectionInfo;

            return indicesTmp.ToArray();
        }

        /// <summary>
        /// Evaluates the crossing <see cref="Entity">entities</see> with the given selection rectangle.
        /// </summary>
        /// <param name="selectionBox"></param>
        /// <param name="firstOnly">Set to <span class="keyword">true</span> to return the closest entity only.</param>
        /// <param name="selectableOnly">Set to <span class="keyword">false</span> to select also entities not selectable.</param>
        /// <returns><see cref="int"/> array containing the crossing <see cref="Entity">entity</see> indices.</returns>
        public virtual int[] GetCrossingEntities(Rectangle selectionBox, IList<Entity> entList, bool firstOnly, bool selectableOnly = true, Transformation accParentTransform = null)
        {
            // Tests a caller-supplied list under an accumulated parent transformation. The out
            // value from GetCrossingIndices is discarded.
            return GetCrossingIndices(selectionBox, entList, firstOnly, selectableOnly, accParentTransform, out _);
        }
        #endregion
    }
}
