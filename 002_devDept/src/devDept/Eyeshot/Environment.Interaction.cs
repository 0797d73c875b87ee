using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using devDept;
using devDept.Eyeshot.Translators;
using devDept.Eyeshot.Control.Labels;
using System.Xml.Linq;
using System.Xml.XPath;
using Point = System.Drawing.Point;

namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase
    {
        #region Public methodss

        #region GetEntities / GetLabels / GetItems

        /// <summary>
        /// Retrieves the most visible item under a specific mouse position.
        /// </summary>
        /// <typeparam name="T">Type of entities to be retrieved. T must be a reference type.</typeparam>
        /// <param name="mousePos">Position of the mouse.</param>
        /// <param name="entityCollection">Collection of entities where to retrieve the most visible entity from.</param>
        /// <param name="displayMode">Display mode to be used.</param>
        /// <param name="pickingCriteria">Selection pass to be used.</param>
        /// <param name="selectableOnly">True to retrieve the most visible entity only among selectable entities, False to  retrieve the most visible entity among all visible entities.</param>
        /// <param name="caching">True to use selection image cache.</param>
        /// <param name="showPartiallySelected">True to retrieve also partially selected entities.</param>
        /// <returns>Returns the item closest to the camera at point mousePos, or null.</returns>
        internal SelectedItem PickItemAt<T>(Viewport viewport, Point mousePos, IList<T> entityCollection, displayType displayMode, SelectionPass pickingCriteria, bool selectableOnly, bool caching, bool showPartiallySelected) where T : Entity
        {
            Dictionary<int, SelectedItem> addInfo = null;
            int res;

            // Entity, label and other whole-object passes need no prior entity image and go
            // straight to the index lookup.
            if (pickingCriteria != SelectionPass.Edge && pickingCriteria != SelectionPass.Vertex && pickingCriteria != SelectionPass.Face)
            {
                res = PickEntityIndex(viewport, mousePos, entityCollection, pickingCriteria, selectableOnly, caching, showPartiallySelected, out addInfo);
                if (res < 0)
                    return null;
                // A single id is wrapped in an array so the shared id-to-item mapping can be
                // reused; the first element is the only result.
                return ToSelectedItems(new int[] { res }, addInfo)[0];
            }

            // Edge, vertex and face picks read an inner image built on top of the entity selection
            // image, so the entity image is redrawn and captured first whenever the camera matrix
            // changed or the selectableOnly flag differs from the cached one.
            if (viewport.Camera.ZBufferData.ChangedView(viewport.Camera.GetModelViewProjectionMatrix(false), showPartiallySelected) || selectableOnly != viewport.Camera.ZBufferData.SelectionImage.SelectableOnly)
            {
                DrawForSelectionPass(viewport, entityCollection, viewport.DisplayMode, SelectionPass.Entity, ref addInfo, selectableOnly, caching, showPartiallySelected);

                int frame, error;
                viewport.Camera.ZBufferData.CaptureBackbuffer(renderContext, viewport, GetActiveViewportIndex(), InstanceId, true, addInfo, selectableOnly, viewport.Camera.GetModelViewProjectionMatrix(false), new Rectangle(viewport.Location, viewport.Size), showPartiallySelected, out frame, out error, false);
                // Clearing the inner image makes the next pick rebuild it against the entity image
                // just captured, rather than reusing one built for an older view.
                viewport.Camera.ZBufferData.SelectionImage.InnerSelectionImage = null;
            }

            res = PickEntityIndex(viewport, mousePos, entityCollection, pickingCriteria, selectableOnly, caching, showPartiallySelected, out addInfo);
            if (res < 0)
                return null;
            return ToSelectedItems(new int[] { res }, addInfo)[0];
        }



        int PickEntityIndex<T>(Viewport viewport, Point mousePos, IList<T> entityCollection, SelectionPass pickingCriteria, bool selectableOnly, bool caching, bool showPartiallySelected, out Dictionary<int, SelectedItem> addInfo) where T : Entity
        {
            SetCurrentContext();

            int res = -1;
            addInfo = null;

            if (viewport.Contains(mousePos))
            {
                // setup
                renderContext.MakeCurrent();
                int pickBoxSize = PickBoxSize;

                // Label passes (geometry index and bounding boxes only) use a fixed 2-pixel box
                // instead of PickBoxSize, so nearby labels are not caught.
                if (pickingCriteria == SelectionPass.GeometryIndex || pickingCriteria == SelectionPass.BoundingBoxesOnly)
                    pickBoxSize = 2;

                // The box is centred on the cursor; with PickBoxSize 5 and the mouse at (100,100)
                // it spans (98,98) with size 5x5, since 5/2 truncates to 2.
                Rectangle selectionBox = new Rectangle(mousePos.X - pickBoxSize / 2, mousePos.Y - pickBoxSize / 2, pickBoxSize, pickBoxSize);
                var list = GetVisibleIndicesFromBuffer(viewport, selectionBox, true, entityCollection, pickingCriteria, selectableOnly, caching, showPartiallySelected, out addInfo);

                // With firstOnly set, the first index is taken as the most visible item; -1 means
                // nothing was hit or the mouse was outside the viewport.
                if (list != null && list.Length != 0)
                    res = list[0];
            }

            return res;
        }



        /// <summary>
        /// Finds the intersection point between the ray from View to the clicked point at mousePos and the specified face.
        /// </summary>
        /// <param name="face">Face to get intersection with.</param>
        /// <param name="mousePos">Point where ray is casted to.</param>
        /// <param name="point">The resulting intersection point.</param>
        /// <param name="triangleIndex">The index of the intersected triangle, or -1.</param>
        /// <returns>Returns the number of intersections found.</returns>
        internal int GetClosestHit(IFace face, Point mousePos, out Point3D point, out int triangleIndex)
        {
            IList<HitTriangle> hits = GetClosestHit(face, mousePos);
            if (hits.Count > 0)
            {
                point = hits[0].IntersectionPoint;
                triangleIndex = hits[0].TriangleIndex;
            }
            else
            {
                point = new Point3D();
                triangleIndex = -1;
            }
            return hits.Count;
        }

        /// <summary>
        /// Finds the intersection point between the ray from View to the clicked point at mousePos and the specified face.
        /// </summary>
        /// <param name="item">Face to get intersection with.</param>
        /// <param name="mousePos">Point where ray is casted to.</param>
        /// <param name="point">The resulting intersection point.</param>
        /// <param name="triangleIndex">The index of the intersected triangle, or -1.</param>
        /// <returns>Returns the number of intersections found.</returns>
        internal int GetClosestHit(SelectedItem item, Point mousePos, out Point3D point, out int triangleIndex)
        {
            IList<HitTriangle> hits = GetClosestHit(item, mousePos);
            if (hits.Count > 0)
            {
                point = hits[0].IntersectionPoint;
                triangleIndex = hits[0].TriangleIndex;
            }
            else
            {
                point = new Point3D();
                triangleIndex = -1;
            }
            return hits.Count;
        }



        /// <summary>
        /// Finds the intersection point between the ray from View to the clicked point at mousePos and the specified face.
        /// </summary>
        /// <param name="face">Face to get intersection with.</param>
        /// <param name="mousePos">Point where ray is casted to.</param>
        /// <returns>Returns empty if no intersection point is found.</returns>
        internal IList<HitTriangle> GetClosestHit(IFace face, Point mousePos)
        {
            return GetClosestHit(new SelectedItem((Entity)face), mousePos);
        }

        /// <summary>
        /// Finds the intersection point between the ray from View to the clicked point at mousePos and the specified face.
        /// </summary>
        /// <param name="item">Face to get intersection with.</param>
        /// <param name="mousePos">Point where ray is casted to.</param>
        /// <returns>Returns empty if no intersection point is found.</returns>
        internal IList<HitTriangle> GetClosestHit(SelectedItem item, Point mousePos)
        {
            // A null item yields null, not an empty list, so the int-returning overloads would
            // fail on hits.Count for a null item.
            if (item == null)
                return null;

            // Throws if the item, or its outermost block reference when nested, is not in the
            // current Entities.
            EnsureItemInEntities(item);

            Segment3D segment = new Segment3D();
            Viewport vpt = GetActiveViewport();
            var frame = vpt.GetViewFrame();
            double x, y, z;
            Point virtualPos;
            vpt.ViewportToVirtual(new Point(mousePos.X, mousePos.Y), out virtualPos);
            Size vpSize = vpt.Size;
            // The viewport uses a top-left origin while the picking ray expects the y axis to run
            // upward, so y is flipped against the height; at height 600, y 100 becomes 500.
            virtualPos.Y = vpSize.Height - virtualPos.Y;
            // Depth 0 and 1 give the near and far ends of the picking ray through the pixel.
            vpt.ComputePickingRayVirtual(frame, virtualPos.X, virtualPos.Y, 0, out x, out y, out z);
            segment.P0.X = x;
            segment.P0.Y = y;
            segment.P0.Z = z;
            vpt.ComputePickingRayVirtual(frame, virtualPos.X, virtualPos.Y, 1, out x, out y, out z);
            segment.P1.X = x;
            segment.P1.Y = y;
            segment.P1.Z = z;
            // The block reference chain transform, followed by CurrentTransformation when set,
            // maps the face into world space so the ray and triangles share one frame.
            Transformation trans = GetStackTransformation(item.Parents);
            if (CurrentTransformation != null)
                trans = CurrentTransformation * trans;
            return ((IFace)item.Item).FindClosestTriangle(trans, segment);
        }



        /// <summary>
        /// Returns true or throws; it never returns false. Top-level items are matched by
        /// reference, nested items by their last parent.
        /// </summary>
        bool EnsureItemInEntities(SelectedItem entity)
        {
            if (entity.Parents.Count == 0)
            {
                for (int i = 0; i < Entities.Count; i++)
                {
                    if (Entities[i] == entity.Item)
                        return true;
                }
            }
            else
            {
                // The last parent is the block reference that sits directly in Entities.
                BlockReference last = entity.Parents.Last();
                for (int i = 0; i < Entities.Count; i++)
                {
                    if (Entities[i] == last)
                        return true;
                }
            }
            throw new EyeshotException(Translation.String("NonexistentEntityGetInt", "v2021"));
        }

        bool EnsureEntityInEntities(Entity entity)
        {
            for (int i = 0; i < Entities.Count; i++)
            {
                if (Entities[i] == entity)
                    return true;
            }
            throw new EyeshotException(Translation.String("NonexistentEntityGetInt", "v2021"));
        }



        /// <summary>
        /// Rotates the camera of the active viewport according to the specified mouse location.
        /// </summary>
        /// <param name="mouseLocation">Position of the mouse.</param>
        public void RotateCamera(Point mouseLocation)
        {
            GetActiveViewport().RotateCamera(mouseLocation);

            return;
        }

        /// <summary>
        /// Sets the camera orientation by specifying the line of sight (i.e. the camera looking direction). For ISO views pass -1 in the corresponding coordinate.
        /// </summary>
        /// <param name="direction">Vector defining the camera's line of sight.</param>
        /// <param name="fit">If True, the camera is zoomed and panned to fit bounding box.</param>
        /// <param name="margin">Margin around scene.</param>
        /// <param name="selectedOnly">True if fitBox is based only on selected entities.</param>
        public void SetView(Vector3D direction, bool fit, int margin = 10, bool selectedOnly = false)
        {
            SetView(direction, fit, AnimateCamera, margin, selectedOnly);
        }

        /// <summary>
        /// Sets the camera orientation by specifying the line of sight (i.e. the camera looking direction). For ISO views pass -1 in the corresponding coordinate.
        /// </summary>
        /// <param name="direction">Vector defining the camera's line of sight.</param>
        /// <param name="fit">If True, the camera is zoomed and panned to fit bounding box.</param>
        /// <param name="animate">Animates the transition of the camera/s.</param>
        /// <param name="margin">Margin around scene.</param>
        /// <param name="selectedOnly">True if fitBox is based only on selected entities.</param>
        public void SetView(Vector3D direction, bool fit, bool animate, int margin = 10, bool selectedOnly = false)
        {
            GetActiveViewport().SetView(direction, fit, animate, margin, selectedOnly);
        }

        /// <summary>
        /// Sets the camera orientation by specifying the line of sight (i.e. the camera looking direction) and the vertical direction.
        /// </summary>
        /// <param name="direction">Vector defining the camera's line of sight.</param>
        /// <param name="upVector">Vector defining the camera's vertical direction.</param>
        /// <param name="fit">If True, the camera is zoomed and panned to fit bounding box.</param>
        /// <param name="margin">Margin around scene.</param>
        /// <param name="selectedOnly">True if fitBox is based only on selected entities.</param>
        public void SetView(Vector3D direction, Vector3D upVector, bool fit, int margin = 10, bool selectedOnly = false)
        {
            SetView(direction, upVector, fit, AnimateCamera, margin, selectedOnly);
        }

        /// <summary>
        /// Sets the camera orientation by specifying the line of sight (i.e. the camera looking direction) and the vertical direction.
        /// </summary>
        /// <param name="direction">Vector defining the camera's line of sight.</param>
        /// <param name="upVector">Vector defining the camera's vertical direction.</param>
        /// <param name="fit">If True, the camera is zoomed and panned to fit bounding box.</param>
        /// <param name="animate">Animates the transition of the camera/s.</param>
        /// <param name="margin">Margin around scene.</param>
        /// <param name="selectedOnly">True if fitBox is based only on selected entities.</param>
        public void SetView(Vector3D direction, Vector3D upVector, bool fit, bool animate, int margin = 10, bool selectedOnly = false)
        {
            GetActiveViewport().SetView(direction, upVector, fit, animate, margin, selectedOnly);
        }



        /// <summary>
        /// Retrieves the entities found at the specified mouse position.
        /// </summary>
        /// <param name="mousePos">Position of the mouse.</param>
        /// <param name="selectableOnly">If true, only considers selectable entities.</param>
        /// <returns>Index array containing the identifiers of all entities at mousePos.</returns>
        public int[] GetAllEntitiesUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            SetCurrentContext();

            if (GetActiveViewport().Contains(mousePos))
            {
                // An empty model returns an empty array without rendering a selection pass.
                if (Entities.Count == 0)
                    return new int[0];

                return GetEntityIndicesUnderCursor(mousePos, SelectionPass.Entity, selectableOnly);
            }
            return new int[0];
        }

        /// <summary>
        /// Retrieves the items found at the specified mouse position.
        /// </summary>
        /// <param name="mousePos">Position of the mouse.</param>
        /// <param name="selectableOnly">If true, only considers selectable entities.</param>
        /// <returns>Array containing all the items at mousePos.</returns>
        public SelectedItem[] GetAllItemsUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            SetCurrentContext();

            if (GetActiveViewport().Contains(mousePos))
            {
                if (Entities.Count == 0)
                    return new SelectedItem[0];

                return GetItemsUnderCursor(mousePos, ToSubItemKind(GetSelectionFilterType()), selectableOnly);
            }
            return new SelectedItem[0];
        }

        /// <summary>
        /// Retrieves the labels found at the specified mouse position.
        /// </summary>
        /// <param name="mousePos">Position of the mouse.</param>
        /// <param name="selectableOnly">If true, only considers selectable labels.</param>
        /// <returns>Index array containing the identifiers of all labels at mousePos.</returns>
        public int[] GetAllLabelsUnderMouseCursor(Point mousePos, bool selectableOnly = true)
        {
            SetCurrentContext();

            if (GetActiveViewport().Contains(mousePos))
            {
                // Label picking checks the viewport's inner labels, not Entities, for emptiness.
                if (GetActiveViewport().Labels.Count == 0)
                    return new int[0];

                return GetEntityIndicesUnderCursor(mousePos, SelectionPass.Label, selectableOnly);
            }
            return new int[0];
        }

        int[] GetEntityIndicesUnderCursor(Point mousePos, SelectionPass pickingCriteria, bool selectableOnly)
        {
            renderContext.MakeCurrent();

            Rectangle selectionBox = new Rectangle(mousePos.X - PickBoxSize / 2, mousePos.Y - PickBoxSize / 2, PickBoxSize, PickBoxSize);

            // Internal (partially selected) items are included only when assembly selection works
            // at leaf level.
            return GetVisibleIndices(GetActiveViewport(), selectionBox, false, GetRootEntities(), pickingCriteria, selectableOnly, false, GetAssemblySelectionType() == assemblySelectionType.Leaf);
        }

        SelectedItem[] GetItemsUnderCursor(Point mousePos, SelectionPass pickingCriteria, bool selectableOnly)
        {
            renderContext.MakeCurrent();
            bool showInternal = GetAssemblySelectionType() == assemblySelectionType.Leaf;
            var list = GetRootEntities();
            Rectangle selectionBox = new Rectangle(mousePos.X - PickBoxSize / 2, mousePos.Y - PickBoxSize / 2, PickBoxSize, PickBoxSize);

            // Sub-item passes reuse the same cache refresh as PickItemAt: the entity image must be
            // current before the inner image is read.
            if (pickingCriteria != SelectionPass.Edge && pickingCriteria != SelectionPass.Vertex && pickingCriteria != SelectionPass.Face)
                return GetVisibleItems(GetActiveViewport(), selectionBox, false, list, pickingCriteria, selectableOnly, false, showInternal);

            Viewport vpt = GetActiveViewport();
            if (vpt.Camera.ZBufferData.ChangedView(vpt.Camera.GetModelViewProjectionMatrix(false), showInternal) || selectableOnly != vpt.Camera.ZBufferData.SelectionImage.SelectableOnly)
            {                
                Dictionary<int, SelectedItem> addInfo = null;
                DrawForSelectionPass(vpt, list, vpt.DisplayMode, SelectionPass.Entity, ref addInfo, selectableOnly, false, showInternal);

                int frame, error;
                vpt.Camera.ZBufferData.CaptureBackbuffer(renderContext, vpt, GetActiveViewportIndex(), InstanceId, true, addInfo, selectableOnly, vpt.Camera.GetModelViewProjectionMatrix(false), new Rectangle(vpt.Location, vpt.Size), showInternal, out frame, out error, false);
                vpt.Camera.ZBufferData.SelectionImage.InnerSelectionImage = null;
            }

            return GetVisibleItems(GetActiveViewport(), selectionBox, false, list, pickingCriteria, selectableOnly, false, showInternal);
        }



        /// <summary>
        /// Retrieves the entities that are currently visible within a specified box.
        /// </summary>
        /// <param name="selectionBox">Box to search for the entities.</param>
        /// <param name="selectableOnly">If true, only considers selectable entities.</param>
        /// <returns>Index array containing the identifiers of all entities found within a specified box.</returns>
        public int[] GetAllVisibleEntities(Rectangle selectionBox, bool selectableOnly = true)
        {
            SetCurrentContext();

            return GetVisibleIndices(GetActiveViewport(), selectionBox, false, GetRootEntities(), SelectionPass.Entity, selectableOnly, false, false);
        }

        /// <summary>
        /// Retrieves the items that are currently visible within a specified box.
        /// </summary>
        /// <param name="selectionBox">Box to search for the items.</param>
        /// <param name="selectableOnly">If true, only considers selectable entities.</param>
        /// <returns>Array containing all the items found within a specified box.</returns>
        public SelectedItem[] GetAllVisibleItems(Rectangle selectionBox, bool selectableOnly = true)
        {
            SetCurrentContext();

            var list = GetRootEntities();
            bool showInternal = GetAssemblySelectionType() == assemblySelectionType.Leaf;

            return GetVisibleItems(GetActiveViewport(), selectionBox, false, list, ToSubItemKind(GetSelectionFilterType()), selectableOnly, false, showInternal);
        }

        /// <summary>
        /// Retrieves the labels that are currently visible within a specified box.
        /// </summary>
        /// <param name="selectionBox">Box to search for the labels.</param>
        /// <param name="selectableOnly">If true, only considers selectable labels.</param>
        /// <returns>Index array containing the identifiers of all labels found within a specified box.</returns>
        public int[] GetAllVisibleLabels(Rectangle selectionBox, bool selectableOnly = true)
        {
            SetCurrentContext();

            return GetVisibleIndices(GetActiveViewport(), selectionBox, false, Entities, SelectionPass.Label, selectableOnly, false, false);
        }



        bool IsLabelSelectionMode(SelectionPass pickingCriteria)
        {
            // These passes draw labels, so they are always redrawn and never served from the
            // cached entity image.
            return pickingCriteria == SelectionPass.BoundingBoxesOnly || pickingCriteria == SelectionPass.GeometryIndex || pickingCriteria == SelectionPass.Label;
        }

        int[] GetVisibleIndices<T>(Viewport viewport, Rectangle selectionBox, bool firstOnly, IList<T> entityCollection, SelectionPass pickingCriteria, bool selectableOnly, bool caching, bool showInternal) where T : Entity
        {
            Dictionary<int, SelectedItem> items;

            return GetVisibleIndicesFromBuffer(viewport, selectionBox, firstOnly, entityCollection, pickingCriteria, selectableOnly, caching, showInternal, out items);
        }

        internal SelectedItem[] GetVisibleItems<T>(Viewport viewport, Rectangle selectionBox, bool firstOnly, IList<T> entityCollection, SelectionPass pickingCriteria, bool selectableOnly, bool caching, bool showPartiallySelected) where T : Entity
        {
            Dictionary<int, SelectedItem> addInfo;
            int[] res = GetVisibleIndicesFromBuffer(viewport, selectionBox, firstOnly, entityCollection, pickingCriteria, selectableOnly, caching, showPartiallySelected, out addInfo);
            
            // A null index array means an empty collection and maps to an empty result, not null.
            if (res == null)
                return new SelectedItem[0];

            return ToSelectedItems(res, addInfo).ToArray();
        }

        int[] GetVisibleIndicesFromBuffer<T>(Viewport viewport, Rectangle selectionBox, bool firstOnly, IList<T> entityCollection, SelectionPass pickingCriteria, bool selectableOnly, bool caching, bool showPartiallySelected, out Dictionary<int, SelectedItem> items) where T : Entity
        {
            // Picking renders through the shared context, so it is refused while the environment
            // is locked for multithreaded work.
            if (isLocked)
                throw new EyeshotException(Translation.String("EnvironmentIsMultithreaded", "v2021"));

            renderContext.MakeCurrent();

            bool internalSelectionImage;
            int count;
            byte[] rgbValues;
            int stride, bpp;

            // Label passes count the viewport's labels; every other pass counts the given entity
            // collection.
            if (pickingCriteria == SelectionPass.Label)
                count = viewport.Labels.Count;
            else
                count = entityCollection.Count;

            items = null;

            // With nothing to pick, items stays null and null is returned instead of an empty
            // array.
            if (count == 0)
                return null;

            bool isLabel = IsLabelSelectionMode(pickingCriteria);
            // Any pass other than labels and whole entities (edges, faces, vertices) reads the
            // inner selection image.
            internalSelectionImage = !isLabel && pickingCriteria != SelectionPass.Entity;

            // A fresh draw is needed for labels, for a missing inner image, for polygon selection,
            // after a view change, or when the cached entity image was built with a different
            // selectableOnly value; otherwise the cached image and id map are reused.
            if (isLabel || (internalSelectionImage && viewport.Camera.ZBufferData.SelectionImage.InnerSelectionImage == null) || (ActionMode == actionType.SelectVisibleByPolygon || viewport.Camera.ZBufferData.ChangedView(viewport.Camera.GetModelViewProjectionMatrix(false), showPartiallySelected) || (!internalSelectionImage && selectableOnly != viewport.Camera.ZBufferData.SelectionImage.SelectableOnly)))
            {
                DrawForSelectionPass(viewport, entityCollection, viewport.DisplayMode, pickingCriteria, ref items, selectableOnly, caching, showPartiallySelected);

                if (pickingCriteria == SelectionPass.Entity || internalSelectionImage)
                {
                    rgbValues = viewport.Camera.ZBufferData.CaptureBackbuffer(renderContext, viewport, GetActiveViewportIndex(), InstanceId, true, items, selectableOnly, viewport.Camera.GetModelViewProjectionMatrix(false), new Rectangle(viewport.Location, viewport.Size), showPartiallySelected, out stride, out bpp, internalSelectionImage);
                }
                else
                {
                    // Labels are captured only inside the clipped box, so the returned image
                    // starts at the box corner.
                    ClipSelectionBox(viewport, ref selectionBox);

                    rgbValues = viewport.Camera.ZBufferData.CaptureBackbuffer(renderContext, viewport, GetActiveViewportIndex(), InstanceId, false, items, selectableOnly, null, selectionBox, showPartiallySelected, out stride, out bpp, false);
                    // Moving the box to the origin makes its coordinates match the cropped image
                    // rather than the screen.
                    selectionBox.Location = new Point(0, 0);

                    return renderContext.GetEntityIndicesFromBmp(selectionBox, firstOnly, rgbValues, bpp, stride);
                }
            }
            else
            {
                // The cached path must return the id map that goes with the image it reads, or ids
                // would resolve to the wrong items.
                if (internalSelectionImage)
                {
                    rgbValues = viewport.Camera.ZBufferData.SelectionImage.InnerSelectionImage;
                    items = (Dictionary<int, SelectedItem>)viewport.Camera.ZBufferData.SelectionImage.InnerIdItemsMap;
                }
                else
                {
                    rgbValues = viewport.Camera.ZBufferData.SelectionImage.Image;
                    items = (Dictionary<int, SelectedItem>)viewport.Camera.ZBufferData.SelectionImage.IdItemsMap;
                }
                stride = viewport.Camera.ZBufferData.SelectionImage.Stride;
                bpp = viewport.Camera.ZBufferData.SelectionImage.Bpp;
            }

            return GetVisibleEntitiesFromBackBuffer(viewport, rgbValues, stride, bpp, selectionBox, firstOnly);
        }



        List<SelectedItem> ToSelectedItems(int[] ids, Dictionary<int, SelectedItem> addInfos)
        {
            List<SelectedItem> items = new List<SelectedItem>(ids.Length);

            // With no id map the list is empty, so callers that index [0] need the map to exist
            // whenever an id was found.
            if (addInfos != null)
            {
                for (int i = 0; i < ids.Length; i++)
                    items.Add(addInfos[ids[i]]);
            }

            return items;
        }



        protected internal virtual int[] GetVisibleEntitiesFromBackBuffer(Viewport viewport, byte[] rgbValues, int stride, int bpp, Rectangle selectionBox, bool firstOnly)
        {
            // Clipping happens in screen coordinates before the conversion to viewport
            // coordinates.
            ClipSelectionBox(viewport, ref selectionBox);

            selectionBox.Location = viewport.ScreenToViewport(selectionBox.Location);
            // A box wholly outside the viewport clips to zero or negative size and yields no hits.
            if (selectionBox.X < 0 || selectionBox.Y < 0 || selectionBox.Width <= 0 || selectionBox.Height <= 0)
                return new int[0];

            return renderContext.GetEntityIndicesFromBmp(selectionBox, firstOnly, rgbValues, bpp, stride);
        }



        void ClipSelectionBox(Viewport viewport, ref Rectangle selectionBox)
        {
            // A box past the left edge loses its overhang; X -3 with width 10 becomes X 0 with
            // width 7.
            if (selectionBox.X < 0)
            {
                selectionBox.Width = selectionBox.Width + selectionBox.X;
                selectionBox.X = 0;
            }
            else
                if (selectionBox.Right > viewport.Location.X + viewport.Size.Width - 1)
                selectionBox.Width = viewport.Location.X + viewport.Size.Width - selectionBox.X;

            if (selectionBox.Y < 0)
            {
                selectionBox.Height = selectionBox.Height + selectionBox.Y;
                selectionBox.Y = 0;
            }
            else
                if (selectionBox.Bottom > viewport.Location.Y + viewport.Size.Height - 1)
                selectionBox.Height = viewport.Location.Y + viewport.Size.Height - selectionBox.Y;
        }

        #endregion



        #region GetPixel

        /// <summary>
        /// Retrieves the color of the specified pixel.
        /// </summary>
        /// <param name="x">X coordinate of the pixel.</param>
        /// <param name="y">Y coordinate of the pixel.</param>
        /// <returns>The color at the specified coordinates.</returns>
        public System.Drawing.Color GetPixel(int x, int y)
        {
            return renderContext.GetPixel(x, y);
        }

        #endregion



        #region CopyTo

        /// <summary>
        /// Copies the environment's contents to the destination environment provided.
        /// </summary>
        /// <param name="destination">The destination environment.</param>
        /// <param name="replaceRootBlock">Flag specifying if the destination environment root block's content is to be substituted with this environment root block.</param>
        public virtual void CopyTo(Environment destination, bool replaceRootBlock = true)
        {
            // The destination needs at least one viewport because labels are copied into its last
            // viewport.
            if (destination.viewports.Count == 0)
                destination.viewports.Add(new Viewport());
            
            foreach (LinePattern lt in LineTypes)
            {
                // Resources are matched by name; a destination entry with the same name is kept
                // and the source copy is skipped.
                if (!destination.LineTypes.Contains(lt.Name))
                    destination.LineTypes.Add((LinePattern)lt.Clone());
            }

            foreach (HatchPattern hp in HatchPatterns)
            {
                if (!destination.HatchPatterns.Contains(hp.Name))
                    destination.HatchPatterns.Add((HatchPattern)hp.Clone());
            }

            foreach (TextStyle ts in TextStyles)
            {
                if (!destination.TextStyles.Contains(ts.Name))
                    destination.TextStyles.Add((TextStyle)ts.Clone());
            }

            foreach (Material mat in Materials)
            {
                if (!destination.Materials.Contains(mat.Name))
                    destination.Materials.Add((Material)mat.Clone());
            }

            // Labels are always cloned and appended, with no name check, so copying twice
            // duplicates them.
            foreach (devDept.Eyeshot.Control.Labels.Label lb in GetActiveViewport().Labels)
            {
                destination.GetActiveViewport().Labels.Add((devDept.Eyeshot.Control.Labels.Label)lb.Clone());
            }

            foreach (Layer ly in Layers)
            {
                if (!destination.Layers.Contains(ly.Name))
                    destination.Layers.Add((Layer)ly.Clone());
            }

            foreach (Block b in Blocks)
            {
                // When the root block is replaced, the source root is skipped here and put in
                // place of the destination root below.
                if (!(b.Name.Equals(Blocks.RootBlockName) && replaceRootBlock) && !destination.Blocks.Contains(b.Name))
                    destination.Blocks.Add((Block)b.Clone());
            }

            if (replaceRootBlock)
                destination.Blocks[destination.Blocks.IndexOf(destination.RootBlock)] = (Block)this.Blocks.GetInnerRootBlock().Clone();

            destination.UpdateBoundingBox();
        }

        #endregion



        /// <summary>
        /// Recomputes the extents of the scene (the overriding box when scene extents are
        /// overridden, else the box around the entities), then fits the near and far planes to
        /// them and redraws.
        /// </summary>
        public void UpdateBoundingBox()
        {
            if (BoundingBox.OverrideSceneExtents)
            {
                BoundingBox.SceneBoxMin = BoundingBox.Min;
                BoundingBox.SceneBoxMax = BoundingBox.Max;
            }
            else
            {
                Entities.UpdateBoundingBox();
                BoundingBox.SceneBoxMin = Entities.BoxMin;
                BoundingBox.SceneBoxMax = Entities.BoxMax;
            }

            AdjustNearAndFarPlanes();
            Invalidate();
        }

        #region Purge

        /// <summary>
        /// Purges unused items from Layers, Blocks, Materials, TextStyles, LineTypes and HatchPatterns.
        /// </summary>
        public void Purge()
        {
            // The current block context is reset before the collections are rebuilt, so nothing
            // stays bound to a block that may be removed.
            ClearCurrentBlockReferences(true);

            LayerKeyedCollection layers;
            BlockKeyedCollection blocks;
            MaterialKeyedCollection materials;
            TextStyleKeyedCollection textStyles;
            LineTypeKeyedCollection lineTypes;
            HatchPatternKeyedCollection hatchPatterns;

            // Builds new collections holding only the resources that entities reference, then
            // swaps them in together to keep them consistent.
            UtilityEx.CopyUsedResources(this.Entities, this.Layers, this.Blocks, this.Materials, this.TextStyles, this.LineTypes, this.HatchPatterns, out layers, out blocks, out materials, out textStyles, out lineTypes, out hatchPatterns, true, true);

            this.Layers = layers;
            this.Blocks = blocks;
            this.Materials = materials;
            this.TextStyles = textStyles;
            this.LineTypes = lineTypes;
            this.HatchPatterns = hatchPatterns;
        }

        #endregion

        #endregion



        #region Properties

        /// <summary>
        /// Keyboard shortcuts.
        /// </summary>
        [System.ComponentModel.Category("Environment"), System.ComponentModel.Description("Keyboard shortcuts.")]
        public ShortcutKeysSettings ShortcutKeys
        {
            get { return shortcutKeys; }
            set { shortcutKeys = value; }
        }

        /// <summary>
        /// Used by the designer: the property is serialized only when the settings differ from
        /// their defaults.
        /// </summary>
        bool ShouldSerializeShortcutKeys()
        {
            return ShortcutKeys.ShouldSerialize();
        }

        internal void ResetShortcutKeys()
        {
            ShortcutKeys = new ShortcutKeysSettings();
        }

        #region Private

        /// <summary>
        /// Makes the control's render context current, so that picking can draw into and read its
        /// back buffer.
        /// </summary>
        internal void SetCurrentContext()
        {
            if (renderContext != null)
                renderContext.MakeCurrent();
        }

        /// <summary>
        /// Asks the running background work to stop.
        /// </summary>
        public void CancelWork()
        {
            backgroundWorker.CancelAsync();
        }

        /// <summary>
        /// Repaints the control at once after an editing shortcut changed the entities.
        /// </summary>
        internal void RefreshEntities()
        {
            Invalidate();
            Update();
        }

        void RotateView(double degreeAngle, bool setCamera, bool rotateY)
        {
            if (viewports.Count == 0)
                return;

            Viewport vpt = GetActiveViewport();
            Camera camera = vpt.Camera;
            // When set, rotation pivots on the point under the viewport centre.
            if (setCamera)
            {
                // set rotation center to be the center of projeciton
                vpt.SetRotationCenterToCenterOfProjection(vpt.Size.Width / 2, vpt.Size.Height / 2);
            }
            // Turntable mode takes integer pixel-style steps, so fractional angles are truncated;
            // 2.7 degrees becomes -2.
            if (vpt.Rotate.RotationMode == rotationType.Turntable)
            {
                // rotate
                if (rotateY)
                    RotateCamera(0, (int)(-degreeAngle), false);
                else
                    RotateCamera((int)(-degreeAngle), 0, false);
            }
            else
            {
                Vector3D axis;
                if (rotateY)
                    axis = Vector3D.AxisY;
                else
                    axis = Vector3D.AxisZ;

                Point3D position;
                Quaternion rotation;
                double distToRotatingCenter;
                // Other modes rotate about the Y axis for up and down and about the Z axis for
                // left and right, around the rotation center.
                camera.Rotate(vpt.GetViewFrame(), vpt.Rotate.RotationCenter, axis, degreeAngle, true, false, out position, out rotation, out distToRotatingCenter);
            }

            // Near and far planes follow the new camera so geometry is not clipped.
            AdjustNearAndFarPlanes();

            RaiseCameraChanged(GetActiveViewportIndex());
        }



        public virtual void ZoomCamera(int dy, bool animate)
        {
            GetActiveViewport().ZoomCamera(dy, animate);
        }

        void ZoomBy(int amount, bool setCamera)
        {
            if (viewports.Count == 0)
                return;

            // Public calls reset the depth range first and mark the selection buffer dirty
            // afterwards; keyboard calls pass false because OnKeyDown resets the range itself.
            if (setCamera)
                GetActiveViewport().Camera.InvalidateZRange(true);

            ZoomCamera(amount, false);
            AdjustNearAndFarPlanes();

            if (setCamera)
                GetActiveViewport().Camera.ZBufferData.Dirty = true;
        }



        void PanBy(Point panPoint, bool setCamera)
        {
            if (viewports.Count == 0)
                return;

            if (setCamera)
                GetActiveViewport().Camera.InvalidateZRange(true);

            PanCamera(new Point(0, 0), panPoint, false);
            AdjustNearAndFarPlanes();
        }

        #endregion

        #endregion

        #region Zoom Printer Tab Methods

        /// <summary>
        /// Zooms in on an object in the model.
        /// </summary>
        /// <param name="amount">Zoob by an amount equal to [amount] pixels.</param>
        public void ZoomIn(int amount)
        {
            ZoomInBy(amount, true);
        }

        void ZoomInBy(int amount, bool setCamera)
        {
            ZoomBy(amount, setCamera);
        }

        /// <summary>
        /// Zooms out on an object in the model.
        /// </summary>
        /// <param name="amount">Zoom by an amount equal to [amount] pixels.</param>
        public void ZoomOut(int amount)
        {
            ZoomOutBy(amount, true);
        }

        void ZoomOutBy(int amount, bool setCamera)
        {
            // Zoom out is zoom in with the amount negated; the same pattern is used for left, up
            // and down.
            ZoomInBy(-amount, setCamera);
        }

        #endregion

        #region Pan Printer Tab Methods

        /// <summary>
        /// Pans left around an object in the model.
        /// </summary>
        /// <param name="amount">Pan by an amount equal to [amount] pixels.</param>
        public void PanLeft(int amount)
        {
            PanLeftBy(amount, true);
        }

        void PanLeftBy(int amount, bool setCamera)
        {
            PanRightBy(-amount, setCamera);
        }

        /// <summary>
        /// Pans right around an object in the model.
        /// </summary>
        /// <param name="amount">Pan by an amount equal to [amount] pixels.</param>
        public void PanRight(int amount)
        {
            PanRightBy(amount, true);
        }

        void PanRightBy(int amount, bool setCamera)
        {
            PanBy(new Point(amount, 0), setCamera);
        }

        /// <summary>
        /// Pans down around an object in the model.
        /// </summary>
        /// <param name="amount">Pan by an amount equal to [amount] pixels.</param>
        public void PanDown(int amount)
        {
            PanDownBy(amount, true);
        }

        void PanDownBy(int amount, bool setCamera)
        {
            PanBy(new Point(0, amount), setCamera);
        }

        /// <summary>
        /// Pans up around an object in the model.
        /// </summary>
        /// <param name="amount">Pan by an amount equal to [amount] pixels.</param>
        public void PanUp(int amount)
        {
            PanUpBy(amount, true);
        }

        void PanUpBy(int amount, bool setCamera)
        {
            PanDownBy(-amount, setCamera);
        }

        #endregion

        #region Rotate Printer Tab Methods

        internal void RotateLeftBy(double amount, bool setCamera)
        {
            RotateRightBy(-amount, setCamera);
        }

        internal void RotateRightBy(double amount, bool setCamera)
        {
            RotateView(amount, setCamera, false);
        }

        internal void RotateDownBy(double amount, bool setCamera)
        {
            RotateUpBy(-amount, setCamera);
        }

        internal void RotateUpBy(double amount, bool setCamera)
        {
            RotateView(amount, setCamera, true);
        }

        #endregion



        #region OnKeyDown

        /// <summary>
        /// True while a rotation key keeps rotating, so a repeated key does not move the pivot.
        /// </summary>
        private bool isKeyRotationActive;

        /// <summary>
        /// The keys held down, so a key that repeats is told from a new press.
        /// </summary>
        private readonly PressedKeys pressedKeys = new PressedKeys();

        /// <summary>
        /// The keyboard navigation started by a navigation key.
        /// </summary>
        private readonly NavigationState navigationState = new NavigationState();

        /// <summary>
        /// Moves the navigated camera one step along the navigation keys held (forward and back
        /// along the view, left and right, up and down along the camera axes), each step longer
        /// by the navigation acceleration of the active viewport.
        /// </summary>
        private void ContinueNavigation()
        {
            Camera camera = navigationState.Camera;
            if (camera == null)
                return;

            camera.GetFrame(out _, out Vector3D xAxis, out Vector3D yAxis, out Vector3D zAxis);

            Vector3D step = new Vector3D(0, 0, 0);
            if (navigationState.Keys.IsPressed(ShortcutKeys.NavigationForward & Keys.KeyCode))
                step = step - zAxis;
            if (navigationState.Keys.IsPressed(ShortcutKeys.NavigationBackward & Keys.KeyCode))
                step = step + zAxis;
            if (navigationState.Keys.IsPressed(ShortcutKeys.NavigationRight & Keys.KeyCode))
                step = step + xAxis;
            if (navigationState.Keys.IsPressed(ShortcutKeys.NavigationLeft & Keys.KeyCode))
                step = step - xAxis;
            if (navigationState.Keys.IsPressed(ShortcutKeys.NavigationUp & Keys.KeyCode))
                step = step + yAxis;
            if (navigationState.Keys.IsPressed(ShortcutKeys.NavigationDown & Keys.KeyCode))
                step = step - yAxis;

            step = step * navigationState.Speed;
            camera.Move(step.X, step.Y, step.Z);
            navigationState.Speed += GetActiveViewport().Navigation.Acceleration;

            AdjustNearAndFarPlanes();
            Invalidate();
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            pressedKeys.Release(e.KeyCode, e.Modifiers);

            base.OnKeyUp(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (viewports.Count > 0)
            {
                bool changed;
                Viewport vpt = GetActiveViewport();
                changed = false;

                if (vpt.Zoom.Enabled)
                {
                    ZoomDirection zoom = GetZoomDirection(e);
                    if (zoom != ZoomDirection.None)
                    {
                        // The depth range is reset only on the first press, not on auto-repeat, so
                        // a held key does not reset it every step.
                        if (!pressedKeys.IsPressed(e.KeyCode))
                            vpt.Camera.InvalidateZRange(true);

                        if (zoom == ZoomDirection.In)
                        {
                            ZoomInBy(vpt.Zoom.KeysStep, false);
                            changed = true;
                        }
                        else if (zoom == ZoomDirection.Out)
                        {
                            ZoomOutBy(vpt.Zoom.KeysStep, false);
                            changed = true;
                        }
                    }
                }

                // Only one of zoom, pan and rotate runs per key press, in that order of priority.
                if (!changed && vpt.Pan.Enabled)
                {
                    PanRotateDirection pan = GetPanDirection(e);
                    if (pan != PanRotateDirection.None)
                    {
                        if (!pressedKeys.IsPressed(e.KeyCode))
                            vpt.Camera.InvalidateZRange(true);

                        switch (pan)
                        {
                            case PanRotateDirection.Left:
                                PanLeftBy(vpt.Pan.KeysStep, false);
                                changed = true;
                                break;
                            case PanRotateDirection.Right:
                                PanRightBy(vpt.Pan.KeysStep, false);
                                changed = true;
                                break;
                            case PanRotateDirection.Up:
                                PanUpBy(vpt.Pan.KeysStep, false);
                                changed = true;
                                break;
                            case PanRotateDirection.Down:
                                PanDownBy(vpt.Pan.KeysStep, false);
                                changed = true;
                                break;
                        }
                    }
                }

                if (!changed && vpt.Rotate.Enabled)
                {
                    PanRotateDirection rotate = GetRotateDirection(e);
                    if (rotate != PanRotateDirection.None)
                    {
                        // The pivot is re-centred on a new press or after rotation stopped;
                        // isKeyRotationActive marks an active key rotation.
                        if (!pressedKeys.IsPressed(e.KeyCode) || !isKeyRotationActive)
                            vpt.SetRotationCenterToCenterOfProjection(vpt.Size.Width / 2, vpt.Size.Height / 2);

                        isKeyRotationActive = true;
                    }

                    switch (rotate)
                    {
                        case PanRotateDirection.Left:
                            RotateLeftBy(vpt.Rotate.KeysStep, false);
                            changed = true;
                            break;
                        case PanRotateDirection.Right:
                            RotateRightBy(vpt.Rotate.KeysStep, false);
                            changed = true;
                            break;
                        case PanRotateDirection.Up:
                            // Rotate-up calls RotateDownBy and rotate-down calls RotateUpBy, so
                            // the applied angle sign is reversed from the key name.
                            RotateDownBy(vpt.Rotate.KeysStep, false);
                            changed = true;
                            break;
                        case PanRotateDirection.Down:
                            RotateUpBy(vpt.Rotate.KeysStep, false);
                            changed = true;
                            break;
                    }
                }
                else
                {
                    isKeyRotationActive = false;
                }

                // The press is recorded after the repeat checks above, so IsPressed reports only
                // keys held from an earlier event.
                pressedKeys.Press(e.KeyCode, e.Modifiers);

                // Navigation starts only when no other key action ran and no navigation is active
                // yet.
                if (!changed && IsNavigationKey(e.KeyCode) && !e.Handled && navigationTimer == null)
                {
                    vpt.Camera.StartNavigation(this, pressedKeys, navigationState, 1d);
                    changed = true;
                    isNavigationTimerActive = true;
                }

                if (e.KeyData == ShortcutKeys.UngroupSelection && !e.Handled)
                {
                    foreach (Entity ent in Entities)
                    {
                        if (ent.Selected && ent.GroupIndex != -1)
                        {
                            CurrentBlock.Ungroup(ent.GroupIndex);
                            // Only the first selected grouped entity's group is dissolved per key
                            // press.
                            break;
                        }
                    }
                    RefreshEntities();
                    // Editing shortcuts refresh on their own, so changed is cleared to avoid
                    // saving a view entry.
                    changed = false;
                    e.Handled = true;
                }
                else if (e.KeyData == ShortcutKeys.SelectAll && !e.Handled)
                {
                    Entities.SelectAll();
                    RefreshEntities();
                    changed = false;
                    e.Handled = true;
                }
                else if (e.KeyData == ShortcutKeys.InvertSelection && !e.Handled)
                {
                    Entities.InvertSelection();
                    RefreshEntities();
                    changed = false;
                    e.Handled = true;
                }
                else if (e.KeyData == ShortcutKeys.ZoomFit && !e.Handled)
                {
                    ZoomFit();
                    RefreshEntities();
                    changed = false;
                    e.Handled = true;
                }
                else if (e.KeyData == ShortcutKeys.CutSelection && !e.Handled)
                {
                    Entities.CutSelection();
                    AdjustNearAndFarPlanes();
                    RefreshEntities();
                    changed = false;
                    e.Handled = true;
                }
                else if (e.KeyData == ShortcutKeys.CopySelection && !e.Handled)
                {
                    // After a paint error the copy shortcut puts the library version and
                    // diagnostic text on the clipboard instead of copying entities; clipboard
                    // failures are ignored and the key is left unhandled.
                    if (IsErrorInPaint())
                    {
                        AssemblyName assemblyName = Assembly.GetAssembly(typeof(Environment)).GetName();
                        try
                        {
                            Clipboard.SetText(StringTable.GetString(-908597589) + assemblyName.Version?.ToString() + System.Environment.NewLine + DiagnosticInfo);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        Entities.CopySelection();
                        e.Handled = true;
                    }
                }
                else if (e.KeyData == ShortcutKeys.PasteSelection && !e.Handled)
                {
                    Entities.Paste();
                    AdjustNearAndFarPlanes();
                    RefreshEntities();
                    changed = false;
                    e.Handled = true;
                }
                else if (e.KeyData == ShortcutKeys.GroupSelection && !e.Handled)
                {
                    CurrentBlock.GroupSelection();
                    RefreshEntities();
                    changed = false;
                    e.Handled = true;
                }
                else if (e.KeyData == ShortcutKeys.DeleteSelection && !e.Handled)
                {
                    Entities.DeleteSelected();
                    // Extents are recomputed after deletion so the near and far planes and fit use
                    // the remaining geometry.
                    GetActiveViewport().UpdateExtents(Entities, false, false, BoundingBox.OverrideSceneExtents);
                    AdjustNearAndFarPlanes();
                    GetActiveViewport().Camera.InvalidateZRange(true);
                    RefreshEntities();
                    changed = false;
                    e.Handled = true;
                }
                else if (e.KeyData == ShortcutKeys.CancelBackgroundWork && !e.Handled)
                {
                    CancelWork();
                    e.Handled = true;
                }
                else if (IsNavigationKey(e.KeyCode))
                {
                    ContinueNavigation();
                }

                if (changed)
                {
                    // Each camera change from a key saves a view so it can be returned to.
                    GetActiveViewport().SavedViews.Save();
                    Invalidate();
                }
            }

            base.OnKeyDown(e);
        }

        bool IsNavigationKey(Keys key)
        {
            return GetActiveViewport().Navigation.Mode != Camera.navigationType.None && (key == ShortcutKeys.NavigationBackward || key == ShortcutKeys.NavigationDown || key == ShortcutKeys.NavigationUp || key == ShortcutKeys.NavigationForward || key == ShortcutKeys.NavigationLeft || key == ShortcutKeys.NavigationRight);
        }

        PanRotateDirection GetRotateDirection(KeyEventArgs e)
        {
            PanRotateDirection direction = PanRotateDirection.None;

            if (e.KeyData == ShortcutKeys.RotateUp)
                direction = PanRotateDirection.Up;
            else if (e.KeyData == ShortcutKeys.RotateDown)
                direction = PanRotateDirection.Down;
            else if (e.KeyData == ShortcutKeys.RotateRight)
                direction = PanRotateDirection.Right;
            else if (e.KeyData == ShortcutKeys.RotateLeft)
                direction = PanRotateDirection.Left;

            return direction;
        }

        ZoomDirection GetZoomDirection(KeyEventArgs e)
        {
            ZoomDirection direction = ZoomDirection.None;

            if (e.KeyData == ShortcutKeys.ZoomIn)
                direction = ZoomDirection.In;
            else if (e.KeyData == ShortcutKeys.ZoomOut)
                direction = ZoomDirection.Out;

            return direction;
        }

        PanRotateDirection GetPanDirection(KeyEventArgs e)
        {
            PanRotateDirection direction = PanRotateDirection.None;

            if (e.KeyData == ShortcutKeys.PanUp)
                direction = PanRotateDirection.Up;
            else if (e.KeyData == ShortcutKeys.PanDown)
                direction = PanRotateDirection.Down;
            else if (e.KeyData == ShortcutKeys.PanRight)
                direction = PanRotateDirection.Right;
            else if (e.KeyData == ShortcutKeys.PanLeft)
                direction = PanRotateDirection.Left;

            return direction;
        }

        #endregion



        #region IsInputKey

        protected override bool IsInputKey(Keys keyData)
        {
            // This key combination moves focus to the previous viewport; from the first viewport
            // it is only accepted.
            if (keyData == (Keys.LButton | Keys.Back | Keys.Shift)) // workaround on Environment 2015 SP1
            {
                if (GetActiveViewportIndex() == 0)
                    return true;

                for (int i = viewports.Count - 1; i > 0; i--)
                {
                    if (GetActiveViewportIndex() == i)
                    {
                        SetActiveViewportIndex(i - 1);
                        Invalidate();
                        return true;
                    }
                }
            }
            else if (keyData == Keys.Tab)
            {
                // Tab moves to the next viewport and stays on the last one, so the control keeps
                // focus instead of tabbing away.
                if (GetActiveViewportIndex() == viewports.Count - 1)
                    return true;

                for (int i = 0; i < viewports.Count - 1; i++)
                {
                    if (GetActiveViewportIndex() == i)
                    {
                        SetActiveViewportIndex(i + 1);
                        Invalidate();
                        return true;
                    }
                }
            }

            // ZOOM and PAN keys will work only when the appropriate ZOOM/PAN is enabled (for each viewport)
            if (pressedKeys.IsPressed(modifierKeys.Ctrl))
            {
                if (GetActiveViewport().Zoom.Enabled)
                {
                    if (keyData == ShortcutKeys.ZoomIn || keyData == ShortcutKeys.ZoomOut)
                        return true;
                }

                if (GetActiveViewport().Pan.Enabled)
                {
                    if (keyData == ShortcutKeys.PanUp || keyData == ShortcutKeys.PanDown || keyData == ShortcutKeys.PanLeft || keyData == ShortcutKeys.PanRight)
                        return true;
                }
            }
            else
            {
                if (GetActiveViewport().Rotate.Enabled)
                {
                    if (keyData == ShortcutKeys.RotateUp || keyData == ShortcutKeys.RotateDown || keyData == ShortcutKeys.RotateLeft || keyData == ShortcutKeys.RotateRight)
                        return true;
                }
            }

            return false;
        }

        #endregion
    }
}
