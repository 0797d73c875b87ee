using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Eyeshot.Rendering;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// Workspace is the area optimized for creating technical illustrations.
    /// </summary>
    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
        #region Methods

        /// <summary>
        /// Method that propagates attributes to primitives, handles isolate, selection.
        /// </summary>
        protected virtual bool PropagateAttributesAndProcessBlockReferenceForSelection(DrawEntitiesParams myParams, Entity ent, GfxAttributesWire originalAttributes, WorkspaceDrawForSelectionCallback callBack)
        {
            // The shared attributes are reset to originalAttributes before each propagation.
            // Without this, values propagated from the previous entity would carry over.
            myParams.DrawParams.Attributes.Assign(originalAttributes);
            myParams.DrawParams.Attributes.Propagate(ent, Layers.GetItemFast(ent.LayerName), Materials);

            // Polygonal entities always use the constant-colour shader. Otherwise the wireframe
            // primitive decides: triangles use constant colour, lines use the smoothed shader, and
            // any other primitive uses the thick shader.
            if (ent.IsPolygonal())
                ActiveRenderContext.SetShader(shaderType.ConstantColor);
            else
            {
                switch (ent.GetPrimitiveTypeForWireframe(myParams.DrawParams))
                {
                    case shaderPrimitiveType.Triangles:
                        ActiveRenderContext.SetShader(shaderType.ConstantColor);
                        break;
                    case shaderPrimitiveType.Lines:
                        ActiveRenderContext.SetShader(shaderType.ConstantColorSmoothed);
                        break;
                    default:
                        ActiveRenderContext.SetShader(shaderType.ConstantColorThick);
                        break;
                }
            }

            // DrawParams must be a DrawForSelectionParams here, or the cast throws.
            DrawForSelectionParams drawForSelParams = (DrawForSelectionParams)myParams.DrawParams;

            if (myParams.SelectInScope)
            {
                // In scope, non-leaf selection colours only entities whose parent depth equals
                // BlockStack.Count. Leaf selection colours every entity that is not a
                // BlockReference.
                if (myParams.InScope && ((!drawForSelParams.LeafSelection && drawForSelParams.Parents.Count == BlockStack.Count) || (drawForSelParams.LeafSelection && !(ent is BlockReference))))
                    SetColorDrawForSelectionAndUpdateIdItemsMap<SelectedItem>(drawForSelParams, ent);
            }
            else
            {
                // With InternalSelection set, no selection colour or id is assigned outside scope.
                if (!drawForSelParams.InternalSelection)
                {
                    // Top-level entities in non-leaf mode, and non-block entities in leaf mode,
                    // are coloured directly.
                    if ((!drawForSelParams.LeafSelection && drawForSelParams.Parents.Count == 0) || (drawForSelParams.LeafSelection && !(ent is BlockReference)))
                    {
                        SetColorDrawForSelectionAndUpdateIdItemsMap<SelectedItem>(drawForSelParams, ent);
                    }
                    else if (!drawForSelParams.LeafSelection && drawForSelParams.Parents.Count > 0 && !drawForSelParams.ParentIsolated)
                    {
                        if (IsVisibleInIsolation(drawForSelParams, ent))
                        {
                            // Only this branch advances FalseColorIndex before assigning. The
                            // other branches assign with the index as it stands.
                            drawForSelParams.FalseColorIndex++;
                            SetColorDrawForSelectionAndUpdateIdItemsMap<SelectedItem>(drawForSelParams, ent);
                        }
                    }
                }
            }

            // A block reference draws its children through DrawForSelection with the same callback
            // and returns false. Its own line weight is never set here.
            BlockReference blockRef = ent as BlockReference;
            if (blockRef != null)
            {
                blockRef.DrawForSelection(myParams, callBack);
                return false;
            }

            float lineWeight = myParams.DrawParams.Attributes.LineWeight;
            // With the Simple filter, line weights below 1 are raised to 1. For example, 0.25
            // becomes 1, while 2.5 is unchanged.
            if (selectionFilter == selectionFilterType.Simple && lineWeight < 1)
                lineWeight = 1;
            ent.SetLineWeight(ActiveRenderContext, lineWeight);

            return true;
        }

        internal void RaiseSelectionChanged(SelectionChangedEventArgs a)
        {
            // Transparency processing and the redraw flag run even when no handler is attached.
            // The pair trimming below happens only when one is attached.
            ProcessSelectionTransparency(a);
            IsRedrawPending = true;

            if (selectionChangedHandler != null)
            {
                //This is needed to maintain a consistent behavior between cluster and single selections. 
                //DirectX will draw only what is visible so both 'selected' and 'deselected' color are the same (same id - means "not selected"). 
                //Both remove and add events would occur. We simply remove those couples.
                for (int i = 0; i < a.AddedItems.Count; i++)
                {
                    bool equalsFound = false;

                    for (int j = 0; j < a.RemovedItems.Count; j++)
                    {
                        if (a.AddedItems[i].Equals(a.RemovedItems[j]))
                        {
                            a.RemovedItems.RemoveAt(j);
                            j--;
                            equalsFound = true;
                            break;
                        }
                    }

                    if (equalsFound)
                    {
                        a.AddedItems.RemoveAt(i);
                        i--;
                    }
                }

                selectionChangedHandler(this, a);
            }
        }

        private void ProcessSelectionTransparency(SelectionChangedEventArgs a)
        {
            //if transparent, we need to order selected items as the semi-transparency depends on how many items are over
            if (HasTransparentViewport())
            {
                foreach (SelectedItem addedSelItem in a.AddedItems)
                {
                    Entity addedEnt = addedSelItem.Item as Entity;
                    if (addedEnt != null)
                    {
                        // The colour is resolved through Parents and Layers, so an item inherited
                        // from a block or layer is tested with its effective alpha.
                        Color col = addedEnt.GetColorRecursively(addedSelItem.Parents, Layers, this);
                        if (col.A < 255)
                        {
                            ProcessSemiTransparent();
                            return;
                        }
                    }

                }

                foreach (SelectedItem removedSelItem in a.RemovedItems)
                {
                    Entity removedEnt = removedSelItem.Item as Entity;
                    if (removedEnt != null)
                    {
                        Color col = removedEnt.GetColorRecursively(removedSelItem.Parents, Layers, this);
                        if (col.A < 255)
                        {
                            ProcessSemiTransparent();
                            return;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Finds the point of intersection between the <paramref name="plane"/> and a line from the viewer position passing through the pointer.
        /// </summary>
        /// <remarks>
        /// <para>The ray ends on the workspace far clipping plane except whenever space ortho is 2D close to the workspace far clipping plane.</para>
        /// </remarks>
        /// <param name="mousePos">Mouse position.</param>
        /// <param name="intPoint">Output intersection point</param>
        /// <param name="plane">Input intersection plane</param>
        /// <returns>True if an intersection point exists between mousePos pointer and input plane.</returns>
        public bool ScreenToPlane(Point mousePos, Plane plane, out Point3D intPoint)
        {
            return ScreenToPlane(mousePos, plane.Equation, out intPoint);
        }

        /// <summary>
        /// Finds the point of intersection between the <paramref name="pe"/> and a line from the viewer position passing through the pointer.
        /// </summary>
        /// <remarks>
        /// <para>The ray ends on the workspace far clipping plane except whenever space ortho is 2D close to the workspace far clipping plane.</para>
        /// </remarks>
        /// <param name="mousePos">Mouse position.</param>
        /// <param name="intPoint">Output intersection point</param>
        /// <param name="pe">Input intersection plane equation</param>
        /// <returns>True if an intersection point exists between mousePos pointer and input plane.</returns>
        public bool ScreenToPlane(Point mousePos, PlaneEquation pe, out Point3D intPoint)
        {
            return ActiveViewport().ScreenToPlane(mousePos, pe, out intPoint);
        }

        /// <summary>
        /// Finds the points of intersections between the <paramref name="plane"/> and a list of mouse pointer points (screen points).
        /// </summary>
        /// <remarks>
        /// <para>All rays end on the workspace far clipping plane except whenever space ortho is 2D close to the workspace far clipping plane.</para>
        /// </remarks>
        /// <param name="mousePointList">List of input mouse points</param>
        /// <param name="plane">Plane against which the mouse points are projected</param>
        /// <returns>List of intersection points</returns>
        public Point3D[] ScreenToPlane(IList<Point> mousePointList, Plane plane)
        {
            return ActiveViewport().ScreenToPlane(mousePointList, plane.Equation);
        }

        /// <summary>
        /// Finds the points of intersections between the <paramref name="pe"/> and a list of mouse pointer points (screen points).
        /// </summary>
        /// <remarks>
        /// <para>All rays end on the workspace far clipping plane except whenever space ortho is 2D close to the workspace far clipping plane.</para>
        /// </remarks>
        /// <param name="mousePointList">List of input mouse points</param>
        /// <param name="pe">Plane against which the mouse points are projected</param>
        /// <returns>List of intersection points</returns>
        public Point3D[] ScreenToPlane(IList<Point> mousePointList, PlaneEquation pe)
        {
            return ActiveViewport().ScreenToPlane(mousePointList, pe);
        }

        /// <summary>
        /// Converts the specified screen point to its corresponding <strong>world</strong> point.
        /// </summary>
        /// <remarks>
        /// <para>All rays end on the workspace far clipping plane except whenever space ortho is 2D close to the workspace far clipping plane.</para>
        /// </remarks>
        /// <param name="mousePointList">A <see cref="Point"/> object that represents the mouse coordinates.</param>
        /// <returns>The corresponding <strong>world</strong> space point</returns>
        public Point3D[] ScreenToWorld(IList<Point> mousePointList)
        {
            return ActiveViewport().ScreenToWorld(mousePointList);
        }

        /// <summary>
        /// Converts the specified screen point to its corresponding <strong>world</strong> point.
        /// </summary>
        /// <remarks>
        /// <para>The ray ends on the workspace far clipping plane except whenever space ortho is 2D close to the workspace far clipping plane.</para>
        /// </remarks>
        /// <param name="mousePos">A <see cref="Point"/> object that represents the mouse coordinates.</param>
        /// <returns>The corresponding <strong>world</strong> space point</returns>
        public Point3D ScreenToWorld(Point mousePos)
        {
            return ActiveViewport().ScreenToWorld(mousePos);
        }

        /// <summary>
        /// Converts the specified <strong>world</strong> point to its corresponding screen point
        /// </summary>
        /// <param name="point">The <strong>world</strong> space point to convert</param>
        /// <returns>A <see cref="Point3D"/> object that represents the screen coordinates of the specified world space point.</returns>
        public Point3D WorldToScreen(Point3D point)
        {
            return WorldToScreen(point.X, point.Y, point.Z);
        }

        /// <summary>
        /// Converts the specified <strong>world</strong> point to its corresponding screen point
        /// </summary>
        /// <param name="x">The X value of the <strong>world</strong> space point to convert.</param>
        /// <param name="y">The Y value of the <strong>world</strong> space point to convert.</param>
        /// <param name="z">The Z value of the <strong>world</strong> space point to convert.</param>
        /// <returns>A <see cref="Point3D"/> object that represents the screen coordinates of the specified world space point.</returns>
        public Point3D WorldToScreen(double x, double y, double z)
        {
            return ActiveViewport().WorldToScreen(x, y, z);
        }

        /// <summary>
        /// Converts the specified <strong>world</strong> point list to its corresponding screen point list
        /// </summary>
        /// <param name="pointList">The <strong>world</strong> space point list to convert</param>
        /// <returns>The corresponding <strong>screen</strong> space list</returns>
        public Point3D[] WorldToScreen(IList<Point3D> pointList)
        {
            return ActiveViewport().WorldToScreen(pointList);
        }

        /// <overloads>
        /// <summary>
        /// Given the current viewing transformation, finds the closest vertex projection relative to the specified
        /// screen point.
        /// </summary>
        /// </overloads>
        /// <summary>
        /// Given the current viewing transformation, finds the vertex index closest to the cursor.
        /// </summary>
        /// <remarks>
        /// <para>Search depends on <see cref="Viewport.ZBuffer"/> image, reset it after modifying <em>CurrentTransformation</em>.</para>
        /// </remarks>
        /// <param name="mousePos">Mouse position</param>
        /// <param name="maxDistance">Max distance from the closest vertex</param>
        /// <param name="closest">Closest projection vertex</param>
        /// <returns>The index of closest vertex, -1 if not found.</returns>
        public int FindClosestVertex(Point mousePos, double maxDistance, out Point3D closest)
        {
            // typeof(object) disables the type filter in FindClosestVertexIndex.
            return FindClosestVertex(mousePos, maxDistance, typeof(object), out closest);
        }

        /// <summary>
        /// Given the current viewing transformation, finds the vertex index closest to the cursor.
        /// </summary>
        /// <remarks>
        /// <para>Search depends on <see cref="Viewport.ZBuffer"/> image, reset it after modifying <em>CurrentTransformation</em>.</para>
        /// </remarks>
        /// <param name="mousePos">Mouse position</param>
        /// <param name="maxDistance">Max distance from the closest vertex</param>
        /// <param name="entType">Optional: find closest only for entities of the indicated type, example: FindClosestVertex(mousePosition, ref closest, typeof(Line))</param>
        /// <param name="closest">Closest projection vertex</param>
        /// <returns>The index of closest vertex, -1 if not found.</returns>
        public int FindClosestVertex(Point mousePos, double maxDistance, Type entType, out Point3D closest)
        {
            HitVertex closestVertex;
            int ret = FindClosestVertexIndex(null, mousePos, maxDistance, entType, out closestVertex);
            // The vertex position comes from the HitVertex produced by the whole-scene search.
            closest = closestVertex.Vertex;
            return ret;
        }

        /// <summary>
        /// Given the current viewing transformation, finds the closest vertex for the selected object to the cursor.
        /// </summary>
        /// <remarks>
        /// <para>Search depends on <see cref="Viewport.ZBuffer"/> image, reset it after modifying <em>CurrentTransformation</em>.</para>
        /// </remarks>
        /// <param name="mousePos">Mouse position</param>
        /// <param name="maxDistance">Max distance from the closest vertex</param>
        /// <param name="closestIndex">Index of closest entity, -1 if not found.</param>
        /// <returns>The index of closest vertex, -1 if not found.</returns>
        public int FindClosestVertex(Point mousePos, double maxDistance, out int closestIndex)
        {
            return FindClosestVertex(mousePos, maxDistance, typeof(object), out closestIndex);
        }

        /// <summary>
        /// Given the current viewing transformation, finds the closest vertex for the selected object to the cursor.
        /// </summary>
        /// <remarks>
        /// <para>Search depends on <see cref="Viewport.ZBuffer"/> image, reset it after modifying <em>CurrentTransformation</em>.</para>
        /// </remarks>
        /// <param name="entity">Optional entity. If set to null search is performed on all entities.</param>
        /// <param name="mousePos">Mouse position</param>
        /// <param name="maxDistance">Max distance from the closest vertex</param>
        /// <returns>The closest vertex</returns>
        public HitVertex FindClosestVertex(Entity entity, Point mousePos, double maxDistance)
        {
            HitVertex closestVertex;
            // The entity index returned here is discarded. With a non-null entity it would be 0
            // anyway.
            FindClosestVertexIndex(entity, mousePos, maxDistance, typeof(object), out closestVertex);
            return closestVertex;
        }

        /// <summary>
        /// Given the current viewing transformation, finds the closest vertex for the entire scene to the cursor.
        /// </summary>
        /// <remarks>
        /// <para>Search depends on <see cref="Viewport.ZBuffer"/> image, reset it after modifying <em>CurrentTransformation</em>.</para>
        /// <para>The search accounts for the current viewing transformation, found closest vertex includes instances of the same referenced block.</para>
        /// <para>In scope referenced elements are NOT processed.</para>
        /// </remarks>
        /// <param name="mousePos">Mouse position</param>
        /// <param name="maxDistance">Max distance from the closest vertex</param>
        /// <param name="closestVertex">Closest vertex</param>
        /// <returns>The index of closed entity</returns>
        public int FindClosestVertex(Point mousePos, double maxDistance, out HitVertex closestVertex)
        {
            return FindClosestVertexIndex(null, mousePos, maxDistance, typeof(object), out closestVertex);
        }

        /// <summary>
        /// Given the current viewing transformation, finds the closest vertex for the entire scene to the cursor.
        /// </summary>
        /// <remarks>
        /// <para>Search depends on <see cref="Viewport.ZBuffer"/> image, reset it after modifying <em>CurrentTransformation</em>.</para>
        /// <para>The search accounts for the current viewing transformation, found closest vertex includes instances of the same referenced block.</para>
        /// <para>In scope referenced elements are NOT processed.</para>
        /// </remarks>
        /// <param name="mousePos">Mouse position</param>
        /// <param name="maxDistance">Max distance from the closest vertex</param>
        /// <param name="entType">Optional: find closest only for entities of the indicated type, example: FindClosestVertex(mousePosition, ref closest, typeof(Line))</param>
        /// <param name="closestVertex">Closest vertex</param>
        /// <returns>The index of closed entity</returns>
        public int FindClosestVertex(Point mousePos, double maxDistance, Type entType, out HitVertex closestVertex)
        {
            return FindClosestVertexIndex(null, mousePos, maxDistance, entType, out closestVertex);
        }

        /// <summary>
        /// Given the current viewing transformation, finds all the vertices projection closest to the cursor (topmost to last one).
        /// </summary>
        /// <remarks>
        /// <para>Search depends on <see cref="Viewport.ZBuffer"/> image, reset it after modifying <em>CurrentTransformation</em>.</para>
        /// </remarks>
        /// <param name="mousePos">Mouse position</param>
        /// <param name="maxDistance">Max distance from the closest vertex</param>
        /// <returns>The closest vertices ordered by distance</returns>
        public List<HitVertex> FindClosestVertices(Point mousePos, double maxDistance)
        {
            return CollectClosestVertices(null, mousePos, maxDistance, typeof(object));
        }

        /// <summary>
        /// Given the current viewing transformation, finds all the vertices projection closest to the cursor (topmost to last one).
        /// </summary>
        /// <remarks>
        /// <para>Search depends on <see cref="Viewport.ZBuffer"/> image, reset it after modifying <em>CurrentTransformation</em>.</para>
        /// </remarks>
        /// <param name="mousePos">Mouse position</param>
        /// <param name="maxDistance">Max distance from the closest vertex</param>
        /// <param name="entType">Optional: find closest only for entities of the indicated type, example: FindClosestVertices(mousePosition, typeof(Line))</param>
        /// <returns>The closest vertices ordered by distance</returns>
        public List<HitVertex> FindClosestVertices(Point mousePos, double maxDistance, Type entType)
        {
            return CollectClosestVertices(null, mousePos, maxDistance, entType);
        }

        /// <summary>
        /// Given the current viewing transformation, finds all the vertices projection closest to the cursor (topmost to last one).
        /// </summary>
        /// <remarks>
        /// <para>Search depends on <see cref="Viewport.ZBuffer"/> image, reset it after modifying <em>CurrentTransformation</em>.</para>
        /// </remarks>
        /// <param name="entity">Optional entity. If set to null search is performed on all entities.</param>
        /// <param name="mousePos">Mouse position</param>
        /// <param name="maxDistance">Max distance from the closest vertex</param>
        /// <returns>The closest vertices ordered by distance</returns>
        public List<HitVertex> FindClosestVertices(Entity entity, Point mousePos, double maxDistance)
        {
            return CollectClosestVertices(entity, mousePos, maxDistance, typeof(object));
        }

        private List<HitVertex> CollectClosestVertices(Entity a, Point b, double c, Type d)
        {
            Viewport e = ActiveViewport();

            int[] f = e.GetViewFrame();

            // Squared, as in FindClosestVertexIndex. Unlike there, null is passed where that
            // method passes CurrentTransformation.
            double g = c * c;
            FindClosestVerticesParams i = new FindClosestVerticesParams(
                null, this, d, b, g, 
                GetWidth(), GetHeight(), e.Camera, f);

            Stack<BlockReference> j;
            if (a != null)
            {
                // CheckEntityInScene throws instead of returning false, so for an entity outside
                // the scene this early return is not reached.
                if (!CheckEntityInScene(a)) return i.ClosestVertices;

                // A single entity is always searched with index 0.
                a.FindClosestVertices(i, 0);

                j = null;
            }
            else
            {
                int m = Entities.Count;
                j = new Stack<BlockReference>();
                // typeof(object) means no type filter. Every visible entity in the frustum is
                // searched.
                if (d == typeof(object))
                {
                    for (int n = 0; n < m; n++)
                    {
                        Entity p = Entities[n];
                        if (p.IsVisibleAndInFrustum(j, Layers, AttributeReferenceVisibilityMode))
                            p.FindClosestVertices(i, n);
                    }
                }
                else
                {
                    for (int q = 0; q < m; q++)
                    {
                        Entity r = Entities[q];
                        // The type must match exactly, so subclasses of d are skipped.
                        // BlockReferences are always visited, so that nested entities of type d
                        // can still be found.
                        if (d == r.GetType() || r is BlockReference)
                        {
                            if (r.IsVisibleAndInFrustum(j, Layers, AttributeReferenceVisibilityMode))
                                r.FindClosestVertices(i, q);
                        }
                    }
                }
            }

            return i.ClosestVertices;
        }

        /// <summary>
        /// Given the current viewing transformation, finds the vertex index closest to the cursor.
        /// </summary>
        /// <remarks>
        /// <para>Search depends on <see cref="Viewport.ZBuffer"/> image, reset it after modifying <em>CurrentTransformation</em>.</para>
        /// <para>The search accounts for the current viewing transformation, found closest vertex includes instances of the same referenced block.</para>
        /// <para>In scope referenced elements are NOT processed.</para>
        /// </remarks>
        /// <param name="mousePos">Mouse position</param>
        /// <param name="maxDistance">Max distance from the closest vertex</param>
        /// <param name="entType">Optional: find closest only for entities of the indicated type, example: FindClosestVertex(mousePosition, ref closest, typeof(Line))</param>
        /// <param name="closestIndex">Index of closest vertex closest entity, -1 if not found.</param>
        /// <returns>The index of closest entity</returns>
        public int FindClosestVertex(Point mousePos, double maxDistance, Type entType, out int closestIndex)
        {
            HitVertex closestVertex;
            int ret = FindClosestVertexIndex(null, mousePos, maxDistance, entType, out closestVertex);
            // closestIndex receives the vertex index within the entity, while the return value is
            // the entity index.
            closestIndex = closestVertex.VertexIndex;
            return ret;
        }

        private int FindClosestVertexIndex(Entity a, Point b, double maxDistance, Type entType, out HitVertex closestVertex)
        {
            int ret = -1;

            Viewport c = ActiveViewport();

            int[] d = c.GetViewFrame();

            // Distances are compared squared to avoid square roots. For example, a maxDistance of
            // 5 pixels becomes 25.
            double e = maxDistance * maxDistance;
            FindClosestVertexParams f = new FindClosestVertexParams(
                CurrentTransformation, this, entType, b, e,
                GetWidth(), GetHeight(), c.Camera, d);

            // With a non-null a, ret is 0 rather than an index into Entities, and closestVertex
            // stays null when nothing is found within range.
            if (a != null)
            {
                closestVertex = null;

                // CheckEntityInScene throws when a is not a top-level entity, so a
                // FindClosestVertex call is made only for entities in Entities.
                if(CheckEntityInScene(a) && a.FindClosestVertex(f, 0))
                {
                    closestVertex = f.ClosestVertex;
                    ret = 0;
                }
            }
            else
            {
                int g = Entities.Count;

                Stack<BlockReference> i = new Stack<BlockReference>();
                if (entType == typeof(object))
                {
                    for (int j = 0; j < g; j++)
                    {
                        Entity m = Entities[j];
                        if (m.IsVisibleAndInFrustum(i, Layers, AttributeReferenceVisibilityMode))
                        {
                            // f carries the running best across all entities. ret ends as the
                            // index of the last entity whose call returned true.
                            bool isClosest = m.FindClosestVertex(f, j);
                            if (isClosest)
                                ret = j;
                        }
                    }
                }
                else
                {
                    for (int n = 0; n < g; n++)
                    {
                        Entity p = Entities[n];
                        if (entType == p.GetType() || p is BlockReference)
                        {
                            if (p.IsVisibleAndInFrustum(i, Layers, AttributeReferenceVisibilityMode))
                            {
                                bool isClosest = p.FindClosestVertex(f, n);
                                if (isClosest)
                                    ret = n;
                            }
                        }
                    }
                }

                // This block runs only in the whole-scene search. With a non-null a, the face and
                // shell indices are returned exactly as the entity set them.
                var res = f.ClosestVertex;
                if (ret >= 0)
                {
                    Entity closestEntity;
                    // For a vertex inside a block, the last entry of Parents names the block whose
                    // Entities holds EntityIndex. Otherwise ret indexes the top-level Entities.
                    if (res.Parents != null && res.Parents.Count > 0)
                    {
                        BlockReference parentBlockReference = res.Parents[res.Parents.Count - 1];
                        closestEntity = Blocks[parentBlockReference.BlockName].Entities[res.EntityIndex];
                    }
                    else
                        closestEntity = Entities[ret];

                    // FaceIndex is kept only for Brep and Solid, and ShellOrElementIndex only for
                    // Brep. For every other entity both are reset to -1.
                    if (!(closestEntity is Brep))
                    {
                        if (!(closestEntity is Solid))
                            res.FaceIndex = -1;

                        res.ShellOrElementIndex = -1;
                    }
                } //still valid if set by the brep

                closestVertex = res;
            }

            return ret;
        }

        /// <summary>
        /// Allows owerwriting the way FindClosestVertex functions decide if a new vertex is closer than current minimum
        /// </summary>
        protected internal virtual bool IsCloserVertex(Point3D projectedPt, double squareDistance, double currentMinimumSquareDistance)
        {
            // The comparison is strict, so on equal distances the vertex found first is kept. Both
            // values are squared distances.
            return squareDistance < currentMinimumSquareDistance;
        }

        /// <summary>
        /// Clears the captured mouse position from the back buffer of all viewports in this viewport layout.
        /// </summary>
        /// <remarks>
        /// <para>Back buffer may contain information about visible selected entities in a cluster</para>
        /// </remarks>
        public void UpdateVisibleSelection()
        {
            // Every viewport's selection image is cleared, not only the active one.
            foreach (Viewport viewport in Viewports)
            {
                viewport.Camera.ZBufferData.SelectionImage.Clear();
            }
        }

        /// <summary>
        /// Given the current viewing transformation, finds the entity index closest to the cursor (topmost entity index when multiple entities are visible).
        /// </summary>
        /// <param name="mousePos">Mouse position</param>
        /// <param name="selectableOnly">True if it has IsSelectable set to true, False if it has IsSelectable set to false, else ignore it if null</param>
        /// <returns>The index of closest entity, -1 if not found.</returns>
        public int GetEntityUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            EnsureViewportsExist();

            // Throws when the workspace is isolated. Only this entity query and none of the other
            // under-cursor queries checks for it.
            if (IsIsolated())
                throw new EyeshotException(ResourceStrings.GetString(-580472));

            int ret = -1;

            Viewport v = ActiveViewport();
            if (v.Contains(mousePos))
            {
                Rectangle selectionBox = GetPickRectangle(mousePos, SubItemKind.GetEntitiesFromMouse);

                SelectedItem[] res;
                // c is true, so only the topmost index is requested, and ind[0] is returned.
                int[] ind = PickIndicesInRectangle(ActiveViewport(), selectionBox, true, GetEntitiesForDisplay(), SubItemKind.GetEntitiesFromMouse, selectableOnly, false, false, out res);
                if (ind != null && ind.Length > 0)
                    ret = ind[0];
            }

            return ret;
        }

        /// <summary>
        /// Given the current viewing transformation, finds the item closest to the cursor (topmost item when multiple entities are visible).
        /// </summary>
        /// <param name="mousePos">Mouse position</param>
        /// <param name="selectableOnly">True if it has IsSelectable set to true, False if it has IsSelectable set to false, else ignore it if null</param>
        /// <returns>The item closest to the cursor. Null if no item is found</returns>
        public SelectedItem GetItemUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            EnsureViewportsExist();

            // The viewport bounds are checked inside GetItemsAtPoint, which returns an empty array
            // for an outside point. That empty array yields null here.
            SelectedItem[] items = GetItemsAtPoint(ActiveViewport(), mousePos, GetEntitiesForDisplay(), ToSelectionFilterFlags(SelectionFilter), true, selectableOnly, AssemblySelectionState == assemblySelectionType.Leaf);
            
            if (items.Length == 0)
                return null;

            return items[0];
        }

        /// <summary>
        /// Given the current viewing transformation, finds the label index closest to the cursor (topmost entity index when multiple labels are visible).
        /// </summary>
        /// <param name="mousePos">Mouse position</param>
        /// <param name="selectableOnly">True if it has IsSelectable set to true, False if it has IsSelectable set to false, else ignore it if null</param>
        /// <returns>The index of closest label, -1 if not found.</returns>
        public int GetLabelUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            EnsureViewportsExist();

            int ret = -1;

            Viewport v = ActiveViewport();
            if (v.Contains(mousePos))
            {
                Rectangle selectionBox = GetPickRectangle(mousePos, SubItemKind.GetLabelEntities);

                SelectedItem[] res;
                // Labels are picked against this.Entities, not GetEntitiesForDisplay. The count
                // that matters comes from the viewport's Labels.
                int[] entities = PickIndicesInRectangle(ActiveViewport(), selectionBox, true, this.Entities, SubItemKind.GetLabelEntities, selectableOnly, false, false, out res);
                if (entities != null && entities.Length > 0)
                    ret = entities[0];
            }

            return ret;
        }

        #region GetFaceVertexUnderMouseCursor

        /// <summary>
        /// Given the current viewing transformation, finds the face vertex closest to the cursor.
        /// </summary>
        /// <param name="face">Face entity</param>
        /// <param name="mousePos">Mouse position</param>
        /// <param name="position">Position of closest vertex.</param>
        /// <param name="triangleIndex">Index of closest triangle.</param>
        /// <returns>The number of faces under the mouse pointer.</returns>
        internal int HitTestTriangles(IFace face, Point mousePos, out Point3D position, out int triangleIndex)
        {
            // The first hit supplies the position and triangle index. The return value is the
            // number of hits.
            var trs = HitTestTriangles(face, mousePos);
            if(trs.Count>0)
            {
                position = trs[0].IntersectionPoint;
                triangleIndex = trs[0].TriangleIndex;
            }
            else
            {
                position = new Point3D();
                triangleIndex = -1;
            }

            return trs.Count;
        }

        /// <summary>
        /// Given the current viewing transformation, finds the face vertex closest to the cursor.
        /// </summary>
        /// <param name="face">Selected Face</param>
        /// <param name="mousePos">Mouse position</param>
        /// <param name="position">Position of closest vertex.</param>
        /// <param name="triangleIndex">Index of closest triangle.</param>
        /// <returns>The number of faces under the mouse pointer.</returns>
        internal int HitTestTriangles(SelectedItem face, Point mousePos, out Point3D position, out int triangleIndex)
        {
            var trs = HitTestTriangles(face, mousePos);
            if (trs != null && trs.Count > 0)
            {
                position = trs[0].IntersectionPoint;
                triangleIndex = trs[0].TriangleIndex;
            }
            else
            {
                position = Point3D.Origin;
                triangleIndex = -1;
                return 0;
            }

            return trs.Count;
        }

        /// <summary>
        /// Given the current viewing transformation, finds the face vertex closest to the cursor.
        /// </summary>
        /// <param name="face">Face entity</param>
        /// <param name="mousePos">Mouse position</param>
        /// <returns>The field vertex under the mouse pointer.</returns>
        internal IList<HitTriangle> HitTestTriangles(IFace face, Point mousePos)
        {
            return HitTestTriangles(new SelectedItem((Entity)face), mousePos);
        }

        /// <summary>
        /// Given the current viewing transformation, finds the face vertex closest to the cursor.
        /// </summary>
        /// <param name="face">Selected Face</param>
        /// <param name="mousePos">Mouse position</param>
        /// <returns>The field vertex under the mouse pointer.</returns>
        internal IList<HitTriangle> HitTestTriangles(SelectedItem face, Point mousePos)
        {
            // A null face gives null. The out-parameter overload checks for null and returns 0 in
            // that case.
            if (face == null)
                return null;

            // Throws when the item is not in the scene. The return value is never false, so it is
            // not checked.
            CheckItemInScene(face);

            Segment3D ray = ActiveViewport().GetRayUnderCursor(mousePos);

            // CurrentTransformation, when set, is composed on the left of the parents' stack
            // transformation. Swapping the operands changes the result.
            Transformation trans = GetStackTransformation(face.Parents);
            if (CurrentTransformation != null)
                trans = CurrentTransformation * trans;

            return ((IFace)face.Item).FindClosestTriangle(trans, ray);
        }

        private bool CheckItemInScene(SelectedItem a)
        {
            // A top-level item must itself be in Entities. A nested item is accepted when the last
            // entry of its Parents is in Entities. Both checks compare by reference.
            if (a.Parents.Count == 0)
            {
                for (int i = 0; i < Entities.Count; i++)
                {
                    if (Entities[i] == a.Item)
                        return true;
                }
            }
            else
            {
                var entity = a.Parents.Last();
                for (int i = 0; i < Entities.Count; i++)
                {
                    if (Entities[i] == entity)
                        return true;
                }
            }

            // Reached only when no match is found, so this method either returns true or throws.
            throw new EyeshotException(ResourceStrings.GetString(-580379));
        }

        private bool CheckEntityInScene(Entity a)
        {
            for (int i = 0; i < Entities.Count; i++)
            {
                if (Entities[i] == a)
                    return true;
            }

            // This is a linear reference scan of Entities and throws instead of returning false.
            throw new EyeshotException(ResourceStrings.GetString(-580379));
        }
        #endregion

        /// <summary>
        /// Rotates the camera around the camera Target and camera Up vector according to mouse position change This method is used internally when the user enters the <see cref="actionType.Rotate"/> mode.
        /// </summary>
        /// <param name="mouseLocation">The new position</param>
        public void RotateCamera(Point mouseLocation)
        {
            ActiveViewport().RotateCamera(mouseLocation);
        }

        /// <overloads>Zooms to the specified direction, centering the current direction.</overloads>
        /// <summary>
        /// Zooms to the specified direction, centering the current direction.
        /// </summary>
        /// <param name="direction">The direction used to zoom </param>
        /// <param name="fit">Subsequently adjusts position to show complete model if true</param>
        /// <param name="margin"> Distance from viewing area boundary.</param>
        /// <param name="selectedOnly">If true consider only visible selected entities</param>
        public void SetView(Vector3D direction, bool fit, int margin = 10, bool selectedOnly = false)
        {
            // The AnimateCamera property supplies the animate flag.
            SetView(direction, fit, AnimateCamera, margin, selectedOnly);
        }

        /// <summary>
        /// Zooms to the specified centering the current direction.
        /// </summary>
        /// <param name="direction">The direction used to zoom </param>
        /// <param name="fit">Subsequently adjusts position to show complete model if true</param>
        /// <param name="margin">Distance from viewing area boundary.</param>
        /// <param name="animate">If true animates the transition</param>
        /// <param name="selectedOnly">If true consider only visible selected entities</param>
        public void SetView(Vector3D direction, bool fit, bool animate, int margin = 10, bool selectedOnly = false)
        {
            ActiveViewport().SetView(direction, fit, animate, margin, selectedOnly);
        }

        /// <summary>
        /// Zooms to the specified direction and sets the up vector.
        /// </summary>
        /// <param name="direction">The direction used to zoom </param>
        /// <param name="upVector">The up vector</param>
        /// <param name="fit">Subsequently adjusts position to show complete model if true</param>
        /// <param name="margin">Distance from viewing area boundary.</param>
        /// <param name="selectedOnly">If true consider only visible selected entities</param>
        public void SetView(Vector3D direction, Vector3D upVector, bool fit, int margin = 10, bool selectedOnly = false)
        {
            SetView(direction, upVector, fit, AnimateCamera, margin, selectedOnly);
        }

        /// <summary>
        /// Zooms to the specified direction and sets the up vector.
        /// </summary>
        /// <param name="direction">The direction used to zoom </param>
        /// <param name="upVector">The up vector</param>
        /// <param name="fit">Subsequently adjusts position to show complete model if true</param>
        /// <param name="margin">Distance from viewing area boundary.</param>
        /// <param name="animate">If true animates the transition</param>
        /// <param name="selectedOnly">If true consider only visible selected entities</param>
        public void SetView(Vector3D direction, Vector3D upVector, bool fit, bool animate, int margin = 10, bool selectedOnly = false)
        {
            // The last argument is passed as null in both direction-and-up overloads.
            ActiveViewport().SetView(direction, upVector, fit, animate, margin, selectedOnly, null);
        }

        /// <summary>
        /// Gets All the entities at a certain mouse position, use for clusters.
        /// </summary>
        /// <param name="mousePos">Mouse position</param>
        /// <param name="selectableOnly">True if it has IsSelectable set to true, False if it has IsSelectable set to false, else ignore it if null</param>
        /// <returns>The entities at the specified position.</returns>
        /// <remarks>
        /// Used for breaking clusters in selection.
        /// </remarks>
        /// <example>The following sample code will show you how to check for a breaking cluster when you click on a cluster:
        /// <code lang="cs">
        /// private void workspace1_SelectionChanged(object sender, devDept.Eyeshot.SelectionChangedEventArgs e)
        /// {
        ///		//check if user clicked on an intersecting cluster, if so break the cluster
        /// 	if(e.SelectionType == devDept.Eyeshot.SelectionChangedType.Mouse)
        ///	  	{  
        ///		  	//reset selection image, will be recalculated
        /// 		e.Workspace.Entities.SetSelection(false, true);
        ///
        ///			//get the entities under the mouse, sorted by distance from camera
        /// 		int[] sortedentities = e.Workspace.GetAllEntitiesUnderMouseCursor(entitiesSelected[entitiesSelected.Length-1].ScreenPosition);
        ///		
        ///			//select them
        /// 		for(int i=0; i &lt; sortedentities.Length; i++)
        ///		{
        /// 			e.Workspace.Entities[sortedentities[i]].Selected = true;
        ///		}
        ///  	}
        /// 
        ///		workspace1.Invalidate();
        /// }
        /// </code>
        /// </example>
        public int[] GetAllEntitiesUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            EnsureViewportsExist();

            Viewport v = ActiveViewport();
            if (v.Contains(mousePos))
            {
                // This guard returns an empty array, since PickIndicesInRectangle would return
                // null for an empty entity list.
                if (Entities.Count == 0)
                    return new int[0];

                Rectangle selectionBox = GetPickRectangle(mousePos, SubItemKind.GetEntitiesFromMouse);

                SelectedItem[] res;

                // c is false, so all entities under the box are returned, not only the topmost.
                return PickIndicesInRectangle(ActiveViewport(), selectionBox, false, GetEntitiesForDisplay(), SubItemKind.GetEntitiesFromMouse, selectableOnly, false, AssemblySelectionState == assemblySelectionType.Leaf, out res);
            }

            return new int[0];
        }

        /// <summary>
        /// Gets All the items at a certain mouse position, use for clusters.
        /// </summary>
        /// <param name="mousePos">Mouse position</param>
        /// <param name="selectableOnly">True if it has IsSelectable set to true, False if it has IsSelectable set to false, else ignore it if null</param>
        /// <returns>The entities at the specified position.</returns>
        /// <remarks>
        /// Used for breaking clusters in selection.
        /// </remarks>
        /// <example>The following sample code will show you how to check for a breaking cluster when you click on a cluster:
        /// <code lang="cs">
        /// private void workspace1_SelectionChanged(object sender, devDept.Eyeshot.SelectionChangedEventArgs e)
        /// {
        ///		//check if user clicked on an intersecting cluster, if so break the cluster
        /// 	if(e.SelectionType == devDept.Eyeshot.SelectionChangedType.Mouse)
        ///	  	{  
        ///		  	//reset selection image, will be recalculated
        /// 		e.Workspace.Entities.SetSelection(false, true);
        ///
        ///			//get the entities under the mouse, sorted by distance from camera
        /// 		int[] sortedentities = e.Workspace.GetAllEntitiesUnderMouseCursor(entitiesSelected[entitiesSelected.Length-1].ScreenPosition);
        ///		
        ///			//select them
        /// 		for(int i=0; i &lt; sortedentities.Length; i++)
        ///		{
        /// 			e.Workspace.Entities[sortedentities[i]].Selected = true;
        ///		}
        ///  	}
        /// 
        ///		workspace1.Invalidate();
        /// }
        /// </code>
        /// </example>
        public SelectedItem[] GetAllItemsUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            EnsureViewportsExist();

            Viewport v = ActiveViewport();
            if (v.Contains(mousePos))
            {
                if (Entities.Count == 0)
                    return new SelectedItem[0];

                // Items use the current SelectionFilter flags, and leaf mode follows
                // AssemblySelectionState.
                return GetItemsAtPoint(ActiveViewport(), mousePos, GetEntitiesForDisplay(), ToSelectionFilterFlags(SelectionFilter), false, selectableOnly, AssemblySelectionState == assemblySelectionType.Leaf);
            }

            return new SelectedItem[0];
        }

        /// <summary>
        /// Gets All the labels at a certain mouse position.
        /// </summary>
        /// <param name="mousePos">Mouse position</param>
        /// <param name="selectableOnly">True if it has IsSelectable set to true, False if it has IsSelectable set to false, else ignore it if null</param>
        /// <returns>The list of label indexes at the specified position.</returns>
        public int[] GetAllLabelsUnderMouseCursor(Point mousePos, bool selectableOnly=true)
        {
            EnsureViewportsExist();

            Viewport v = ActiveViewport();
            if (v.Contains(mousePos))
            {
                if (ActiveViewport().ggc.Count == 0)
                    return new int[0];

                Rectangle selectionBox = GetPickRectangle(mousePos, SubItemKind.GetLabelEntities);

                SelectedItem[] res;
                int[] entities = PickIndicesInRectangle(ActiveViewport(), selectionBox, false, GetEntitiesForDisplay(), SubItemKind.GetLabelEntities, selectableOnly, false, AssemblySelectionState == assemblySelectionType.Leaf, out res);

                return entities;
            }
            else return new int[0];
        }

        // x and y coordinates of the center of selectionBox are equal to mousePos coordinates. 

        private Rectangle GetPickRectangle(Point a, SubItemKind b)
        {
            int width = PickBoxSize;
            // Snap points and closest-vertex picks use a fixed 2-pixel box, whatever PickBoxSize
            // is set to.
            if (b == SubItemKind.SnapPoints ||
                b == SubItemKind.ClosestVertex)
                width = 2;

            // The box is centred on a using integer halving. With PickBoxSize 5 and a = (100, 50),
            // the box is (98, 48, 5, 5). With width 2 it is (99, 49, 2, 2), so the mouse pixel is
            // the second column and row.
            return new Rectangle(a.X - width / 2, a.Y - width / 2, width, width);
        }

        internal SelectedItem[] GetItemsAtPoint(Viewport a, Point b, IList<Entity> c, SubItemKind d, bool e, bool f, bool g)
        {
            // A point outside the viewport gives an empty array without rendering anything.
            if (!a.Contains(b))
                return Array.Empty<SelectedItem>();

            Rectangle i = GetPickRectangle(b, d);
            return GetItemsInRectangle(a, i, c, d, e, f, g);
        }

        internal SelectedItem[] GetItemsInRectangle(Viewport a, Rectangle b, IList<Entity> c, SubItemKind d, bool e, bool f, bool g)
        {
            // The render context is made current before any selection drawing or capture.
            ActiveRenderContext.MakeCurrent();

            // For these kinds, the first pass always picks with GetEntitiesFromMouse.
            // ResolveSelectedItems then refines that list using the original kind d.
            bool mustDoubleCheckSelectability = (d & SubItemKind.ClusterSelection) != 0 ||
                                                (d & SubItemKind.IrBox) != 0 ||
                                                (d & SubItemKind.VisibleSelection) != 0;

            SubItemKind fromDoubleCheck = mustDoubleCheckSelectability ? SubItemKind.GetEntitiesFromMouse : d;

            SelectedItem[] PickList;
            PickIndicesInRectangle(a, b, e, c, fromDoubleCheck, f, false, g, out PickList);

            // Nothing was picked, or no refinement is needed, so the first-pass result is returned
            // as is.
            if (PickList.Length == 0 || !mustDoubleCheckSelectability)
                return PickList;

            //Draws selectionimage per entity to double check if what is selected is really under the mouse. 
            //No need to avoid drawing rectangle because only one item has to be checked. 
            //Draws selection image only if new selection is different from previous one.
            if (PickList.Length > 1)
            {
                // Clearing InnerSelectionImage makes the next PickIndicesInRectangle redraw the
                // per-entity image, because a null inner image is one of its redraw conditions.
                // Several picks always force a redraw. A single pick forces one only when it
                // differs from lastSelectedItem.
                a.Camera.ZBufferData.SelectionImage.InnerSelectionImage = null;

                lastSelectedItem = null;
            }
            else if (PickList.Length == 1 && !PickList[0].Equals(lastSelectedItem))
            {
                a.Camera.ZBufferData.SelectionImage.InnerSelectionImage = null;

                lastSelectedItem = PickList[0];
            }

            return ResolveSelectedItems(a, b, d, e, PickList);
        }

        /// <summary>
        /// Gets all the entities in the specified area.
        /// </summary>
        /// <remarks>
        /// <para>Specify a drawing area obtained by user drag with the mouse.</para>
        /// <para>Only works with <see cref="SetView(Vector3D,bool,int,bool)"/> parallel to XY and direction (0,0,-1)</para>
        /// </remarks>
        /// <param name="selectionBox">The area in which to search entities</param>
        /// <param name="selectableOnly">True if it has IsSelectable set to true, False if it has IsSelectable set to false, else ignore it if null</param>
        /// <returns>The index of closed entity</returns>
        public int[] GetAllVisibleEntities(Rectangle selectionBox, bool selectableOnly = true)
        {
            EnsureViewportsExist();

            SelectedItem[] res; 
            // Leaf selection is always false here, unlike GetAllVisibleItems, which follows
            // AssemblySelectionState.
            return PickIndicesInRectangle(ActiveViewport(), selectionBox, false, GetEntitiesForDisplay(), SubItemKind.GetEntitiesFromMouse, selectableOnly, false, false, out res);
        }

        /// <summary>
        /// Gets all the items in the specified area.
        /// </summary>
        /// <remarks>
        /// <para>Specify a drawing area obtained by user drag with the mouse.</para>
        /// <para>Only works with <see cref="SetView(Vector3D,bool,int,bool)"/> parallel to XY and direction (0,0,-1)</para>
        /// </remarks>
        /// <param name="selectionBox">The area in which to search entities</param>
        /// <param name="selectableOnly">True if it has IsSelectable set to true, False if it has IsSelectable set to false, else ignore it if null</param>
        /// <returns>The index of closed entity</returns>
        public SelectedItem[] GetAllVisibleItems(Rectangle selectionBox, bool selectableOnly = true)
        {
            EnsureViewportsExist();

            return GetItemsInRectangle(ActiveViewport(), selectionBox, GetEntitiesForDisplay(), ToSelectionFilterFlags(SelectionFilter), false, selectableOnly, AssemblySelectionState == assemblySelectionType.Leaf);
        }

        /// <summary>
        /// Gets all the items in the specified area.
        /// </summary>
        /// <param name="screenSelectionPolygon">The polygon points list defining the area in which to search entities.</param>
        /// <param name="selectableOnly">True if it has IsSelectable set to true, False if it has IsSelectable set to false, else ignore it if null</param>
        /// <returns>The index of closed entity</returns>
        public SelectedItem[] GetAllVisibleItemsByPolygon(IList<Point2D> screenSelectionPolygon, bool selectableOnly = true)
        {
            EnsureViewportsExist();

            // Throws while PolygonSelection already holds points. ClearPolygon afterwards leaves
            // it empty, so the next call passes this check.
            if (PolygonSelection.HasPoints())
                throw new EyeshotException(ResourceStrings.GetString(-580825));

            int[] res;
            // The screen polygon is evaluated with the SelectVisibleByPolygon action, which
            // PickIndicesInRectangle also treats as a reason to redraw the selection image.
            SelectedItem[] dest = PolygonSelection.SelectItemsInPolygon(this, screenSelectionPolygon, false, null, false, false, selectableOnly, out res, actionType.SelectVisibleByPolygon);
            PolygonSelection.ClearPolygon();
            return dest;
        }

        /// <summary>
        /// Gets all the labels in the specified area.
        /// </summary>
        /// <remarks>
        /// <para>Specify a drawing area obtained by user drag with the mouse.</para>
        /// <para>Only works with <see cref="SetView(Vector3D,bool,int,bool)"/> parallel to XY and direction (0,0,-1)</para>
        /// </remarks>
        /// <param name="selectionBox">The area in which to search entities</param>
        /// <param name="selectableOnly">True if it has IsSelectable set to true, False if it has IsSelectable set to false, else ignore it if null</param>
        /// <returns>The index of closed entity</returns>
        public int[] GetAllVisibleLabels(Rectangle selectionBox, bool selectableOnly = true)
        {
            EnsureViewportsExist();

            SelectedItem[] res; 
            // Like GetLabelUnderMouseCursor, this passes this.Entities, with the count taken from
            // the viewport's Labels.
            return PickIndicesInRectangle(ActiveViewport(), selectionBox, false, this.Entities, SubItemKind.GetLabelEntities, selectableOnly, false, false, out res);
        }

        private bool IsLabelTarget(SubItemKind a)
        {
            // These three kinds force a redraw of the selection image on every pick and capture
            // only the clamped box.
            return a == SubItemKind.ClosestVertex || a == SubItemKind.SnapPoints || a == SubItemKind.GetLabelEntities;
        }

        private protected int[] PickIndicesInRectangle(Viewport a, Rectangle b, bool c, IList<Entity> d, SubItemKind e, bool f, bool g, bool i, out SelectedItem[] j)
        {
            // Picking is refused until the first frame has been drawn.
            if (isFirstFrame)
                throw new EyeshotException(ResourceStrings.GetString(-580710));

            Dictionary<int, SelectedItem> dic;
            bool n;

            byte[] p;
            bool q = IsSelectionFlagSet(e);
            // With a selection flag set, the bitmap scan is asked for every index under the box,
            // even when c asks for the topmost only. FilterPickedIndices then reduces the result
            // to a single item by sorting the SelectedItems.
            bool r = c && !q;

            ActiveRenderContext.MakeCurrent();

            int s;
            // For labels, the count comes from the viewport's Labels, not from d.
            if (e == SubItemKind.GetLabelEntities)
                s = a.Labels.Count;
            else
                s = d.Count;

            dic = null;

            j = Array.Empty<SelectedItem>();
            // An empty source returns null rather than an empty array, while j is still set to an
            // empty array. Callers that return this result directly can therefore get null.
            if (s == 0)
                return null;
            else
            {
                bool dragSelection = IsLabelTarget(e);

                // n selects the cached inner selection image and its id map. It is true for every
                // kind except the label-type kinds and GetEntitiesFromMouse.
                n = !dragSelection && e != SubItemKind.GetEntitiesFromMouse;
                
                int selectionImageWidth, selectionImageHeight;

                // The selection pass is redrawn in these cases: label-type kinds, which redraw
                // every time; an inner image that was cleared; polygon selection mode; a changed
                // view matrix; or a SelectableOnly setting that differs from the one the cached
                // image was drawn with. Otherwise the cached image and id map are reused below.
                if (dragSelection || (n && a.Camera.ZBufferData.SelectionImage.InnerSelectionImage == null) || ActionMode == actionType.SelectVisibleByPolygon || a.Camera.ZBufferData.ChangedView(a.Camera.GetModelViewProjectionMatrix(false), i) || (!n && f != a.Camera.ZBufferData.SelectionImage.SelectableOnly))
                {
                    DrawForSelectionPass(a, d, a.DisplayMode, e, ref dic, f, g, i);

                    // These kinds capture the whole viewport together with the
                    // model-view-projection matrix. Other kinds capture only the clamped selection
                    // box and return from inside this branch.
                    if (e == SubItemKind.GetEntitiesFromMouse || n)
                    {
                        double[] modelViewProjection = a.Camera.GetModelViewProjectionMatrix(false);

                        p = a.Camera.ZBufferData.CaptureBackbuffer(ActiveRenderContext, a, ActiveViewportIndex, InstanceId, true, dic, f, modelViewProjection, new Rectangle(a.Location, a.Size), i, out selectionImageWidth, out selectionImageHeight, n);
                    }
                    else
                    {
                        ClampSelectionBox(a, ref b);

                        p = a.Camera.ZBufferData.CaptureBackbuffer(ActiveRenderContext, a, ActiveViewportIndex, InstanceId,
                            false, dic, f, null, b,
                            i,
                            out selectionImageWidth, out selectionImageHeight, false);

                        // The captured bitmap covers only the box, so the box is moved to the
                        // origin to address it in bitmap coordinates.
                        b.Location = new Point(0, 0);

                        return FilterPickedIndices(ActiveRenderContext.GetEntityIndicesFromBmp(b, r, p, selectionImageHeight, selectionImageWidth), dic, q, c, out j);
                    }
                }
                else
                {
                    if (n)
                    {
                        p = a.Camera.ZBufferData.SelectionImage.InnerSelectionImage;
                        dic = (Dictionary<int, SelectedItem>)a.Camera.ZBufferData.SelectionImage.InnerIdItemsMap;
                    }
                    else
                    {
                        p = a.Camera.ZBufferData.SelectionImage.Image;
                        dic = (Dictionary<int, SelectedItem>)a.Camera.ZBufferData.SelectionImage.IdItemsMap;
                    }

                    selectionImageWidth = a.Camera.ZBufferData.SelectionImage.Stride;
                    selectionImageHeight = a.Camera.ZBufferData.SelectionImage.Bpp;
                }

                // The fresh capture or the cached image is scanned for the box. r limits the
                // result to the topmost index.
                int[] res = GetVisibleEntitiesFromBackBuffer(a, p, selectionImageWidth, selectionImageHeight, b, r);
                return FilterPickedIndices(res, dic, q, c, out j);
            }
        }

        private int[] FilterPickedIndices(int[] a, Dictionary<int, SelectedItem> b, bool c, bool d, out SelectedItem[] e)
        {
            var destIndices = a;

            //breaks clusters and selects the closest item for each cluster
            if (a != null && a.Length > 1 && d && c)
            {
                var equivSelItems = new SelectedItem[a.Length];
                for (int i = 0; i < equivSelItems.Length; i++)
                {
                    equivSelItems[i] = b[a[i]];
                }

                // Array.Sort reorders a in place, so the caller's array is permuted too. For
                // example, a = [7, 3, 9] is reordered to follow the SelectedItem comparison, and
                // only the index of the first item is kept.
                Array.Sort(equivSelItems, a);

                destIndices = new int[] { a[0] };
            }

            e = MapIndicesToItems(destIndices, b);

            return destIndices;
        }

        private SelectedItem[] MapIndicesToItems(int[] a, Dictionary<int, SelectedItem> b)
        {
            if (b != null)
            {
                SelectedItem[] ret = new SelectedItem[a.Length];
                for (int i = 0; i < a.Length; i++)
                {
                    ret[i] = b[a[i]];
                }
                return ret;
            } 

            // With no id map, an empty array is returned even when indices are present.
            return Array.Empty<SelectedItem>();
        }

        #endregion
    }
}
