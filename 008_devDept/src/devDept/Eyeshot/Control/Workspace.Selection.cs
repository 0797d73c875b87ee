using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
        #region DrawForSelection

        /// <summary>
        /// Draws each candidate entity in false colour so the pick buffer can map a pixel colour
        /// back to an entity; block references recurse through this same method as the callback.
        /// </summary>
        void DrawEntitiesForSelection(DrawEntitiesParams entitiesParams)
        {
            // The incoming attributes are cloned once up front because each entity's propagation
            // overwrites DrawParams.Attributes; the clone is reassigned before every entity so one
            // entity's colour or line weight does not leak into the next.
            GfxAttributesWire gfxAttributesWire = (GfxAttributesWire)entitiesParams.DrawParams.Attributes.Clone(); //To use for originalAttributes.

            DrawForSelectionParams myParams = (DrawForSelectionParams)entitiesParams.DrawParams;

            // In leaf selection selectability is judged against the full parent chain, otherwise
            // against the workspace-level Parents stack.
            Stack<BlockReference> parents = GetSelectionParents(myParams);
            Stack<BlockReference> fullParents = GetFullParentStack(myParams);

            for (int i = 0; i < entitiesParams.entList.Count; i++)
            {
                Entity ent = entitiesParams.entList[i];

                // When SelectableOnly is false every entity is a candidate; otherwise an entity on
                // a locked layer is skipped even if it reports itself selectable.
                if (!entitiesParams.SelectableOnly || (ent.GetSelectability(parents) && !this.Layers[ent.LayerName].Locked))
                {
                    if (ent.IsVisibleAndInFrustum(fullParents, Layers, AttributeReferenceVisibilityMode))
                    {
                        if (!PropagateAttributesAndProcessBlockReferenceForSelection(entitiesParams, ent, gfxAttributesWire, DrawEntitiesForSelection))
                            continue;

                        entitiesParams.drawCallBack(ent, myParams);
                    }
                }
                else
                {
                    // Skipping an entity means the cached depth/selection image no longer matches
                    // what a full draw would give, so it is flagged dirty to force a recapture.
                    myParams.Viewport.Camera.ZBufferData.Dirty = true;
                }

                // The false-colour index advances for every entity, drawn or not, so each colour
                // stays aligned with the entity's position in the list. Nested entities and
                // internal-selection passes do not consume an index.
                if (!myParams.InternalSelection)
                {
                    // Below the top level the index only advances in leaf selection; otherwise all
                    // children of a block share the colour of their top-level reference.
                    if (myParams.Parents.Count == 0 || myParams.LeafSelection)
                    {
                        if (!(ent is NestedEntity))
                            myParams.FalseColorIndex++;
                    }
                }

            } // End of for (int i = 0; i < n; i++)

            // Runs once after the whole list, including entities that were skipped.
            FinishDrawForSelection();
        }

        /// <summary>
        /// Returns the stack used for selectability tests: the full chain of block references in
        /// leaf selection, the workspace-level Parents stack otherwise.
        /// </summary>
        Stack<BlockReference> GetSelectionParents(DrawForSelectionParams selectionParams)
        {
            if (selectionParams.LeafSelection)
            {
                return selectionParams.FullParents;
            }
            return Parents;
        }

        /// <summary>
        /// Propagates attributes if required (where possible it is done in DrawForSelectionBuffer) and processes BlockReference.
        /// </summary>
        /// <returns>false if the BlockReference is excluded from visualization and therefore the DrawForSelection callback shouldn't be called.</returns>
        protected virtual bool PropagateAttributesAndProcessBlockReferenceForSelection(DrawEntitiesParams myParams, Entity ent, GfxAttributesWire originalAttributes, WorkspaceDrawForSelectionCallback callBack)
        {
            // Restores the attributes captured before the loop so propagation starts from the same
            // baseline for every entity.
            myParams.DrawParams.Attributes.Assign(originalAttributes);

            // The shader is chosen before the colour is set, because the id colour is written
            // through the bound shader. Polygonal entities use the plain colour shader.
            if (ent.IsPolygonal())
            {
                renderContext.SetShader(shaderType.UberShaderColor, null, false);
            }
            else
            {
                // Wire entities pick a shader by primitive type so points, varying-width paths and
                // plain lines each draw their id colour at the correct width.
                switch (ent.GetPrimitiveTypeForWireframe(myParams.DrawParams))
                {
                    case shaderPrimitiveType.PointVarying:
                        renderContext.SetShader(shaderType.UberShaderColor, null, false);
                        break;
                    case shaderPrimitiveType.PathVarying:
                        renderContext.SetShader(shaderType.UberShaderPolylineIdColorLineWidthAttribute, null, false);
                        break;
                    default:
                        renderContext.SetShader(shaderType.UberShaderLineIdColorLineWidthAttribute, null, false);
                        break;
                }
            }

            DrawForSelectionParams myPars = (DrawForSelectionParams)myParams.DrawParams;

            // With scope selection, an id is only assigned at the scope depth (Parents.Count equal
            // to anyd.Count), or to non-block leaves in leaf selection. Deeper children therefore
            // inherit the scope item's colour.
            if (myParams.SelectInScope)
            {
                if (myParams.InScope && ((!myPars.LeafSelection && myPars.Parents.Count == anyd.Count) || (myPars.LeafSelection && !(ent is BlockReference))))
                {
                    SetColorDrawForSelectionAndUpdateIdItemsMap<SelectedItem>(myPars, ent, -1, -1);
                }
            }
            else if (!myPars.InternalSelection)
            {
                // Outside scope, ids go to top-level entities or to non-block leaves in leaf
                // selection. This matches the index-advance rule in DrawEntitiesForSelection.
                if ((!myPars.LeafSelection && myPars.Parents.Count == 0) || (myPars.LeafSelection && !(ent is BlockReference)))
                {
                    SetColorDrawForSelectionAndUpdateIdItemsMap<SelectedItem>(myPars, ent, -1, -1);
                }
            }

            // A block reference draws its own children through the callback, so the caller must
            // not draw it again; false signals that.
            if (ent is BlockReference)
            {
                ((BlockReference)ent).DrawForSelection(myParams, callBack);

                return false;
            }
            else
            {
                myPars.Attributes.Propagate(ent, Layers.GetItemFast(ent.LayerName), WorkspaceMaterials);

                var adjustedLw = ((GfxAttributes)myPars.Attributes).LineWeight;
                // With the edge filter, sub-pixel line weights are raised to 1 so thin edges still
                // cover at least one pixel in the pick buffer.
                if (anye == selectionFilterType.Edge && adjustedLw < 1)
                {
                    adjustedLw = 1;
                }
                ent.SetLineWeight(renderContext, adjustedLw);

                return true;
            }
        }

        #endregion



        /// <summary>
        /// Refreshes semi-transparent rendering if needed, marks the worker busy, then raises
        /// SelectionChanged2.
        /// </summary>
        internal void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            CheckSemiTransparentSelection(e);
            IsWorkerBusy = true;

            // Before raising the event, an item that is both added and removed is cancelled from
            // both lists, so listeners only see net changes. For example, added {A,B} and removed
            // {B} becomes added {A} and removed {}. Each match removes one entry from each list.
            if (SelectionChanged2 != null)
            {
                for(int i=0;i<e.AddedItems.Count;i++)
                {
                    bool found = false;
                    for(int j=0;j<e.RemovedItems.Count;j++)
                    {
                        if (e.AddedItems[i].Equals(e.RemovedItems[j]))
                        {
                            e.RemovedItems.RemoveAt(j);
                            // Unreachable, because the break follows directly.
                            j--;
                            found = true;
                            break;
                        }
                    }

                    if(found)
                    {
                        e.AddedItems.RemoveAt(i);
                        // Steps back so the item that shifted into slot i after RemoveAt is not
                        // skipped.
                        i--;
                    }
                }

                SelectionChanged2(this, e);
            }
        }

        /// <summary>
        /// Triggers one ProcessSemiTransparent call as soon as any added or removed entity has a
        /// text colour alpha below 255. The scan stops at the first hit, so the call never runs
        /// twice.
        /// </summary>
        void CheckSemiTransparentSelection(SelectionChangedEventArgs e)
        {
            if (AnyViewportSemiTransparent())
            {
                foreach (SelectedItem si in e.AddedItems)
                {
                    var ent = si.Item as Entity;
                    if (ent != null)
                    {
                        var col = ent.GetTextColorInternal(si.Parents, Layers, this);
                        if (col.A < 255)
                        {
                            ProcessSemiTransparent();
                            return;
                        }
                    }
                }

                foreach (SelectedItem si in e.RemovedItems)
                {
                    var ent = si.Item as Entity;
                    if (ent != null)
                    {
                        var col = ent.GetTextColorInternal(si.Parents, Layers, this);
                        if (col.A < 255)
                        {
                            ProcessSemiTransparent();
                            return;
                        }
                    }
                }
            }
        }

        #region ScreenToWorld

        /// <summary>
        /// Intersect a ray going through mousePos with the plane
        /// </summary>
        public bool ScreenToPlane(Point mousePos, Plane plane, out Point3D intPoint)
        {
            return ScreenToPlane(mousePos, plane.Equation, out intPoint);
        }

        /// <summary>
        /// Intersect a ray going through mousePos with the plane
        /// </summary>
        public bool ScreenToPlane(Point mousePos, PlaneEquation pe, out Point3D intPoint)
        {
            return (GetActiveViewport()).ScreenToPlane(mousePos, pe, out intPoint);
        }

        /// <summary>
        /// Intersect a ray going through mousePointList with the plane
        /// </summary>
        public Point3D[] ScreenToPlane(IList<Point> mousePointList, Plane plane)
        {
            return (GetActiveViewport()).ScreenToPlane(mousePointList, plane.Equation);
        }

        /// <summary>
        /// Intersect a ray going through mousePointList with the plane
        /// </summary>
        public Point3D[] ScreenToPlane(IList<Point> mousePointList, PlaneEquation pe)
        {
            return (GetActiveViewport()).ScreenToPlane(mousePointList, pe);
        }

        public Point3D[] ScreenToWorld(IList<Point> mousePointList)
        {
            return (GetActiveViewport()).ScreenToWorld(mousePointList);
        }

        public Point3D ScreenToWorld(Point mousePos)
        {
            return (GetActiveViewport()).ScreenToWorld(mousePos);
        }

        #endregion

        #region WorldToScreen

        public Point3D WorldToScreen(Point3D point)
        {
            return this.WorldToScreen(point.X, point.Y, point.Z);
        }

        public Point3D WorldToScreen(double x, double y, double z)
        {
            return (GetActiveViewport()).WorldToScreen(x, y, z);
        }

        public Point3D[] WorldToScreen(IList<Point3D> pointList)
        {
            return (GetActiveViewport()).WorldToScreen(pointList);
        }
        #endregion

        #region Vertex Management

        /// <summary>
        /// returns entity Index under cursor or -1 if nothing found.
        /// </summary>
        public int FindClosestVertex(Point mousePos, double maxDistance, out Point3D closest)
        {
            return FindClosestVertex(mousePos, maxDistance, typeof(object), out closest);
        }

        public int FindClosestVertex(Point mousePos, double maxDistance, Type entType, out Point3D closest)
        {
            HitVertex closestVertex;
            int closestIndex = FindClosestVertexInternal(null, mousePos, maxDistance, entType, out closestVertex);
            closest = closestVertex.Vertex;
            return closestIndex;
        }

        public int FindClosestVertex(Point mousePos, double maxDistance, out int closestIndex)
        {
            return FindClosestVertex(mousePos, maxDistance, typeof(object), out closestIndex);
        }

        /// <summary>
        /// Returns closest vertex on the given entity.
        /// </summary>
        public HitVertex FindClosestVertex(Entity entity, Point mousePos, double maxDistance)
        {
            HitVertex closestVertex; 
            FindClosestVertexInternal(entity, mousePos, maxDistance, typeof(object), out closestVertex);
            return closestVertex;
        }

        /// <summary>
        /// Returns closestMarker, -1 if none found.
        /// </summary>
        public int FindClosestVertex(Point mousePos, double maxDistance, out HitVertex closestVertex)
        {
            return FindClosestVertexInternal(null, mousePos, maxDistance, typeof(object), out closestVertex);
        }

        /// <summary>
        /// Returns closestMarker, -1 if none found.
        /// </summary>
        public int FindClosestVertex(Point mousePos, double maxDistance, Type entType, out HitVertex closestVertex)
        {
            return FindClosestVertexInternal(null, mousePos, maxDistance, entType, out closestVertex);
        }

        /// <summary>
        /// Returns all vertices at a mousePos distance no farther than maxDistance.
        /// </summary>
        public List<HitVertex> FindClosestVertices(Point mousePos, double maxDistance)
        {
            return FindClosestVerticesInternal(null, mousePos, maxDistance, typeof(Object));
        }

        /// <summary>
        /// Returns all vertices at a mousePos distance no farther than maxDistance.
        /// </summary>
        public List<HitVertex> FindClosestVertices(Point mousePos, double maxDistance, Type entType)
        {
            return FindClosestVerticesInternal(null, mousePos, maxDistance, entType);
        }

        /// <summary>
        /// Returns all vertices at a mousePos distance no farther than maxDistance on a given entity.
        /// </summary>
        public List<HitVertex> FindClosestVertices(Entity entity, Point mousePos, double maxDistance)
        {
            return FindClosestVerticesInternal(entity, mousePos, maxDistance, typeof(Object));
        }

        /// <summary>
        /// Collects every vertex within maxDistance of the mouse, for one entity or for all visible
        /// top-level entities. Distances are compared squared; for example, maxDistance 5 becomes
        /// 25.
        /// </summary>
        List<HitVertex> FindClosestVerticesInternal(Entity refEnt, Point mousePos, double maxDistance, Type entType)
        {
            var viewport = GetActiveViewport();

            var viewFrame = viewport.GetViewFrame();

            double squareDistance = maxDistance * maxDistance;
            FindClosestVerticesParams pars = new FindClosestVerticesParams(null, this, entType, mousePos, squareDistance, ControlWidth(), ControlHeight(), viewport.Camera, viewFrame);

            // A single-entity query throws when the entity is not a top-level workspace entity; a
            // null refEnt searches every entity.
            if (refEnt != null)
            {
                if (IsEntityInWorkspace(refEnt))
                    refEnt.FindClosestVertices(pars, 0);
            }
            else
            {
                int n = this.Entities.Count;

                Stack<BlockReference> parents = new Stack<BlockReference>();
                if (entType == typeof(Object))
                {
                    for (int i = 0; i < n; i++)
                    {
                        Entity ent = this.Entities[i];

                        if (ent.IsVisibleAndInFrustum(parents, Layers, AttributeReferenceVisibilityMode))
                        {
                            ent.FindClosestVertices(pars, i);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < n; i++)
                    {
                        Entity ent = this.Entities[i];

                        // Block references always pass the type filter so their children can be
                        // tested against entType.
                        if (entType == ent.GetType() || ent is BlockReference)
                        {
                            if (ent.IsVisibleAndInFrustum(parents, Layers, AttributeReferenceVisibilityMode))
                            {
                                ent.FindClosestVertices(pars, i);
                            }
                        }
                    }
                }
            }

            return pars.ClosestVertices;
        }

        public int FindClosestVertex(Point mousePos, double maxDistance, Type entType, out int closestIndex)
        {
            HitVertex closestVertex;
            int closestVertexIndex = FindClosestVertexInternal(null, mousePos, maxDistance, entType, out closestVertex);
            closestIndex = closestVertex.VertexIndex;
            return closestVertexIndex;
        }

        /// <summary>
        /// Returns closestMarker, -1 if none found.
        /// </summary>
        int FindClosestVertexInternal(Entity refEnt, Point mousePos, double maxDistance, Type entType, out HitVertex closestVertex)
        {            
            // Returns the index of the top-level entity owning the closest vertex, or -1. Each
            // entity's FindClosestVertex returns true only when it improves the best hit kept in
            // pars, so the last true wins.
            Entity ent;
            int i = -1;
            var viewport = GetActiveViewport();

            var viewFrame = viewport.GetViewFrame();
            HitVertex tmp;
            int j, n;

            double squareDistance = maxDistance * maxDistance;
            FindClosestVertexParams pars = new FindClosestVertexParams(CurrentTransformation, this, entType, mousePos, squareDistance, ControlWidth(), ControlHeight(), viewport.Camera, viewFrame);

            if(refEnt != null)
            {   
                // With refEnt, success returns 0 rather than the entity's index in Entities.
                closestVertex = null;

                if(IsEntityInWorkspace(refEnt))
                if (refEnt.FindClosestVertex(pars, 0))
                {
                    closestVertex = pars.ClosestVertex;
                    i = 0;
                }
            }
            else
            {
                n = this.Entities.Count;

                Stack<BlockReference> parents = new Stack<BlockReference>();
                if (entType == typeof(Object))
                {
                    for (j = 0; j < n; j++)
                    {
                        ent = this.Entities[j];

                        if (ent.IsVisibleAndInFrustum(parents, Layers, AttributeReferenceVisibilityMode))
                            if (ent.FindClosestVertex(pars, j))
                            {
                                i = j;
                            }
                    }
                }
                else
                {
                    for (int k = 0; k < n; k++)
                    {
                        ent = this.Entities[k];

                        if (entType == ent.GetType() || ent is BlockReference)
                        {
                            if (ent.IsVisibleAndInFrustum(parents, Layers, AttributeReferenceVisibilityMode))
                                if (ent.FindClosestVertex(pars, k))
                                {
                                    i = k;
                                }
                        }
                    }
                }

                // closestVertex is returned even when i is -1, so callers must check the return
                // value before trusting it.
                tmp = pars.ClosestVertex;

                if (i >= 0)
                {
                    // A hit inside a block is resolved to the block entity through the innermost
                    // parent's block definition and EntityIndex. Otherwise the hit entity is the
                    // top-level entity at i.
                    if (tmp.Parents != null && tmp.Parents.Count > 0)
                        ent = Blocks[tmp.Parents.Last().BlockName].Entities[tmp.EntityIndex];
                    else
                        ent = this.Entities[i];

                    // Face indices only mean something for Brep and Solid, and shell/element
                    // indices only for Brep; they are reset to -1 for every other type.
                    if (!(ent is Brep))
                    {
                        if (!(ent is Solid))
                        {
                            tmp.FaceIndex = -1;
                        }

                        tmp.ShellOrElementIndex = -1;
                    }
                }
                closestVertex = tmp;
            }

            return i;
        }

        /// <summary>
        /// Overridable hook for the vertex test; the default keeps strictly closer points, so on an
        /// equal distance the earlier hit stays.
        /// </summary>
        protected internal virtual bool IsCloserVertex(Point3D projectedPt, double squareDistance, double currentMinimumSquareDistance)
        {
            return squareDistance < currentMinimumSquareDistance;
        }

        #endregion

        #region UI

        /// <summary>
        /// Call this method to reset the selection image.
        /// </summary>
        public void UpdateVisibleSelection()
        {
            // Clears the cached selection image of every viewport so the next pick redraws it.
            foreach (Viewport v in Viewports2)
            {
                v.Camera.ZBufferData.SelectionImage.Clear();
            }

        }

        public int GetEntityUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            System.Collections.Generic.Dictionary<int, SelectedItem> idItemsMap;
            int ind = PickEntityIndex(GetActiveViewport(), mousePos, GetVisibleEntityList(), DrawPass2.Entity, selectableOnly, false, false, out idItemsMap);
            return ind;
        }

        public SelectedItem GetItemUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            return PickItemUnderMouse(GetActiveViewport(), mousePos, GetVisibleEntityList(), GetActiveViewport().DisplayMode, ConvertFilterToFlag(GetSelectionFilter()), selectableOnly, false, GetAssemblySelection() == assemblySelectionType.Leaf);
        }

        public int GetLabelUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            System.Collections.Generic.Dictionary<int, SelectedItem> idItemsMap;
            int ind = PickEntityIndex(GetActiveViewport(), mousePos, this.Entities, DrawPass2.Label, selectableOnly, false, GetAssemblySelection() == assemblySelectionType.Leaf, out idItemsMap);
            return ind;
        }

        internal SelectedItem PickItemUnderMouse(Viewport viewport, Point mousePos, IList<Entity> ents, displayType viewportDisplayType, DrawPass2 mode, bool selectableOnly, bool buildIndex, bool leafSelection)
        {
            System.Collections.Generic.Dictionary<int, SelectedItem> idItemsMap = null;

            // Whole-entity modes pick directly. Vertex, edge and face modes first need an
            // up-to-date entity-level capture of the back buffer.
            if ((mode & (DrawPass2.Vertex | DrawPass2.Edge | DrawPass2.Face)) == 0)
            {
                int selIndex = PickEntityIndex(viewport, mousePos, ents, mode, selectableOnly, buildIndex, leafSelection, out idItemsMap);

                if (selIndex < 0) return null;

                return MapToSelectedItems(new int[] { selIndex }, idItemsMap)[0];
            }
            else
            {
                // Recaptures only when the camera matrix or the leaf mode changed, or when
                // selectableOnly differs from the captured image; otherwise the cached image is
                // reused.
                if (viewport.Camera.ZBufferData.ChangedView(viewport.Camera.GetModelViewProjectionMatrix(false), leafSelection) || selectableOnly != viewport.Camera.ZBufferData.SelectionImage.SelectableOnly)
                {
                    DrawSelectionPass(viewport, ents, viewport.DisplayMode, DrawPass2.Entity, ref idItemsMap, selectableOnly, buildIndex, leafSelection);

                    double[] pvMatrix = viewport.Camera.GetModelViewProjectionMatrix(false);
                    viewport.Camera.ZBufferData.CaptureBackbuffer(renderContext, viewport, GetActiveViewportIndex(), InstanceId, true, idItemsMap, selectableOnly, pvMatrix, new Rectangle(viewport.Location, viewport.Size), leafSelection, out _, out _, false);        
                    
                    // Drops the inner image built for the previous capture so it is rebuilt
                    // against the new one.
                    viewport.Camera.ZBufferData.SelectionImage.InnerSelectionImage = null;
                }

                int i = PickEntityIndex(viewport, mousePos, ents, mode, selectableOnly, buildIndex, leafSelection, out idItemsMap);

                if (i < 0) return null;

                return MapToSelectedItems(new int[] { i }, idItemsMap)[0];
            }
        }

        /// <summary>
        /// Returns the id of the top hit inside a small box centred on the mouse, or -1 when the
        /// mouse is outside the viewport or nothing is hit.
        /// </summary>
        int PickEntityIndex(Viewport viewport, Point mousePos, IList<Entity> ents, DrawPass2 mode, bool selectableOnly, bool buildIndex, bool leafSelection, out System.Collections.Generic.Dictionary<int, SelectedItem> idItemsMap)
        {
            EnsureViewportExists();

            int n = -1;
            idItemsMap = null;

            if (viewport.Contains(mousePos))
            {
                renderContext.MakeCurrent();

                int pickBoxSize = PickBoxSize;

                //Use smaller pickbox when editing points or control points.
                if (mode == DrawPass2.Point || mode == DrawPass2.ControlPoint)
                {
                    // For example, with PickBoxSize 8 the box spans mouse-4 to mouse+4; for points
                    // the box spans mouse-1 to mouse+1.
                    pickBoxSize = 2; 
                }

                Rectangle box = new Rectangle(mousePos.X - pickBoxSize / 2, mousePos.Y - pickBoxSize / 2, pickBoxSize, pickBoxSize);

                bool edgeOrVertexFilter = HasEdgeOrVertexFilter();

                // Passing !edgeOrVertexFilter as the incremental flag makes the edge/vertex case
                // return all hits, which are then ordered below.
                int[] sel = PickEntityIndices(viewport, box, !edgeOrVertexFilter, ents, mode, selectableOnly, buildIndex, leafSelection, out idItemsMap);

                if (sel != null && sel.Length > 0)
                {
                    //Brings lowest index to top.
                    if (edgeOrVertexFilter && sel.Length > 1)
                    {
                        SelectedItem[] tmpId = new SelectedItem[sel.Length];
                        for (int j = 0; j < tmpId.Length; j++)
                        {
                            tmpId[j] = idItemsMap[sel[j]];
                        }

                        // Sorts the ids by their SelectedItem keys using SelectedItem's own
                        // ordering, so sel[0] is the first item in that order, not the first id
                        // found.
                        Array.Sort(tmpId, sel);
                    }

                    n = sel[0];
                }
            }

            return n;
        }


        /// <summary>
        /// Given a 2D point in the screen space coordinates, returns the closest face and the closest 3D point on that face.
        /// Returns number of found triangles, if "0" then "point" is set to the origin and "index" to -1.
        /// </summary>
        /// <param name="closesFace">The closest face at the given screen coordinates.</param>
        /// <param name="mousePos">2D screen coordinates.</param>
        /// <param name="point">Projection of mousePos onto the closest face.</param>
        /// <param name="index">The triangle index of the closest face.</param>
        internal int HitTestTriangles(IFace closesFace, Point mousePos, out Point3D point, out int index)
        {
            IList<HitTriangle> res = HitTestTriangles(closesFace, mousePos);
            if (res.Count > 0)
            {
                point = res[0].IntersectionPoint;
                index = res[0].TriangleIndex;
            }
            else
            {
                point = new Point3D();
                index = -1;
            }

            return res.Count;
        }

        /// <summary>
        /// Given a 2D point in the screen space coordinates, returns the closest face and the closest 3D point on that face.
        /// Returns number of found triangles, if "0" then "point" is set to the origin and "index" to -1.
        /// </summary>
        /// <param name="closesFace">The closest face at the given screen coordinates.</param>
        /// <param name="mousePos">2D screen coordinates.</param>
        /// <param name="point">Projection of mousePos onto the closest face.</param>
        /// <param name="index">The triangle index of the closest face.</param>
        internal int HitTestTriangles(SelectedItem closesFace, Point mousePos, out Point3D point, out int index)
        {
            IList<HitTriangle> res = HitTestTriangles(closesFace, mousePos);
            if (res.Count > 0)
            {
                point = res[0].IntersectionPoint;
                index = res[0].TriangleIndex;
            }
            else
            {
                point = new Point3D();
                index = -1;
            }

            return res.Count;
        }

        /// <summary>
        /// Given a 2D point in the screen space coordinates, returns the closest face and find the closest 3D point on that face.
        /// </summary>
        /// <param name="closesFace">The closest face at the given screen coordinates.</param>
        /// <param name="mousePos">2D screen coordinates.</param>
        /// <returns></returns>
        internal IList<HitTriangle> HitTestTriangles(IFace closesFace, Point mousePos)
        {
            return HitTestTriangles(new SelectedItem((Entity)closesFace), mousePos);
        }


        /// <summary>
        /// Given a 2D point in the screen space coordinates, returns the closest face and find the closest 3D point on that face.
        /// </summary>
        /// <param name="closesFace">The closest face at the given screen coordinates.</param>
        /// <param name="mousePos">2D screen coordinates.</param>
        /// <returns></returns>
        internal IList<HitTriangle> HitTestTriangles(SelectedItem closesFace, Point mousePos)
        {
            if (closesFace == null) return null;

            // Throws when the item is not in the workspace; the bool result is not used.
            IsItemInWorkspace(closesFace);

            Segment3D projector = new Segment3D();

            //Probably could've been used... does not take into consideration FOV (WorldToScreen(Point3D, FOV)
            var viewport = GetActiveViewport();

            int [] viewFrame = viewport.GetViewFrame();
            double x, y, z;
           var screen = new Point(mousePos.X, mousePos.Y);
            viewport.ToViewportCoordinates(screen, out screen);
            var viewSize = viewport.Size;
            // Window Y grows downward but unprojection expects Y from the bottom, hence the flip
            // within the viewport height.
            screen.Y = viewSize.Height - screen.Y;

            // Unprojecting at depth 0 and 1 gives the near and far points of the pick ray through
            // the mouse pixel.
            viewport.UnProject(viewFrame, screen.X, screen.Y, 0, out x, out y, out z);

            projector.P0.X = x;
            projector.P0.Y = y;
            projector.P0.Z = z;

            viewport.UnProject(viewFrame, screen.X, screen.Y, 1d, out x, out y, out z);
            projector.P1.X = x;
            projector.P1.Y = y;
            projector.P1.Z = z;

            // The ray stays in world space while the face is tested in its own space, so the
            // block-parent transform, preceded by CurrentTransformation, is passed along.
            Transformation transformation = GetStackTransformation(closesFace.Parents);

            if (CurrentTransformation != null)
                transformation = CurrentTransformation * transformation;

            IList<HitTriangle> res = ((IFace)closesFace.Item).FindClosestTriangle(transformation, projector);

            return res;
        }

        /// <summary>
        /// For a nested item only the outermost parent (Last of Parents) must be a top-level
        /// entity. Returns true or throws, never false.
        /// </summary>
        bool IsItemInWorkspace(SelectedItem sel)
        {
            if (sel.Parents.Count == 0)
            {
                for (var j = 0; j < this.Entities.Count; j++)
                {
                    if (this.Entities[j] == (object)sel.Item)
                    {
                        return true;
                    }
                }
            }
            else
            {
                var lastParent = sel.Parents.Last();
                for (var j = 0; j < this.Entities.Count; j++)
                {
                    if (this.Entities[j] == lastParent)
                    {
                        return true;
                    }
                }
            }

            throw new EyeshotException(ResourceStrings.GetString(984975970));
        }

        /// <summary>
        /// Compares by reference against top-level entities only, so entities inside blocks throw.
        /// </summary>
        bool IsEntityInWorkspace(Entity ent)
        {
            for (int j = 0; j < this.Entities.Count; j++)
            {
                if (this.Entities[j] == ent)
                {
                    return true;
                }
            }

            throw new EyeshotException(ResourceStrings.GetString(984975970));
        }

        /// <summary>
        /// Calculates rotation made by the transformation matrix built using mouse positions newMouseLocation and currentMouseLocation
        /// </summary>
        /// <param name="mouseLocation">Position of the mouse event.</param>
        public void RotateCamera(System.Drawing.Point mouseLocation)
        {
            (GetActiveViewport()).RotateCamera(mouseLocation);
        }

        /// <summary>
        /// Positions the camera to look at given direction. 
        /// An explicit margin may be specified. If not a default margin of 10 is used.
        /// </summary>
        /// <param name="direction">The view direction.</param>
        /// <param name="fit">When true, performs a fit to view operation.</param>
        /// <param name="margin">Margin to apply to the fit to view operation.</param>
        /// <param name="selectedOnly">When true, fit to view only applies to selected entities.</param>
        public void SetView(Vector3D direction, bool fit, int margin = 10, bool selectedOnly = false)
        {
            SetView(direction, fit, AnimateCamera, margin, selectedOnly);
        }

        /// <summary>
        /// Positions the camera to look at given direction. 
        /// An explicit margin may be specified. If not a default margin of 10 is used.
        /// </summary>
        /// <param name="direction">The view direction.</param>
        /// <param name="fit">When true, performs a fit to view operation.</param>
        /// <param name="animate">When true, movement of the camera is animated.</param>
        /// <param name="margin">Margin to apply to the fit to view operation.</param>
        /// <param name="selectedOnly">When true, fit to view only applies to selected entities.</param>
        public void SetView(Vector3D direction, bool fit, bool animate, int margin = 10, bool selectedOnly = false)
        {
            (GetActiveViewport()).SetView(direction, fit, animate, margin, selectedOnly);
        }

        /// <summary>
        /// Positions the camera to look at given direction using a given upVector as up direction. 
        /// An explicit margin may be specified. If not a default margin of 10 is used.
        /// </summary>
        /// <param name="direction">The view direction.</param>
        /// <param name="upVector">The up direction.</param>
        /// <param name="fit">When true, performs a fit to view operation.</param>
        /// <param name="margin">Margin to apply to the fit to view operation.</param>
        /// <param name="selectedOnly">When true, fit to view only applies to selected entities.</param>
        public void SetView(Vector3D direction, Vector3D upVector, bool fit, int margin = 10, bool selectedOnly = false)
        {
            SetView(direction, upVector, fit, AnimateCamera, margin, selectedOnly);
        }

        /// <summary>
        /// Positions the camera to look at given direction using a given upVector as up direction. 
        /// An explicit margin may be specified. If not a default margin of 10 is used.
        /// </summary>
        /// <param name="direction">The view direction.</param>
        /// <param name="upVector">The up direction.</param>
        /// <param name="fit">When true, performs a fit to view operation.</param>
        /// <param name="animate">When true, movement of the camera is animated.</param>
        /// <param name="margin">Margin to apply to the fit to view operation.</param>
        /// <param name="selectedOnly">When true, fit to view only applies to selected entities.</param>
        public void SetView(Vector3D direction, Vector3D upVector, bool fit, bool animate, int margin = 10, bool selectedOnly = false)
        {
            (GetActiveViewport()).SetView(direction, upVector, fit, animate, margin, selectedOnly, null);
        }

        #region Multiple selection

        public int[] GetAllEntitiesUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            EnsureViewportExists();

            if (GetActiveViewport().Contains(mousePos))
            {
                // Empty workspaces short-circuit to an empty array without drawing a selection
                // pass.
                if (this.Entities.Count == 0)
                    return new int[0];

                return GetIndicesUnderMouse(mousePos, DrawPass2.Entity, selectableOnly);
            }

            return new int[0];
        }

        public SelectedItem[] GetAllItemsUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            EnsureViewportExists();

            if (GetActiveViewport().Contains(mousePos))
            {
                if (this.Entities.Count == 0) 
                    return new SelectedItem[0];

                return GetItemsUnderMouse(mousePos, ConvertFilterToFlag(GetSelectionFilter()), selectableOnly);
            }

            return new SelectedItem[0];
        }

        public int[] GetAllLabelsUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            EnsureViewportExists();

            if (GetActiveViewport().Contains(mousePos))
            {
                // Label picking depends on the viewport's label list, not on Entities.
                if (GetActiveViewport().Labels.Count == 0)
                    return new int[0];

                return GetIndicesUnderMouse(mousePos, DrawPass2.Label, selectableOnly);
            }

            return new int[0];
        }

        int[] GetIndicesUnderMouse(Point mousePos, DrawPass2 mode, bool selectableOnly)
        {
            renderContext.MakeCurrent();

            Rectangle box = new Rectangle(mousePos.X - PickBoxSize / 2, mousePos.Y - PickBoxSize / 2, PickBoxSize, PickBoxSize);

            return PickIndicesInRectangle(GetActiveViewport(), box, false, GetVisibleEntityList(), mode, selectableOnly, false, GetAssemblySelection() == assemblySelectionType.Leaf);
        }

        SelectedItem[] GetItemsUnderMouse(Point mousePos, DrawPass2 mode, bool selectableOnly)
        {
            renderContext.MakeCurrent();

            bool leafSelection = GetAssemblySelection() == assemblySelectionType.Leaf;

            IList<Entity> list = GetVisibleEntityList();

            Rectangle box = new Rectangle(mousePos.X - PickBoxSize / 2, mousePos.Y - PickBoxSize / 2, PickBoxSize, PickBoxSize);

            if ((mode & (DrawPass2.Vertex | DrawPass2.Edge | DrawPass2.Face)) == 0)
            {
                SelectedItem[] sel = GetSelectedItems(GetActiveViewport(), box, false, list, mode, selectableOnly, false, leafSelection);

                return sel;
            }
            else
            {
                var viewport = GetActiveViewport();
                // Same cache rule as PickItemUnderMouse: recapture only when the view, leaf mode
                // or selectableOnly changed.
                if (viewport.Camera.ZBufferData.ChangedView(viewport.Camera.GetModelViewProjectionMatrix(false), leafSelection) || selectableOnly != viewport.Camera.ZBufferData.SelectionImage.SelectableOnly)
                {
                    System.Collections.Generic.Dictionary<int, SelectedItem> idItemsMap = null;
                    DrawSelectionPass(viewport, list, viewport.DisplayMode, DrawPass2.Entity, ref idItemsMap, selectableOnly, false, leafSelection);

                    double[] pvMatrix = viewport.Camera.GetModelViewProjectionMatrix(false);
                    viewport.Camera.ZBufferData.CaptureBackbuffer(renderContext, viewport, GetActiveViewportIndex(), InstanceId, true, idItemsMap, selectableOnly, pvMatrix, new Rectangle(viewport.Location, viewport.Size), leafSelection, out _, out _, false);        
                    
                    viewport.Camera.ZBufferData.SelectionImage.InnerSelectionImage = null;
                }

                SelectedItem[] sel = GetSelectedItems(GetActiveViewport(), box, false, list, mode, selectableOnly, false, leafSelection);

                return sel;
            }
        }

        /// <summary>
        /// Returns all visible entities in the selection box. Add "true" to selectableOnly is you are interested in entities which are not selectable.
        /// </summary>
        /// <param name="selectionBox">The selection box.</param>
        /// <param name="selectableOnly">true if you are interested in getting only selectable entities.</param>
        /// <returns></returns>
        public int[] GetAllVisibleEntities(Rectangle selectionBox, bool selectableOnly = true)
        {
            EnsureViewportExists();

            return PickIndicesInRectangle(GetActiveViewport(), selectionBox, false, GetVisibleEntityList(), DrawPass2.Entity, selectableOnly, false, false);
        }

        /// <summary>
        /// Returns all visible entities in the selection box. Add "true" to selectableOnly is you are interested in entities which are not selectable.
        /// </summary>
        /// <param name="selectionBox">The selection box.</param>
        /// <param name="selectableOnly">true if you are interested in getting only selectable entities.</param>
        /// <returns></returns>
        public SelectedItem[] GetAllVisibleItems(Rectangle selectionBox, bool selectableOnly = true)
        {
            EnsureViewportExists();

            return GetSelectedItems(GetActiveViewport(), selectionBox, false, GetVisibleEntityList(), ConvertFilterToFlag(GetSelectionFilter()), selectableOnly, false, GetAssemblySelection() == assemblySelectionType.Leaf);
        }

        /// <summary>
        /// Returns all visible labels in the selection box. Add "true" to selectableOnly is you are interested in labels which are not selectable.
        /// </summary>
        /// <param name="selectionBox">The selection box.</param>
        /// <param name="selectableOnly">true if you are interested in getting only selectable labels.</param>
        /// <returns></returns>
        public int[] GetAllVisibleLabels(Rectangle selectionBox, bool selectableOnly = true)
        {
            EnsureViewportExists();

            return PickIndicesInRectangle(GetActiveViewport(), selectionBox, false, this.Entities, DrawPass2.Label, selectableOnly, false, false);
        }
        #endregion

        #endregion

        bool IsLabelTarget(DrawPass2 mode)
        {
            return mode == DrawPass2.ControlPoint || mode == DrawPass2.Point || mode == DrawPass2.Label;
        }

        int[] PickIndicesInRectangle(Viewport viewport, Rectangle selectionBox, bool incremental, IList<Entity> ents, DrawPass2 mode, bool selectableOnly, bool buildIndex, bool leafSelection)
        {
            System.Collections.Generic.Dictionary<int, SelectedItem> idItemsMap;
            return PickEntityIndices(viewport, selectionBox, incremental, ents, mode, selectableOnly, buildIndex, leafSelection, out idItemsMap);
        }
    }
}
