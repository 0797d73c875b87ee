using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
	/// <summary> Serves as a base for different Environment implementations like Control or Window.</summary>
	public abstract partial class Environment : EnvironmentBase
	{
		#region Definitions

		// --- Keyboard shortcuts

		/// <summary> Returns true if keyboard shortcuts are enabled. </summary>
		private bool AreShortcutKeysEnabled()
		{
			return ShortcutKeys.AreEnabled();
		}

		/// <summary> Resets the shortcut keys to default values. </summary>
		internal void ResetShortcutKeys()
		{
			ShortcutKeys = new ShortcutKeysSettings();
		}

		[Description("Keyboard shortcuts."), Category("Environment")]
		public ShortcutKeysSettings ShortcutKeys
		{
			get
			{
				return shortcutKeys;
			}
			set
			{
				shortcutKeys = value;
			}
		}

		#endregion

		#region Get All Entities under mouse

		/// <summary>
		/// Gets all the entities under the specified mouse point.
		/// </summary>
		/// <param name="mousePos">Position at which to pick items.</param>
		/// <param name="selectableOnly">If true only selectable items are returned.</param>
		/// <returns>
		/// A list of indices that indicates the entities under the mouse position.
		/// </returns>
		public int[] GetAllEntitiesUnderMouseCursor(Point mousePos, bool selectableOnly = true)
		{
			CheckViewports();

			if (GetActiveViewport().Contains(mousePos))
			{
				if (Entities.Count == 0)
					return new int[] { };
				else
					return GetEntityIndicesAt(mousePos, SelectionPass.Entities, selectableOnly);
			}
			else
			{
				return new int[] { };
			}
		}

		/// <summary> Gets all the items under the specified mouse point. </summary>
		/// <param name="mousePos">Position at which to pick items.</param>
		/// <param name="selectableOnly">If true only selectable items are returned.</param>
		/// <returns>
		/// A list of SelectedItem objects.
		/// As fields Item or Parents are not deep copies, modifying them affect the actual entity.
		/// </returns>
		public SelectedItem[] GetAllItemsUnderMouseCursor(Point mousePos, bool selectableOnly = true)
		{
			CheckViewports();

			if (GetActiveViewport().Contains(mousePos))
			{
				if (Entities.Count == 0)
					return new SelectedItem[0];
				else
					return GetItemsAt(mousePos, ToBay(GetSelectionFilterType()), selectableOnly);
			}
			else
			{
				return new SelectedItem[0];
			}
		}

		/// <summary>
		/// Gets all the labels under the specified mouse point.
		/// </summary>
		/// <param name="mousePos">Position at which to pick items.</param>
		/// <param name="selectableOnly">If true only selectable items are returned.</param>
		/// <returns>
		/// A list of indices that indicates the labels under the mouse position.
		/// </returns>
		public int[] GetAllLabelsUnderMouseCursor(Point mousePos, bool selectableOnly = true)
		{
			CheckViewports();

			if (GetActiveViewport().Contains(mousePos))
			{
				if (GetActiveViewport().Labels.Count == 0)
					return new int[] { };
				else
					return GetEntityIndicesAt(mousePos, SelectionPass.Labels, selectableOnly);
			}
			else
			{
				return new int[] { };
			}
		}

		private int[] GetEntityIndicesAt(Point mousePos, SelectionPass selectionPass, bool selectableOnly)
		{
			renderContext.MakeCurrent();

			// The box is centered on the cursor. For example, with PickBoxSize 5 and the cursor at
			// (100,100), the box is 98..102.
			Rectangle pickBox = new Rectangle(mousePos.X - PickBoxSize / 2, mousePos.Y - PickBoxSize / 2, PickBoxSize, PickBoxSize);

			return SelectIndices(GetActiveViewport(), pickBox, false, GetCurrentEntities(), selectionPass, selectableOnly, false, GetAssemblySelectionType() == assemblySelectionType.Leaf);
		}

		private SelectedItem[] GetItemsAt(Point mousePos, SelectionPass selectionPass, bool selectableOnly)
		{
			renderContext.MakeCurrent();

			bool leafSelection = GetAssemblySelectionType() == assemblySelectionType.Leaf;

			IList<Entity> entities = GetCurrentEntities();

			Rectangle pickBox = new Rectangle(mousePos.X - PickBoxSize / 2, mousePos.Y - PickBoxSize / 2, PickBoxSize, PickBoxSize);

			// Passes other than edges, vertices and faces need no refreshed entity image and go
			// straight to selection.
			if (selectionPass != SelectionPass.Edges && selectionPass != SelectionPass.Vertices && selectionPass != SelectionPass.Faces)
				return SelectItems(GetActiveViewport(), pickBox, false, entities, selectionPass, selectableOnly, false, leafSelection);

			Viewport viewport = GetActiveViewport();

			// Sub-item passes (edges, vertices, faces) depend on an up-to-date full entity
			// selection image. That image is re-rendered when the view, the leaf setting or the
			// selectable-only flag has changed.
			if (viewport.Camera.GetSelectionData().ChangedView(viewport.Camera.GetModelViewProjectionMatrix(false), leafSelection) || selectableOnly != viewport.Camera.GetSelectionData().SelectionImage.SelectableOnly)
			{
				Dictionary<int, SelectedItem> itemIdItemMap = null;

				RenderSelectionPass(viewport, entities, GetDisplayMode(), SelectionPass.Entities, ref itemIdItemMap, selectableOnly, false, leafSelection);

				double[] modelViewProjectionMatrix = viewport.Camera.GetModelViewProjectionMatrix(false);

				int stride, bpp;

				viewport.Camera.GetSelectionData().CaptureBackbuffer(renderContext, viewport, GetActiveViewportIndex(), InstanceId, true, itemIdItemMap, selectableOnly, modelViewProjectionMatrix, new Rectangle(viewport.Location, viewport.Size), leafSelection, out stride, out bpp, false);

				// The inner image is cleared so that the next sub-item selection is forced to
				// recompute the view-dependent clipping data for this new image.
				viewport.Camera.GetSelectionData().SelectionImage.InnerSelectionImage = null;
			}

			return SelectItems(GetActiveViewport(), pickBox, false, entities, selectionPass, selectableOnly, false, leafSelection);
		}

		#endregion

		#region Ray Cast

		/// <summary>
		/// Cast a ray return any hit triangles
		/// </summary>
		/// <returns>Hit structure type HitTriangle</returns>
		/// <param name="selectedItem">SelectedItem object returned by GetAllItemsUnderMouseCursor()</param>
		/// <param name="mousePos">Position at which to pick items.</param>
		internal IList<HitTriangle> GetHitTriangles(SelectedItem selectedItem, Point mousePos)
		{
			if (selectedItem == null)
			{
				return null;
			}

			// Throws an EyeshotException if the item, or the outermost parent reference when there
			// is one, is not in Entities. It never returns false.
			EnsureItemInEntities(selectedItem);

			Segment3D worldSegment = new Segment3D();

			var viewport = GetActiveViewport();

			int[] viewFrame = viewport.GetViewFrame();

			double x, y, z;

			Point viewportPoint;

			viewport.ConvertScreenToViewport(new Point(mousePos.X, mousePos.Y), out viewportPoint);

			// The viewport uses a top-left origin, while unprojection expects y to grow upward
			// from the bottom.
			viewportPoint.Y = viewport.Size.Height - viewportPoint.Y;

			// Unprojecting at depths 0 and 1 gives points on the near and far planes. The segment
			// between them is the pick ray in world space.
			viewport.UnProjectPoint(viewFrame, viewportPoint.X, viewportPoint.Y, 0, out x, out y, out z);
			worldSegment.P0.X = x;
			worldSegment.P0.Y = y;
			worldSegment.P0.Z = z;

			viewport.UnProjectPoint(viewFrame, viewportPoint.X, viewportPoint.Y, 1, out x, out y, out z);
			worldSegment.P1.X = x;
			worldSegment.P1.Y = y;
			worldSegment.P1.Z = z;

			// The ray is tested in world space, so the item's own frame is built from its
			// block-reference parents. The current transformation is then applied outside that.
			var worldTransformation = GetStackTransformation(selectedItem.Parents);

			if (CurrentTransformation != null)
			{
				worldTransformation = CurrentTransformation * worldTransformation;
			}

			// This cast requires the picked item to implement IFace. Any other item type throws
			// InvalidCastException.
			return ((IFace)(selectedItem.Item)).FindClosestTriangle(worldTransformation, worldSegment);
		}

		private bool EnsureItemInEntities(SelectedItem selectedItem)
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
				// For nested items, the last parent is the top-level reference that must appear in
				// Entities.
				var blockReference = selectedItem.Parents.Last();

				for (int i = 0; i < Entities.Count; i++)
				{
					if (Entities[i] == blockReference)
					{
						return true;
					}
				}
			}

			throw new EyeshotException(StringResolver.Lookup(965887204));
		}

		private bool EnsureEntityInEntities(Entity entity)
		{
			for (int i = 0; i < Entities.Count; i++)
			{
				if (Entities[i] == entity)
				{
					return true;
				}
			}

			throw new EyeshotException(StringResolver.Lookup(965887204));
		}

		#endregion

		/// <summary> Rotate the camera around its target for the given mouse position (x = change in mouse X position, y = change in mouse Y position). </summary>
		public void RotateCamera(Point mouseLocation)
		{
			GetActiveViewport().RotateCamera(mouseLocation);
		}

		/// <summary> Sets a default view given a direction. </summary>
		/// <param name="direction">Direction of the camera</param>
		/// <param name="fit">If true the view is fitted to the object extents.</param>
		/// <param name="margin">The margin in pixels when fitting the view to the object extents.</param>
		/// <param name="selectedOnly">If true only fits the selected entities.</param>
		public void SetView(Vector3D direction, bool fit, int margin = 10, bool selectedOnly = false)
		{
			SetView(direction, fit, AnimateCamera, margin, selectedOnly);
		}

		/// <summary> Sets a default view given a direction and animate the view.</summary>
		/// <param name="direction">Direction of the camera</param>
		/// <param name="fit">If true the view is fitted to the object extents.</param>
		/// <param name="animate">If true the camera movement is animated.</param>
		/// <param name="margin">The margin in pixels when fitting the view to the object extents.</param>
		/// <param name="selectedOnly">If true only fits the selected entities.</param>
		public void SetView(Vector3D direction, bool fit, bool animate, int margin = 10, bool selectedOnly = false)
		{
			GetActiveViewport().SetView(direction, fit, animate, margin, selectedOnly);
		}

		/// <summary> Sets a default view given a direction and a target up vector. </summary>
		/// <param name="direction">Direction of the camera</param>
		/// <param name="upVector">Target up vector.</param>
		/// <param name="fit">If true the view is fitted to the object extents.</param>
		/// <param name="margin">The margin in pixels when fitting the view to the object extents.</param>
		/// <param name="selectedOnly">If true only fits the selected entities.</param>
		public void SetView(Vector3D direction, Vector3D upVector, bool fit, int margin = 10, bool selectedOnly = false)
		{
			SetView(direction, upVector, fit, AnimateCamera, margin, selectedOnly);
		}

		/// <summary> Sets a default view given a direction and a target up vector, then animate it. </summary>
		/// <param name="direction">Direction of the camera</param>
		/// <param name="upVector">Target up vector.</param>
		/// <param name="fit">If true the view is fitted to the object extents.</param>
		/// <param name="animate">If true the camera movement is animated.</param>
		/// <param name="margin">The margin in pixels when fitting the view to the object extents.</param>
		/// <param name="selectedOnly">If true only fits the selected entities.</param>
		public void SetView(Vector3D direction, Vector3D upVector, bool fit, bool animate, int margin = 10, bool selectedOnly = false)
		{
			GetActiveViewport().SetView(direction, upVector, fit, animate, margin, selectedOnly);
		}

		#region Get All Visible Entities

		/// <summary>
		/// Gets all the entities under the specified selectionBox.
		/// </summary>
		/// <param name="selectionBox">Box within which to perform the test.</param>
		/// <param name="selectableOnly">If true only selectable items are returned.</param>
		/// <returns>
		/// A list of indices that indicates the entities within the specified selectionBox.
		/// </returns>
		public int[] GetAllVisibleEntities(Rectangle selectionBox, bool selectableOnly = true)
		{
			CheckViewports();

			return SelectIndices(GetActiveViewport(), selectionBox, false, GetCurrentEntities(), SelectionPass.Entities, selectableOnly, false, false);
		}

		/// <summary> Gets all the items under the specified selection box </summary>
		/// <param name="selectionBox">Box within which to perform the test.</param>
		/// <param name="selectableOnly">If true only selectable items are returned.</param>
		/// <returns>
		/// A list of SelectedItem objects.<br/>
		/// There can be different instances of the same SelectedItem in case different entities refer to the same block.<br/>
		/// As fields Item or Parents are not deep copies, modifying them affect the actual entity.
		/// </returns>
		public SelectedItem[] GetAllVisibleItems(Rectangle selectionBox, bool selectableOnly = true)
		{
			CheckViewports();

			return SelectItems(GetActiveViewport(), selectionBox, false, GetCurrentEntities(), ToBay(GetSelectionFilterType()), selectableOnly, false, GetAssemblySelectionType() == assemblySelectionType.Leaf);
		}

		/// <summary>
		/// Gets all the labels under the specified selectionBox.
		/// </summary>
		/// <param name="selectionBox">Box within which to perform the test.</param>
		/// <param name="selectableOnly">If true only selectable items are returned.</param>
		/// <returns>
		/// A list of indices that indicates the labels within the specified selectionBox.
		/// </returns>
		public int[] GetAllVisibleLabels(Rectangle selectionBox, bool selectableOnly = true)
		{
			CheckViewports();

			return SelectIndices(GetActiveViewport(), selectionBox, false, Entities, SelectionPass.Labels, selectableOnly, false, false);
		}

		#endregion

		private bool IsLabelBay(SelectionPass selectionPass)
		{
			return selectionPass == SelectionPass.TemporaryEntities || selectionPass == SelectionPass.TemporaryEntities_Rubber || selectionPass == SelectionPass.Labels;
		}

		/// <summary> Searches if the <paramref name="selectionBox"/> or the selection point is over any of the items. </summary>
		/// <param name="viewport">The viewport in which to search.</param>
		/// <param name="selectionBox">Selection box.</param>
		/// <param name="windowSelection">Defines if the passed <paramref name="selectionBox"/> must be treated like a window selection.</param>
		/// <param name="entitiesToSelect">Collection of items to select.</param>
		/// <param name="selectionPass">Specify if it must scan the scene, the temp or the labels.</param>
		/// <param name="selectableOnly">If true only selectable items are returned.</param>
		private int[] SelectIndices<T>(Viewport viewport, Rectangle selectionBox, bool windowSelection, IList<T> entitiesToSelect, SelectionPass selectionPass, bool selectableOnly, bool firstOnly, bool leafSelection) where T : Entity
		{
			Dictionary<int, SelectedItem> temp;
			return SelectIndicesCore(viewport, selectionBox, windowSelection, entitiesToSelect, selectionPass, selectableOnly, firstOnly, leafSelection, out temp);
		}

		/// <summary> Searches if the <paramref name="selectionBox"/> or the selection point is over any of the items. </summary>
		/// <param name="viewport">The viewport in which to search.</param>
		/// <param name="selectionBox">Selection box.</param>
		/// <param name="windowSelection">Defines if the passed <paramref name="selectionBox"/> must be treated like a window selection.</param>
		/// <param name="entitiesToSelect">Collection of items to select.</param>
		/// <param name="selectionPass">Specify if it must scan the scene, the temp or the labels.</param>
		/// <param name="selectableOnly">If true only selectable items are returned.</param>
		private SelectedItem[] SelectItems<T>(Viewport viewport, Rectangle selectionBox, bool windowSelection, IList<T> entitiesToSelect, SelectionPass selectionPass, bool selectableOnly, bool firstOnly, bool leafSelection) where T : Entity
		{
			Dictionary<int, SelectedItem> itemIdItemMap;
			int[] indices = SelectIndicesCore(viewport, selectionBox, windowSelection, entitiesToSelect, selectionPass, selectableOnly, firstOnly, leafSelection, out itemIdItemMap);

			if (indices == null)
				return new SelectedItem[0];

			return MapIdsToItems(indices, itemIdItemMap).ToArray();
		}

		private int[] SelectIndicesCore<T>(Viewport viewport, Rectangle selectionBox, bool windowSelection, IList<T> entitiesToSelect, SelectionPass selectionPass, bool selectableOnly, bool firstOnly, bool leafSelection, out Dictionary<int, SelectedItem> itemIdItemMap) where T : Entity
		{
			if (IsUnusable)
				throw new EyeshotException(StringResolver.Lookup(965887138));

			renderContext.MakeCurrent();

			bool mustCalculateViewDependentPlaneClipData;
			byte[] rawPixels;
			int numEntitiesToSelect;

			if (selectionPass == SelectionPass.Labels)
				numEntitiesToSelect = viewport.Labels.Count;
			else
				numEntitiesToSelect = entitiesToSelect.Count;

			itemIdItemMap = null;

			// With nothing to select, this returns null and leaves the id map null. SelectItems
			// turns that null into an empty array.
			if (numEntitiesToSelect == 0)
				return null;

			bool bayWithSingleCapture = IsLabelBay(selectionPass);
			// Passes that are neither entity nor label-type (faces, edges, vertices) need the
			// inner selection image, which holds view-dependent clipping data.
			mustCalculateViewDependentPlaneClipData = !bayWithSingleCapture && selectionPass != SelectionPass.Entities;

			int stride, bpp;

			// The selection image is rebuilt when one of these holds: the pass is a label-type
			// pass, which is captured each time; a face, edge or vertex pass has no inner image
			// yet; the mode is polygon selection; the camera matrix or the leaf setting changed;
			// or the selectable-only flag differs from the cached image. In every other case the
			// cached image and id map are reused.
			if (bayWithSingleCapture || (mustCalculateViewDependentPlaneClipData && viewport.Camera.GetSelectionData().SelectionImage.InnerSelectionImage == null || ActionMode == actionType.SelectVisibleByPolygon || viewport.Camera.GetSelectionData().ChangedView(viewport.Camera.GetModelViewProjectionMatrix(false), leafSelection) ||
 (!mustCalculateViewDependentPlaneClipData && selectableOnly != viewport.Camera.GetSelectionData().SelectionImage.SelectableOnly)))
			{
				RenderSelectionPass(viewport, entitiesToSelect, GetDisplayMode(), selectionPass, ref itemIdItemMap, selectableOnly, firstOnly, leafSelection);

				// Entity and sub-item passes capture the whole viewport so the image can be cached
				// for later picks. Label-type passes capture only the clamped box and return
				// straight away.
				if (selectionPass == SelectionPass.Entities | mustCalculateViewDependentPlaneClipData)
				{
					double[] modelViewProjectionMatrix = viewport.Camera.GetModelViewProjectionMatrix(false);

					rawPixels = viewport.Camera.GetSelectionData().CaptureBackbuffer(renderContext, viewport, GetActiveViewportIndex(), InstanceId, true, itemIdItemMap, selectableOnly, modelViewProjectionMatrix, new Rectangle(viewport.Location, viewport.Size), leafSelection, out stride, out bpp, mustCalculateViewDependentPlaneClipData);
				}
				else
				{
					ClampSelectionBox(viewport, ref selectionBox);

					rawPixels = viewport.Camera.GetSelectionData().CaptureBackbuffer(renderContext, viewport, GetActiveViewportIndex(), InstanceId, false, itemIdItemMap, selectableOnly, null, selectionBox, leafSelection, out stride, out bpp, false);

					// The captured bitmap covers only the box, so the box is moved to the bitmap
					// origin before pixels are looked up.
					selectionBox.Location = new Point(0, 0);

					// Finds an entity from its corresponding color
					return renderContext.GetEntityIndicesFromBmp(selectionBox, windowSelection, rawPixels, bpp, stride);
				}
			}
			else
			{
				if (mustCalculateViewDependentPlaneClipData)
				{
					rawPixels = viewport.Camera.GetSelectionData().SelectionImage.InnerSelectionImage;
					itemIdItemMap = (Dictionary<int, SelectedItem>)viewport.Camera.GetSelectionData().SelectionImage.InnerIdItemsMap;
				}
				else
				{
					rawPixels = viewport.Camera.GetSelectionData().SelectionImage.Image;
					itemIdItemMap = (Dictionary<int, SelectedItem>)viewport.Camera.GetSelectionData().SelectionImage.IdItemsMap;
				}

				stride = viewport.Camera.GetSelectionData().SelectionImage.Stride;
				bpp = viewport.Camera.GetSelectionData().SelectionImage.Bpp;
			}

			return GetVisibleEntitiesFromBackBuffer(viewport, rawPixels, stride, bpp, selectionBox, windowSelection);
		}

		private List<SelectedItem> MapIdsToItems(int[] indices, Dictionary<int, SelectedItem> itemIdItemMap)
		{
			var items = new List<SelectedItem>(indices.Length);

			// When the map is null, the result is empty even if indices were found.
			if (itemIdItemMap != null)
			{
				for (int i = 0; i < indices.Length; i++)
				{
					// Every returned id is expected to be present in the map. A missing id throws
					// KeyNotFoundException.
					items.Add(itemIdItemMap[indices[i]]);
				}
			}

			return items;
		}

		#region Back Buffer Color Picking
		/// <summary> This method is part of the selection mechanism. </summary>
		/// <param name="viewport">The viewport the pixels belong to.</param>
		/// <param name="rgbValues">Pixels of the selection image.</param>
		/// <param name="stride">Stride of the selection image.</param>
		/// <param name="bpp">Bytes per pixel of the selection image.</param>
		/// <param name="selectionBox">Box within which to perform the test.</param>
		/// <param name="firstOnly">If true only first entity hit will be picked.</param>
		/// <returns>An array of indices that indicates the entities that lie within the selectionBox.</returns>
		protected internal virtual int[] GetVisibleEntitiesFromBackBuffer(Viewport viewport, byte[] rgbValues, int stride, int bpp, Rectangle selectionBox, bool firstOnly)
		{
			ClampSelectionBox(viewport, ref selectionBox);

			selectionBox.Location = viewport.ScreenToViewport(selectionBox.Location);

			// A box that is still outside the viewport, or empty after clamping, hits nothing.
			if (selectionBox.X < 0 || selectionBox.Y < 0 ||
				selectionBox.Width <= 0 || selectionBox.Height <= 0)
			{
				return new int[] { };
			}

			// Finds an entity from its corresponding color
			return renderContext.GetEntityIndicesFromBmp(selectionBox, firstOnly, rgbValues, bpp, stride);
		}

		/// <summary> Checks for selectionBox out of bounds errors and correct them so that they fall within the viewport bounds. </summary>
		/// <param name="viewport">The viewport for which to correct the selection box.</param>
		/// <param name="selectionBox">The selection box to be corrected.</param>
		private void ClampSelectionBox(Viewport viewport, ref Rectangle selectionBox)
		{
			// A box that starts off the left edge is trimmed by its overhang. For example, X = -2
			// with Width 5 gives Width 3.
			if (selectionBox.X < 0)
			{
				selectionBox.Width = selectionBox.Width + selectionBox.X;
				selectionBox.X = 0;
			}
			else
			{
				// A box that runs past the right edge is shortened to end at the viewport's right
				// border.
				if (selectionBox.Right > viewport.Location.X + viewport.Size.Width - 1)
					selectionBox.Width = viewport.Location.X + viewport.Size.Width - selectionBox.X;
			}

			if (selectionBox.Y < 0)
			{
				selectionBox.Height = selectionBox.Height + selectionBox.Y;
				selectionBox.Y = 0;
			}
			else
			{
				if (selectionBox.Bottom > viewport.Location.Y + viewport.Size.Height - 1)
					selectionBox.Height = viewport.Location.Y + viewport.Size.Height - selectionBox.Y;
			}
		}
		#endregion

		/// <summary>Returns the color of the pixel with the specified coordinates.</summary>
		/// <param name="x">Horizontal coordinate of the pixel to examine.</param>
		/// <param name="y">Vertical coordinate of the pixel to examine.</param>
		/// <returns>The color of the pixel with coordinates (x, y).</returns>
		public Color GetPixel(int x, int y)
		{
			return renderContext.GetPixel(x, y);
		}

		/// <summary>Copy entities, blocks, layers, linetypes, textstyles, materials and labels from this environment to another.</summary>
		/// <param name="replaceRootBlock">If true the RootBlock is overwritten in the other environment data. Entities in this environment will be lost if they are not also defined in the destination environment.</param>
		/// <param name="destination">Target environment.</param>
		public virtual void CopyTo(Environment destination, bool replaceRootBlock = true)
		{
			// The destination needs at least one viewport before it can hold data and update its
			// bounding box.
			if (destination.Viewports2.Count == 0)
				destination.Viewports2.Add(new Viewport());

			// Linetypes
			foreach (LinePattern linePattern in LineTypes)
				if (!destination.LineTypes.Contains(linePattern.Name))
					destination.LineTypes.Add((LinePattern)linePattern.Clone());

			// TextStyles
			foreach (TextStyle textStyles in TextStyles)
				if (!destination.TextStyles.Contains(textStyles.Name))
					destination.TextStyles.Add((TextStyle)textStyles.Clone());

			foreach (Material material in Materials2)
				if (!destination.Materials2.Contains(material.Name))
					destination.Materials2.Add((Material)material.Clone());

			// Labels
			foreach (devDept.Eyeshot.Control.Labels.Label label in Labels)
				destination.Labels.Add((devDept.Eyeshot.Control.Labels.Label)label.Clone());

			// Layers
			foreach (Layer layer in Layers)
			{
				if (!destination.Layers.Contains(layer.Name))
					destination.Layers.Add((Layer)layer.Clone());
			}

			// Blocks
			foreach (Block block in Blocks)
				if (!(block.Name.Equals(Blocks.RootBlockName) & replaceRootBlock) && !destination.Blocks.Contains(block.Name))
					destination.Blocks.Add((Block)block.Clone());

			// Assumes the destination already contains its RootBlock. IndexOf returning -1 would
			// make the indexer throw.
			if (replaceRootBlock)
				destination.Blocks[destination.Blocks.IndexOf(destination.RootBlock)] = (Block)Blocks.GetRootBlock().Clone();

			destination.UpdateBoundingBox();
		}

		/// <summary>
		/// Keeps only the layers, blocks, materials, text styles and line types referenced by the entities.
		/// </summary>
		public void Purge()
		{
			// Current block editing is exited first, so the purge runs on the top-level entities.
			SetCurrent(null, true);

			devDept.Geometry.UtilityEx.ExtractReferencedCollections(Entities, Layers, Blocks, Materials2, TextStyles, LineTypes, out var layers, out var blocks, out MaterialKeyedCollection materials, out var textStyles, out var lineTypes, true, true);

			Layers = layers;
			Blocks = blocks;
			Materials2 = materials;
			TextStyles = textStyles;
			LineTypes = lineTypes;
		}

		/*-----------ACTIONS------------*/

		#region Camera movements

		private void RotateCameraBy(double amount, bool setRotationCenter, bool vertical)
		{
			if (Viewports2.Count == 0)
				return;

			Viewport viewport = GetActiveViewport();

			// When requested, rotation pivots around whatever lies at the viewport center.
			if (setRotationCenter)
				viewport.SetRotationCenterAt(this, viewport.Size.Width / 2, viewport.Size.Height / 2);

			// Turntable mode takes integer pixel deltas, so fractional amounts are truncated. The
			// other modes rotate about the world Y or Z axis by the exact amount.
			if (RotateSettingsInternal.RotationMode == rotationType.Turntable)
			{
				if (vertical)
					RotateCamera2(0, (int)(-amount), false);
				else
					RotateCamera2((int)(-amount), 0, false);
			}
			else
			{
				Vector3D axis = vertical ? Vector3D.AxisY : Vector3D.AxisZ;

				Point3D newPosition;
				Quaternion rotation;
				double angle;

				viewport.Camera.RotateAroundAxis(viewport.GetViewFrame(), RotateSettingsInternal.RotationCenter, axis, amount, true, false, out newPosition, out rotation, out angle);
			}

			UpdateSmallEntities(GetActiveViewportIndex());
			AdjustNearAndFarPlanes();
			RaiseCameraChanged(GetActiveViewportIndex());
		}

		private void ZoomCameraBy(int amount, bool invalidateZRange)
		{
			if (Viewports2.Count == 0)
				return;

			// For a repeated key, the Z range is invalidated only once, on the first press, which
			// keeps held keys cheap. Public callers pass true to invalidate every time.
			if (invalidateZRange)
				GetActiveViewport().Camera.InvalidateZRange(true);

			ZoomCamera(amount, false);
			UpdateSmallEntities(GetActiveViewportIndex());
			AdjustNearAndFarPlanes();

			// The selection image no longer matches the new view, so it is marked dirty.
			if (invalidateZRange)
				GetActiveViewport().Camera.GetSelectionData().Dirty = true;
		}

		private void PanCameraBy(Point offset, bool invalidateZRange)
		{
			if (Viewports2.Count == 0)
				return;

			if (invalidateZRange)
				GetActiveViewport().Camera.InvalidateZRange(true);

			PanCamera(new Point(0, 0), offset, false);
			UpdateSmallEntities(GetActiveViewportIndex());
			AdjustNearAndFarPlanes();
		}

		#endregion

		#region Zoom
		/// <summary> Zoom in/out of the camera by the specified amount along the Viewport z axis. </summary>
		/// <param name="amount"> can be any number; positive numbers for zoom in and negative numbers for zoom out.</param>
		public void ZoomIn(int amount)
		{
			ZoomInBy(amount, true);
		}

		/// <summary> Zoom out of the camera by the specified amount along the Viewport -z axis. </summary>
		/// <param name="amount"> can be any number; positive numbers for zoom out and negative numbers for zoom in.</param>
		public void ZoomOut(int amount)
		{
			ZoomOutBy(amount, true);
		}
		#endregion

		#region Pan
		/// <summary> pan left of the camera by the specified amount. </summary>
		/// <param name="amount"> can be any number; positive numbers for panning left and negative numbers for panning right.</param>
		public void PanLeft(int amount)
		{
			PanLeftBy(amount, true);
		}

		/// <summary> pan right of the camera by the specified amount. </summary>
		/// <param name="amount"> can be any number; positive numbers for panning right and negative numbers for panning left.</param>
		public void PanRight(int amount)
		{
			PanRightBy(amount, true);
		}

		/// <summary> pan down of the camera by the specified amount. </summary>
		/// <param name="amount"> can be any number; positive numbers for panning down and negative numbers for panning up.</param>
		public void PanDown(int amount)
		{
			PanDownBy(amount, true);
		}

		/// <summary> pan up of the camera by the specified amount. </summary>
		/// <param name="amount"> can be any number; positive numbers for panning up and negative numbers for panning down.</param>
		public void PanUp(int amount)
		{
			PanUpBy(amount, true);
		}
		#endregion

		#region Private methods for rotation

		internal void RotateCameraLeft(double amount, bool setClosestEntityAsTarget)
		{
			RotateCameraRight(-amount, setClosestEntityAsTarget);
		}

		internal void RotateCameraRight(double amount, bool setClosestEntityAsTarget)
		{
			RotateCameraBy(amount, setClosestEntityAsTarget, false);
		}

		internal void RotateCameraDown(double amount, bool setClosestEntityAsTarget)
		{
			RotateCameraUp(-amount, setClosestEntityAsTarget);
		}

		internal void RotateCameraUp(double amount, bool setClosestEntityAsTarget)
		{
			RotateCameraBy(amount, setClosestEntityAsTarget, true);
		}
		#endregion

		#region Private methods for public actions from Keys

		/// <summary> Zoom in/out of the camera by the specified amount. </summary>
		/// <param name="amount"> any number; positive numbers for zoom in and negative numbers for zoom out.</param>
		private void ZoomInBy(int amount, bool setClosestEntityAsTarget)
		{
			ZoomCameraBy(amount, setClosestEntityAsTarget);
		}

		/// <summary> Zoom out of the camera by the specified amount. </summary>
		/// <param name="amount"> any number; positive numbers for zoom out and negative numbers for zoom in.</param>
		private void ZoomOutBy(int amount, bool setClosestEntityAsTarget)
		{
			ZoomInBy(-amount, setClosestEntityAsTarget);
		}

		/// <summary> Pan the camera left by the specified amount. </summary>
		/// <param name="amount"> any number; positive numbers for panning left and negative numbers for panning right.</param>
		private void PanLeftBy(int amount, bool setClosestEntityAsTarget)
		{
			PanRightBy(-amount, setClosestEntityAsTarget);
		}

		/// <summary> Pan the camera right by the specified amount. </summary>
		/// <param name="amount"> any number; positive numbers for panning right and negative numbers for panning left.</param>
		private void PanRightBy(int amount, bool setClosestEntityAsTarget)
		{
			PanCameraBy(new Point(amount, 0), setClosestEntityAsTarget);
		}

		/// <summary> Pan the camera down by the specified amount. </summary>
		/// <param name="amount"> any number; positive numbers for panning down and negative numbers for panning up.</param>
		private void PanDownBy(int amount, bool setClosestEntityAsTarget)
		{
			PanCameraBy(new Point(0, amount), setClosestEntityAsTarget);
		}

		/// <summary> Pan the camera up by the specified amount. </summary>
		/// <param name="amount"> any number; positive numbers for panning up and negative numbers for panning down.</param>
		private void PanUpBy(int amount, bool setClosestEntityAsTarget)
		{
			PanDownBy(-amount, setClosestEntityAsTarget);
		}
		#endregion

		#region Method for Keyboard shortcuts

		internal void HandleKeyDown(KeyEventArgs e)
		{
			if (Viewports2.Count > 0)
			{
				bool repaint;
				Viewport activeViewport = GetActiveViewport();

				repaint = false;

				if (ZoomSettingsInternal.Enabled)
				{
					ZoomDirection zoomDirection = GetZoomDirection(e);

					if (zoomDirection != ZoomDirection.Unknown)
					{
						// The Z range is invalidated only on the first press. Auto-repeat events
						// for a held key skip it.
						if (!keyboardHandler.IsPressed(e.KeyCode))
							activeViewport.Camera.InvalidateZRange(true);

						switch (zoomDirection)
						{
							case ZoomDirection.ZoomIn:
								ZoomInBy(ZoomSettingsInternal.KeysStep, false);
								repaint = true;
								break;
							case ZoomDirection.ZoomOut:
								ZoomOutBy(ZoomSettingsInternal.KeysStep, false);
								repaint = true;
								break;
						}
					}
				}

				// Each key event causes at most one action: zoom first, then pan, then rotation.
				if (!repaint && PanSettingsInternal.Enabled)
				{
					ArrowDirection panDirection = GetPanDirection(e);

					if (panDirection != ArrowDirection.Unknown)
					{
						if (!keyboardHandler.IsPressed(e.KeyCode))
							activeViewport.Camera.InvalidateZRange(true);

						switch (panDirection)
						{
							case ArrowDirection.Left:
								PanLeftBy(PanSettingsInternal.KeysStep, false);
								repaint = true;
								break;
							case ArrowDirection.Right:
								PanRightBy(PanSettingsInternal.KeysStep, false);
								repaint = true;
								break;
							case ArrowDirection.Up:
								PanUpBy(PanSettingsInternal.KeysStep, false);
								repaint = true;
								break;
							case ArrowDirection.Down:
								PanDownBy(PanSettingsInternal.KeysStep, false);
								repaint = true;
								break;
						}
					}
				}

				if (!repaint && RotateSettingsInternal.Enabled)
				{
					ArrowDirection rotateDirection = GetRotateDirection(e);

					if (rotateDirection != ArrowDirection.Unknown) // if one of keys assigned to rotation is pressed
					{
						// The rotation center is chosen again on a fresh press, or when a rotation
						// sequence restarts after a key-up.
						if (!keyboardHandler.IsPressed(e.KeyCode) || !isShortcutsEnabled)
							activeViewport.SetRotationCenterAt(this, activeViewport.Size.Width / 2, activeViewport.Size.Height / 2);

						isShortcutsEnabled = true;
					}

					// This switch runs even when the direction is Unknown. In that case no case
					// matches and nothing happens.
					switch (rotateDirection)
					{
						case ArrowDirection.Left:
							RotateCameraLeft(RotateSettingsInternal.KeysStep, false);
							repaint = true;
							break;

						case ArrowDirection.Right:
							RotateCameraRight(RotateSettingsInternal.KeysStep, false);
							repaint = true;
							break;

						case ArrowDirection.Up:
							// The Up direction calls RotateCameraDown and Down calls
							// RotateCameraUp, so the key direction moves the view the opposite way
							// to the camera.
							RotateCameraDown(RotateSettingsInternal.KeysStep, false);
							repaint = true;
							break;

						case ArrowDirection.Down:
							RotateCameraUp(RotateSettingsInternal.KeysStep, false);
							repaint = true;
							break;
					}
				}
				else
				{
					isShortcutsEnabled = false;
				}

				// Track if keys are down/pressed/up
				keyboardHandler.RegisterKeyDown(e.KeyCode, e.Modifiers);

				if (!repaint && IsNavigationKey(e.KeyCode) && !e.Handled)
				{
					// The first navigation step is applied right away. The timer is started by the
					// final else branch.
					if (navigationTimer == null)
					{
						GetCamera().UpdateNavigation(this, keyboardHandler, sceneHandler, 1);
						repaint = true;
						isNavigationTimerRunning = true;
					}
				}

				if (e.KeyData == ShortcutKeys.UngroupSelection && !e.Handled)
				{
					foreach (Entity item in Entities)
					{
						if (item.Selected && item.GroupIndex != -1)
						{
							CurrentBlock.Ungroup(item.GroupIndex);
							break;
						}
					}

					RefreshView2();
					repaint = false;
					e.Handled = true;
				}
				else if (e.KeyData == ShortcutKeys.SelectAll && !e.Handled)
				{
					Entities.SelectAll();
					RefreshView2();
					repaint = false;
					e.Handled = true;
				}
				else if (e.KeyData == ShortcutKeys.InvertSelection && !e.Handled)
				{
					Entities.InvertSelection();
					RefreshView2();
					repaint = false;
					e.Handled = true;
				}
				else if (e.KeyData == ShortcutKeys.ZoomFit && !e.Handled)
				{
					ZoomFit();
					RefreshView2();
					repaint = false;
					e.Handled = true;
				}
				else if (e.KeyData == ShortcutKeys.CutSelection && !e.Handled)
				{
					Entities.CutSelection();
					AdjustNearAndFarPlanes();
					RefreshView2();
					repaint = false;
					e.Handled = true;
				}
				else if (e.KeyData == ShortcutKeys.CopySelection && !e.Handled)
				{
					// If painting has failed, copy places the error details on the clipboard
					// instead of copying entities, and leaves the event unhandled.
					if (IsErrorInPaint())
					{
						Assembly asm = Assembly.GetAssembly(typeof(Environment));
						System.Reflection.AssemblyName assemblyName = asm.GetName();
						try
						{
							System.Windows.Forms.Clipboard.SetText(StringResolver.Lookup(965887077) + assemblyName.Version?.ToString() + System.Environment.NewLine + ErrorDetails);
						}
						catch (Exception)
						{
							// if another application locks the Clipboard this will fail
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
					UpdateSmallEntities(GetActiveViewportIndex());
					AdjustNearAndFarPlanes();
					RefreshView2();
					repaint = false;
					e.Handled = true;
				}
				else if (e.KeyData == ShortcutKeys.GroupSelection && !e.Handled)
				{
					CurrentBlock.GroupSelection();
					RefreshView2();
					repaint = false;
					e.Handled = true;
				}
				else if (e.KeyData == ShortcutKeys.DeleteSelection && !e.Handled)
				{
					Entities.DeleteSelected();
					GetActiveViewport().UpdateExtents(this, Entities, false, false, GetBoundingBox().OverrideSceneExtents);
					UpdateSmallEntities(GetActiveViewportIndex());
					AdjustNearAndFarPlanes();
					GetActiveViewport().Camera.InvalidateZRange(true);
					RefreshView2();
					repaint = false;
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

				// Shortcut branches refresh by themselves and clear repaint so that the control is
				// not invalidated twice.
				if (repaint)
					Invalidate();
			}
		}

		private bool IsNavigationKey(Keys key)
		{
			return GetActiveViewport().Navigation.Mode != navigationMode.None && (key == ShortcutKeys.NavigationBackward || key == ShortcutKeys.NavigationDown || key == ShortcutKeys.NavigationUp || key == ShortcutKeys.NavigationForward || key == ShortcutKeys.NavigationLeft || key == ShortcutKeys.NavigationRight);
		}

		private ArrowDirection GetRotateDirection(KeyEventArgs e)
		{
			ArrowDirection rotateDirection = ArrowDirection.Unknown;

			if (e.KeyData == ShortcutKeys.RotateUp)
				rotateDirection = ArrowDirection.Up;
			else if (e.KeyData == ShortcutKeys.RotateDown)
				rotateDirection = ArrowDirection.Down;
			else if (e.KeyData == ShortcutKeys.RotateRight)
				rotateDirection = ArrowDirection.Right;
			else if (e.KeyData == ShortcutKeys.RotateLeft)
				rotateDirection = ArrowDirection.Left;

			return rotateDirection;
		}

		private ZoomDirection GetZoomDirection(KeyEventArgs e)
		{
			ZoomDirection zoomDirection = ZoomDirection.Unknown;

			if (e.KeyData == ShortcutKeys.ZoomIn)
				zoomDirection = ZoomDirection.ZoomIn;
			else if (e.KeyData == ShortcutKeys.ZoomOut)
				zoomDirection = ZoomDirection.ZoomOut;

			return zoomDirection;
		}

		private ArrowDirection GetPanDirection(KeyEventArgs e)
		{
			ArrowDirection panDirection = ArrowDirection.Unknown;

			if (e.KeyData == ShortcutKeys.PanUp)
				panDirection = ArrowDirection.Up;
			else if (e.KeyData == ShortcutKeys.PanDown)
				panDirection = ArrowDirection.Down;
			else if (e.KeyData == ShortcutKeys.PanRight)
				panDirection = ArrowDirection.Right;
			else if (e.KeyData == ShortcutKeys.PanLeft)
				panDirection = ArrowDirection.Left;

			return panDirection;
		}

		#endregion

		/// <summary>
		/// Overridden, do not use this method.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			// SHIFT + TAB
			if (keyData == (Keys.Shift | Keys.Tab))
			{
				// On the first viewport Shift+Tab is consumed without moving. Otherwise focus goes
				// to the previous viewport.
				if (GetActiveViewportIndex() == 0)
					return true;

				for (int i = Viewports2.Count - 1; i > 0; i--)
				{
					if (GetActiveViewportIndex() == i)
					{
						SetActiveViewportIndex(i - 1);
						Invalidate();
						return true;
					}
				}
			}
			// TAB
			else if (keyData == Keys.Tab)
			{
				// On the last viewport Tab is consumed without moving. Otherwise focus goes to the
				// next viewport.
				if (GetActiveViewportIndex() == Viewports2.Count - 1)
					return true;

				for (int i = 0; i < Viewports2.Count - 1; i++)
				{
					if (GetActiveViewportIndex() == i)
					{
						SetActiveViewportIndex(i + 1);
						Invalidate();
						return true;
					}
				}
			}

			// Zoom and pan keys count as input keys only while Ctrl is held; rotation keys count
			// only while it is not.
			if (keyboardHandler.IsPressed(modifierKeys.Ctrl))
			{
				if (ZoomSettingsInternal.Enabled)
				{
					if (keyData == ShortcutKeys.ZoomIn || keyData == ShortcutKeys.ZoomOut)
						return true;
				}

				if (PanSettingsInternal.Enabled)
				{
					if (keyData == ShortcutKeys.PanUp || keyData == ShortcutKeys.PanDown || keyData == ShortcutKeys.PanLeft || keyData == ShortcutKeys.PanRight)
						return true;
				}
			}
			else
			{
				if (RotateSettingsInternal.Enabled)
				{
					if (keyData == ShortcutKeys.RotateUp || keyData == ShortcutKeys.RotateDown || keyData == ShortcutKeys.RotateLeft || keyData == ShortcutKeys.RotateRight)
						return true;
				}
			}

			return false;
		}

		internal void HandleKeyUp(KeyEventArgs e)
		{
			if (Viewports2.Count > 0)
			{
				if (e.KeyData == ShortcutKeys.RotateUp || e.KeyData == ShortcutKeys.RotateDown || e.KeyData == ShortcutKeys.RotateLeft || e.KeyData == ShortcutKeys.RotateRight)
				{
					isShortcutsEnabled = false;
				}

				// reset keys (otherwise they stay "Pressed" also after the user has released them)
				keyboardHandler.RegisterKeyUp(e.KeyCode, e.Modifiers);
			}
		}

		#region Methods for fly navigation

		private void StartNavigationTimer()
		{
			if (navigationTimer == null)
				navigationTimer = new System.Threading.Timer(OnNavigationTimer, null, 0, 10);
		}

		/// <summary>Event fired at the end of each navigation timer loop.</summary>
		public event NavigationTimerHandler NavigationTimerTick
		{
			add { navigationTimerHandler += value; }
			remove { navigationTimerHandler -= value; }
		}

		private void OnNavigationTimer(object state)
		{
			object sender = state;
			Camera camera = GetActiveViewport().Camera;

			if (camera.CurrentSpeed.LengthSquared > 0)
			{
				// Camera updates and invalidation must run on the UI thread, so calls from the
				// timer thread are marshalled through the Dispatcher.
				if (!Dispatcher.CheckAccess())
					Dispatcher.Invoke(new Action(() =>
					{
						camera.UpdateNavigation(this, keyboardHandler, sceneHandler, 1);
						InvalidateActiveViewport();

						if (navigationTimerHandler != null)
							navigationTimerHandler(sender, EventArgs.Empty);
					}));
				else
				{
					camera.UpdateNavigation(this, keyboardHandler, sceneHandler, 1);
					InvalidateActiveViewport();

					if (navigationTimerHandler != null)
						navigationTimerHandler(sender, EventArgs.Empty);
				}
			}
			else
			{
				// Once the camera has stopped, the timer disposes of itself, and the next
				// navigation key starts a new one.
				var timer = System.Threading.Interlocked.Exchange(ref navigationTimer, null);
				timer?.Dispose();
				isNavigationTimerRunning = false;
			}
		}
		#endregion

		#region Print

		/// <summary>
		/// Holds the printable margin rectangle and the physical paper offsets, both in hundredths
		/// of an inch, captured once from a print page event.
		/// </summary>
		private sealed class PrintBoundsHelper
		{
			// size of printable area
			public readonly Rectangle MarginBounds;

			// position of printable area on paper sheet
			public readonly int OffsetX;
			public readonly int OffsetY;

			[DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
			private static extern int GetDeviceCaps(IntPtr hdc, int index);

			public PrintBoundsHelper(System.Drawing.Printing.PrintPageEventArgs e)
			{
				IntPtr hdc = e.Graphics.GetHdc();
				// GetDeviceCaps reports the physical offsets in device pixels, and it needs a raw
				// HDC. The HDC must be released before the Graphics object is used again, so both
				// offsets are read first and the DPI conversion is done afterwards.
				OffsetX = GetDeviceCaps(hdc, 112); // PHYSICALOFFSETX
				OffsetY = GetDeviceCaps(hdc, 113); // PHYSICALOFFSETY

				e.Graphics.ReleaseHdc(hdc);

				// convert from device pixels to hundredths of an inch
				OffsetX = (int)(OffsetX * 100d / e.Graphics.DpiX);
				// Example: an offset of 60 device pixels at 600 DPI gives 60 * 100 / 600 = 10
				// hundredths of an inch. Those are the units of PrintPageEventArgs.MarginBounds.
				OffsetY = (int)(OffsetY * 100d / e.Graphics.DpiY);

				MarginBounds = e.MarginBounds;
				// MarginBounds is measured from the paper edge, while drawing starts at the
				// printable-area origin. Shifting by the physical offset lines the two up.
				MarginBounds.Offset(-OffsetX, -OffsetY); // correct for printer border
			}
		}
		#endregion

		internal sealed class LayerColorResolver : EntityColorizerBase
		{
			/// <summary>Default constructor.</summary>
			public LayerColorResolver() { }

			/// <summary>Copy constructor.</summary>
			protected LayerColorResolver(LayerColorResolver source) : base(source) { }

			public LayerColorResolver(Color shadedColor, Color backfaceColor, LayerKeyedCollection layers) : base(shadedColor, backfaceColor, layers) { }

			internal override void ApplyEntityAttributes(Entity entity, Layer layer, MaterialKeyedCollection materials)
			{
				base.ApplyEntityAttributes(entity, layer, materials);

				colorMethodType colorMethod = entity.ColorMethod;

				switch (colorMethod)
				{
					case colorMethodType.byEntity:
						WireColor = entity.Color;
						break;
					case colorMethodType.byLayer:
						WireColor = layer.Color;
						break;
				}
			}

			/// <summary>Clone method.</summary>
			public override object Clone()
			{
				return new LayerColorResolver(this);
			}

			/// <summary>Does nothing.</summary>
			public override void AssignColor(Color color)
			{ }
		}

		internal partial class DisplayNamedItem : ColoredWireAttributes
		{
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			private string displayName;

			/// <summary> Creates a default instance.</summary>
			public DisplayNamedItem() { }

			/// <summary> Constructor, performs a copy of source.</summary>
			protected DisplayNamedItem(DisplayNamedItem source) : base(source) { displayName = source.displayName; }
		}
	}
}
