using System;
using System.Collections.Generic;
using System.Drawing;
using Point = System.Drawing.Point;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using vx = devDept.Eyeshot.Entities;
using vxX = devDept.Eyeshot.Translators;
using gr = devDept.Graphics;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Control.Labels;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
        /// <summary>
        /// Override this method to perform the rendering of entities at the end of the selection pass.
        /// </summary>
        /// <param name="myParams">Represents the draw parameters to use during entity rendering.</param>
        /// <param name="ent">The entity to render.</param>
        /// <param name="originalAttributes">The graphical attributes of the wireframes.</param>
        protected virtual bool PropagateAttributesAndProcessBlockReferenceForSelection(DrawEntitiesParams myParams, Entity ent, GfxAttributesWire originalAttributes, WorkspaceDrawForSelectionCallback callBack)
        {
            // The wire attributes are reset to the caller's originals before each entity is drawn,
            // so a colour or weight propagated from the previous entity does not carry over.
            myParams.DrawParams.Attributes.Assign(originalAttributes);                        

            // Disable lighting during selection
            if (ent.IsPolygonal())
                renderContext.SetShader(gr.shaderType.UniformColorNoLightAndFinalColorID);
            else
            {
                // The selection pass picks by colour ID, so every shader chosen here is a no-light
                // variant; shading would change the colour written to the pick buffer. Polygonal
                // entities use the plain uniform shader, and wire entities choose by primitive
                // type.
                switch (ent.GetPrimitiveTypeForWireframe(myParams.DrawParams))
                {
                    case gr.shaderPrimitiveType.Points:
                        renderContext.SetShader(gr.shaderType.UniformColorNoLightAndFinalColorID);
                        break;

                    case gr.shaderPrimitiveType.Lines:
                        renderContext.SetShader(gr.shaderType.UniformColorLinesNoLightAndFinalColorID);
                        break;

                    default:
                        renderContext.SetShader(gr.shaderType.UniformColorDisjointLinesNoLightAndFinalColorID);
                        break;
                }
            }

            GfxDrawForSelectionParams wp = (GfxDrawForSelectionParams)myParams.DrawParams;
            // Inside a block-reference scope, an entity only gets its own pick colour if it is in
            // scope. In non-leaf mode it must also sit at the current scope depth (Parents.Count
            // equal to BlockReferenceStack.Count); in leaf mode it must not be a block reference.
            if (myParams.SelectInScope)
            {
                if (myParams.InScope &&
                    (!wp.LeafSelection && wp.Parents.Count == BlockReferenceStack.Count ||
                    wp.LeafSelection && !(ent is BlockReference)))
                {
                    SetColorDrawForSelectionAndUpdateIdItemsMap<SelectedItem>(wp, ent);
                }
            }
            else if (!wp.InternalSelection)
            {
                // At top level, each root entity gets its own pick ID in non-leaf mode. In leaf
                // mode every non-block entity gets one, so the innermost geometry is what gets
                // picked.
                if (!wp.LeafSelection && wp.Parents.Count == 0 ||
                    wp.LeafSelection && !(ent is BlockReference))
                {
                    SetColorDrawForSelectionAndUpdateIdItemsMap<SelectedItem>(wp, ent);
                }
                else if (!wp.LeafSelection && wp.Parents.Count > 0 &&
                    !wp.ParentIsolated && IsEntityIsolated(wp, ent))
                {
                    // A child of a non-isolated parent that is itself isolated gets a fresh colour
                    // index. This lets it be picked apart from the parent whose colour it would
                    // otherwise share.
                    wp.FalseColorIndex++;
                    SetColorDrawForSelectionAndUpdateIdItemsMap<SelectedItem>(wp, ent);
                }
            }

            // A block reference draws its own children through the callback. Returning false tells
            // the caller not to draw the reference again as a plain entity.
            if (ent is BlockReference br)
            {
                br.DrawForSelection(myParams, callBack);
                return false;
            }

            wp.Attributes.ApplyEntityColor(ent, Layers.GetItemFast(ent.LayerName), Materials);

            float lineWeight = ((GfxAttributesWire)wp.Attributes).LineWeight;
            // In edge filtering, a weight below 1 pixel is raised to 1 so that thin edges still
            // hit pixels in the pick buffer and remain selectable.
            if (SelectionFilter == selectionFilterType.Edge && lineWeight < 1f)
                lineWeight = 1.0f;

            ent.SetLineWeight(renderContext, lineWeight);

            return true;
        }

        /// <summary>
        /// Callers see AddedItems and RemovedItems with any item in both lists removed from both,
        /// so an item that was deselected and reselected in the same change is not reported. The
        /// lists are only pruned when a SelectionChanged handler is attached.
        /// </summary>
        internal void EyeshotSelectionChanged(SelectionChangedEventArgs a)
        {
            // This runs before the lists are pruned, so a semi-transparent item that appears in
            // both lists still triggers the transparency update.
            ProcessSemiTransparent(a);

            // The flag is set whether or not anyone listens to SelectionChanged.
            IsBackgroundBusy = true;

            if (selectionChangedHandler != null)
            {
                for (int i = 0; i < a.AddedItems.Count; i++)
                {
                    // Each added item cancels at most one matching removed item, because the inner
                    // loop breaks after the first match. For example, with added {A, B} and
                    // removed {A, C}, A is dropped from both lists and the handler gets added {B}
                    // and removed {C}.
                    bool duplicate = false;
                    for (int j = 0; j < a.RemovedItems.Count; j++)
                    {
                        if (a.AddedItems[i].Equals(a.RemovedItems[j]))
                        {
                            // The j-- is never used, because the break follows at once. The index
                            // i, by contrast, must step back after the RemoveAt below so that the
                            // next added item is not skipped.
                            a.RemovedItems.RemoveAt(j);
                            j--;
                            duplicate = true;
                            break;
                        }
                    }
                    if (duplicate)
                    {
                        a.AddedItems.RemoveAt(i);
                        i--;
                    }
                }
                selectionChangedHandler(this, a);
            }
        }

        /// <summary>
        /// Triggers ProcessSemiTransparent when a semi-transparent entity is selected or deselected.
        /// </summary>
        private void ProcessSemiTransparent(SelectionChangedEventArgs a)
        {
            // It returns early so that the colour lookups are skipped when no viewport shows
            // semi-transparency.
            if (!HasSemiTransparentViewport())
                return;

            foreach (var si in a.AddedItems)
            {
                if (si.Item is Entity item)
                {
                    Color selColor = item.GetTextColorInternal(si.Parents, Layers, this);
                    // Any alpha below 255 counts as semi-transparent. A single such item in either
                    // list is enough, so the method returns after the first hit and the refresh
                    // runs at most once per change.
                    if (selColor.A < 255)
                    {
                        ProcessSemiTransparent();
                        return;
                    }
                }
            }
            foreach (var si in a.RemovedItems)
            {
                if (si.Item is Entity item)
                {
                    Color selColor = item.GetTextColorInternal(si.Parents, Layers, this);
                    if (selColor.A < 255)
                    {
                        ProcessSemiTransparent();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Maps screen coordinates to a given plane. From the specified mouse screen coordinates, the get the near and far points that define a 3D line. Then returns the point intersected by the 3D line and the specified plane.
        /// </summary>
        /// <param name="mousePos">Contains the x and y coordinates of the mouse cursor, in windows form coordinates (origin at top-left corner).</param>
        /// <param name="plane">Plane for the mapping.</param>
        /// <param name="intPoint">Receives the projected point, this is the point where the ray intesects the specified plane.</param>
        /// <returns>Returns true if the intersection point could be obtained by mapping the mouse position onto the specified world plane.</returns>
        public bool ScreenToPlane(Point mousePos, Plane plane, out Point3D intPoint)
        {
            return ScreenToPlane(mousePos, plane.Equation, out intPoint);
        }

        /// <summary>
        /// Maps screen coordinates to a given plane. From the specified mouse screen coordinates, the get the near and far points that define a 3D line. Then returns the point intersected by the 3D line and the specified plane.
        /// </summary>
        /// <param name="mousePos">Contains the x and y coordinates of the mouse cursor, in windows form coordinates (origin at top-left corner).</param>
        /// <param name="pe">Plane for the mapping.</param>
        /// <param name="intPoint">Receives the projected point, this is the point where the ray intesects the specified plane.</param>
        /// <returns>Returns true if the intersection point could be obtained by mapping the mouse position onto the specified world plane.</returns>
        public bool ScreenToPlane(Point mousePos, PlaneEquation pe, out Point3D intPoint)
        {
            return GetActiveViewport().ScreenToPlane(mousePos, pe, out intPoint);
        }


        /// <summary>
        /// Maps screen coordinates to a given plane.
        /// </summary>
        /// <param name="mousePointList">Contains the list of the screen points to be projected.</param>
        /// <param name="plane">Plane for the mapping.</param>
        /// <returns>Returns the projected points.</returns>
        public Point3D[] ScreenToPlane(IList<Point> mousePointList, Plane plane)
        {
            return GetActiveViewport().ScreenToPlane(mousePointList, plane.Equation);
        }

        /// <summary>
        /// Maps screen coordinates to a given plane.
        /// </summary>
        /// <param name="mousePointList">Contains the list of the screen points to be projected.</param>
        /// <param name="pe">Plane for the mapping.</param>
        /// <returns>Returns the projected points.</returns>
        public Point3D[] ScreenToPlane(IList<Point> mousePointList, PlaneEquation pe)
        {
            return GetActiveViewport().ScreenToPlane(mousePointList, pe);
        }

        /// <summary>
        /// Maps screen coordinates to world coordinates.
        /// </summary>
        /// <param name="mousePointList">Contains the list of the screen points to be projected.</param>
        /// <returns>Returns the projected points.</returns>
        public Point3D[] ScreenToWorld(IList<Point> mousePointList)
        {
            return GetActiveViewport().ScreenToWorld(mousePointList);
        }

        /// <summary>
        /// Maps screen pixel coordinates to world coordinates.
        /// </summary>
        /// <param name="mousePos">Contains the x and y coordinates of the mouse cursor, in windows form coordinates (origin at top-left corner).</param>
        /// <returns>Returns the intersection point in 3D world coordinates.</returns>
        public Point3D ScreenToWorld(Point mousePos)
        {
            return GetActiveViewport().ScreenToWorld(mousePos);
        }

        /// <summary>
        /// Converts a point from the 3D world coordinate system into the viewport pixel coordinate system.
        /// </summary>
        /// <param name="point">Point to map.</param>
        /// <returns>The position of the specified world point, in viewport-relative pixel coordinates (origin at top-left corner).</returns>
        public Point3D WorldToScreen(Point3D point)
        {
            return WorldToScreen(point.X, point.Y, point.Z);
        }

        /// <summary>
        /// Converts a point from the 3D world coordinate system into the viewport pixel coordinate system.
        /// </summary>
        /// <param name="x">The point's x coordinate.</param>
        /// <param name="y">The point's y coordinate.</param>
        /// <param name="z">The point's z coordinate.</param>
        /// <returns>The position of the specified world point, in viewport-relative pixel coordinates (origin at top-left corner).</returns>
        public Point3D WorldToScreen(double x, double y, double z)
        {
            return GetActiveViewport().WorldToScreen(x, y, z);
        }

        /// <summary>
        /// Returns the position of the specified world points, in viewport-relative pixel coordinates (origin at top-left corner).
        /// </summary>
        /// <param name="pointList">Points to convert.</param>
        public Point3D[] WorldToScreen(IList<Point3D> pointList)
        {
            return GetActiveViewport().WorldToScreen(pointList);
        }

        /// <summary>
        /// Returns the index of the closest vertex to the specified mouse position. On success clv receives the closest vertex. Only Line and Mesh vertices are searched.
        /// </summary>
        /// <param name="mousePos">Specifies the mouse position.</param>
        /// <param name="maxDistance">Specifies the maximum distance in pixel.</param>
        /// <param name="closest">The closest vertex.</param>
        /// <returns>The index of the closest vertex; -1 if the maximum distance was passed.</returns>
        /// <remarks>
        /// This method uses the Draw method to find the closest vertex, but since it performs processing for every item in Items, this might require some second.
        /// </remarks>
        public int FindClosestVertex(Point mousePos, double maxDistance, out Point3D closest)
        {
            return FindClosestVertex(mousePos, maxDistance, typeof(object), out closest);
        }

        /// <summary>
        /// Returns the index of the closest vertex to the specified mouse position. On success clv receives the closest vertex. Only Line and Mesh vertices are searched.
        /// </summary>
        /// <param name="mousePos">Specifies the mouse position.</param>
        /// <param name="maxDistance">Specifies the maximum distance in pixel.</param>
        /// <param name="entType">Only entities of this type are evaluated during the search.</param>
        /// <param name="closest">The closest vertex.</param>
        /// <returns>The index of the closest vertex; -1 if the maximum distance was passed.</returns>
        /// <remarks>
        /// This method uses the Draw method to find the closest vertex, but since it performs processing for every item in Items, this might require some second.
        /// </remarks>
        public int FindClosestVertex(Point mousePos, double maxDistance, Type entType, out Point3D closest)
        {
            HitVertex clv;
            int res = FindClosestVertex(null, mousePos, maxDistance, entType, out clv);
            closest = clv.Vertex;
            return res;
        }

        /// <summary>
        /// Returns the index of the closest vertex to the specified mouse position. On success clv receives the closest vertex. Only Line and Mesh vertices are searched.
        /// </summary>
        /// <param name="mousePos">Contains the x and y coordinates of the mouse cursor, in windows form coordinates (origin at top-left corner).</param>
        /// <param name="maxDistance">Specifies the maximum distance in pixel.</param>
        /// <param name="closestIndex">The closest vertex index.</param>
        /// <returns>An int. The index of the closest vertex;if -1 , the maximum distance was passed.</returns>
        public int FindClosestVertex(Point mousePos, double maxDistance, out int closestIndex)
        {
            return FindClosestVertex(mousePos, maxDistance, typeof(object), out closestIndex);
        }

        /// <summary>
        /// Returns the index and the closest vertex of the entity that is closest to the specified mouse position. Only Line and Mesh vertices are searched.
        /// </summary>
        /// <param name="entity">The entity to process.</param>
        /// <param name="mousePos">Contains the x and y coordinates of the mouse cursor, in windows form coordinates (origin at top-left corner).</param>
        /// <param name="maxDistance">Specifies the maximum distance in pixel.</param>
        /// <returns>An int. The index of the closest vertex, if -1 , the maximum distance was passed.</returns>
        public HitVertex FindClosestVertex(Entity entity, Point mousePos, double maxDistance)
        {
            FindClosestVertex(entity, mousePos, maxDistance, typeof(object), out HitVertex res);

            return res;
        }

        /// <summary>
        /// Returns the index, the closest vertex and the closest vertex face index of the entity that is closest to the specified mouse position. Only Line and Mesh vertices are searched.
        /// </summary>
        /// <param name="mousePos">Contains the x and y coordinates of the mouse cursor, in windows form coordinates (origin at top-left corner).</param>
        /// <param name="maxDistance">Specifies the maximum distance in pixel.</param>
        /// <param name="closestVertex">The closest vertex.</param>
        /// <returns>An int. The index of the closest vertex; -1 if the maximum distance was passed.</returns>
        public int FindClosestVertex(Point mousePos, double maxDistance, out HitVertex closestVertex)
        {
            return FindClosestVertex(null, mousePos, maxDistance, typeof(object), out closestVertex);
        }

        /// <summary>
        /// Returns the index, the closest vertex and the closest vertex face index of the specified entity type that is closest to the specified mouse position. Only Line and Mesh vertices are searched.
        /// </summary>
        /// <param name="mousePos">Contains the x and y coordinates of the mouse cursor, in windows form coordinates (origin at top-left corner).</param>
        /// <param name="maxDistance">Specifies the maximum distance in pixel.</param>
        /// <param name="entType">Only entities of this type are evaluated during the search.</param>
        /// <param name="closestVertex">The closest vertex.</param>
        /// <returns>An int. The index of the closest vertex; -1 if the maximum distance was passed.</returns>
        public int FindClosestVertex(Point mousePos, double maxDistance, System.Type entType, out HitVertex closestVertex)
        {
            return FindClosestVertex(null, mousePos, maxDistance, entType, out closestVertex);
        }

        /// <summary>
        /// Returns a list with all the vertices within 'maxDistance' pixels from the 'mousePos' position.
        /// </summary>
        /// <param name="mousePos">Represents the 2D position in screen coordinates to look around. Only vertices within maxDistance pixels from mousePos are looked for.</param>
        /// <param name="maxDistance">Represents the maximum distance from the mousePos a vertex can be at and be contained in the result vertices list.</param>
        /// <returns>The list with the found vertex entries.</returns>
        public List<HitVertex> FindClosestVertices(Point mousePos, double maxDistance)
        {
            return FindClosestVertices(null, mousePos, maxDistance, typeof(object));
        }

        /// <summary>
        /// Returns a list with all the vertices within 'maxDistance' pixels from the 'mousePos' position.
        /// </summary>
        /// <param name="mousePos">Represents the 2D position in screen coordinates to look around. Only vertices within maxDistance pixels from mousePos are looked for.</param>
        /// <param name="maxDistance">Represents the maximum distance from the mousePos a vertex can be at and be contained in the result vertices list.</param>
        /// <param name="entType">Represents the type of entity to restrict the search at.</param>
        /// <returns>The list with the found vertex entries.</returns>
        public List<HitVertex> FindClosestVertices(Point mousePos, double maxDistance, Type entType)
        {
            return FindClosestVertices(null, mousePos, maxDistance, entType);
        }

        /// <param name="entity">Represents the entity to look for its vertices.</param>
        /// <param name="mousePos">Represents the 2D position in screen coordinates to look around. Only vertices within maxDistance pixels from mousePos are looked for.</param>
        /// <param name="maxDistance">Represents the maximum distance from the mousePos a vertex can be at and be contained in the result vertices list.</param>
        /// <returns>The list with the found vertex entries.</returns>
        public List<HitVertex> FindClosestVertices(Entity entity, Point mousePos, double maxDistance)
        {
            List<HitVertex> closestVertices = FindClosestVertices(entity, mousePos, maxDistance, typeof(object));

            return closestVertices;
        }

        private List<HitVertex> FindClosestVertices(Entity ent, Point mousePos, double maxDistance, Type entType)
        {
            // The distance is squared once here, so the per-vertex test can compare squared pixel
            // distances without a square root. For example, maxDistance 5 becomes a threshold of
            // 25.
            FindClosestVerticesParams p = new FindClosestVerticesParams(null, this, entType, mousePos, maxDistance * maxDistance,
                                        GetWidth(), GetHeight(), GetActiveViewport().Camera, GetActiveViewport().GetViewFrame());

            if (ent != null)
            {
                // A given entity is searched with index 0. If it does not belong to Entities,
                // CheckIfEntityBelongsToThisInstance throws instead of returning false.
                if (CheckIfEntityBelongsToThisInstance(ent))
                    ent.FindClosestVertices(p, 0);
            }
            else
            {
                int cnt = Entities.Count;
                // A single empty parent stack is shared for the whole loop, because the root
                // entities have no parent blocks.
                Stack<BlockReference> parentBlocks = new Stack<BlockReference>();
                if (entType == typeof(object))
                {
                    for (int i = 0; i < cnt; i++)
                    {
                        var entity = Entities[i];
                        if (entity.IsVisibleAndInFrustum(parentBlocks, Layers, AttributeReferenceVisibilityMode))
                            entity.FindClosestVertices(p, i);
                    }
                }
                else
                {
                    for (int i = 0; i < cnt; i++)
                    {
                        var entity = Entities[i];
                        // Block references are always visited, even when their own type differs
                        // from entType, because the matching type may be nested inside them.
                        if (entType == entity.GetType() || entity is BlockReference)
                        {
                            if (entity.IsVisibleAndInFrustum(parentBlocks, Layers, AttributeReferenceVisibilityMode))
                                entity.FindClosestVertices(p, i);
                        }
                    }
                }
            }

            return p.ClosestVertices;
        }

        /// <summary>
        /// Returns the index of the closest vertex to the specified mouse position. On success clv receives the closest vertex. Only Line and Mesh vertices are searched.
        /// </summary>
        /// <param name="mousePos">Mouse position.</param>
        /// <param name="maxDistance">Maximum distance in pixel.</param>
        /// <param name="entType">Only entities of this type are evaluated during the search.</param>
        /// <param name="closestIndex">The closest vertex index.</param>
        /// <returns>An int. The index of the closest vertex; -1 if the maximum distance was passed.</returns>
        public int FindClosestVertex(Point mousePos, double maxDistance, System.Type entType, out int closestIndex)
        {
            HitVertex clv;
            int index = FindClosestVertex(null, mousePos, maxDistance, entType, out clv);
            closestIndex = clv.VertexIndex;

            return index;
        }

        private int FindClosestVertex(Entity ent, Point mousePos, double maxDistance, System.Type entType, out HitVertex clv)
        {
            int index = -1;

            // Unlike FindClosestVertices, this search passes CurrentTransformation, so vertices of
            // an entity being transformed are measured where they are drawn.
            FindClosestVertexParams p = new FindClosestVertexParams(CurrentTransformation, this, entType, mousePos, maxDistance * maxDistance,
                                        GetWidth(), GetHeight(), GetActiveViewport().Camera, GetActiveViewport().GetViewFrame());

            if (ent != null)
            {
                // For a single entity, clv stays null when nothing is found. Overloads that read
                // clv.Vertex or clv.VertexIndex then fail, whereas the Entities path returns
                // p.ClosestVertex.
                clv = null;
                if (CheckIfEntityBelongsToThisInstance(ent) && ent.FindClosestVertex(p, 0))
                {
                    clv = p.ClosestVertex;
                    index = 0;
                }
            }
            else
            {
                int cnt = Entities.Count;
                Stack<BlockReference> parentBlocks = new Stack<BlockReference>();
                if (entType == typeof(object))
                {
                    for (int i = 0; i < cnt; i++)
                    {
                        var entity = Entities[i];
                        if (entity.IsVisibleAndInFrustum(parentBlocks, Layers, AttributeReferenceVisibilityMode))
                        {
                            // Every entity narrows the same running minimum held in p. Index
                            // therefore ends up as the last entity that improved on the minimum,
                            // which is the entity owning the closest vertex.
                            if (entity.FindClosestVertex(p, i))
                                index = i;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < cnt; i++)
                    {
                        var entity = Entities[i];
                        if (entType == entity.GetType() || entity is BlockReference)
                        {
                            if (entity.IsVisibleAndInFrustum(parentBlocks, Layers, AttributeReferenceVisibilityMode))
                            {
                                if (entity.FindClosestVertex(p, i))
                                    index = i;
                            }
                        }
                    }
                }

                clv = p.ClosestVertex;

                // Face and shell indices only mean something for Brep (face and shell) or Solid
                // (face). For other entities they are reset to -1 so callers do not read stale
                // values.
                if (index >= 0)
                {
                    Entity entityRaw;
                    // For a vertex inside a block, the raw entity is looked up in the innermost
                    // parent's block definition, using the entity index local to that block.
                    if (clv.Parents != null && clv.Parents.Count > 0)
                        entityRaw = Blocks[clv.Parents[clv.Parents.Count - 1].BlockName].Entities[clv.EntityIndex];
                    else
                        entityRaw = this.Entities[index];

                    if (!(entityRaw is Brep))
                    {
                        if (!(entityRaw is Solid))
                            clv.FaceIndex = -1;

                        clv.ShellOrElementIndex = -1;
                    }
                }
            }

            return index;
        }

        /// <summary>
        /// Override this method to control the vertex search of the FindClosestVertex method family.
        /// </summary>
        /// <param name="projectedPt">The 3d pixel point with the x and y coordinate in pixels.</param>
        /// <param name="squareDistance">The square distance in pixels from the given vertex to the search point.</param>
        /// <param name="currentMinimumSquareDistance">The maximum square distance found so far the considered entity.</param>
        protected internal virtual bool IsCloserVertex(Point3D projectedPt, double squareDistance, double currentMinimumSquareDistance)
        {
            // The comparison is strict, so on a tie the vertex found first is kept. Overrides can
            // add their own criteria using projectedPt.
            return squareDistance < currentMinimumSquareDistance;
        }

        /// <summary>
        /// Forces update of transparent objects. Useful to take into account changes performed on Entity Colors during TransparentItemSelected event.
        /// </summary>
        public void UpdateVisibleSelection()
        {
            foreach (Viewport vp in Viewports)
            {
                // Clearing the cached selection images forces the next pick to re-render the
                // selection pass, so colour changes are taken into account.
                vp.Camera.ZBufferData.SelectionImage.Clear();
            }
        }

        /// <summary>
        /// Returns the index of the Entity in the Entities Collection under the specified mouse position. If no entity is found under the specified position -1 is returned.
        /// </summary>
        /// <param name="mousePos">Contains the x and y coordinates of the mouse cursor, in windows form coordinates (origin at top-left corner).</param>
        /// <returns>An int. The index of the entity.</returns>
        /// <param name="selectableOnly">If true Entities that are not selectable are skipped.</param>
        public int GetEntityUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            EnsureViewports();

            int index = -1;
            Viewport vp = GetActiveViewport();
            // A point outside the active viewport returns -1 without rendering anything.
            if (vp.Contains(mousePos))
            {
                Rectangle selBox = PickBoxRectangle(mousePos, SelectionFlags.EntityIndices);
                SelectedItem[] resInner;
                int[] res = GetVisibleEntitiesFromBackBuffer(GetActiveViewport(), selBox, true, GetActiveEntities(), SelectionFlags.EntityIndices, selectableOnly, false, false, out resInner);
                // getFirstOnly is passed as true, so res[0] is the single front-most hit. A null
                // or empty result keeps -1.
                if (res != null && res.Length != 0)
                    index = res[0];
            }

            return index;
        }

        /// <summary>
        /// Returns the Entity under the specified mouse position. If no entity is found under the specified position -1 is returned.
        /// </summary>
        /// <param name="mousePos">Contains the x and y coordinates of the mouse cursor, in windows form coordinates (origin at top-left corner).</param>
        /// <param name="selectableOnly">If true Entities that are not selectable are skipped.</param>
        /// <returns>One item or null.</returns>
        public SelectedItem GetItemUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            EnsureViewports();
            SelectedItem[] si = GeItemsUnderMouseCursor(GetActiveViewport(), mousePos, GetActiveEntities(), ToSelectionScope(GetSelectionFilter()), true, selectableOnly, GetAssemblySelectionType() == assemblySelectionType.Leaf);
            // An empty result is mapped to null, which is what this method returns when nothing is
            // under the cursor.
            if (si.Length == 0)
                return null;

            return si[0];
        }

        /// <summary>
        /// Returns the label index under the specified mouse position. Returns -1 if no label is found in the current scene.
        /// </summary>
        /// <param name="mousePos">Contains the x and y coordinates of the mouse cursor, in windows form coordinates (origin at top-left corner).</param>
        /// <param name="selectableOnly">If true Labels that are not selectable are skipped.</param>
        public int GetLabelUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            EnsureViewports();

            int index = -1;
            Viewport vp = GetActiveViewport();
            if (vp.Contains(mousePos))
            {
                Rectangle selBox = PickBoxRectangle(mousePos, SelectionFlags.LabelIndices);
                SelectedItem[] resInner;
                int[] res = GetVisibleEntitiesFromBackBuffer(GetActiveViewport(), selBox, true, Entities, SelectionFlags.LabelIndices, selectableOnly, false, false, out resInner);
                if (res != null && res.Length != 0)
                    index = res[0];
            }

            return index;
        }

        internal int GetPointingTriangleParams(IFace face, Point mousePos, out Point3D triangleIntersectionPoint, out int triangleIndex)
        {
            IList<HitTriangle> hitTriangles = GetPointingTriangleParams(face, mousePos);
            // Only the first hit is reported through the out parameters. The return value is the
            // total hit count, and with no hit the index is -1 and the point is the origin.
            if (hitTriangles.Count > 0)
            {
                triangleIntersectionPoint = hitTriangles[0].IntersectionPoint;
                triangleIndex = hitTriangles[0].TriangleIndex;
            }
            else
            {
                triangleIntersectionPoint = new Point3D();
                triangleIndex = -1;
            }

            return hitTriangles.Count;
        }

        internal int GetPointingTriangleParams(SelectedItem selectedItem, Point mousePos, out Point3D triangleIntersectionPoint, out int triangleIndex)
        {
            IList<HitTriangle> hitTriangles = GetPointingTriangleParams(selectedItem, mousePos);
            if (hitTriangles.Count > 0)
            {
                triangleIntersectionPoint = hitTriangles[0].IntersectionPoint;
                triangleIndex = hitTriangles[0].TriangleIndex;
            }
            else
            {
                triangleIntersectionPoint = new Point3D();
                triangleIndex = -1;
            }

            return hitTriangles.Count;
        }

        internal IList<HitTriangle> GetPointingTriangleParams(IFace face, Point mousePos)
        {
            // This throws an InvalidCastException if the face is not an Entity.
            return GetPointingTriangleParams(new SelectedItem((Entity)face), mousePos);
        }

        internal IList<HitTriangle> GetPointingTriangleParams(SelectedItem selectedItem, Point mousePos)
        {
            // A null item returns null rather than an empty list, so the count-based overloads
            // above would throw on it.
            if (selectedItem == null) return null;

            // This throws unless the item, or its outermost block reference, is in Entities. Its
            // boolean result is never false.
            CheckIfSelectedEntityBelongsToThisInstance(selectedItem);

            Segment3D seg = new Segment3D();
            Viewport vp = GetActiveViewport();
            int[] vf = vp.GetViewFrame();

            vp.WindowToViewport(new Point(mousePos.X, mousePos.Y), out Point p);
            Size bmpSize = vp.Size;
            // The y coordinate is flipped because the window origin is at the top-left while
            // GetWorldRay expects it at the bottom-left. For example, in a viewport 600 pixels
            // high, window y 100 becomes 500.
            p.Y = bmpSize.Height - p.Y;

            //near point
            vp.GetWorldRay(vf, p.X, p.Y, 0, out var x, out var y, out var z);
            seg.P0.X = x;
            seg.P0.Y = y;
            seg.P0.Z = z;

            //far point
            vp.GetWorldRay(vf, p.X, p.Y, 1, out x, out y, out z);
            seg.P1.X = x;
            seg.P1.Y = y;
            seg.P1.Z = z;

            // The ray is in world space, so the block nesting transform, preceded by any active
            // transformation, is passed along so that the face triangles are placed where they are
            // drawn.
            Transformation trans = GetStackTransformation(selectedItem.Parents);
            if (CurrentTransformation != null) //if the object is being transformed the transformation must be included in the calculation
                trans = CurrentTransformation * trans;
            return ((IFace)selectedItem.Item).FindClosestTriangle(trans, seg);
        }

        private bool CheckIfSelectedEntityBelongsToThisInstance(SelectedItem selectedItem)
        {
            if (selectedItem.Parents.Count == 0)
            {
                for (int i = 0; i < Entities.Count; i++)
                {
                    if (Entities[i] == selectedItem.Item)
                    {
                        return true;
                    }
                }
            }
            else
            {
                // For nested items, ownership is checked against the last entry in Parents.
                var lastBlock = selectedItem.Parents.Last();
                for (int i = 0; i < Entities.Count; i++)
                {
                    if (Entities[i] == lastBlock)
                    {
                        return true;
                    }
                }
            }
            // Both checks throw rather than returning false, so the callers that test the result
            // never see false.
            throw new EyeshotException(ResourceStrings.SelectedEntityNotInList);
        }

        private bool CheckIfEntityBelongsToThisInstance(Entity entity)
        {
            for (int i = 0; i < Entities.Count; i++)
            {
                if (Entities[i] == entity)
                {
                    return true;
                }
            }

            throw new EyeshotException(ResourceStrings.SelectedEntityNotInList);
        }

        /// <summary>
        /// Performs rotation based on user input.
        /// </summary>
        /// <param name="mouseLocation">Contains the current position of the mouse.</param>
        public void RotateCamera(Point mouseLocation)
        {
            GetActiveViewport().RotateCamera(mouseLocation);
        }

        /// <summary>
        /// Moves the camera to have a front view of the scene.
        /// </summary>
        /// <param name="direction">
        /// Sets the axonometric view direction.
        /// </param>
        /// <param name="fit">If true the entire scene is shown, at fit, in the viewport.
        /// If false only the camera orientation and the camera target are changed.
        /// </param>
        public void SetView(Vector3D direction, bool fit, int margin = 10, bool selectedOnly = false)
        {
            SetView(direction, fit, AnimateCamera, margin, selectedOnly);
        }

        ///<summary>
        /// Moves the camera to have a front view of the scene.
        ///</summary>
        /// <param name="direction">
        /// Sets the axonometric view direction.
        /// </param>
        /// <param name="fit">If true the entire scene is shown, at fit, in the viewport.
        /// If false only the camera orientation and the camera target are changed.
        /// </param>
        /// <param name="animate">
        /// If true the camera is animated during the view change.
        /// Camera animations can be globally set off using <see cref="AnimateCamera"/> property.
        /// </param>
        public void SetView(Vector3D direction, bool fit, bool animate, int margin = 10, bool selectedOnly = false)
        {
            GetActiveViewport().SetView(direction, fit, animate, margin, selectedOnly);
        }

        /// <summary>
        /// Moves the camera to have a front view of the scene.
        /// </summary>
        /// <param name="direction">
        /// Sets the axonometric view direction.
        /// </param>
        /// <param name="upVector">View up vector.</param>
        /// <param name="fit">If true the entire scene is shown, at fit, in the viewport.
        /// If false only the camera orientation and the camera target are changed.
        /// </param>
        public void SetView(Vector3D direction, Vector3D upVector, bool fit, int margin = 10, bool selectedOnly = false)
        {
            SetView(direction, upVector, fit, AnimateCamera, margin, selectedOnly);
        }

        /// <summary>
        /// Moves the camera to have a front view of the scene.
        /// </summary>
        /// <param name="direction">
        /// Sets the axonometric view direction.
        /// </param>
        /// <param name="upVector">View up vector.</param>
        /// <param name="fit">If true the entire scene is shown, at fit, in the viewport.
        /// If false only the camera orientation and the camera target are changed.
        /// </param>
        /// <param name="animate">
        /// If true the camera is animated during the view change.
        /// Camera animations can be globally set off using <see cref="AnimateCamera"/> property.
        /// </param>
        public void SetView(Vector3D direction, Vector3D upVector, bool fit, bool animate, int margin = 10, bool selectedOnly = false)
        {
            GetActiveViewport().SetView(direction, upVector, fit, animate, margin, selectedOnly);
        }

        /// <summary>
        /// Performs selection by pointing, in the current active viewport. The API works on client coordinates.
        /// Returns an array with all entities under the specified mouse position.
        /// </summary>
        /// <param name="mousePos">Contains the x and y coordinates of the mouse cursor, in windows form coordinates (origin at top-left corner).</param>
        /// <param name="selectableOnly">If true Entities that are not selectable are skipped.</param>
        /// <returns>An array of ints containing the index of selected entities.</returns>
        public int[] GetAllEntitiesUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            EnsureViewports();

            Viewport vp = GetActiveViewport();
            if (vp.Contains(mousePos))
            {
                // With no entities, it returns an empty array at once. This avoids a selection
                // pass, and also the null that GetVisibleEntitiesFromBackBuffer returns on an
                // empty count.
                if (Entities.Count == 0)
                    return new int[] { };

                Rectangle selBox = PickBoxRectangle(mousePos, SelectionFlags.EntityIndices);
                SelectedItem[] resInner;
                return GetVisibleEntitiesFromBackBuffer(GetActiveViewport(), selBox, false, GetActiveEntities(), SelectionFlags.EntityIndices,
                    selectableOnly, false, GetAssemblySelectionType() == assemblySelectionType.Leaf, out resInner);
            }
            return new int[] { };
        }

        /// <summary>
        /// Returns all the items under the specified mouse position.
        /// </summary>
        /// <param name="mousePos">Contains the x and y coordinates of the mouse cursor, in windows form coordinates (origin at top-left corner).</param>
        /// <param name="selectableOnly">If true Entities that are not selectable are skipped.</param>
        /// <returns>The items under the mouse position.</returns>
        public SelectedItem[] GetAllItemsUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            EnsureViewports();


            Viewport vp = GetActiveViewport();
            if (vp.Contains(mousePos))
            {
                if (Entities.Count == 0)
                    return new SelectedItem[0];

                return GeItemsUnderMouseCursor(GetActiveViewport(), mousePos, GetActiveEntities(), ToSelectionScope(GetSelectionFilter()),
                    false, selectableOnly, GetAssemblySelectionType() == assemblySelectionType.Leaf);
            }
            return new SelectedItem[0];
        }

        /// <summary>
        /// Returns an array with all the labels in the viewport under the specified location.
        /// </summary>
        /// <param name="mousePos">Contains the x and y coordinates of the mouse cursor, in windows form coordinates (origin at top-left corner).</param>
        /// <param name="selectableOnly">If true Labels that are not selectable are skipped.</param>
        public int[] GetAllLabelsUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            EnsureViewports();

            Viewport vp = GetActiveViewport();
            if (vp.Contains(mousePos))
            {
                // The emptiness test uses the viewport's labels, because label picking counts
                // vp.Labels rather than entities.
                if (GetActiveViewport().Labels.Count == 0)
                    return new int[] { };

                Rectangle selBox = PickBoxRectangle(mousePos, SelectionFlags.LabelIndices);
                SelectedItem[] resInner;
                return GetVisibleEntitiesFromBackBuffer(GetActiveViewport(), selBox, false, GetActiveEntities(), SelectionFlags.LabelIndices,
                    selectableOnly, false, GetAssemblySelectionType() == assemblySelectionType.Leaf, out resInner);
            }
            return new int[] { };
        }

        private Rectangle PickBoxRectangle(Point mousePos, SelectionFlags backBufferType)
        {
            int pickBoxSize = PickBoxSize;
            if (backBufferType == SelectionFlags.FacetIndices || backBufferType == SelectionFlags.CurveIndices)
                pickBoxSize = 2;
            return new Rectangle(mousePos.X - pickBoxSize / 2, mousePos.Y - pickBoxSize / 2, pickBoxSize, pickBoxSize);
        }

        internal SelectedItem[] GeItemsUnderMouseCursor(Viewport vp, Point mousePos, IList<Entity> entities,
                                                        SelectionFlags backBufferType, bool getFirstOnly, bool selectableOnly, bool leafOnly)
        {
            if (!vp.Contains(mousePos))
            {
                return Array.Empty<SelectedItem>();
            }

            Rectangle selBox = PickBoxRectangle(mousePos, backBufferType);

            return GeItemsUnderMouseCursor(vp, selBox, entities, backBufferType, getFirstOnly, selectableOnly, leafOnly);
        }

        internal SelectedItem[] GeItemsUnderMouseCursor(Viewport vp, Rectangle selectionBox, IList<Entity> entities,
                                                        SelectionFlags backBufferType, bool getFirstOnly, bool selectableOnly, bool leafOnly)
        {
            renderContext.MakeCurrent();
            // Edge, vertex and face picks are first resolved at entity level. Only the entities
            // hit are then examined for their sub-items, which avoids clashes between the facets
            // of different entities in the same buffer.
            bool resolveNestedFacetIssues = (backBufferType & SelectionFlags.Edges) != 0 ||
                (backBufferType & SelectionFlags.Vertices) != 0 || (backBufferType & SelectionFlags.Faces) != 0;
            SelectionFlags calcBackBufferType = resolveNestedFacetIssues == true ? SelectionFlags.EntityIndices : backBufferType;

            SelectedItem[] itSelected;
            GetVisibleEntitiesFromBackBuffer(vp, selectionBox, getFirstOnly, entities, calcBackBufferType, selectableOnly,
                                             false, leafOnly, out itSelected);
            if (itSelected.Length == 0 || !resolveNestedFacetIssues)
            {
                return itSelected;
            }

            // The cached inner image belongs to the single highest-priority item. It is discarded
            // when several items are hit or when that item changes, and it is kept only while the
            // same single item stays under the cursor.
            if (itSelected.Length > 1)
            {
                vp.Camera.ZBufferData.SelectionImage.InnerSelectionImage = null;
                m_HighestPrioritySelectedItem = null;
            }
            else if (itSelected.Length == 1 && !itSelected[0].Equals(m_HighestPrioritySelectedItem))
            {
                vp.Camera.ZBufferData.SelectionImage.InnerSelectionImage = null;
                m_HighestPrioritySelectedItem = itSelected[0];
            }

            return CollectSelectedItems(vp, selectionBox, backBufferType, getFirstOnly, itSelected);
        }

        /// <summary>
        /// Performs selection by window of all the entities currently visible inside the specified rectangle. The API works on client coordinates.
        /// </summary>
        /// <param name="selectionBox">Defines the selection rectangle, in windows form coordinates (origin at top-left corner).</param>
        /// <param name="selectableOnly">If true Entities that are not selectable are skipped.</param>
        /// <returns>An array of ints containing the indexes of the selected entities.</returns>
        public int[] GetAllVisibleEntities(Rectangle selectionBox, bool selectableOnly = true)
        {
            EnsureViewports();

            SelectedItem[] resInner;
            return GetVisibleEntitiesFromBackBuffer(GetActiveViewport(), selectionBox, false, GetActiveEntities(), SelectionFlags.EntityIndices, selectableOnly, false, false, out resInner);
        }

        /// <summary>
        /// Performs selection by window of all the items currently visible inside the specified rectangle. The API works on client coordinates.
        /// </summary>
        /// <param name="selectionBox">Defines the selection rectangle, in windows form coordinates (origin at top-left corner).</param>
        /// <param name="selectableOnly">If true Entities that are not selectable are skipped.</param>
        /// <returns>Selected items.</returns>
        public SelectedItem[] GetAllVisibleItems(Rectangle selectionBox, bool selectableOnly = true)
        {
            EnsureViewports();

            return GeItemsUnderMouseCursor(GetActiveViewport(), selectionBox, GetActiveEntities(), ToSelectionScope(GetSelectionFilter()),
                false, selectableOnly, GetAssemblySelectionType() == assemblySelectionType.Leaf);
        }

        /// <summary>
        /// Performs selection by polygon of all the entities currently visible inside the specified polygon. The API works on screen coordinates.
        /// </summary>
        /// <param name="screenSelectionPolygon">Defines the screen selection polygon in client coordinates (origin at the top-left corner), each vertex has integer coordinates</param>
        /// <param name="selectableOnly">If true Entities that are not selectable are skipped.</param>
        /// <returns>An array of Selected items.</returns>
        public SelectedItem[] GetAllVisibleItemsByPolygon(IList<Point2D> screenSelectionPolygon, bool selectableOnly = true)
        {
            EnsureViewports();

            if (lassoSelector.HasPoints())
            {
                throw new EyeshotException(ResourceStrings.BusyActionExceptionText);
            }

            SelectedItem[] items = lassoSelector.SelectEntities(this, screenSelectionPolygon, false, null, false, false,
                                                                               selectableOnly, out int[] res, actionType.SelectVisibleByPolygon);
            lassoSelector.Reset();

            return items;
        }

        /// <summary>
        /// Performs selection by window of all the labels currently visible inside the specified rectangle. The API works on client coordinates.
        /// </summary>
        /// <param name="selectionBox">Defines the selection rectangle, in windows form coordinates (origin at top-left corner).</param>
        /// <param name="selectableOnly">If true Labels that are not selectable are skipped.</param>
        /// <returns>An array of ints containing the index of selected labels.</returns>
        public int[] GetAllVisibleLabels(Rectangle selectionBox, bool selectableOnly = true)
        {
            EnsureViewports();

            SelectedItem[] resInner;
            return GetVisibleEntitiesFromBackBuffer(GetActiveViewport(), selectionBox, false, Entities, SelectionFlags.LabelIndices, selectableOnly, false, false, out resInner);
        }

        private bool IsInnerCaptureMode(SelectionFlags backBufferCaptureType)
        {
            return backBufferCaptureType == SelectionFlags.FacetIndices || backBufferCaptureType == SelectionFlags.CurveIndices ||
                     backBufferCaptureType == SelectionFlags.LabelIndices;
        }

        private protected int[] GetVisibleEntitiesFromBackBuffer(Viewport vp, Rectangle selectionBox, bool getFirstOnly, IList<Entity> entities, SelectionFlags backBufferCaptureType,
                                                                 bool selectableOnly, bool forSelectionByPolygon, bool leafOnly, out SelectedItem[] selItems)
        {
            if (IsCameraAnimating)
                throw new EyeshotException(ResourceStrings.ExceptionWaitSelectionByPointUntilRestart);

            // makeFilterDetection is true when sub-item flags are requested. The first-only inner
            // scan is only used for plain captures.
            bool makeFilterDetection = HasSelectionFlags(backBufferCaptureType);

            bool getInnerSelItems = getFirstOnly && !makeFilterDetection;

            renderContext.MakeCurrent();

            Dictionary<int, SelectedItem> idItemsMap = null;

            int entsCount;

            if (backBufferCaptureType == SelectionFlags.LabelIndices)
                entsCount = vp.Labels.Count;
            else
                entsCount = entities.Count;

            selItems = Array.Empty<SelectedItem>();

            // With nothing to pick, it returns null and selItems is empty. Callers must allow for
            // a null array.
            if (entsCount == 0)
                return null;

            bool innerCaptureMode = IsInnerCaptureMode(backBufferCaptureType);
            bool mustReRenderUnderlyingItems = !innerCaptureMode && backBufferCaptureType != SelectionFlags.EntityIndices;

            byte[] bkBuff;
            int offset, bpp;
            // The pass is re-rendered for inner captures, for a missing inner image, for polygon
            // selection, after a camera or leaf-mode change, or when selectableOnly differs from
            // the cached image. Otherwise the cached image and id map are reused.
            if (innerCaptureMode || (mustReRenderUnderlyingItems && vp.Camera.ZBufferData.SelectionImage.InnerSelectionImage == null ||
                ActionMode == actionType.SelectVisibleByPolygon || vp.Camera.ZBufferData.ChangedView(vp.Camera.GetModelViewProjectionMatrix(false), leafOnly) ||
                (!mustReRenderUnderlyingItems && selectableOnly != vp.Camera.ZBufferData.SelectionImage.SelectableOnly)))
            {
                RenderSelectionPass(vp, entities, vp.DisplayMode, backBufferCaptureType, ref idItemsMap, selectableOnly, forSelectionByPolygon, leafOnly);

                if (backBufferCaptureType == SelectionFlags.EntityIndices || mustReRenderUnderlyingItems)
                {
                    var viewMatrix = vp.Camera.GetModelViewProjectionMatrix(false);
                    bkBuff = vp.Camera.ZBufferData.CaptureBackbuffer(renderContext, vp, GetActiveViewportIndex(), InstanceId, true, idItemsMap,
                                                                     selectableOnly, viewMatrix, new Rectangle(vp.Location, vp.Size),
                                                                     leafOnly, out offset, out bpp, mustReRenderUnderlyingItems);
                }
                else
                {
                    // Inner captures read only the selection box, clipped to the viewport. The box
                    // is then moved to the origin, because the captured buffer starts at its
                    // corner.
                    ClipSelectionBox(vp, ref selectionBox);

                    bkBuff = vp.Camera.ZBufferData.CaptureBackbuffer(renderContext, vp, GetActiveViewportIndex(), InstanceId, false,
                                                                     idItemsMap, selectableOnly, null, selectionBox, leafOnly,
                                                                     out offset, out bpp, false);
                    // Use Selection Rectangle dimensions and origin
                    selectionBox.Location = new Point(0, 0);

                    return ResolveVisibleItems(renderContext.GetEntityIndicesFromBmp(selectionBox, getInnerSelItems, bkBuff, bpp, offset),
                                               idItemsMap, makeFilterDetection, getFirstOnly, out selItems);
                }
            }
            else
            {
                if (mustReRenderUnderlyingItems)
                {
                    bkBuff = vp.Camera.ZBufferData.SelectionImage.InnerSelectionImage;
                    idItemsMap = (Dictionary<int, SelectedItem>)vp.Camera.ZBufferData.SelectionImage.InnerIdItemsMap;
                }
                else
                {
                    bkBuff = vp.Camera.ZBufferData.SelectionImage.Image;
                    idItemsMap = (Dictionary<int, SelectedItem>)vp.Camera.ZBufferData.SelectionImage.IdItemsMap;
                }

                bpp = vp.Camera.ZBufferData.SelectionImage.Bpp;
                offset = vp.Camera.ZBufferData.SelectionImage.Stride;
            }

            int[] entityIndices = GetVisibleEntitiesFromBackBuffer(vp, bkBuff, offset, bpp, selectionBox, getInnerSelItems);

            return ResolveVisibleItems(entityIndices, idItemsMap, makeFilterDetection, getFirstOnly, out selItems);
        }

        private int[] ResolveVisibleItems(int[] entityIndices, Dictionary<int, SelectedItem> idItemsMap, bool getInnerSelItems, bool getFirstOnly, out SelectedItem[] selItems)
        {
            int[] result = entityIndices;
            // This passes makeFilterDetection as getInnerSelItems. With several hits in first-only
            // mode, the indices are sorted by their SelectedItem priority and only the best one is
            // kept. The lookup throws if an index is missing from idItemsMap.
            if (entityIndices != null && entityIndices.Length > 1 && getInnerSelItems && getFirstOnly)
            {
                SelectedItem[] innerSelItems = new SelectedItem[entityIndices.Length];

                for (int i = 0; i < innerSelItems.Length; i++)
                {
                    innerSelItems[i] = idItemsMap[entityIndices[i]];
                }

                Array.Sort(innerSelItems, entityIndices);
                result = new int[] { entityIndices[0] };
            }

            selItems = GetSelectedItems(result, idItemsMap);
            return result;
        }
    }
}
