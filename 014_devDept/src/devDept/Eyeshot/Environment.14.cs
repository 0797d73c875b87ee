/*
 * Finishes mouse-driven zoom-window, box and polygon selection in the viewport control and turns
 * the dragged shape into selection changes. HandleSelectionMouseUp takes the active viewport and
 * the normalized drag rectangle, dispatches on currentAction to one of the Process methods, and
 * then raises SelectionChanged with one shared SelectionChangedEventArgs. ApplySelectedItems sets
 * or toggles the selection flags of the picked items and replaces the args' added and removed
 * lists. For visible-only box selection, FinalizeSelection then adjusts those lists by filter, and
 * under the face filter ProcessFaceSelections and GetSelectedFaces replace entities with face
 * sub-items. Crossing tests build frustum or screen-polygon parameters from the active viewport
 * and scan either the top-level entities or the entities of the block on top of
 * BlockReferenceStack. Obsolete index-based overloads wrap the args-based ones through
 * ApplySelectionResult.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using devDept.Serialization;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using System.Linq;
using devDept.Collections;
using devDept.Eyeshot.Control.Labels;
using devDept.Geometry;
using System.Windows.Forms;
using devDept.Serialization.Binary;
using System.Collections;
using devDept.Eyeshot.Control;
using System.Security.Permissions;

namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase
    {
        #region Methods

        /// <summary>
        /// Completes the current action when a mouse button is released. The viewport is fixed here
        /// as the active one and passed to every selection step, so screen conversion and picking
        /// run against the same viewport.
        /// </summary>
        private void HandleSelectionMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            Viewport viewport = GetViewports()[GetActiveViewportIndex()];

            if (e.Button == System.Windows.Forms.MouseButtons.Left && currentAction == actionType.ZoomWindow)
            {
                // ZoomWindow runs only when the release point differs from the press point on both
                // axes. For example, a press at (10,20) and a release at (10,80) gives a
                // zero-width window, so no zoom happens and only painting stops.
                if (lastMouseDownPoint.X != currentMouseLocation.X && lastMouseDownPoint.Y != currentMouseLocation.Y)
                {
                    ZoomWindow(lastMouseDownPoint, currentMouseLocation);
                    Invalidate();
                }

                // Clearing IsPainting ends the zoom rectangle drawing whether or not the zoom ran.
                IsPainting = false;
            }

            if (e.Button == System.Windows.Forms.MouseButtons.Left &&
                IsSelectByBoxAction() || IsSelectByPolygonAction())
            {
                SelectionChangedEventArgs args = new SelectionChangedEventArgs(this);

                // Selection is processed only when objectManipulator.nsv() returns false.
                // Otherwise the release leaves the selection and IsPainting as they are.
                if (!objectManipulator.nsv())
                {
                    // While the multi-select key is held, picked items are toggled instead of
                    // being set.
                    bool invert = IsMultiSelectKeyPressed();

                    if (IsSelectByPolygonAction())
                    {
                        // Each release adds a polygon vertex. The selection runs only on the
                        // release for which AddPolygonPoint returns true, so intermediate clicks
                        // just grow the polygon.
                        if (LightingState.AddPolygonPoint(e, this, viewport))
                        {                           
                            // PrepareSelectionChange receives the same args that the Process call
                            // then fills and RaiseSelectionChanged publishes, so it has to run
                            // before them.
                            PrepareSelectionChange(invert, viewport, args, false);

                            switch (currentAction)
                            {
                                case actionType.SelectByPolygon:
                                    ProcessSelectionByPolygon(LightingState.polygonPoints, invert, args);
                                    RaiseSelectionChanged(args);
                                    break;

                                case actionType.SelectByPolygonEnclosed:
                                    ProcessSelectionByPolygonEnclosed(LightingState.polygonPoints, invert, args);
                                    RaiseSelectionChanged(args);
                                    break;

                                case actionType.SelectVisibleByPolygon:
                                    ProcessSelectionByPolygonVisibleOnly(LightingState.polygonPoints, invert, args);
                                    RaiseSelectionChanged(args);
                                    break;
                            }
                        }

                        // Painting stops and the method returns only when the polygon holds no
                        // points. Otherwise IsPainting is left set, so the polygon keeps being
                        // drawn.
                        if (!LightingState.HasPoints())
                        {
                            IsPainting = false;
                            return;
                        }
                    }
                    else
                    {
                        PrepareSelectionChange(invert, viewport, args, false);

                        // With an empty entity list no box selection is attempted, but IsPainting
                        // is still cleared below.
                        if (EntityList.Count > 0)
                        {
                            Point start, end; Size size;
                            // The rectangle comes from the press and release points, and its size
                            // is raised to at least 1x1.
                            GetSelectionRectangle(out start, out end, out size);

                            switch (currentAction)
                            {
                                case actionType.SelectVisibleByBox:
                                    // The rectangle is built in uncentered form, so its top-left
                                    // corner is start converted through ViewportToScreen.
                                    System.Drawing.Rectangle selectionBox = ToScreenRectangle(viewport, start, size, false);
                                    if (e.Button == System.Windows.Forms.MouseButtons.Left)
                                    {
                                        ProcessSelectionVisibleOnly(selectionBox, false, invert, args);
                                        RaiseSelectionChanged(args);
                                    }
                                    break;

                                case actionType.SelectByBox:
                                    selectionBox = ToScreenRectangle(viewport, start, size, false);
                                    if (currentAction == actionType.SelectByBox && e.Button == System.Windows.Forms.MouseButtons.Left)
                                    {
                                        ProcessSelection(selectionBox, false, invert, args);
                                        RaiseSelectionChanged(args);
                                    }
                                    break;

                                case actionType.SelectByBoxEnclosed:
                                    selectionBox = ToScreenRectangle(viewport, start, size, false);
                                    if (e.Button == System.Windows.Forms.MouseButtons.Left)
                                    {
                                        ProcessSelectionEnclosed(selectionBox, false, invert, args);
                                        RaiseSelectionChanged(args);
                                    }
                                    break;
                            }
                        }

                        IsPainting = false;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the drag rectangle from lastMouseDownPoint and currentMouseLocation. The size is
        /// end minus start after NormalizePointBounds, and either axis that comes out below 1 is
        /// forced to 1. For example, a release on the press point gives 0x0, which becomes a 1x1
        /// box at that point.
        /// </summary>
        private void GetSelectionRectangle(out Point start, out Point end, out Size size)
        {
            start = new System.Drawing.Point(lastMouseDownPoint.X, lastMouseDownPoint.Y);
            end = new System.Drawing.Point(currentMouseLocation.X, currentMouseLocation.Y);

            NormalizePointBounds(ref start, ref end);

            size = new System.Drawing.Size(end.X - start.X, end.Y - start.Y);
            // We can't have zero-width and zero-height rectangles for selection.
            if (size.Width < 1) size.Width = 1;
            if (size.Height < 1) size.Height = 1;
        }

        /// <summary>
        /// Process selection or deselection by selection polygon.
        /// </summary>
        /// <param name="selectionPolygon">Points defining the selection polygon.</param>
        /// <param name="invert"><b>true</b> if current selection needs to be inverted, <b>false</b> otherwise.</param>
        /// <param name="added">Indices of the selected entities.</param>
        /// <param name="removed">Indices of the deselected entities.</param>
        /// <remarks>This method is called when the selection by polygon happens.</remarks>
        [Obsolete("Use the overload with the SelectionChangedEventArgs parameter.")]
        protected virtual void ProcessSelectionByPolygon(List<Point2D> selectionPolygon, bool invert, out int[] added, List<int> removed)
        {
            // Obsolete wrapper. The caller's removed indices are resolved against
            // GetSelectableEntities and seed the args' removed items. The args overload then runs,
            // and ApplySelectionResult writes the outcome back into added and into the caller's
            // removed list.
            SelectionChangedEventArgs args = new SelectionChangedEventArgs(null, SelectedItem.CreateFromEntityIndices(removed, GetSelectableEntities()).ToArray(), this);
            ProcessSelectionByPolygon(selectionPolygon, invert, args);
            ApplySelectionResult(args, out added, removed);
        }
        #region desc
        /// <summary> Metodo interno </summary>
        /// <param name="selectionPolygon"> selectionPolygon </param>
        /// <param name="invert"> invert </param>
        /// <param name="eventArgs"> eventArgs </param>
        #endregion
        protected virtual void ProcessSelectionByPolygon(List<Point2D> selectionPolygon, bool invert, SelectionChangedEventArgs eventArgs)
        {
            // Delegates entirely to LightingState.SelectInPolygon, which receives this
            // environment, the polygon, the invert flag and the args to fill.
            LightingState.SelectInPolygon(this, selectionPolygon, invert, eventArgs);
        }


        /// <summary>
        /// Process selection or deselection by selection polygon.
        /// </summary>
        /// <param name="selectionPolygon">Points defining the selection polygon.</param>
        /// <param name="invert"><b>true</b> if current selection needs to be inverted, <b>false</b> otherwise.</param>
        /// <param name="added">Indices of the selected entities.</param>
        /// <param name="removed">Indices of the deselected entities.</param>
        /// <remarks>This method is called when the selection by polygon happens.</remarks>
        [Obsolete("Use the overload with the SelectionChangedEventArgs parameter.")]
        protected virtual void ProcessSelectionByPolygonEnclosed(List<Point2D> selectionPolygon, bool invert, out int[] added, List<int> removed)
        {
            // Obsolete wrapper with the same pattern: the removed indices seed the args, the args
            // overload runs, and the result is copied back to added and removed.
            SelectionChangedEventArgs args = new SelectionChangedEventArgs(null, SelectedItem.CreateFromEntityIndices(removed, GetSelectableEntities()).ToArray(), this);
            ProcessSelectionByPolygonEnclosed(selectionPolygon, invert, args);
            ApplySelectionResult(args, out added, removed);
        }
        #region desc
        /// <summary> Metodo interno </summary>
        /// <param name="selectionPolygon"> selectionPolygon </param>
        /// <param name="invert"> invert </param>
        /// <param name="eventArgs"> eventArgs </param>
        #endregion
        protected virtual void ProcessSelectionByPolygonEnclosed(List<Point2D> selectionPolygon, bool invert, SelectionChangedEventArgs eventArgs)
        {
            // Delegates to LightingState.SelectInPolygon with the environment, polygon, invert
            // flag and args.
            LightingState.SelectInPolygon(this, selectionPolygon, invert, eventArgs);
        }



        /// <summary>
        /// Process selection or deselection by selection polygon.
        /// </summary>
        /// <param name="selectionPolygon">Points defining the selection polygon.</param>
        /// <param name="invert"><b>true</b> if current selection needs to be inverted, <b>false</b> otherwise.</param>
        /// <param name="added">Indices of the selected entities.</param>
        /// <param name="removed">Indices of the deselected entities.</param>
        /// <remarks>This method is called when the selection by polygon happens.</remarks>
        [Obsolete("Use the overload with the SelectionChangedEventArgs parameter.")]
        protected virtual void ProcessSelectionByPolygonVisibleOnly(List<Point2D> selectionPolygon, bool invert, out int[] added, List<int> removed)
        {
            // Obsolete wrapper: removed indices become the args' removed items, the args overload
            // runs, and ApplySelectionResult converts the items back to indices.
            SelectionChangedEventArgs args = new SelectionChangedEventArgs(null, SelectedItem.CreateFromEntityIndices(removed, GetSelectableEntities()).ToArray(), this);
            ProcessSelectionByPolygonVisibleOnly(selectionPolygon, invert, args);
            ApplySelectionResult(args, out added, removed);
        }

        #region desc
        /// <summary> Metodo interno </summary>
        /// <param name="selectionPolygon"> selectionPolygon </param>
        /// <param name="invert"> invert </param>
        /// <param name="eventArgs"> eventArgs </param>
        #endregion
        protected virtual void ProcessSelectionByPolygonVisibleOnly(List<Point2D> selectionPolygon, bool invert, SelectionChangedEventArgs eventArgs)
        {
            // Delegates to LightingState.SelectInPolygon, which fills eventArgs with the added and
            // removed items.
            LightingState.SelectInPolygon(this, selectionPolygon, invert, eventArgs);
        }

        /// <summary>
        /// Converts a viewport-relative location to screen coordinates. With centered set, the
        /// rectangle is placed around that point: for example, point (100,100) with size 10x6 gives
        /// left 95 and top 97. Otherwise the point is the top-left corner.
        /// </summary>
        private Rectangle ToScreenRectangle(Viewport viewport, Point location, Size size, bool centered)
        {
            Point point = viewport.ViewportToScreen(location);
            if (centered)
                return new System.Drawing.Rectangle(point.X - (size.Width / 2), point.Y - (size.Height / 2), size.Width, size.Height);
            else
                return new System.Drawing.Rectangle(point.X, point.Y, size.Width, size.Height);
        }

        /// <summary>
        /// added receives the indices in Entities of the args' added items. removed is a list owned
        /// by the caller and refilled in place, so it must not be null. On null an exception is
        /// thrown after added has already been assigned.
        /// </summary>
        internal void ApplySelectionResult(SelectionChangedEventArgs args, out int[] added, List<int> removed)
        {
            added = SelectedItem.GetEntityIndices(args.AddedItems, this.Entities).ToArray();
            if (removed == null)
            {
                throw new EyeshotException(ResourceStrings.cyu(1541967979));
            }
            removed.Clear(); removed.AddRange(SelectedItem.GetEntityIndices(args.RemovedItems, this.Entities));
        }

        /// <summary>
        /// Process selection of entities visible in viewport.
        /// </summary>
        /// <param name="selectionBox"></param>
        /// <param name="firstOnly"></param>
        /// <param name="invert"></param>
        /// <param name="selectableOnly">If <b>true</b> only <b>selectable</b> entities will be considered.</param>
        /// <param name="temporarySelection">If <b>true</b> the entities will be temporarily highlighted (yellow-green color by default), <b>false</b> otherwise.</param>
        /// <remarks>This method is called when the selection by box (selectionActionType.SelectByBox) happens and is made after the user releases the mouse button.</remarks>
        public virtual void ProcessSelectionVisibleOnly(System.Drawing.Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool selectableOnly = true, bool temporarySelection = false)
        {
            // Takes the active viewport from the viewports field.
            Viewport vp = viewports[GetActiveViewportIndex()];

            // Face filtering in wireframe display mode is rejected with an exception before any
            // picking.
            if (vp.DisplayMode == displayType.Wireframe && GetSelectionFilter() == selectionFilterType.Face)
                throw new EyeshotException(ResourceStrings.cyu(1541967923));

            // Picks in Entity mode from Entities.knw(). The last flag is true only when the
            // assembly selection is Leaf.
            SelectedItem[] addedArray = GetItemsInBox(vp, selectionBox, firstOnly, Entities.knw(), 
                PickMode.Entity, selectableOnly, false, GetAssemblySelection() == assemblySelectionType.Leaf);

            // The camera's InnerSelectionImage is reset when more than one item is hit, or when a
            // single hit differs from lastSelectedItem. lastSelectedItem remembers only single
            // hits and is cleared by multiple hits, so picking the same single item again keeps
            // the image.
            if (addedArray.Length > 1)
            {
                vp.Camera.jbi().SelectionImage.InnerSelectionImage = null;
                lastSelectedItem = null;
            }
            else if (addedArray.Length == 1 && addedArray[0] != lastSelectedItem)
            {
                vp.Camera.jbi().SelectionImage.InnerSelectionImage = null;
                lastSelectedItem = addedArray[0];
            }

            // FinalizeSelection runs only if ApplySelectedItems produced at least one added or
            // removed item.
            ApplySelectedItems(invert, addedArray, eventArgs, temporarySelection);

            if (eventArgs.AddedItems.Count > 0 || eventArgs.RemovedItems.Count > 0)
                FinalizeSelection(vp, selectionBox, firstOnly, invert, eventArgs, temporarySelection);
        }

        /// <summary>
        /// Maps a selection filter to a pick mode. Entity, and any filter other than edge, face or
        /// vertex, gives PickMode.Entity.
        /// </summary>
        private PickMode ToSubItemKind(selectionFilterType filter)
        {
            switch (filter)
            {
                case selectionFilterType.Edge:
                    return PickMode.Edge;

                case selectionFilterType.Face:
                    return PickMode.Face;

                case selectionFilterType.Vertex:
                    return PickMode.Vertex;

                default:
                    return PickMode.Entity;
            }
        }

        /// <summary>
        /// Copies the args' lists first, because under the face filter ProcessFaceSelections
        /// reassigns eventArgs.AddedItems and RemovedItems while these copies are still being read.
        /// </summary>
        private void FinalizeSelection(Viewport viewport, System.Drawing.Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool temporarySelection)
        {
            List<SelectedItem> addedList;

            List<SelectedItem> removedNotMeshFacesList = new List<SelectedItem>();
            addedList = new List<SelectedItem>();
            foreach (SelectedItem item in eventArgs.RemovedItems)
                removedNotMeshFacesList.Add(item);

            foreach (SelectedItem item in eventArgs.AddedItems)
                addedList.Add(item);

            // Only the vertex and edge filters repaint the added entities through
            // PrepareSelectedEntities. The entity and face filters skip it.
            if (GetSelectionFilter() != selectionFilterType.Entity && GetSelectionFilter() != selectionFilterType.Face)
                PrepareSelectedEntities(viewport, addedList);

            // statusType is the flag that will be set or toggled, chosen by PersistenceToStatus
            // from temporarySelection.
            selectionStatusType statusType = Environment.SelectionState.PersistenceToStatus(temporarySelection);

            List<SelectedItem> tempSelectedItemList = new List<SelectedItem>();

            switch (GetSelectionFilter())
            {
                // Under the entity filter, every added or removed item that implements
                // ISelectionModeHolder is put into whole-entity mode. The args lists are left as
                // they are.
                case selectionFilterType.Entity:
                    foreach (SelectedItem item in removedNotMeshFacesList)
                        if (item.Item is ISelectionModeHolder)
                            ((ISelectionModeHolder)item.Item).SelectionMode = selectionFilterType.Entity;

                    foreach (SelectedItem item in addedList)
                        if (item.Item is ISelectionModeHolder)
                            ((ISelectionModeHolder)item.Item).SelectionMode = selectionFilterType.Entity;

                    break;

                // Vertex and edge keep the lists exactly as ApplySelectedItems produced them.
                case selectionFilterType.Vertex:
                case selectionFilterType.Edge:
                    break;

                case selectionFilterType.Face:
                    {
                        // After the face lists replace the args' lists, any face-selectable item
                        // left in them with no selected face has its face selection cleared for
                        // all instances.
                        ProcessFaceSelections(viewport, selectionBox, firstOnly, invert, eventArgs, temporarySelection, statusType, addedList, removedNotMeshFacesList, tempSelectedItemList);
                        ClearPartialFaceSelections(eventArgs.AddedItems);
                        ClearPartialFaceSelections(eventArgs.RemovedItems);
                        break;
                    }
            }
        }

        /// <summary>
        /// Walks the list by index and clears only IFaceSelectable items whose IsAnyFaceSelected
        /// returns false.
        /// </summary>
        private static void ClearPartialFaceSelections(IList<SelectedItem> items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                SelectedItem item = items[i];
                if (item.Item is IFaceSelectable && !((IFaceSelectable)item.Item).IsAnyFaceSelected())
                    ((IFaceSelectable)item.Item).ClearFacesSelectionForAllInstances();
            }
        }

        /// <summary>
        /// Repaints the added items on the viewport, and does nothing for an empty list. Items with
        /// parents are wrapped in ItemWrapper with Layers, Blocks and materials so they draw in
        /// their block context, while top-level items are cast to Entity directly.
        /// </summary>
        private void PrepareSelectedEntities(Viewport vp, List<SelectedItem> addedList)
        {
            if(addedList.Count>0)
            {
                List<Entity> checkFullFace = new List<Entity>();                

                for (int i = 0; i < addedList.Count; i++)
                {                    
                    SelectedItem sinfo = addedList[i];

                    if (sinfo.HasParents())
                        checkFullFace.Add(new ItemWrapper(sinfo, Layers, Blocks, GetMaterials()));
                    else
                        checkFullFace.Add((Entity)sinfo.Item);
                }

                PaintEntitiesOnViewport(vp, checkFullFace);
            }
        }

        /// <summary>
        /// Maps a pick mode back to a filter. Edge and Vertex map to their filters, and any other
        /// mode falls to Face.
        /// </summary>
        private selectionFilterType ToSelectionFilter(PickMode mode)
        {
            switch(mode)
            {
                case PickMode.Edge: return selectionFilterType.Edge;
                case PickMode.Vertex: return selectionFilterType.Vertex;
                default: return selectionFilterType.Face;
            }
        }

        /// <summary>
        /// Rebuilds the args as face sub-items. Each removed face-selectable entity contributes its
        /// currently flagged faces and has its selection mode reset. Each added face-selectable
        /// entity is re-picked in Face mode inside the same box, its hit triangles are grouped into
        /// faces, and those faces are set or toggled. At the end the args hold faces and no
        /// entity-level items.
        /// </summary>
        private void ProcessFaceSelections(Viewport viewport, System.Drawing.Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool temporarySelection, selectionStatusType statusType, List<SelectedItem> addedList, List<SelectedItem> removedList, List<SelectedItem> tempList)
        {

            SelectedItem addedItem;
            int i;
            SelectedItem removedItem;
            int j;
            List<SelectedItem> removedFaces;
            List<Entity> checkFullFace;
            SelectedItem[] faces;



            List<SelectedItem> addedFaces = new List<SelectedItem>();
            removedFaces = new List<SelectedItem>();

            for (i = 0; i < removedList.Count; i++)
            {
                removedItem = removedList[i];

                if (removedItem.Item is IFaceSelectable)
                {
                    // The entity's selected faces are read before ResetSelectionMode is called, in
                    // that order.
                    removedFaces.AddRange(((Entity)removedItem.Item).GetSelectedSubItems(removedItem.Parents, statusType));
                    ((ISelectionModeHolder)removedItem.Item).ResetSelectionMode();
                }
            }

            for (j = 0; j < addedList.Count; j++)
            {
                addedItem = addedList[j];

                if (addedItem.Item is IFaceSelectable)
                {
                    // A one-element list restricts the face pick to this entity. Nested items are
                    // wrapped with their block context so they are tested in their placed
                    // position.
                    checkFullFace = new List<Entity>();

                    if (addedItem.Parents.Count > 0)
                        checkFullFace.Add(new ItemWrapper(addedItem, Layers, Blocks, GetMaterials()));
                    else
                        checkFullFace.Add((Entity)addedItem.Item);

                    faces = null;

                    SelectionInfoSubItems subItems = null;
                    Mesh.FaceCollection meshFaces; List<SelectionInfoSubItems> subItemsList; SelectionInfoSubItemsArray subItemsArray = null;

                    if (addedItem.Item is IFaceSelectable)
                    {
                        Dictionary<int, SelectedItem> selections = null;
                        // Returns the triangle indices of this entity that the box hits in the
                        // active viewport.
                        int[] triangles = GetIndicesFromSelection(viewports[GetActiveViewportIndex()], selectionBox, firstOnly, checkFullFace, PickMode.Face, false, false, false, out selections);

                        // GetSelectedFaces throws for an item that is not a Mesh, so the Mesh
                        // casts below are reached only for meshes.
                        SelectedItem[] selectedFaces = GetSelectedFaces(statusType, triangles, addedItem).ToArray();

                        faces = selectedFaces;

                        meshFaces = null; subItemsList = null;
                        meshFaces = ((Mesh)addedItem.Item).Faces;
                        subItemsList = ((Mesh)addedItem.Item).kdq();

                        // Fetches or creates the per-entity sub-item state under this parent path.
                        // The state is sized to the mesh's face count and later indexed by face
                        // index.
                        subItems = Environment.SelectionInfoItemBase.GetOrAddItem<SelectionInfoSubItems>(addedItem.Parents, addedItem.Item, null, subItemsList, meshFaces.Count, null);
                    }

                    if (faces != null)
                        UpdateFaceSelectionMode(invert, temporarySelection, statusType, tempList, addedItem, faces, subItems, subItemsArray, addedFaces, removedFaces);

                    // Resets the camera's InnerSelectionImage after each face-selectable item is
                    // processed.
                    if (addedList.Count > 0 || removedList.Count > 0)
                        viewport.Camera.jbi().SelectionImage.InnerSelectionImage = null;
                }
            }

            // The args lists are replaced outright, so entity-level items picked earlier no longer
            // appear in the event.
            eventArgs.AddedItems = addedFaces;
            eventArgs.RemovedItems = removedFaces;
        }

        /// <summary>
        /// Groups hit triangles into faces. It takes the smallest remaining triangle and finds the
        /// stored face that contains it, or computes that face with GetFaceTriangles and the entity
        /// tolerance. It then removes every triangle of that face from remaining and emits one
        /// SelectedFace per face. For example, hits [7,3,4] sort to [3,4,7]; a face holding [3,4,5]
        /// consumes 3 and 4, and 7 starts the next round.
        /// </summary>
        private List<SelectedSubItem> GetSelectedFaces(selectionStatusType statusType, int[] triangles, SelectedItem item)
        {
            List<int> faceTriangles, remaining;
            IFaceSelectable faceSelectable = (IFaceSelectable)item.Item;


            // remaining is a sorted copy, so BinarySearch works on it and the caller's triangles
            // array is not changed.
            remaining = new List<int>(triangles);
            remaining.Sort();

            Mesh.FaceCollection faces;
            if (faceSelectable is Mesh)
            {

                // A mesh without Faces gets an empty collection, initialized with this
                // environment, so that new faces can be appended below.
                if (((Mesh)faceSelectable).Faces == null)
                {
                    ((Mesh)faceSelectable).Faces = new Mesh.FaceCollection();
                    ((Mesh)faceSelectable).Faces.__n1347b6daafd371a9acd71995(this);
                }

                faces = ((Mesh)faceSelectable).Faces;
            }
            else
            {
                throw new EyeshotException(ResourceStrings.cyu(1541968119));
            }

            List<SelectedSubItem> result = new List<SelectedSubItem>();
            int i, j, faceIndex;
            while (remaining.Count > 0)
            {
                faceTriangles = null;
                if (faces != null && remaining.Count > 0)
                {
                    for (i = 0; i < faces.Count; i++)
                    {
                        // BinarySearch on a stored face relies on its Triangles list being sorted.
                        // Faces added here come from a sorted list.
                        if (faces[i].Triangles.BinarySearch(remaining[0]) >= 0)
                        {
                            faceTriangles = faces[i].Triangles;
                            break;
                        }
                    }
                }

                // When no stored face contains the triangle, the face is computed from the mesh
                // and sorted. Sorting also makes Triangles[0] its smallest index, which
                // FindFaceElementIndex compares on.
                if (faceTriangles == null)
                {
                    faceTriangles = ((Mesh)faceSelectable).GetFaceTriangles(remaining[0], GetEntityTolerance());
                    faceTriangles.Sort();
                }

                if (faceTriangles.Count > 0)
                {
                    // Removes each of the face's triangles that is still pending, and stops early
                    // once nothing remains.
                    for (j = 0; j < faceTriangles.Count; j++)
                    {
                        int position = remaining.BinarySearch(faceTriangles[j]);
                        if (position >= 0)
                        {
                            remaining.RemoveAt(position);
                        }

                        if (remaining.Count == 0) break;
                    }

                    Mesh.FaceElement faceElement;
                    int firstTriangle = faceTriangles[0];

                    // Existing faces are matched by first triangle only. An unmatched face is
                    // appended, compiled for selected rendering with renderContext, and given the
                    // last index.
                    faceIndex = FindFaceElementIndex(faces, firstTriangle);

                    if (faceIndex < 0)
                    {
                        faceElement = new Mesh.FaceElement(faceTriangles);

                        faces.Add(faceElement);
                        ((Mesh)faceSelectable).CompileSelectedFace(renderContext, faceElement);
                        faceIndex = faces.Count - 1;
                    }

                    result.Add(new SelectedFace(item.Parents, item.Item, faceIndex));
                }
            }

            return result;
        }

        /// <summary>
        /// Applies the face flags, then puts the entity in Face mode if any face is still selected
        /// and in Entity mode otherwise. For example, toggling off the only selected face returns
        /// the mesh to entity mode.
        /// </summary>
        private void UpdateFaceSelectionMode(bool invert, bool temporarySelection, selectionStatusType statusType, List<SelectedItem> tempList, SelectedItem item, SelectedItem[] faces, SelectionInfoSubItems subItems, SelectionInfoSubItemsArray subItemsArray, List<SelectedItem> addedFaces, List<SelectedItem> removedFaces)
        {
            SetSubItemSelections(faces, subItems, subItemsArray, invert, statusType, temporarySelection, addedFaces, removedFaces);

            IFaceSelectable ifs = (IFaceSelectable)item.Item;
            if (ifs.IsAnyFaceSelected())
                ifs.SelectionMode = selectionFilterType.Face;
            else
                ifs.SelectionMode = selectionFilterType.Entity;
        }

        /// <summary>
        /// Each item must be a SelectedSubItem. After its flag is set or toggled, the item goes to
        /// added if the status flag is now present and to removed otherwise, so with invert a face
        /// that was already selected ends up in removed.
        /// </summary>
        private void SetSubItemSelections(SelectedItem[] items, SelectionInfoSubItems subItems, SelectionInfoSubItemsArray subItemsArray, bool invert, selectionStatusType statusType, bool temporarySelection, List<SelectedItem> added, List<SelectedItem> removed)
        {
            for (int i = 0; i < items.Length; i++)
            {
                SelectedSubItem subItem = (SelectedSubItem)items[i];
                int index = subItem.Index;

                SelectionState[] states = GetSubItemStatuses(subItem, subItems, subItemsArray);

                SetIndexedSubItemStatus(index, states, invert, statusType, temporarySelection);

                if (states[index].HasFlag(statusType))
                    added.Add(subItem);
                else
                    removed.Add(subItem);
            }
        }

        /// <summary>
        /// Makes the state array cover subItem.Index. A null array is created with Index+1 slots,
        /// and an array of length Index+1 or less is resized to Index+1; for example, index 4 with
        /// length 3 grows to 5. When a sub-item array is given, a ShellIndex above 0 selects that
        /// array's ShellIndex-1 entry without resizing, and shell 0 falls back to
        /// subItems.subItems.
        /// </summary>
        private SelectionState[] GetSubItemStatuses(SelectedSubItem subItem, SelectionInfoSubItems subItems, SelectionInfoSubItemsArray subItemsArray)
        {
            if (subItemsArray == null)
            {
                if (subItems.subItems == null)
                    subItems.subItems = new SelectionState[subItem.Index + 1];
                else if (subItems.subItems.Length <= subItem.Index + 1)
                    Array.Resize(ref subItems.subItems, subItem.Index + 1);
            }
            else
            {
                if (((SelectedFace)subItem).ShellIndex > 0)
                    return subItemsArray.GetSubItemArrays()[((SelectedFace)subItem).ShellIndex - 1];
            }

            return subItems.subItems;
        }

        /// <summary>
        /// With invert the status flag is toggled. Otherwise it is set, and a flag that is already
        /// set stays set.
        /// </summary>
        private void SetIndexedSubItemStatus(int index, SelectionState[] states, bool invert, selectionStatusType statusType, bool temporarySelection)
        {
            if (invert)
                states[index].ToggleFlag(statusType);
            else
                states[index].SetFlag(statusType);
        }

        /// <summary>
        /// Linear scan comparing each face's first triangle. Returns -1 when no face matches.
        /// </summary>
        private int FindFaceElementIndex(EyeshotDisposableCollection<Mesh.FaceElement> faces, int firstTriangle)
        {
            for (int i = 0; i < faces.Count; i++)
            {
                if (faces[i].Triangles[0] == firstTriangle)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Extends a selection to the other members of the item's group. Non-entities and entities
        /// with GroupIndex -1 are ignored. Nested items use the groups and entities of the block
        /// named by the last entry of Parents, and the group's indices refer to that block's entity
        /// list.
        /// </summary>
        private void SelectGroupMembers(SelectedItem item, bool invert, List<SelectedItem> added, List<SelectedItem> removed, selectionStatusType statusType)
        {
            if (!(item.Item is Entity)) return;
            Entity entity = (Entity)item.Item;
            if (entity.GroupIndex == -1) return;

            Entity member, groupEntity;
            List<List<int>> groups = Groups; IList<Entity> entities = EntityList;
            if (item.HasParents())
            {
                Block block = Blocks[item.Parents.Last().BlockName];
                groups = block.Groups; entities = block.Entities;
            }

            // The item itself is skipped here, since the caller has already toggled it. Each other
            // member is toggled and then filed by its resulting Selected state.
            if (invert)
            {
                foreach (int m in groups[entity.GroupIndex])
                {
                    member = entities[m];
                    if (member != entity)
                    {
                        member.GetSelectionInfo().selectionState.ToggleFlag(statusType);

                        SelectedItem selectedMember = new SelectedItem(item.Parents, member);
                        if (member.Selected)
                            added.Add(selectedMember);
                        else
                            removed.Add(selectedMember);
                    }
                }
            }
            else
            {
                // Sets the flag on every member, including the item itself, but lists only the
                // other members as added, since the caller has already added the item.
                foreach (int m in groups[entity.GroupIndex])
                {
                    groupEntity = entities[m];

                    groupEntity.GetSelectionInfo().selectionState.SetFlag(statusType);

                    if (groupEntity != entity)
                        added.Add(new SelectedItem(item.Parents, groupEntity));
                }
            }
        }

        /// <summary>
        /// Process selection of labels (Label class) visible in viewport.
        /// </summary>
        /// <param name="selectionBox"></param>
        /// <param name="firstOnly"></param>
        /// <param name="invert"></param>
        /// <param name="selectableOnly">If <b>true</b> only <b>selectable</b> entities will be considered.</param>
        /// <remarks>This method is called when the selection by box (selectionActionType.SelectByBox) happens and is made after the user releases the mouse button.</remarks>
        public virtual void ProcessSelectionVisibleOnlyLabels(System.Drawing.Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool selectableOnly = true)
        {
            // Picks labels in Label mode from EntityList in the active viewport, passing firstOnly
            // and selectableOnly through.
            SelectedItem[] addedArray = GetItemsInBox(viewports[GetActiveViewportIndex()], selectionBox, firstOnly, EntityList, PickMode.Label, selectableOnly, false, false);

            for (int i = 0; i < addedArray.Length; i++)
            {
                // Every hit must be a Label. Unlike ApplySelectedItems, hits are appended to the
                // args' existing lists rather than replacing them.
                devDept.Eyeshot.Control.Labels.Label lb = (devDept.Eyeshot.Control.Labels.Label)addedArray[i].Item;
                if (invert)
                    lb.Selected = !lb.Selected;
                else
                    lb.Selected = true;

                // Update temporary lists
                if (lb.Selected)
                    eventArgs.AddedItems.Add(addedArray[i]);
                else
                    eventArgs.RemovedItems.Add(addedArray[i]);
            }
        }

        [Obsolete("Use the overload with the SelectionChangedEventArgs parameter.")]
        public virtual void ProcessSelection(System.Drawing.Rectangle selectionBox, bool firstOnly, bool invert, out int[] added, List<int> removed, bool selectableOnly = true)
        {
            // Obsolete wrapper: removed indices seed the args, the args overload runs, and
            // ApplySelectionResult writes the indices back.
            SelectionChangedEventArgs args = new SelectionChangedEventArgs(null, SelectedItem.CreateFromEntityIndices(removed, GetSelectableEntities()).ToArray(), this);
            ProcessSelection(selectionBox, firstOnly, invert, args, selectableOnly);
            ApplySelectionResult(args, out added, removed);
        }

        public virtual void ProcessSelection(System.Drawing.Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool selectableOnly = true)
        {
            // Crossing indices refer to GetSelectableEntities, so CreateSelectedItems resolves
            // them against the same list and BlockReferenceStack. Box crossing always produces a
            // persistent selection.
            int[] crossingArray = GetCrossingEntities(selectionBox, firstOnly, selectableOnly);
            ApplySelectedItems(invert, SelectedItem.CreateSelectedItems(crossingArray, BlockReferenceStack, GetSelectableEntities()), eventArgs, false);
        }

        private bool IsVisibleBoxActionActive()
        {
            return IsVisibleSelectionAction(ActionMode);
        }

        /// <summary>
        /// True for the four visible-only selection actions.
        /// </summary>
        private static bool IsVisibleSelectionAction(actionType action)
        {
            return action == actionType.SelectVisibleByBox ||
                    action == actionType.SelectVisibleByPick ||
                    action == actionType.SelectVisibleByPolygon ||
                    action == actionType.SelectVisibleByPickDynamic;
        }

        /// <summary>
        /// Sub-item selection applies only to the face, edge and vertex filters during a
        /// visible-only action. In that case ApplySelectedItems leaves entity flags untouched, and
        /// faces are handled later.
        /// </summary>
        private bool IsVisibleSubItemSelection(selectionFilterType filter)
        {
            return (filter == selectionFilterType.Face ||
                            filter == selectionFilterType.Edge ||
                            filter == selectionFilterType.Vertex) &&
                            IsVisibleBoxActionActive();
        }

        /// <summary>
        /// Builds a fresh added list and a removed list seeded with the args' current RemovedItems,
        /// updates each item's selection info, and finally swaps both lists into the args with
        /// ReplaceItems.
        /// </summary>
        internal void ApplySelectedItems(bool invert, IList<SelectedItem> items, SelectionChangedEventArgs eventArgs, bool temporarySelection)
        {
            SelectedItem item;
            SelectionInfoItem info;
            bool subItemSelection;
            List<SelectedItem> added;
            int i;

            selectionStatusType selectionType = Environment.SelectionState.PersistenceToStatus(temporarySelection);

            subItemSelection = IsVisibleSubItemSelection(GetSelectionFilter());

            added = new List<SelectedItem>();
            List<SelectedItem> temporarySelectedItemsReset = new List<SelectedItem>(eventArgs.RemovedItems);

            for (i = 0; i < items.Count; i++)
            {
                item = items[i];

                info = null;
                if (item.Item is Entity)
                {
                    info = ((Entity)item.Item).jxl(item.Parents);
                }
                else if (item.Item is devDept.Eyeshot.Control.Labels.Label)
                {
                    info = ((Entity)item.Item).jxl(item.Parents);
                }
                else throw new EyeshotException(ResourceStrings.cyu(1541968096));

                // A persistent selection first clears info whose flags are exactly Temporary, so
                // an earlier highlight does not carry over into the real selection.
                if (!temporarySelection && info.selectionState.flags == selectionStatusType.Temporary)
                    info.selectionState.flags = selectionStatusType.None;

                if (invert)
                {
                    // The current selection is read before the toggle below. A selected item moves
                    // to removed, and anything else, including every item under sub-item
                    // selection, is added.
                    if (item.Item.GetSelection(item.Parents) && !subItemSelection)
                        temporarySelectedItemsReset.Add(item);
                    else
                        added.Add(item);

                    if (!subItemSelection)
                        info.selectionState.ToggleFlag(selectionType);
                }
                else
                {
                    // Without invert every item is reported as added, even if it was already
                    // selected.
                    added.Add(item);

                    if (!subItemSelection)
                        info.selectionState.SetFlag(selectionType);
                }

                // Group expansion happens only with UseParent assembly selection and only for
                // entity-level selection.
                if (GetAssemblySelection() == assemblySelectionType.UseParent && !subItemSelection)
                    SelectGroupMembers(item, invert, added, temporarySelectedItemsReset, selectionType);
            }            

            eventArgs.ReplaceItems(added, temporarySelectedItemsReset);
        }

        #region desc
        /// <summary>
        /// Get entities crossing the specified selection box.
        /// </summary>
        /// <param name="selectionBox">The selection box with screen coordinates (in pixel).</param> 
        /// <param name="selectableOnly">If <b>true</b> only <b>selectable</b> entities and entities on <b>unlocked</b> layers will be considered.</param> 
        #endregion
        public int[] GetAllCrossingEntities(System.Drawing.Rectangle selectionBox, bool selectableOnly = true)
        {
            // Returns every crossing entity, since firstOnly is false.
            return GetCrossingEntities(selectionBox, false, selectableOnly);
        }

        #region desc
        /// <summary>
        /// Get entities crossing the specified selection box.
        /// </summary>
        /// <param name="selectionBox">The selection box with screen coordinates (in pixel).</param> 
        /// <param name="firstOnly">If <b>true</b> only first crossing entity is returned.</param> 
        /// <param name="selectableOnly">If <b>true</b> only <b>selectable</b> entities and entities on <b>unlocked</b> layers will be considered.</param> 
        #endregion
        protected virtual int[] GetCrossingEntities(System.Drawing.Rectangle selectionBox, bool firstOnly, bool selectableOnly = true)
        {
            // Returns indices into GetSelectableEntities of entities that are visible, sit on a
            // visible layer, pass the selectable and unlocked check when selectableOnly is set,
            // and lie in and cross the box frustum. With firstOnly the scan stops at the first
            // hit.
            System.Collections.Generic.List<int> madRes = new System.Collections.Generic.List<int>();

            LicenseService.goo().bni(LicenseService.goq(), "JOH>dKnP59", new object[] { this });

            Viewport currentVP = GetActiveViewport();

            // When pyq returns no plane equations, no entity can be tested and an empty array is
            // returned.
            PlaneEquation[] planesEquations = currentVP.pyq(selectionBox, out Segment3D[] segments);

            if (planesEquations == null)
                return madRes.ToArray();

            IList<Entity> entList = GetSelectableEntities();
            // The frustum carries GetSelectionTransformation, so entities of a block being edited
            // are tested where they are placed.
            FrustumParams frustumParams = new FrustumParams(planesEquations, segments, currentVP.pte, currentVP.psx, null,
                MaxPatternRepetitions, this, GetSelectionTransformation());

            for (int i = 0; i < entList.Count; i++)
            {
                
                Entity ent = entList[i];
                Layer layer = LayerCollection[ent.LayerName];

                // Cheap visibility and layer checks run first, then IsInFrustum, and IsCrossing
                // only for entities inside the frustum.
                if (layer.Visible && ent.Visible)
                {
                    if (!selectableOnly || (ent.Selectable && !layer.Locked))
                    {
                        if (ent.IsInFrustum(frustumParams))
                        {
                            if (ent.IsCrossing(frustumParams))
                            {
                                madRes.Add(i);
                                if (firstOnly)
                                    return madRes.ToArray();
                            }
                        }
                    }
                }
            }

            return madRes.ToArray();
        }

        /// <summary>
        /// Same scan over a list supplied by the caller. The returned indices refer to entList, and
        /// the accumulated parent transformation comes from the caller and may be null.
        /// </summary>
        public virtual int[] GetCrossingEntities(System.Drawing.Rectangle selectionBox, IList<Entity> entList, 
            bool firstOnly, bool selectableOnly = true, Transformation accParentTransform = null)
        {
            System.Collections.Generic.List<int> madRes = new System.Collections.Generic.List<int>();

            LicenseService.goo().bni(LicenseService.goq(), "JOH>dKnP59", new object[] { this });

            Viewport currentVP = GetActiveViewport();

            PlaneEquation[] planesEquations = currentVP.pyq(selectionBox, out Segment3D[] segments);

            if (planesEquations == null)
                return madRes.ToArray();

            FrustumParams frustumParams = new FrustumParams(planesEquations, segments, currentVP.pte, currentVP.psx, null,
                MaxPatternRepetitions, this, accParentTransform);

            for (int i = 0; i < entList.Count; i++)
            {
                Entity ent = entList[i];
                Layer layer = LayerCollection[ent.LayerName];

                if (layer.Visible && ent.Visible)
                {
                    if (!selectableOnly || (ent.Selectable && !layer.Locked))
                    {
                        if (ent.IsInFrustum(frustumParams))
                        {
                            if (ent.IsCrossing(frustumParams))
                            {
                                madRes.Add(i);
                                if (firstOnly)
                                    return madRes.ToArray();
                            }
                        }
                    }
                }
            }

            return madRes.ToArray();
        }

        internal IList<Entity> GetSelectableEntities()
        {
            // With a non-empty BlockReferenceStack, selection works on the entities of the block
            // referenced on top of the stack; otherwise it uses the top-level Entities. Indices
            // from the crossing methods are relative to this list.
            if (BlockReferenceStack == null || BlockReferenceStack.Count == 0)
                return this.Entities;
            else return Blocks[BlockReferenceStack.Peek().BlockName].Entities;
        }

        /// <summary>
        /// With block references on the stack, the result starts from identity and multiplies in
        /// each reference's full transformation in the stack's enumeration order. Without them, it
        /// uses Entities.CurrentTransformation.
        /// </summary>
        private Transformation GetSelectionTransformation()
        {
            Transformation ret;
            if (BlockReferenceStack != null && BlockReferenceStack.Count > 0)
            {
                ret = new Identity();
                foreach (var br in BlockReferenceStack)
                {
                    ret *= br.GetFullTransformation(Blocks);
                }
            }
            else
            {
                ret = this.Entities.CurrentTransformation;
            }
            return ret;
        }
        #region desc
        /// <summary>
        /// Screen-polygon counterpart of GetCrossingEntities. Entities that pass
        /// jxt(LayerCollection) are tested with IsCrossingScreenPolygon, using the polygon, its
        /// segments and bounding box, the view frame, the matrix and the selection transformation.
        /// The returned indices are relative to GetSelectableEntities, and firstOnly stops at the
        /// first hit.
        /// </summary>
        internal int[] GetCrossingScreenPolygonEntities(IList<Point2D> polygon, IList<Segment2D> segments, int[] viewFrame, double[] matrix, Point2D boxMin, Point2D boxMax, bool firstOnly)
        {
            int i;
            System.Collections.Generic.List<int> madRes = new System.Collections.Generic.List<int>();

            LicenseService.goo().bni(LicenseService.goq(), "JOH>dKnP59", new object[] { this });

            Viewport currentVP = GetActiveViewport();
            IList<Entity> entList = GetSelectableEntities();
            Entity ent;

            ScreenPolygonParams sphparams = new ScreenPolygonParams(viewFrame, matrix, polygon, segments, boxMin, boxMax, currentVP.pte, currentVP.psx, this, GetSelectionTransformation());

            for (i = 0; i < entList.Count; ++i)
            {
                ent = entList[i];
                if (ent.jxt(LayerCollection))
                {
                    if (ent.IsCrossingScreenPolygon(sphparams))
                    {
                        madRes.Add(i);
                        if (firstOnly)
                            return madRes.ToArray();
                    }
                }
            }
            return madRes.ToArray();
        }
        #endregion
        #endregion
    }
}
