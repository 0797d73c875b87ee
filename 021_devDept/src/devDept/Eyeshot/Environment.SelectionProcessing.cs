using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using devDept.Geometry;
using devDept.Serialization;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Control.Labels;
using devDept.Eyeshot.Translators;
using Debug = System.Diagnostics.Debug;

namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase
    {
        /// <summary>
        /// Performs the selection of visible entities during a selection by polygon action. 
        /// It cumulates selection for the entities whose parts intersect the selection polygon.
        /// </summary>
        /// <param name="selectionPolygon">The selection polygon.</param>
        /// <param name="invert">When the SHIFT key is pressed the isolation is inverted. In this case use the invert param to reverse the entity selection status.</param>
        /// <param name="eventArgs">Selection changed event arguments.</param>
        public virtual void ProcessSelectionByPolygon(List<Point2D> selectionPolygon, bool invert, SelectionChangedEventArgs eventArgs)
        {
            SelectionProcessor.ApplyPolygonSelection(this, selectionPolygon, invert, eventArgs, actionType.SelectByPolygon);
            SelectionProcessor.ClearSelection();
        }

        /// <summary>Selects visible entities enclosed in selection box.</summary>
        /// <param name="selectionPolygon">Selection box in screen coordinates.</param>
        /// <param name="invert">When the SHIFT key is pressed the isolation is inverted. In this case use the invert param to reverse the entity selection status.</param>
        /// <param name="added">Entities to add to the selection.</param>
        /// <param name="removed">Entities to remove from the selection.</param>
        [Obsolete("Use the overload with the SelectionChangedEventArgs parameter.")]
        protected virtual void ProcessSelectionByPolygonEnclosed(List<Point2D> selectionPolygon, bool invert, out int[] added, List<int> removed)
        {
            SelectionChangedEventArgs args = new SelectionChangedEventArgs(null, SelectedItem.CreateSelectedItems(removed, this.GetActiveEntities()).ToArray(), this);
            ProcessSelectionByPolygonEnclosed(selectionPolygon, invert, args); 
            this.ConvertEventArgsToIndices(args, out added, removed);
        } 

        /// <summary>Performs the selection of entities during a selection by polygon action. It supports only two coordinates (x, y) and uses the Screen Coordinate System.
        /// It cumulates selection for all entities enclosed in selection polygon.</summary>
        /// <param name="selectionPolygon">The selection polygon.</param>
        /// <param name="invert">When the SHIFT key is pressed the isolation is inverted. In this case use the invert param to reverse the entity selection status.</param>
        /// <param name="eventArgs">Selection changed event arguments.</param>
        public virtual void ProcessSelectionByPolygonEnclosed(List<Point2D> selectionPolygon, bool invert, SelectionChangedEventArgs eventArgs)
        {
            SelectionProcessor.ApplyPolygonSelection(this, selectionPolygon, invert, eventArgs, actionType.SelectByPolygonEnclosed);
            SelectionProcessor.ClearSelection();
        }

        /// <summary>Selects visible entities enclosed in selection box that also uses occlusion query if enabled and supported.</summary>
        /// <param name="selectionPolygon">Selection box in screen coordinates.</param>
        /// <param name="invert">When the SHIFT key is pressed the isolation is inverted. In this case use the invert param to reverse the entity selection status.</param>
        /// <param name="added">Entities to add to the selection.</param>
        /// <param name="removed">Entities to remove from the selection.</param>
        [Obsolete("Use the overload with the SelectionChangedEventArgs parameter.")]
        protected virtual void ProcessSelectionByPolygonVisibleOnly(List<Point2D> selectionPolygon, bool invert, out int[] added, List<int> removed)
        {
            SelectionChangedEventArgs args = new SelectionChangedEventArgs(null, SelectedItem.CreateSelectedItems(removed, this.GetActiveEntities()).ToArray(), this);
            ProcessSelectionByPolygonVisibleOnly(selectionPolygon, invert, args);
            this.ConvertEventArgsToIndices(args, out added, removed);
        }

        /// <summary>Performs the selection of visible entities during a selection by polygon action. It supports only two coordinates (x, y) and uses the Screen Coordinate System.
        /// It cumulates selection for the entities whose parts intersect the selection polygon and that also uses occlusion query if enabled and supported.</summary>
        /// <param name="selectionPolygon">The selection polygon.</param>
        /// <param name="invert">When the SHIFT key is pressed the isolation is inverted. In this case use the invert param to reverse the entity selection status.</param>
        /// <param name="eventArgs">Selection changed event arguments.</param>
        public virtual void ProcessSelectionByPolygonVisibleOnly(List<Point2D> selectionPolygon, bool invert, SelectionChangedEventArgs eventArgs)
        {
            SelectionProcessor.ApplyPolygonSelection(this, selectionPolygon, invert, eventArgs, actionType.SelectVisibleByPolygon);
            SelectionProcessor.ClearSelection();
        }

        private Rectangle ToScreenRectangle(Viewport vp, Point cursorPosScr, Size selectionBoxSize, bool automaticSelectionBox)
        {
            Point currentPosition = vp.ViewportToScreen(cursorPosScr);

            if (automaticSelectionBox)
            {
                return new Rectangle(currentPosition.X - selectionBoxSize.Width / 2, currentPosition.Y - selectionBoxSize.Height / 2,
                    selectionBoxSize.Width, selectionBoxSize.Height);
            }
            else
            {
                return new Rectangle(currentPosition.X, currentPosition.Y, selectionBoxSize.Width, selectionBoxSize.Height);
            }
        }

        internal void ConvertEventArgsToIndices(SelectionChangedEventArgs args, out int[] added, List<int> removed)
        {
            added = SelectedItem.GetTopLevelEntityIndices(args.AddedItems, this.Entities).ToArray();

            if (removed == null)
                throw new EyeshotException(StringResolver.Lookup(965887372));

            removed.Clear();
            removed.AddRange(SelectedItem.GetTopLevelEntityIndices(args.RemovedItems, this.Entities));
        }

        /// <summary>Performs the selection of visible entities during a selection by box action.
        /// It cumulates selection for the entities whose bounding box stands within the selection box and that also uses occlusion query if enabled and supported.</summary>
        /// <param name="selectionBox">Selection box window.</param>
        /// <param name="firstOnly">When true allows to break at the first entity found (optimization used for dynamic selection).</param>
        /// <param name="invert">When the SHIFT key is pressed the isolation is inverted. In this case use the invert param to reverse the entity selection status.</param>
        /// <param name="eventArgs">Selection changed event arguments.</param>
        /// <param name="selectableOnly">When true allows to get only entities for which Selectable is true.</param>
        /// <param name="temporarySelection">Set this to true when we want to temporarily select entities, i.e. for dynamic selection mode.</param>
        public virtual void ProcessSelectionVisibleOnly(Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool selectableOnly = true, bool temporarySelection = false)
        {
            Viewport vp = this.GetActiveViewport();
            if (vp.DisplayMode == displayType.Wireframe && this.GetSelectionFilterType() == selectionFilterType.Face)
                throw new EyeshotException(StringResolver.Lookup(965887348));

            SelectedItem[] selItems = this.SelectItems<devDept.Eyeshot.Entities.Entity>(vp, selectionBox, firstOnly, GetCurrentEntities(), SelectionPass.EntityWise, selectableOnly, false, (this.GetAssemblySelectionType() == assemblySelectionType.Leaf));

            if (selItems.Length > 1)
            {
                vp.Camera.GetSettings().SelectionImage.InnerSelectionImage = null;
                this.lastSelectedItem = null;
            }
            else if (selItems.Length == 1 && !ReferenceEquals(selItems[0], this.lastSelectedItem))
            {
                vp.Camera.GetSettings().SelectionImage.InnerSelectionImage = null;
                this.lastSelectedItem = selItems[0];
            }

            this.ApplySelection(invert, selItems, eventArgs, temporarySelection);
            if (eventArgs.AddedItems.Count > 0 || eventArgs.RemovedItems.Count > 0)
                this.ApplySelectionEffects(vp, selectionBox, firstOnly, invert, eventArgs, temporarySelection);
        }

        private SelectionPass ToBay(selectionFilterType filter)
        {
            switch (filter)
            {
                case selectionFilterType.Edge:
                    return SelectionPass.EdgeWise;
                case selectionFilterType.Face:
                    return SelectionPass.FaceWise;
                case selectionFilterType.Vertex:
                    return SelectionPass.VertexWise;
                default:
                    return SelectionPass.EntityWise;
            }
        }

        private void ApplySelectionEffects(Viewport viewportLayout, Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs args, bool temporarySelection)
        {
            List<SelectedItem> added, removed = new List<SelectedItem>();
            added = new List<SelectedItem>();

            foreach (SelectedItem item in args.RemovedItems)
            {
                removed.Add(item);
            }

            foreach (SelectedItem item in args.AddedItems)
            {
                added.Add(item);
            }

            if (this.GetSelectionFilterType() != selectionFilterType.Entity && this.GetSelectionFilterType() != selectionFilterType.Face)
                this.HighlightSelectedEntities(viewportLayout, added);

            selectionStatusType info = SelectionInfo.GetSelectionStatus(temporarySelection);

            selectionFilterType selectionFilter;
            List<SelectedItem> toUpdate = new List<SelectedItem>();
            selectionFilter = this.GetSelectionFilterType();
            switch (selectionFilter)
            {
                case selectionFilterType.Entity:
                    foreach (SelectedItem item in removed)
                        if (item.Item is IMeshGeometry)
                            ((IMeshGeometry)item.Item).SelectionMode = selectionFilterType.Entity;

                    foreach (SelectedItem item in added)
                        if (item.Item is IMeshGeometry)
                            ((IMeshGeometry)item.Item).SelectionMode = selectionFilterType.Entity;
                    break;

                case selectionFilterType.Face:
                    this.ProcessFaceSelection(viewportLayout, selectionBox, firstOnly, invert, args, temporarySelection, info, added, removed, toUpdate);
                    ClearUnselectedFaces(args.AddedItems);
                    ClearUnselectedFaces(args.RemovedItems);
                    break;
            }
        }

        /// <summary>Clears selected faces cache if no face is currently selected on any instance.</summary>
        private static void ClearUnselectedFaces(IList<SelectedItem> selectionList)
        {
            for (int i=0; i < selectionList.Count; i++)
            {
                var selItem = selectionList[i];
                if (selItem.Item is IFaceSelectable && !((IFaceSelectable)selItem.Item).IsAnyFaceSelected())
                    ((IFaceSelectable)selItem.Item).ClearFacesSelectionForAllInstances();
            }
        }

        private void HighlightSelectedEntities(Viewport viewportLayout, List<SelectedItem> addedSet)
        {
            if (addedSet.Count > 0)
            {
                List<devDept.Eyeshot.Entities.Entity> ss = new List<devDept.Eyeshot.Entities.Entity>();

                for (int i = 0; i < addedSet.Count; i++)
                {
                    var item = addedSet[i];
                    if (item.HasParents())
                        ss.Add(new NestedEntity(item, this.Layers, this.Blocks, this.Materials2));
                    else
                        ss.Add(item.Item as devDept.Eyeshot.Entities.Entity);
                }
            
                this.RenderSelectedEntities(viewportLayout, ss);
            }
        }
        
        private selectionFilterType ToSelectionFilter(SelectionPass detailLevel)
        {
            switch (detailLevel)
            {
                case SelectionPass.EdgeWise:
                    return selectionFilterType.Edge;
                case SelectionPass.VertexWise:
                    return selectionFilterType.Vertex;
                default:
                    return selectionFilterType.Face;
            }
        }

        private List<SelectedSubItem> GetSelectedFaces(selectionStatusType info, int[] dynamicPickIndices, SelectedItem item)
        {
            IFaceSelectable mexp = (IFaceSelectable)item.Item;
            List<int> picked = new List<int>(dynamicPickIndices);
            picked.Sort();

            devDept.Eyeshot.Entities.Mesh.FaceCollection faceToEvalLocal;
            if (mexp is devDept.Eyeshot.Entities.Mesh mxp)
            {
                if (mxp.Faces == null)
                {
                    mxp.Faces = new devDept.Eyeshot.Entities.Mesh.FaceCollection();
                    mxp.Faces.Initialize(this);
                }
                faceToEvalLocal = mxp.Faces;
            }
            else
                throw new EyeshotException(StringResolver.Lookup(965887240));

            List<SelectedSubItem> selectedFaces = new List<SelectedSubItem>();
            while (picked.Count > 0)
            {
                List<int> found = null;
                if (faceToEvalLocal != null && picked.Count > 0)
                {
                    for (int k = 0; k < faceToEvalLocal.Count; k++)
                    {
                        if (faceToEvalLocal[k].Triangles.BinarySearch(picked[0]) >= 0)
                        {
                            found = faceToEvalLocal[k].Triangles;
                            break;
                        }
                    }
                }

                if (found == null)
                {
                    found = mxp.GetFaceTriangles(picked[0], this.GetEntityScaleFactor());
                    found.Sort();
                }

                if (found.Count > 0)
                {
                    int index;
                    for (int j = 0; j < found.Count; j++)
                    {
                        index = picked.BinarySearch(found[j]);
                        if (index >= 0)
                            picked.RemoveAt(index);
                        if (picked.Count == 0)
                            break;
                    }

                    int facePosition = this.FindFaceElementIndex(faceToEvalLocal, found[0]);
                    if (facePosition < 0)
                    {
                        var faceElement = new devDept.Eyeshot.Entities.Mesh.FaceElement(found);
                        faceToEvalLocal.Add(faceElement);
                        mxp.CompileSelectedFace(this.renderContext, faceElement);
                        facePosition = faceToEvalLocal.Count - 1;
                    }
                    selectedFaces.Add(new SelectedFace(item.Parents, item.Item, facePosition));
                }
            }

            return selectedFaces;
        }

        private void UpdateFaceSelection(bool invert, bool temporarySelection, selectionStatusType info, List<SelectedItem> toUpdate, SelectedItem item, SelectedItem[] dynamicSelItems, SelectionInfoSubItems selItemInfo, SelectionInfoSubItemsArray shellItemInfo, List<SelectedItem> added, List<SelectedItem> removed)
        {
            this.ApplyFlagsToSubItems(dynamicSelItems, selItemInfo, shellItemInfo, invert, info, temporarySelection, added, removed);

            IFaceSelectable faceEntity = (IFaceSelectable)item.Item;
            if (faceEntity.IsAnyFaceSelected())
                faceEntity.SelectionMode = selectionFilterType.Face;
            else
                faceEntity.SelectionMode = selectionFilterType.Entity;
        }

        private void ApplyFlagsToSubItems(SelectedItem[] subItems, SelectionInfoSubItems selItemInfo, SelectionInfoSubItemsArray shellItemInfo, bool invert, selectionStatusType info, bool temporarySelection, List<SelectedItem> added, List<SelectedItem> removed)
        {
            for (int j = 0; j < subItems.Length; j++)
            {
                var face = (SelectedSubItem)subItems[j];
                int index = face.Index;
                var faceInfoArray = this.GetSubItemInfos(face, selItemInfo, shellItemInfo);
                this.ApplyFlagToIndex(index, faceInfoArray, invert, info, temporarySelection);

                if (faceInfoArray[index].IsFlagSet(info))
                    added.Add(face);
                else
                    removed.Add(face);
            }
        }

        private SelectionInfo[] GetSubItemInfos(SelectedSubItem face, SelectionInfoSubItems selItemInfo, SelectionInfoSubItemsArray shellItemInfo)
        {
            if (shellItemInfo == null)
            {
                if (selItemInfo.SubItems == null)
                    selItemInfo.SubItems = new SelectionInfo[face.Index + 1];
                else if (selItemInfo.SubItems.Length <= face.Index + 1)
                    Array.Resize(ref selItemInfo.SubItems, face.Index + 1);
            }
            else if (((SelectedFace)face).ShellIndex > 0)
                return shellItemInfo.GetSubItemFlags()[((SelectedFace)face).ShellIndex - 1];

            return selItemInfo.SubItems;
        }

        private void ApplyFlagToIndex(int index, SelectionInfo[] faceInfo, bool invert, selectionStatusType info, bool temporarySelection)
        {
            if (invert)
                faceInfo[index].InvertFlag(info);
            else
                faceInfo[index].SetFlag(info);
        }

        private int FindFaceElementIndex(EyeshotDisposableCollection<devDept.Eyeshot.Entities.Mesh.FaceElement> faceToEvalLocal, int idx)
        {
            for (int i = 0; i < faceToEvalLocal.Count; i++)
            {
                if (faceToEvalLocal[i].Triangles[0] == idx)
                    return i;
            }
            return -1;
        }

        private void ApplyGroupSelection(SelectedItem item, bool invert, List<SelectedItem> added, List<SelectedItem> removed, selectionStatusType info)
        {
            if (!(item.Item is devDept.Eyeshot.Entities.Entity))
                return;

            devDept.Eyeshot.Entities.Entity entityItem = (devDept.Eyeshot.Entities.Entity)item.Item;
            if (entityItem.GroupIndex == -1)
                return;

            devDept.Eyeshot.Entities.Entity entity;
            List<List<int>> groups = this.CurrentBlock.Groups;
            IList<devDept.Eyeshot.Entities.Entity> entities = this.Entities;
            if (item.HasParents())
            {
                Block b = this.Blocks[item.Parents.Last().BlockName];
                groups = b.Groups;
                entities = b.Entities;
            }

            if (invert)
            {
                foreach (int obj in groups[entityItem.GroupIndex])
                {
                    entity = entities[obj];
                    if (!ReferenceEquals(entity, entityItem))
                    {
                        entity.GetSelectionInfoItem().selectionInfo.InvertFlag(info);
                        SelectedItem selItem = new SelectedItem(item.Parents, entity);
                        if (entity.Selected)
                            added.Add(selItem);
                        else
                            removed.Add(selItem);
                    }
                }
            }
            else
            {
                foreach (int obj in groups[entityItem.GroupIndex])
                {
                    entity = entities[obj];
                    entity.GetSelectionInfoItem().selectionInfo.SetFlag(info);
                    if (!ReferenceEquals(entity, entityItem))
                    {
                        added.Add(new SelectedItem(item.Parents, entity));
                    }	
                }
            }
        }

        /// <summary>Performs the selection of visible labels during a selection by box action.
        /// It cumulates selection for the labels that stand within the selection box.</summary>
        /// <param name="selectionBox">Selection box window.</param>
        /// <param name="firstOnly">When true allows to break at the first label found (optimization used for dynamic selection).</param>
        /// <param name="invert">When the SHIFT key is pressed the isolation is inverted. In this case use the invert param to reverse the label selection status.</param>
        /// <param name="eventArgs">Selection changed event arguments.</param>
        /// <param name="selectableOnly">When true allows to get only labels for which Label.Selectable is true.</param>
        public virtual void ProcessSelectionVisibleOnlyLabels(Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool selectableOnly = true)
        {
            SelectedItem[] itemsToEvaluate = this.SelectItems<devDept.Eyeshot.Entities.Entity>(this.GetActiveViewport(), selectionBox, firstOnly, this.Entities, SelectionPass.LabelWise, selectableOnly, false, false);
            
            for (int i = 0; i < itemsToEvaluate.Length; i++)
            {
                Label item = (Label)itemsToEvaluate[i].Item;
                if (invert)
                    item.Selected = !item.Selected;
                else
                    item.Selected = true;

                if (item.Selected)
                    eventArgs.AddedItems.Add(itemsToEvaluate[i]);
                else
                    eventArgs.RemovedItems.Add(itemsToEvaluate[i]);
            }
        }

        /// <summary>Performs the selection of entities during a selection by box action.
        /// It cumulates selection for the entities whose parts stand within the selection box.</summary>
        /// <param name="selectionBox">Selection box window.</param>
        /// <param name="firstOnly">When true allows to break at the first entity found (optimization used for dynamic selection).</param>
        /// <param name="invert">When the SHIFT key is pressed the isolation is inverted. In this case use the invert param to reverse the entity selection status.</param>
        /// <param name="added">Entities to add to the selection.</param>
        /// <param name="removed">Entities to remove from the selection.</param>
        /// <param name="selectableOnly">When true allows to get only entities for which Selectable is true.</param>
        [Obsolete("Use the overload with the SelectionChangedEventArgs parameter.")]
        public virtual void ProcessSelection(Rectangle selectionBox, bool firstOnly, bool invert, out int[] added, List<int> removed, bool selectableOnly = true)
        {
            SelectionChangedEventArgs args = new SelectionChangedEventArgs(null, SelectedItem.CreateSelectedItems(removed, this.GetActiveEntities()).ToArray(), this);
            ProcessSelection(selectionBox, firstOnly, invert, args, selectableOnly);
            this.ConvertEventArgsToIndices(args, out added, removed);
        }

        /// <summary>Performs the selection of entities during a selection by box action.
        /// It cumulates selection for the entities whose parts stand within the selection box.</summary>
        /// <param name="selectionBox">Selection box window.</param>
        /// <param name="firstOnly">When true allows to break at the first entity found (optimization used for dynamic selection).</param>
        /// <param name="invert">When the SHIFT key is pressed the isolation is inverted. In this case use the invert param to reverse the entity selection status.</param>
        /// <param name="eventArgs">Selection changed event arguments.</param>
        /// <param name="selectableOnly">When true allows to get only entities for which Selectable is true.</param>
        public virtual void ProcessSelection(Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool selectableOnly = true)
        {
            int[] crossing = GetCrossingEntities(selectionBox, firstOnly, selectableOnly);
            this.ApplySelection(invert, SelectedItem.CreateSelectedItems(crossing, this.ParentStack, this.GetActiveEntities()), eventArgs, false);
        }

        private bool IsVisibleOnlyMode()
        {
            return IsVisibleOnlyMode(ActionMode);
        }

        private static bool IsVisibleOnlyMode(actionType action)
        {
            return action == actionType.SelectVisibleByBox || action == actionType.SelectVisibleByPick || action == actionType.SelectVisibleByPolygon || action == actionType.SelectVisibleByPickDynamic;
        }

        private bool IsFaceLikeFilter(selectionFilterType filter)
        {
            return (filter == selectionFilterType.Face || filter == selectionFilterType.Edge || filter == selectionFilterType.Vertex) && this.IsVisibleOnlyMode();
        }

        internal void ApplySelection(bool invert, IList<SelectedItem> itemsToEvaluate, SelectionChangedEventArgs args, bool temporarySelection)
        {
            selectionStatusType info = SelectionInfo.GetSelectionStatus(temporarySelection);
            bool forceEntityWise = this.IsFaceLikeFilter(this.GetSelectionFilterType());

            SelectedItem item;
            SelectionInfoItem infoItem;

            List<SelectedItem> added = new List<SelectedItem>();
            List<SelectedItem> removed = new List<SelectedItem>(args.RemovedItems);
            for (int i = 0; i < itemsToEvaluate.Count; i++)
            {
                item = itemsToEvaluate[i];
                infoItem = null;

                if (item.Item is devDept.Eyeshot.Entities.Entity)
                    infoItem = ((devDept.Eyeshot.Entities.Entity)item.Item).GetSelectionInfoItem(item.Parents);
                else if (item.Item is devDept.Eyeshot.Control.Labels.Label)
                    infoItem = ((devDept.Eyeshot.Entities.Entity)item.Item).GetSelectionInfoItem(item.Parents);
                else
                    throw new EyeshotException(StringResolver.Lookup(965887237));

                if (!temporarySelection && infoItem.selectionInfo.flags == selectionStatusType.Temporary)
                    infoItem.selectionInfo.flags = selectionStatusType.None;

                if (invert)
                {
                    if (item.Item.GetSelection(item.Parents) && !forceEntityWise)
                        removed.Add(item);
                    else
                        added.Add(item);

                    if (!forceEntityWise)
                        infoItem.selectionInfo.InvertFlag(info);
                }
                else
                {
                    added.Add(item);

                    if (!forceEntityWise)
                        infoItem.selectionInfo.SetFlag(info);

                }

                if (this.GetAssemblySelectionType() == assemblySelectionType.GroupLeader && !forceEntityWise)
                    ApplyGroupSelection(item, invert, added, removed, info);
            }

            args.ReplaceItems(added, removed);
        }

        /// <summary>Gets entities crossing the selection box. Doesn't take into consideration entities visibility.</summary>
        public int[] GetAllCrossingEntities(Rectangle selectionBox, bool selectableOnly = true)
        {
            return GetCrossingEntities(selectionBox, false, selectableOnly);
        }

        /// <summary>Gets all entities crossing the selection box, visible or invisible.</summary>
        protected virtual int[] GetCrossingEntities(Rectangle selectionBox, bool firstOnly, bool selectableOnly = true)
        {
            int i;
            Entity currEntity;

            List<int> res = new List<int>();

            Debug.WriteLine(nameof(GetCrossingEntities) + " called by " + this);

            // This is used to build the frustrum of selection to test which entities are inside
            Viewport vp = this.GetActiveViewport();

            Segment3D[] frustrumSegments;
            PlaneEquation[] planes = vp.GetFrustumPlanes(selectionBox, out frustrumSegments);

            if (planes == null)
                return res.ToArray();

            IList<Entity> eList = this.GetActiveEntities();

            FrustumParams eParam = new FrustumParams(planes, frustrumSegments, vp.RenderMode, vp.MinimumLineWidth, null, this.MaxPatternRepetitions, this, this.GetActiveTransformation());

            for (i = 0; i < eList.Count; i++)
            {
                currEntity = eList[i];
                Layer layer = this.LayerTable[currEntity.LayerName];
                if (layer.Visible && currEntity.Visible)
                {
                    if (!selectableOnly || (currEntity.Selectable && !layer.Locked))
                    {
                        if (currEntity.IsInFrustum(eParam) && currEntity.IsCrossing(eParam))
                        {
                            res.Add(i);

                            // break at the first occurrence. For example used for dynamic selection.
                            if (firstOnly)
                                return res.ToArray();
                        }
                    }
                }
            }

            return res.ToArray();
        }

        /// <summary>Internal method</summary>
        public virtual int[] GetCrossingEntities(Rectangle selectionBox, IList<Entity> entList, bool firstOnly, bool selectableOnly = true, Transformation accParentTransform = null)
        {
            int i;
            Entity currEntity;

            List<int> res = new List<int>();

            Debug.WriteLine(nameof(GetCrossingEntities) + " called by " + this);

            // This is used to build the frustrum of selection to test which entities are inside
            Viewport vp = this.GetActiveViewport();

            Segment3D[] frustrumSegments;
            PlaneEquation[] planes = vp.GetFrustumPlanes(selectionBox, out frustrumSegments);

            if (planes == null)
                return res.ToArray();

            FrustumParams eParam = new FrustumParams(planes, frustrumSegments, vp.RenderMode, vp.MinimumLineWidth, null, this.MaxPatternRepetitions, this, accParentTransform);

            for (i = 0; i < entList.Count; i++)
            {
                currEntity = entList[i];
                Layer layer = this.LayerTable[currEntity.LayerName];
                if (layer.Visible && currEntity.Visible)
                {
                    if (!selectableOnly || (currEntity.Selectable && !layer.Locked))
                    {
                        if (currEntity.IsInFrustum(eParam) && currEntity.IsCrossing(eParam))
                        {
                            res.Add(i);

                            // break at the first occurrence. For example used for dynamic selection.
                            if (firstOnly)
                                return res.ToArray();
                        }
                    }
                }
            }

            return res.ToArray();
        }

        internal IList<Entity> GetActiveEntities()
        {
            if (this.ParentStack == null || this.ParentStack.Count == 0)
                return this.Entities;

            return this.Blocks[this.ParentStack.Peek().BlockName].Entities;
        }

        private Transformation GetActiveTransformation()
        {
            Transformation accParentTransform;
            if (this.ParentStack != null && this.ParentStack.Count > 0)
            {
                accParentTransform = new Identity();

                foreach (var parentBlockRef in this.ParentStack)
                    accParentTransform *= parentBlockRef.GetFullTransformation(Blocks);
            }
            else
                accParentTransform = this.CurrentTransformation;

            return accParentTransform;
        }

        internal int[] GetCrossingEntitiesInScreenPolygon(IList<Point2D> screenPts, IList<Segment2D> screenSegs, int[] vpRect, double[] ndcDepthRange, Point2D dragStart, Point2D dragEnd, bool firstOnly)
        {
            int i;

            Viewport vp = this.GetActiveViewport();
            IList<Entity> eList = this.GetActiveEntities();
            Entity currEntity;

            List<int> res = new List<int>();

            ScreenPolygonParams polySelParam = new ScreenPolygonParams(vpRect, ndcDepthRange, screenPts, screenSegs, dragStart, dragEnd, vp.RenderMode, vp.MinimumLineWidth, this, this.GetActiveTransformation());

            for (i = 0; i < eList.Count; i++)
            {
                currEntity = eList[i];
                if (currEntity.IsOnVisibleLayer(this.LayerTable) && currEntity.IsCrossingScreenPolygon(polySelParam))
                {
                    res.Add(i);

                    // break at the first occurrence, for example used for dynamic selection.
                    if (firstOnly)
                        return res.ToArray();
                }
            }

            return res.ToArray();
        }

        /// <summary>Selects all entities within the selection box.</summary>
        /// <param name="selectionBox">Selection rectangle.</param>
        /// <param name="firstOnly">Got to end or first item satisfining test?</param>
        /// <param name="invert">Invert the selection state?</param>
        /// <param name="added">Entities to add to the selection.</param>
        /// <param name="removed">Entities to remove from the selection.</param>
        [Obsolete("Use the overload with the SelectionChangedEventArgs parameter.")]
        public virtual void ProcessSelectionEnclosed(Rectangle selectionBox, bool firstOnly, bool invert, out int[] added, List<int> removed)
        {
            SelectionChangedEventArgs args = new SelectionChangedEventArgs(null, SelectedItem.CreateSelectedItems(removed, this.GetActiveEntities()).ToArray(), this);
            ProcessSelectionEnclosed(selectionBox, firstOnly, invert, args);
            this.ConvertEventArgsToIndices(args, out added, removed);
        }
        /// <summary>Performs the selection of entities enclosed in the selection box.</summary>
        /// <param name="selectionBox">Selection rectangle.</param>
        /// <param name="firstOnly">Got to end or first item satisfining test?</param>
        /// <param name="invert">Invert the selection state?</param>
        /// <param name="args">Arguments for the SelectionChanged event.</param>
        public virtual void ProcessSelectionEnclosed(Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs args)
        {
            SelectedItem[] added = SelectedItem.CreateSelectedItems(GetEnclosedEntitiesInFrustum(selectionBox, firstOnly), this.GetActiveEntities()).ToArray();
            this.ApplySelection(invert, added, args, false);
        }

        /// <summary>Gets entities enclosed into the selection box. Doesn't take into consideration entities visibility.</summary>
        public int[] GetAllEnclosedEntities(Rectangle selectionBox)
        {
            return GetEnclosedEntitiesInFrustum(selectionBox, false);
        }

        private int[] GetEnclosedEntitiesInFrustum(Rectangle selBox, bool firstOnly)
        {
            int i;
            List<int> res = new List<int>();
            Entity currEntity;

            Debug.WriteLine(nameof(GetCrossingEntities));

            Segment3D[] frustrumSegments;
            PlaneEquation[] planes = GetActiveViewport().GetFrustumPlanes(selBox, out frustrumSegments);

            IList<Entity> eList = this.GetActiveEntities();

            FrustumParams eParam = new FrustumParams(planes, null, displayType.Wireframe, 0, null, MaxPatternRepetitions, this, this.GetActiveTransformation());

            for (i = 0; i < eList.Count; i++)
            {
                currEntity = eList[i];
                if (currEntity.IsOnVisibleLayer(this.LayerTable))
                {
                    if (currEntity.IsInFrustum(eParam) && currEntity.AllVerticesInFrustum(eParam))
                    {
                        res.Add(i);

                        // break at the first occurrence, for example used for dynamic selection.
                        if (firstOnly)
                            return res.ToArray();
                    }
                }
            }

            return res.ToArray();
        }

        internal int[] GetEnclosedEntitiesInScreenPolygon(IList<Point2D> screenPts, IList<Segment2D> screenSegs, int[] vpRect, double[] ndcDepthRange, Point2D dragStart, Point2D dragEnd, bool firstOnly)
        {
            int i;

            Viewport vp = this.GetActiveViewport();
            IList<Entity> eList = this.GetActiveEntities();
            Entity currEntity;

            List<int> res = new List<int>();

            ScreenPolygonParams eParam = new ScreenPolygonParams(
                new int[4]
                {
                    0,
                    0,
                    vp.Size.Width,
                    vp.Size.Height
                },
                ndcDepthRange, screenPts, screenSegs, dragStart, dragEnd, vp.RenderMode, vp.MinimumLineWidth, this, this.GetActiveTransformation());

            for (i = 0; i < eList.Count; i++)
            {
                currEntity = eList[i];
                if (currEntity.IsOnVisibleLayer(this.LayerTable) && currEntity.AllVerticesInScreenPolygon(eParam))
                {
                    res.Add(i);

                    // break at the first occurrence, for example used for dynamic selection.
                    if (firstOnly)
                        return res.ToArray();
                }
            }

            return res.ToArray();
        }
    }
}
