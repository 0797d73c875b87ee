using devDept.Eyeshot.Entities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Control.Labels;
using System.Xml.Serialization;
using System.ComponentModel.Design.Serialization;
using System.CodeDom;

namespace devDept.Eyeshot
{
	/// <summary>
	/// Base class for all environments in Eyeshot.
	/// </summary>
	public abstract partial class Environment : EnvironmentBase
	{
		#region Picking

		/// <summary>
		/// Gets the first entity selected by the user.
		/// </summary>
		/// <param name="viewport">The "Viewport" where the search is performed.</param>
		/// <param name="mousePos">The mouse 2D coordinates. The bottom left corner of the control is the origin.</param>
		/// <param name="entities">The array of "Entity" where the search is performed.</param>
		/// <param name="displayMode">The "DisplayMode" for the selection.</param>
		/// <param name="pickMode">The search mode for the selection.</param>
		/// <param name="selectableOnly">Only entities with Selectable = true are picked.</param>
		/// <param name="visibleOnly">Select just the entities with Visible = true.</param>
		/// <param name="leafOnly">Just Leaf entities. One for the whole Block otherwise.</param>
		/// <returns>A "SelectedItem" that is the picked "Entity", or null if no Entity is found.</returns>
		internal SelectedItem PickItem<T>(Viewport viewport, Point mousePos, IList<T> entities, displayType displayMode, PickMode pickMode, bool selectableOnly, bool visibleOnly, bool leafOnly) where T : Entity
		{
			Dictionary<int, SelectedItem> idItems = null;
			int index;

			// Every other mode goes directly to the box lookup, which rebuilds the cache itself
			// when it needs to.
			if (pickMode != PickMode.AllAboveChosenPoint && pickMode != PickMode.FirstAboveChosenPoint && pickMode != PickMode.AllBelowChosenPoint)
			{
				index = PickFirstIndex(viewport, mousePos, entities, pickMode, selectableOnly, visibleOnly, leafOnly, out idItems);
				if (index < 0) return null; // no hits
				// ToSelectedItems returns an empty list when idItems is null, so [0] would throw
				// in that case. This path relies on a hit always coming with a map.
				return ToSelectedItems(new[] { index }, idItems)[0];
			}

			// The above, below and first-above modes read from the cached full-viewport selection
			// image. This block rebuilds that image first whenever the camera matrix, the leaf
			// setting or the Selectable filter differs from what the cache was built with.
			if (viewport.Camera.jbi().ChangedView(viewport.Camera.GetModelViewProjectionMatrix(false), leafOnly) || selectableOnly != viewport.Camera.jbi().SelectionImage.SelectableOnly)
			{
				RenderForSelection(viewport, entities, GetActiveDisplayMode(), PickMode.Item, ref idItems, selectableOnly, visibleOnly, leafOnly);

				var worldViewProj = viewport.Camera.GetModelViewProjectionMatrix(false);
				int dummy1;
				int dummy2;

				viewport.Camera.jbi().CaptureBackbuffer(renderContext, viewport, GetActiveViewportIndex(), InstanceId, true, idItems, selectableOnly, worldViewProj,
					new Rectangle(viewport.Location, viewport.Size), leafOnly, out dummy1, out dummy2, false);

				// Clearing the inner image makes the next GetIndicesFromSelection call rebuild it
				// from the new capture, so inner results always match the refreshed main image.
				viewport.Camera.jbi().SelectionImage.InnerSelectionImage = null; // Forces recalculation of inner selection image.
			}

			// Called only after the cache is current, so the point-mode lookup reads up-to-date
			// pixels and ids.
			index = PickFirstIndex(viewport, mousePos, entities, pickMode, selectableOnly, visibleOnly, leafOnly, out idItems);

			return index < 0 ? null : ToSelectedItems(new[] { index }, idItems)[0];
		}

		/// <summary>
		/// Performs selection algorithm.
		/// </summary>
		/// <typeparam name="T">The "Entity" type.</typeparam>
		/// <param name="viewport">The "Viewport" where the search is performed.</param>
		/// <param name="mousePos">The mouse 2D coordinates. The bottom left corner of the control is the origin.</param>
		/// <param name="entities">The array of "Entity" where the search is performed.</param>
		/// <param name="pickMode">The search mode for the selection.</param>
		/// <param name="selectableOnly">Only entities with Selectable = true are picked.</param>
		/// <param name="visibleOnly">Select just the entities with Visible = true.</param>
		/// <param name="leafOnly">Only leaf entities are selectable? If set to false only one of the entities in the assembly (the first one) is selectable.</param>
		/// <param name="idItems">Dictionary that associates parent Entity with child items.</param>
		/// <returns>Returns the index of the selected Entity.</returns>
		private int PickFirstIndex<T>(Viewport viewport, Point mousePos, IList<T> entities, PickMode pickMode, bool selectableOnly, bool visibleOnly, bool leafOnly, out Dictionary<int, SelectedItem> idItems) where T : Entity
		{
			CheckViewports();

			int result = -1;
			idItems = null;

			if (viewport.Contains(mousePos))
			{
				renderContext.MakeCurrent();

				int boxSize = PickBoxSize;
				// The lowest-above and lowest-below modes use a 2-pixel box, so only the item
				// right at the cursor counts and not its neighbours.
				if (pickMode == PickMode.LowestAboveChosenPoint || pickMode == PickMode.LowestBelowChosenPoint) boxSize = 2;

				// The box is centred on the cursor. With PickBoxSize 5, a click at (100,100) gives
				// the box (98,98,5,5), because integer division turns 5/2 into 2.
				var pickBox = new Rectangle(mousePos.X - boxSize / 2, mousePos.Y - boxSize / 2, boxSize, boxSize);
				int[] indices = GetIndicesFromSelection(viewport, pickBox, true, entities, pickMode, selectableOnly, visibleOnly, leafOnly, out idItems);

				// Only the first index is used. Its order follows GetEntityIndicesFromBmp.
				if (indices != null && indices.Length > 0) result = indices[0];
			}

			return result;
		}

		/// <summary>
		/// Get selected item from the face (returns the face itself, not the assembly).
		/// </summary>
		internal int GetHitPoint(IFace face, Point mousePos, out Point3D hitPoint, out int triangleIndex)
		{
			IList<HitTriangle> hits = GetHitTriangles(face, mousePos);

			// The first hit is the one closest to the viewer. With no hit, the point is the origin
			// and the triangle index is -1.
			if (hits.Count > 0)
			{
				hitPoint = hits[0].IntersectionPoint;
				triangleIndex = hits[0].TriangleIndex;
			}
			else
			{
				hitPoint = new Point3D();
				triangleIndex = -1;
			}

			return hits.Count;
		}

		internal int GetHitPoint(SelectedItem item, Point mousePos, out Point3D hitPoint, out int triangleIndex)
		{
			IList<HitTriangle> hits = GetHitTriangles(item, mousePos);

			if (hits.Count > 0)
			{
				hitPoint = hits[0].IntersectionPoint;
				triangleIndex = hits[0].TriangleIndex;
			}
			else
			{
				hitPoint = new Point3D();
				triangleIndex = -1;
			}

			return hits.Count;
		}

		internal IList<HitTriangle> GetHitTriangles(IFace face, Point mousePos)
		{
			return GetHitTriangles(new SelectedItem((Entity)face), mousePos);
		}

		/// <summary>
		/// Finds the closest triangle on the face (first if assembly) under the mouse.
		/// </summary>
		/// <param name="item">The SelectedItem.</param>
		/// <param name="mousePos">The mouse 2D coordinates. The bottom left corner of the control is the origin.</param>
		/// <returns>The list of found entities. The first one is the closest to the viewer.</returns>
		internal IList<HitTriangle> GetHitTriangles(SelectedItem item, Point mousePos)
		{
			// A null item returns null, not an empty list. The GetHitPoint overloads read Count
			// with no null check.
			if (item == null) return null;

			// Throws if the item, or for nested items its outermost block reference, is not a
			// top-level entity of this environment.
			EnsureItemInEntities(item);

			var segment = new Segment3D();
			Viewport viewport = GetActiveViewport();
			Transformation transformation;

			var viewFrame = viewport.GetViewFrame();

			Point location;
			viewport.pya(new Point(mousePos.X, mousePos.Y), out location);
			var size = viewport.Size;
			// The mouse Y is flipped so the origin sits at the bottom left, as the unprojection
			// expects.
			location.Y = size.Height - location.Y; // viewport coordinates

			double x;
			double y;
			double z;
			// Depth 0 and depth 1 give the near and far points of the ray under the cursor.
			// Triangles are tested against this segment.
			viewport.pyj(viewFrame, location.X, location.Y, 0, out x, out y, out z); // convert pixels to world coordinates

			segment.P0.X = x;
			segment.P0.Y = y;
			segment.P0.Z = z;

			viewport.pyj(viewFrame, location.X, location.Y, 1.0, out x, out y, out z); // convert pixels to world coordinates

			segment.P1.X = x;
			segment.P1.Y = y;
			segment.P1.Z = z;

			// The segment is in world space. The transforms of the parent block references,
			// preceded by any current transformation, place the face's triangles in that same
			// space.
			transformation = Entities.GetStackTransformation(item.Parents);

			if (Entities.CurrentTransformation != null) transformation = Entities.CurrentTransformation * transformation;

			return (item.Item as IFace).FindClosestTriangle(transformation, segment);
		}

		/// <summary>
		/// Checks that the given selected item (or its outermost block reference) belongs to the entities; throws otherwise.
		/// </summary>
		private bool EnsureItemInEntities(SelectedItem item)
		{
			// On level 0
			if (item.Parents.Count == 0)
			{
				for (int i = 0; i < Entities.Count; ++i)
					if (Entities[i] == item.Item) return true;
			}
			else
			{
				// Get the block reference
				var blockReference = item.Parents.Last();

				for (int i = 0; i < Entities.Count; ++i) if (Entities[i] == blockReference) return true;
			}

			throw new EyeshotException(ResourceStrings.cyu(1541968003));
		}

		private bool EnsureEntityInEntities(Entity entity)
		{
			for (int i = 0; i < Entities.Count; ++i)
				if (Entities[i] == entity) return true;

			throw new EyeshotException(ResourceStrings.cyu(1541968003));
		}

		#endregion

		#region Camera handling

		/// <summary>
		/// See RotateCamera() on <see cref="Viewport">Viewport</see> for complete documentation.
		/// </summary>
		public void RotateCamera(Point mouseLocation)
		{
			GetViewports()[GetActiveViewportIndex()].RotateCamera(mouseLocation);
		}

		#region SetView

		/// <summary>
		/// See SetView on <see cref="Viewport">Viewport</see> for complete documentation.
		/// </summary>
		public void SetView(Vector3D direction, bool fit, int margin = 10, bool selectedOnly = false)
		{
			SetView(direction, fit, AnimateCamera, margin, selectedOnly);
		}

		/// <summary>
		/// See SetView on <see cref="Viewport">Viewport</see> for complete documentation.
		/// </summary>
		public void SetView(Vector3D direction, bool fit, bool animate, int margin = 10, bool selectedOnly = false)
		{
			GetViewports()[GetActiveViewportIndex()].SetView(direction, fit, animate, margin, selectedOnly);
		}

		/// <summary>
		/// See SetView on <see cref="Viewport">Viewport</see> for complete documentation.
		/// </summary>
		public void SetView(Vector3D direction, Vector3D upVector, bool fit, int margin = 10, bool selectedOnly = false)
		{
			SetView(direction, upVector, fit, AnimateCamera, margin, selectedOnly);
		}

		/// <summary>
		/// See SetView on <see cref="Viewport">Viewport</see> for complete documentation.
		/// </summary>
		public void SetView(Vector3D direction, Vector3D upVector, bool fit, bool animate, int margin = 10, bool selectedOnly = false)
		{
			GetViewports()[GetActiveViewportIndex()].SetView(direction, upVector, fit, animate, margin, selectedOnly);
		}

		#endregion

		#endregion

		#region Selections

		/// <summary>
		/// Gets all primary entities under the mouse. Entities inside assemblies are not considered and blocks are considered all together.
		/// </summary>
		/// <param name="mousePos">The mouse position relative to the viewport (top-left corner is 0,0).</param>
		/// <param name="selectableOnly">Only entities with Selectable == true are picked.</param>
		/// <remarks>The index returned refers to the list of entities (Entities), not the BackBuffer.</remarks>
		public int[] GetAllEntitiesUnderMouseCursor(Point mousePos, bool selectableOnly = true)
		{
			CheckViewports();

			if (viewports[GetActiveViewportIndex()].Contains(mousePos))
			{
				// With no entities, this returns early and skips the selection render.
				if (EntityList.Count == 0) return new int[0];

				return PickEntityIndices(mousePos, PickMode.Item, selectableOnly);
			}

			return new int[0];
		}

		public SelectedItem[] GetAllItemsUnderMouseCursor(Point mousePos, bool selectableOnly = true)
		{
			CheckViewports();

			if (viewports[GetActiveViewportIndex()].Contains(mousePos))
			{
				if (EntityList.Count == 0) return new SelectedItem[0];

				return PickItems(mousePos, ToSubItemKind(GetSelectionFilter()), selectableOnly);
			}

			return new SelectedItem[0];
		}

		/// <summary>
		/// Gets all labels under the mouse cursor.
		/// </summary>
		public int[] GetAllLabelsUnderMouseCursor(Point mousePos, bool selectableOnly = true)
		{
			CheckViewports();

			if (viewports[GetActiveViewportIndex()].Contains(mousePos))
			{
				// With no labels in the active viewport, this returns early and skips the
				// selection render.
				if (viewports[GetActiveViewportIndex()].pua.Count == 0) return new int[0]; // no labels in this viewport

				return PickEntityIndices(mousePos, PickMode.Label, selectableOnly);
			}

			return new int[0];
		}

		/// <summary>
		/// Gets all primary entities under the mouse. Entities inside assemblies are not considered and blocks are considered all together.
		/// </summary>
		private int[] PickEntityIndices(Point mousePos, PickMode pickMode, bool selectableOnly)
		{
			renderContext.MakeCurrent();

			var pickBox = new Rectangle(mousePos.X - PickBoxSize / 2, mousePos.Y - PickBoxSize / 2, PickBoxSize, PickBoxSize);

			// Labels are searched in the active viewport's label list. The entity list passed here
			// only supplies the type.
			return GetEntityIndicesInBox(viewports[GetActiveViewportIndex()], pickBox, false, Entities.knw(), pickMode, selectableOnly, false, GetAssemblySelection() == assemblySelectionType.Leaf);
		}

		private SelectedItem[] PickItems(Point mousePos, PickMode pickMode, bool selectableOnly)
		{
			renderContext.MakeCurrent();

			var leafOnly = GetAssemblySelection() == assemblySelectionType.Leaf;

			var entities = Entities.knw();

			var pickBox = new Rectangle(mousePos.X - PickBoxSize / 2, mousePos.Y - PickBoxSize / 2, PickBoxSize, PickBoxSize);

			// Same split as in PickItem: only the point modes need the full-viewport image
			// refreshed first.
			if (pickMode != PickMode.AllAboveChosenPoint && pickMode != PickMode.AllBelowChosenPoint && pickMode != PickMode.FirstAboveChosenPoint)
			{
				return GetItemsInBox(viewports[GetActiveViewportIndex()], pickBox, false, entities, pickMode, selectableOnly, false, leafOnly);
			}

			Viewport viewport = viewports[GetActiveViewportIndex()];

			if (viewport.Camera.jbi().ChangedView(viewport.Camera.GetModelViewProjectionMatrix(false), leafOnly) || selectableOnly != viewport.Camera.jbi().SelectionImage.SelectableOnly)
			{
				Dictionary<int, SelectedItem> idItems = null;
				RenderForSelection(viewport, entities, GetActiveDisplayMode(), PickMode.Item, ref idItems, selectableOnly, false, leafOnly);

				var worldViewProj = viewport.Camera.GetModelViewProjectionMatrix(false);

				int stride;
				int bpp;

				viewport.Camera.jbi().CaptureBackbuffer(renderContext, viewport, GetActiveViewportIndex(), InstanceId, true, idItems, selectableOnly, worldViewProj,
					new Rectangle(viewport.Location, viewport.Size), leafOnly, out stride, out bpp, false);

				// Clearing the inner image forces it to be rebuilt from this capture the next time
				// it is read.
				viewport.Camera.jbi().SelectionImage.InnerSelectionImage = null; // Forces recalculation of inner selection image.
			}

			return GetItemsInBox(viewports[GetActiveViewportIndex()], pickBox, false, entities, pickMode, selectableOnly, false, leafOnly);
		}

		/// <summary>
		/// Gets all entities visible in the specified selection box.
		/// </summary>
		/// <param name="selectionBox">The selection box.</param>
		/// <param name="selectableOnly">Only entities with Selectable == true are picked.</param>
		/// <remarks>The index returned refers to the list of entities (Entities), not the BackBuffer.</remarks>
		public int[] GetAllVisibleEntities(Rectangle selectionBox, bool selectableOnly = true)
		{
			CheckViewports();
			return GetEntityIndicesInBox(viewports[GetActiveViewportIndex()], selectionBox, false, Entities.knw(), PickMode.Item, selectableOnly, false, false);
		}

		/// <summary>
		/// Gets all items visible in the specified selection box.
		/// </summary>
		/// <param name="selectionBox">The selection box.</param>
		/// <param name="selectableOnly">Only items with Selectable == true are picked.</param>
		public SelectedItem[] GetAllVisibleItems(Rectangle selectionBox, bool selectableOnly = true)
		{
			CheckViewports();
			return GetItemsInBox(viewports[GetActiveViewportIndex()], selectionBox, false, Entities.knw(), PickMode.Item, selectableOnly, false, GetAssemblySelection() == assemblySelectionType.Leaf);
		}

		/// <summary>
		/// Gets all labels visible in the specified selection box.
		/// </summary>
		/// <param name="selectionBox">The selection box.</param>
		/// <param name="selectableOnly">Only labels with Selectable == true are picked.</param>
		/// <remarks>The index returned refers to the list of labels (Viewport.Labels), not the BackBuffer.</remarks>
		public int[] GetAllVisibleLabels(Rectangle selectionBox, bool selectableOnly = true)
		{
			CheckViewports();

			return GetEntityIndicesInBox(viewports[GetActiveViewportIndex()], selectionBox, false, Entities, PickMode.Label, selectableOnly, false, false);
		}

		private bool IsAreaSelectionMode(PickMode pickMode)
		{
			return (pickMode == PickMode.LowestBelowChosenPoint || pickMode == PickMode.LowestAboveChosenPoint || pickMode == PickMode.Label);
		}

		/// <summary>
		/// Performs selection algorithm.
		/// </summary>
		/// <typeparam name="T">The "Entity" type.</typeparam>
		/// <param name="viewport">The "Viewport" where the search is performed.</param>
		/// <param name="selectionBox">The selection box.</param>
		/// <param name="firstOnly">Only the first index found is returned.</param>
		/// <param name="entities">The array of "Entity" where the search is performed</param>
		/// <param name="pickMode">The search mode for the selection</param>
		/// <param name="selectableOnly">Only entities with Selectable = true are picked.</param>
		/// <param name="visibleOnly">Select just the entities with Visible = true</param>
		/// <param name="leafOnly">Only leaf entities are selectable? If set to false only one (the first one) of the entities grouped by a Layer, Block, or any GroupIndex (other than 1) are selectable.</param>
		/// <returns>A vector containing the index of every selected "Entity".</returns>
		private int[] GetEntityIndicesInBox<T>(Viewport viewport, Rectangle selectionBox, bool firstOnly, IList<T> entities, PickMode pickMode, bool selectableOnly, bool visibleOnly, bool leafOnly) where T : Entity
		{
			Dictionary<int, SelectedItem> idItems;
			return GetIndicesFromSelection(viewport, selectionBox, firstOnly, entities, pickMode, selectableOnly, visibleOnly, leafOnly, out idItems);
		}

		private SelectedItem[] GetItemsInBox<T>(Viewport viewport, Rectangle selectionBox, bool firstOnly, IList<T> entities, PickMode pickMode, bool selectableOnly, bool visibleOnly, bool leafOnly) where T : Entity
		{
			Dictionary<int, SelectedItem> idItems;

			int[] indices = GetIndicesFromSelection(viewport, selectionBox, firstOnly, entities, pickMode, selectableOnly, visibleOnly, leafOnly, out idItems);

			return indices == null ? new SelectedItem[0] : ToSelectedItems(indices, idItems).ToArray<SelectedItem>();
		}

		private int[] GetIndicesFromSelection<T>(Viewport viewport, Rectangle selectionBox, bool firstOnly, IList<T> entities, PickMode pickMode, bool selectableOnly, bool visibleOnly, bool leafOnly, out Dictionary<int, SelectedItem> idItems) where T : Entity
		{
			// Selection reads rendered pixels, so it cannot run after a failed paint.
			if (PaintFailed)
			{
				throw new EyeshotException(ResourceStrings.cyu(1541968205));
			}

			renderContext.MakeCurrent();

			int count;

			// Label picking counts the viewport labels, not the entities, so an empty entity list
			// still allows label hits.
			if (pickMode == PickMode.Label) count = viewport.Labels.Count;
			else count = entities.Count;

			idItems = null;

			// With nothing to search, null is returned and idItems stays null. Callers treat null
			// as "no hits".
			if (count == 0) return null;

			byte[] rgbValues;
			bool inner;
			bool areaMode = IsAreaSelectionMode(pickMode);

			// Inner mode covers the point modes (above, below or first above the chosen point). It
			// reads a separate inner image and id map instead of the main selection image.
			inner = !areaMode && pickMode != PickMode.Item;
			int stride;
			int bpp;

			// force update of backbuffer
			if (areaMode || (inner && viewport.Camera.jbi().SelectionImage.InnerSelectionImage == null) || ActionMode == actionType.SelectVisibleByPolygon
				|| viewport.Camera.jbi().ChangedView(viewport.Camera.GetModelViewProjectionMatrix(false), leafOnly)
				|| (!inner && selectableOnly != viewport.Camera.jbi().SelectionImage.SelectableOnly))
			{
				RenderForSelection(viewport, entities, GetActiveDisplayMode(), pickMode, ref idItems, selectableOnly, visibleOnly, leafOnly);

				// Item and inner modes capture the whole viewport with the matrix, so the image
				// can be reused while the view stays the same.
				if (pickMode == PickMode.Item || inner)
				{
					var worldViewProj = viewport.Camera.GetModelViewProjectionMatrix(false);

					rgbValues = viewport.Camera.jbi().CaptureBackbuffer(renderContext, viewport, GetActiveViewportIndex(), InstanceId, true, idItems, selectableOnly, worldViewProj,
						new Rectangle(viewport.Location, viewport.Size), leafOnly, out stride, out bpp, inner);
				}
				else
				{
					// Clamps the coordinates to the size of the backbuffer.
					ClampSelectionBox(viewport, ref selectionBox);

					rgbValues = viewport.Camera.jbi().CaptureBackbuffer(renderContext, viewport, GetActiveViewportIndex(), InstanceId, false, idItems, selectableOnly, null, selectionBox, leafOnly, out stride, out bpp, false);

					// in back buffer mode the back buffer (captured) is handled as its own origin
					selectionBox.Location = new Point(0, 0);

					return renderContext.GetEntityIndicesFromBmp(selectionBox, firstOnly, rgbValues, bpp, stride);
				}
			}
			else // no update needed
			{
				// The inner image and the main image each come with their own id map. The map must
				// match the image it was captured with, or indices resolve to the wrong items.
				if (inner)
				{
					rgbValues = viewport.Camera.jbi().SelectionImage.InnerSelectionImage;
					idItems = (Dictionary<int, SelectedItem>)(object)viewport.Camera.jbi().SelectionImage.InnerIdItemsMap;
				}
				else
				{
					rgbValues = viewport.Camera.jbi().SelectionImage.Image;
					idItems = (Dictionary<int, SelectedItem>)(object)viewport.Camera.jbi().SelectionImage.IdItemsMap;
				}

				stride = viewport.Camera.jbi().SelectionImage.Stride;
				bpp = viewport.Camera.jbi().SelectionImage.Bpp;
			}

			return GetVisibleEntitiesFromBackBuffer(viewport, rgbValues, stride, bpp, selectionBox, firstOnly);
		}

		private List<SelectedItem> ToSelectedItems(int[] indices, Dictionary<int, SelectedItem> idItems)
		{
			var items = new List<SelectedItem>(indices.Length);

			if (idItems != null)
			{
				for (var i = 0; i < indices.Length; i++)
				{
					// Every index must be a key of idItems, or a KeyNotFoundException is thrown.
					// If idItems is null, the list comes back empty whatever indices were passed.
					items.Add(idItems[indices[i]]);
				}
			}

			return items;
		}

		/// <summary>
		/// Obtains all visible items from the backbuffer.
		/// </summary>
		protected internal virtual int[] GetVisibleEntitiesFromBackBuffer(Viewport viewport, byte[] rgbValues, int stride, int bpp, Rectangle selectionBox, bool firstOnly)
		{
			ClampSelectionBox(viewport, ref selectionBox);

			selectionBox.Location = viewport.ScreenToViewport(selectionBox.Location);

			// Once converted to viewport coordinates, a box lying outside the viewport or with no
			// area returns no hits instead of reading outside the bitmap.
			if (selectionBox.X < 0 || selectionBox.Y < 0 || selectionBox.Width <= 0 || selectionBox.Height <= 0) return new int[0];

			return renderContext.GetEntityIndicesFromBmp(selectionBox, firstOnly, rgbValues, bpp, stride);
		}

		/// <summary>
		/// Clamps selection rectangle to "fit" inside the Viewport.
		/// </summary>
		private void ClampSelectionBox(Viewport viewport, ref Rectangle selectionBox)
		{
			// A box that runs past the left or top edge is cut at 0. Its width is worked out from
			// the box's own size, so its far edge stays where it was. Example: with Width
			// 5 and X = -2, the result is X 0 and Width 3.
			if (selectionBox.X < 0)
			{
				selectionBox.Width = selectionBox.Width + selectionBox.X;
				selectionBox.X = 0;
			}
			else if (selectionBox.Right > viewport.Location.X + viewport.Size.Width - 1)
			{
				selectionBox.Width = viewport.Location.X + viewport.Size.Width - selectionBox.X;
			}

			if (selectionBox.Y < 0)
			{
				selectionBox.Height = selectionBox.Height + selectionBox.Y;
				selectionBox.Y = 0;
			}
			else if (selectionBox.Bottom > viewport.Location.Y + viewport.Size.Height - 1)
			{
				selectionBox.Height = viewport.Location.Y + viewport.Size.Height - selectionBox.Y;
			}
		}

		/// <summary>
		/// Returns the pixel color in the specified point.
		/// </summary>
		/// <param name="x">x</param>
		/// <param name="y">y</param>
		public Color GetPixel(int x, int y)
		{
			return renderContext.GetPixel(x, y);
		}

		#endregion

		/// <summary>
		/// Copies all current entities, layers, viewports, etc. from this environment to another (destination).
		/// </summary>
		/// <param name="destination">The environment to copy to.</param>
		/// <param name="skipEntities">Skip copying the entities.</param>
		public virtual void CopyTo(Environment destination, bool skipEntities = false)
		{
			// Destination needs at least one viewport.
			if (destination.GetViewports().Count == 0) destination.GetViewports().Add(new Viewport());

			// Definitions are cloned before entities so the copied entities find their line types,
			// styles, materials, layers and blocks already in the destination. Items the
			// destination already contains are kept as they are.
			foreach (var v in LineTypes)
			{
				if (!destination.LineTypes.Contains(v))
				{
					destination.LineTypes.Add((LinePattern)v.Clone());
				}
			}

			foreach (var v in TextStyles)
			{
				if (!destination.TextStyles.Contains(v))
				{
					destination.TextStyles.Add((TextStyle)v.Clone());
				}
			}

			foreach (var material in GetMaterials())
			{
				if (!destination.GetMaterials().Contains(material))
				{
					destination.GetMaterials().Add((Material)material.Clone());
				}
			}

			// Labels are added with no duplicate check, so copying twice duplicates them.
			foreach (var v in GetLabels())
			{
				destination.GetLabels().Add((devDept.Eyeshot.Control.Labels.Label)v.Clone());
			}

			foreach (var v in Layers)
			{
				// Avoid adding two layers with the same Name.
				if (!destination.Layers.Contains(v))
				{
					((EyeshotKeyedCollection<Layer>)destination.Layers).Add((Layer)v.Clone());
				}
			}

			foreach (var v in Blocks)
			{
				// Avoid adding two blocks with the same Name.
				if (!destination.Blocks.Contains(v))
				{
					destination.Blocks.Add((Block)v.Clone());
				}
			}

			// With skipEntities set, AddRange gets an empty list, but the bounding box is still
			// updated.
			var clones = new List<Entity>();

			if (!skipEntities)
			{
				for (int i = 0; i < Entities.Count; ++i)
				{
					var entity = Entities[i];

					clones.Add((Entity)entity.Clone());
				}
			}

			destination.Entities.AddRange(clones);

			destination.Entities.UpdateBoundingBox();
		}

		/// <summary>
		/// Removes owned unused entities (eg. layers) if not shared.
		/// </summary>
		public void Purge()
		{
			// The current transformation is cleared first. Otherwise usage would be worked out on
			// transformed entities and could leave out definitions that are actually in use.
			Entities.SetCurrent(null, true); // current transformations should not impact purge

			devDept.Geometry.UtilityEx.qly(Entities, Layers, Blocks, GetMaterials(), TextStyles, LineTypes,
				out LayerKeyedCollection newLayers, out BlockKeyedCollection newBlocks, out MaterialKeyedCollection newMaterials, out TextStyleKeyedCollection newTextStyleC, out LineTypeKeyedCollection newLineTypeC,
				true, true);

			// just assign the new collections (in order to avoid conflicts with Designer code).
			Layers = newLayers;
			Blocks = newBlocks;
			SetMaterials(newMaterials);
			TextStyles = newTextStyleC;
			LineTypes = newLineTypeC;
		}

		#region Options

		/// <summary>
		/// Keyboard shortcuts.
		/// </summary>
		[Category("Environment")]
		[Description("Keyboard shortcuts.")]
		public ShortcutKeysSettings ShortcutKeys
		{
			get { return shortcutKeys; }
			set { shortcutKeys = value; }
		}

		private bool CanUseShortcutKeys()
		{
			return ShortcutKeys.ocf();
		}

		internal void ResetShortcutKeys()
		{
			ShortcutKeys = new ShortcutKeysSettings();
		}

		#endregion

		#region Public Viewport Manipulation

		private void RotateCameraByAngle(Vector3D axis, double angle, bool invalidate)
		{
			if (GetViewports().Count == 0) return;

			var viewport = GetViewports()[GetActiveViewportIndex()];

			// center rotation of the viewport
			if (invalidate) viewport.qaq(this, viewport.Size.Width / 2, viewport.Size.Height / 2);

			Point3D center;
			Quaternion rotation;
			double distance;

			viewport.Camera.izv(viewport.GetViewFrame(), GetRotateSettings().RotationCenter, axis, angle, true, false, out center, out rotation, out distance);

			// After any camera move, the small-scene check, near and far planes and per-viewport
			// state are refreshed so clipping matches the new view.
			CheckSmall(GetActiveViewportIndex());
			AdjustNearAndFarPlanes();
			lhc(GetActiveViewportIndex());
		}

		private void ZoomCameraStep(int amount, bool invalidate)
		{
			if (GetViewports().Count == 0) return;

			// When invalidate is set, the depth range is reset before the zoom and the camera's
			// cached image is marked dirty after it.
			if (invalidate) GetViewports()[GetActiveViewportIndex()].Camera.InvalidateZRange(true);

			// Only current viewport is changed.
			ZoomCamera(amount, false);

			CheckSmall(GetActiveViewportIndex());
			AdjustNearAndFarPlanes();

			if (invalidate) GetViewports()[GetActiveViewportIndex()].Camera.jbi().Dirty = true;
		}

		private void PanCameraStep(Point offset, bool invalidate)
		{
			if (GetViewports().Count == 0) return;

			if (invalidate) GetViewports()[GetActiveViewportIndex()].Camera.InvalidateZRange(true);

			// The pan goes from (0,0) to the offset, so the camera moves by the offset in pixels.
			// Positive X means right and positive Y means down.
			PanCamera(new Point(0, 0), offset, false);

			CheckSmall(GetActiveViewportIndex());
			AdjustNearAndFarPlanes();
		}

		public void ZoomIn(int amount) { ZoomCameraIn(amount, true); }
		public void ZoomOut(int amount) { ZoomCameraOut(amount, true); }
		public void PanLeft(int amount) { PanCameraLeft(amount, true); }
		public void PanRight(int amount) { PanCameraRight(amount, true); }
		public void PanDown(int amount) { PanCameraDown(amount, true); }
		public void PanUp(int amount) { PanCameraUp(amount, true); }

		/// <summary>
		/// Rotate camera left.
		/// </summary>
		internal void RollCameraLeft(double angle, bool invalidate) { RollCamera(-angle, invalidate); }

		/// <summary>
		/// Rotate camera right.
		/// </summary>
		internal void RollCamera(double angle, bool invalidate) { RotateCameraByAngle(Vector3D.AxisZ, angle, invalidate); }

		/// <summary>
		/// Rotate camera up.
		/// </summary>
		internal void YawCameraLeft(double angle, bool invalidate) { YawCamera(-angle, invalidate); }

		/// <summary>
		/// Rotate camera down.
		/// </summary>
		internal void YawCamera(double angle, bool invalidate) { RotateCameraByAngle(Vector3D.AxisY, angle, invalidate); }

		/// <summary>
		/// Increases the zoom by the specified amount.
		/// </summary>
		/// <param name="amount">Zoom increase. Negative value decrease zoom.</param>
		/// <param name="invalidate">Perform invalidate after zoom was executed.</param>
		private void ZoomCameraIn(int amount, bool invalidate) { ZoomCameraStep(amount, invalidate); }

		/// <summary>
		/// Decreases the zoom of the camera by the specified amount.
		/// </summary>
		/// <param name="amount">Zoom decrease. Negative value increase zoom.</param>
		/// <param name="invalidate">Perform invalidate after zoom was executed.</param>
		private void ZoomCameraOut(int amount, bool invalidate) { ZoomCameraIn(-amount, invalidate); }

		/// <summary>
		/// Pans the camera left by the specified amount.
		/// </summary>
		/// <param name="amount">The pan amount expressed as the number of pixels the camera is moved left.</param>
		/// <param name="invalidate">Perform invalidate after pan was executed.</param>
		private void PanCameraLeft(int amount, bool invalidate) { PanCameraRight(-amount, invalidate); }

		/// <summary>
		/// Pans the camera right by the specified amount.
		/// </summary>
		/// <param name="amount">The pan amount expressed as the number of pixels the camera is moved right.</param>
		/// <param name="invalidate">Perform invalidate after pan was executed.</param>
		private void PanCameraRight(int amount, bool invalidate) { PanCameraStep(new Point(amount, 0), invalidate); }

		/// <summary>
		/// Pans the camera down by the specified amount.
		/// </summary>
		/// <param name="amount">The pan amount expressed as the number of pixels the camera is moved down.</param>
		/// <param name="invalidate">Perform invalidate after pan was executed.</param>
		private void PanCameraDown(int amount, bool invalidate) { PanCameraStep(new Point(0, amount), invalidate); }

		/// <summary>
		/// Pans the camera up by the specified amount.
		/// </summary>
		/// <param name="amount">The pan amount expressed as the number of pixels the camera is moved up.</param>
		/// <param name="invalidate">Perform invalidate after pan was executed.</param>
		private void PanCameraUp(int amount, bool invalidate) { PanCameraDown(-amount, invalidate); }

		#endregion

		#region Input

		internal void HandleKeyDown(KeyEventArgs e)
		{
			if (GetViewports().Count > 0)
			{
				var viewport = GetViewports()[GetActiveViewportIndex()];

				bool invalidate = false;

				// Handling On_KeyDown
				if (GetZoomSettings().Enabled)
				{
					var zoomDirection = GetZoomDirection(e);
					if (zoomDirection != ZoomDirection.Unused)
					{
						// The depth range is reset only when the key is not already held, so
						// auto-repeat does not redo it on every step.
						if (!focusDispatcher.gxh(e.KeyCode))
						{
							viewport.Camera.InvalidateZRange(true);
						}

						switch (zoomDirection)
						{
							case ZoomDirection.ZoomIn:
								{
									ZoomCameraIn(GetZoomSettings().KeysStep, false);
									invalidate = true;
									break;
								}
							case ZoomDirection.ZoomOut:
								{
									ZoomCameraOut(GetZoomSettings().KeysStep, false);
									invalidate = true;
									break;
								}
						}
					}
				}

				// Only one of zoom, pan and rotate runs per key press. Once one has acted,
				// invalidate is set and the others are skipped.
				if (!invalidate && GetPanSettings().Enabled)
				{
					ArrowDirection zoomAction = GetPanDirection(e);
					if (zoomAction != ArrowDirection.Unused)
					{
						if (!focusDispatcher.gxh(e.KeyCode))
						{
							viewport.Camera.InvalidateZRange(true);
						}

						switch (zoomAction)
						{
							case ArrowDirection.PanLeft:
								{
									PanCameraLeft(GetPanSettings().KeysStep, false);
									invalidate = true;
									break;
								}
							case ArrowDirection.PanRight:
								{
									PanCameraRight(GetPanSettings().KeysStep, false);
									invalidate = true;
									break;
								}
							case ArrowDirection.PanUp:
								{
									PanCameraUp(GetPanSettings().KeysStep, false);
									invalidate = true;
									break;
								}
							case ArrowDirection.PanDown:
								{
									PanCameraDown(GetPanSettings().KeysStep, false);
									invalidate = true;
									break;
								}
						}
					}
				}

				if (!invalidate && GetRotateSettings().Enabled)
				{
					var rotateDirection = GetRotationDirection(e);
					if (rotateDirection != ArrowDirection.Unused)
					{
						// The rotation centre is reset to the viewport middle on the first press,
						// or when rotation was not active, and not on auto-repeat.
						if (!focusDispatcher.gxh(e.KeyCode) || !rotationActive)
						{
							viewport.qaq(this, viewport.Size.Width / 2, viewport.Size.Height / 2);
						}

						rotationActive = true;
					}

					switch (rotateDirection)
					{

						case ArrowDirection.RotateLeft:
							{
								RollCameraLeft(GetRotateSettings().KeysStep, false);
								invalidate = true;
								break;
							}
						case ArrowDirection.RotateRight:
							{
								RollCamera(GetRotateSettings().KeysStep, false);
								invalidate = true;
								break;
							}
						case ArrowDirection.RotateUp:
							{
								YawCameraLeft(GetRotateSettings().KeysStep, false);
								invalidate = true;
								break;
							}
						case ArrowDirection.RotateDown:
							{
								YawCamera(GetRotateSettings().KeysStep, false);
								invalidate = true;
								break;
							}
					}
				}
				else
				{
					rotationActive = false;
				}

				// The key state is recorded after the camera handlers, so gxh above still sees the
				// state from before this press.
				focusDispatcher.gxi(e.KeyCode, e.Modifiers);

				// Keyboard navigation starts only when no camera action ran, the event is not
				// handled and no navigation timer is running.
				if (!invalidate && IsNavigationKey(e.KeyCode) && !e.Handled && navigationTimer == null)
				{
					GetActiveCamera().jbu(this, focusDispatcher, focusHandler, 1.0);
					invalidate = true;
					keyboardNavigationEnabled = true;
				}

				// Command shortcuts compare the full KeyData, modifiers included. They clear
				// invalidate because RefreshView2 already redraws.
				if (e.KeyData == ShortcutKeys.UngroupSelection && !e.Handled)
				{
					// Only the first selected entity that has a group is ungrouped on each press.
					foreach (Entity entity in EntityList)
						if (entity.Selected && entity.GroupIndex != -1)
						{
							Ungroup(entity.GroupIndex);
							break;
						}
					RefreshView2();

					invalidate = false;
					e.Handled = true;
				}
				else if (e.KeyData == ShortcutKeys.SelectAll && !e.Handled)
				{
					Entities.SelectAll();
					RefreshView2();

					invalidate = false;
					e.Handled = true;
				}
				else if (e.KeyData == ShortcutKeys.InvertSelection && !e.Handled)
				{
					Entities.InvertSelection();
					RefreshView2();

					invalidate = false;
					e.Handled = true;
				}
				else if (e.KeyData == ShortcutKeys.ZoomFit && !e.Handled)
				{
					ZoomFit();
					RefreshView2();

					invalidate = false;
					e.Handled = true;
				}
				else if (e.KeyData == ShortcutKeys.CutSelection && !e.Handled)
				{
					EntityList.CutSelection();
					AdjustNearAndFarPlanes();
					RefreshView2();

					invalidate = false;
					e.Handled = true;
				}
				else if (e.KeyData == ShortcutKeys.CopySelection && !e.Handled) // This will make an internal clipboard, much faster than system clipboard
				{
					// After a paint error, the copy shortcut puts diagnostics text and the
					// assembly version on the system clipboard. A clipboard failure is ignored so
					// the key handler cannot throw.
					if (IsErrorInPaint())
					{
						var assemblyName = Assembly.GetAssembly(typeof(Environment)).GetName();

						try
						{
							Clipboard.SetText(ResourceStrings.cyu(1541968128) + assemblyName.Version + System.Environment.NewLine + DiagnosticsText);
						}
						catch (Exception) { }
					}
					else
					{
						EntityList.CopySelection();
						e.Handled = true;
					}
				}
				else if (e.KeyData == ShortcutKeys.PasteSelection && !e.Handled)
				{
					EntityList.Paste();
					CheckSmall(GetActiveViewportIndex());
					AdjustNearAndFarPlanes();
					RefreshView2();

					invalidate = false;
					e.Handled = true;
				}
				else if (e.KeyData == ShortcutKeys.GroupSelection && !e.Handled)
				{
					GroupSelection();
					RefreshView2();

					invalidate = false;
					e.Handled = true;
				}
				else if (e.KeyData == ShortcutKeys.DeleteSelection && !e.Handled)
				{
					Entities.DeleteSelected();
					// After deleting, the scene extents, planes and depth range are refreshed so
					// the camera no longer frames entities that were removed.
					viewport.pwz(this, EntityList, false, false, GetBoundingBox().OverrideSceneExtents);
					CheckSmall(GetActiveViewportIndex());
					AdjustNearAndFarPlanes();
					viewport.Camera.InvalidateZRange(true);
					RefreshView2();

					invalidate = false;
					e.Handled = true;
				}
				else if (e.KeyData == ShortcutKeys.CancelBackgroundWork && !e.Handled)
				{
					CancelWork();
					e.Handled = true;
				}
				else if (IsNavigationKey(e.KeyCode))
				{
					StartNavigationTimer();
				}

				if (invalidate)
				{
					Invalidate();
				}
			}
		}

		private bool IsNavigationKey(Keys key)
		{
			if (
				(
				key == ShortcutKeys.NavigationBackward ||
				key == ShortcutKeys.NavigationDown ||
				key == ShortcutKeys.NavigationUp ||
				key == ShortcutKeys.NavigationForward ||
				key == ShortcutKeys.NavigationLeft ||
				key == ShortcutKeys.NavigationRight
				)
				&&
				GetViewports()[GetActiveViewportIndex()].Navigation.Mode != navigationMode.None)
				return true;

			return false;
		}

		private ArrowDirection GetRotationDirection(KeyEventArgs e)
		{
			var camAct = ArrowDirection.Unused;

			if (e.KeyData == ShortcutKeys.RotateUp) camAct = ArrowDirection.RotateUp;
			else if (e.KeyData == ShortcutKeys.RotateDown) camAct = ArrowDirection.RotateDown;
			else if (e.KeyData == ShortcutKeys.RotateRight) camAct = ArrowDirection.RotateRight;
			else if (e.KeyData == ShortcutKeys.RotateLeft) camAct = ArrowDirection.RotateLeft;

			return camAct;
		}

		private ZoomDirection GetZoomDirection(KeyEventArgs e)
		{
			var zoomAction = ZoomDirection.Unused;

			if (e.KeyData == ShortcutKeys.ZoomIn) zoomAction = ZoomDirection.ZoomIn;
			else if (e.KeyData == ShortcutKeys.ZoomOut) zoomAction = ZoomDirection.ZoomOut;

			return zoomAction;
		}

		private ArrowDirection GetPanDirection(KeyEventArgs e)
		{
			var panAction = ArrowDirection.Unused;

			if (e.KeyData == ShortcutKeys.PanUp) panAction = ArrowDirection.PanUp;
			else if (e.KeyData == ShortcutKeys.PanDown) panAction = ArrowDirection.PanDown;
			else if (e.KeyData == ShortcutKeys.PanRight) panAction = ArrowDirection.PanRight;
			else if (e.KeyData == ShortcutKeys.PanLeft) panAction = ArrowDirection.PanLeft;

			return panAction;
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// LButton|Back|Shift equals Shift+Tab. It moves the active viewport back one, and Tab
			// moves it forward one. At the first or last viewport the key is still taken as input
			// but nothing changes.
			if ((keyData == (Keys.LButton | Keys.Back | Keys.Shift)))
			{
				if (GetActiveViewportIndex() == 0) return true;

				for (int i = GetViewports().Count - 1; i > 0; i--)
					if (GetActiveViewportIndex() == i)
					{
						SetActiveViewportIndex(i - 1);

						Invalidate();
						return true;
					}
			}
			else if ((keyData == Keys.Tab))
			{
				if (GetActiveViewportIndex() == GetViewports().Count - 1) return true;

				for (int i = 0; i < GetViewports().Count - 1; i++)
					if (GetActiveViewportIndex() == i)
					{
						SetActiveViewportIndex(i + 1);

						Invalidate();
						return true;
					}
			}

			// Zoom and pan keys count as input keys only while Ctrl is down. Rotate keys count
			// only while it is not.
			if (focusDispatcher.gxh(modifierKeys.Ctrl))
			{
				if (GetZoomSettings().Enabled && (keyData == ShortcutKeys.ZoomIn || keyData == ShortcutKeys.ZoomOut))
				{
					return true;
				}
				else if (GetPanSettings().Enabled &&
					(keyData == ShortcutKeys.PanUp || keyData == ShortcutKeys.PanDown || keyData == ShortcutKeys.PanLeft || keyData == ShortcutKeys.PanRight))
				{
					return true;
				}
			}
			else if (GetRotateSettings().Enabled &&
				(keyData == ShortcutKeys.RotateUp || keyData == ShortcutKeys.RotateDown || keyData == ShortcutKeys.RotateLeft || keyData == ShortcutKeys.RotateRight))
			{
				return true;
			}
			return false;
		}

		#endregion
	}
}
