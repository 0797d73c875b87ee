/*
 * Turns mouse releases and direct calls into selection changes on entities, group members, labels
 * and mesh faces. HandleSelectionMouseUp branches on currentAction to zoom-window, polygon or box
 * handling and raises the filled SelectionChangedEventArgs when done. Box methods gather
 * candidates by frustum crossing, enclosure or visible-only picking, then ApplySelectionItems sets
 * or toggles each entity's selection flags and replaces the event's added and removed lists.
 * Visible-only picks go on into sub-item handling, where picked triangles are grouped into Mesh
 * face elements with per-face flags. Candidates come from GetSelectionSourceEntities, which is the
 * entity list of the block on top of ParentStack while one is being edited, and
 * GetSelectionTransformation gives the matching transform.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Point = System.Drawing.Point;

namespace devDept.Eyeshot
{
	public abstract partial class Environment : EnvironmentBase
	{
		/// <summary>
		/// Adds one SelectedItem for every sub-item whose info has the given status flag, across
		/// every parent chain and every non-null shell slot. An entity with three flagged faces is
		/// therefore listed three times, each entry carrying that chain's parents.
		/// </summary>
		private static void CollectFlaggedItems(selectionStatusType selectionStatus, Entity entity, List<SelectionInfoSubItemsArray> parentsList, List<SelectedItem> list)
		{
			for (int i = 0; i < parentsList.Count; i++)
			{
				var selectionInfo = parentsList[i].GetSubItemsArray();
				// Each slot holds the sub-item infos of one shell; a null slot means that shell
				// has no infos yet and is skipped.
				for (int j = 0; j < selectionInfo.GetLength(0); j++)
				{
					var selInfoJ = selectionInfo[j];
					if (selInfoJ is not null)
						for (int z = 0; z < selInfoJ.Length; z++)
							if (selInfoJ[z].IsFlagSet(selectionStatus))
								list.Add(new SelectedItem(parentsList[i].Parents, entity));
				}
			}
		}

		/// <summary>
		/// Mouse-up handler that ends a zoom window or a box or polygon selection, depending on
		/// currentAction.
		/// </summary>
		private void HandleSelectionMouseUp(MouseEventArgs e)
		{
			Viewport vp = GetActiveViewport();

			#region Zoom Window

			if (e.Button == MouseButtons.Left && currentAction == actionType.ZoomWindow)
			{
				// A drag with zero width or zero height (a plain click, or a purely horizontal or
				// vertical drag) does not zoom, but the gesture still ends.
				if (selectionStartPoint.X != selectionEndPoint.X && selectionStartPoint.Y != selectionEndPoint.Y)
				{
					ZoomWindow(selectionStartPoint, selectionEndPoint);
					Invalidate();
				}

				selectionInProgress = false;
			}
			#endregion

			#region Selection
			if (e.Button == MouseButtons.Left && IsSelectByBoxAction() || IsSelectByPolygonAction())
			{
				SelectionChangedEventArgs eventArgs = new SelectionChangedEventArgs(this);
				// While the manipulation guard reports a drag, no selection is computed and
				// selectionInProgress is left as it is.
				if (!manipulationGuard.Dragging)
				{
					// Read once so every branch below uses the same toggle-or-replace choice.
					bool invert = IsInvertSelection();

					if (IsSelectByPolygonAction())
					{
						// Processing runs only when the polyline handler returns true for this
						// release; otherwise the click just adds to the polygon being drawn.
						if (polygonSelector.ProcessPolyLineMouseUp(e, this, vp))
						{
							// Runs before the processing step because ApplySelectionItems starts
							// its removed list from eventArgs.RemovedItems, so whatever this puts
							// there is carried into the raised event.
							CollectDeselectedItems(invert, vp, eventArgs, false);

							switch (currentAction)
							{
								case actionType.SelectByPolygon:
									ProcessSelectionByPolygon(polygonSelector.polyLinePoints, invert, eventArgs);
									RaiseSelectionChanged(eventArgs);
									break;
								case actionType.SelectByPolygonEnclosed:
									ProcessSelectionByPolygonEnclosed(polygonSelector.polyLinePoints, invert, eventArgs);
									RaiseSelectionChanged(eventArgs);
									break;
								case actionType.SelectVisibleByPolygon:
									ProcessSelectionByPolygonVisibleOnly(polygonSelector.polyLinePoints, invert, eventArgs);
									RaiseSelectionChanged(eventArgs);
									break;
							}
						}

						// The gesture stays in progress while the polyline is still being drawn,
						// so later clicks keep extending it.
						if (!polygonSelector.PolyLineIsBeingDrawn())
							selectionInProgress = false;
					}
					else
					{
						CollectDeselectedItems(invert, vp, eventArgs, false);

						// With no entities there is nothing to test, so no event is raised, but
						// selectionInProgress is still reset below.
						if (Entities.Count > 0)
						{
							// The box is normalized to top-left plus a size of at least 1x1, so a
							// click without a drag still gives a one-pixel pick area.
							GetSelectionBounds(out var p1, out var p2, out var size);

							switch (currentAction)
							{
								case actionType.SelectVisibleByBox:
									{
										// Viewport-relative drag corner is turned into screen
										// coordinates, not centered, because p1 is already the
										// top-left corner.
										System.Drawing.Rectangle rect = GetScreenRectangle(vp, p1, size, false);
										if (e.Button == MouseButtons.Left)
										{
											ProcessSelectionVisibleOnly(rect, false, invert, eventArgs);
											RaiseSelectionChanged(eventArgs);
										}
									}
									break;
								case actionType.SelectByBox:
									{
										System.Drawing.Rectangle rect = GetScreenRectangle(vp, p1, size, false);
										if (currentAction == actionType.SelectByBox && e.Button == MouseButtons.Left)
										{
											ProcessSelection(rect, false, invert, eventArgs, true);
											RaiseSelectionChanged(eventArgs);
										}
									}
									break;
								case actionType.SelectByBoxEnclosed:
									{
										System.Drawing.Rectangle rect = GetScreenRectangle(vp, p1, size, false);
										if (e.Button == MouseButtons.Left)
										{
											ProcessSelectionEnclosed(rect, false, invert, eventArgs);
											RaiseSelectionChanged(eventArgs);
										}
									}
									break;
							}
						}

						// Box gestures end on this one release, unlike polygons, which may need
						// several clicks.
						selectionInProgress = false;
					}
				}
			}
			#endregion
		}

		/// <summary>
		/// Builds the normalized drag rectangle from selectionStartPoint and selectionEndPoint.
		/// Example: start (50,40) and end (20,60) give p1 (20,40), p2 (50,60) and size 30x20; start
		/// and end both at (10,10) give size 0x0, raised to 1x1.
		/// </summary>
		private void GetSelectionBounds(out Point p1, out Point p2, out Size size)
		{
			p1 = new Point(selectionStartPoint.X, selectionStartPoint.Y);
			p2 = new Point(selectionEndPoint.X, selectionEndPoint.Y);

			PrepareSelectionPoints(ref p1, ref p2);

			size = new Size(p2.X - p1.X, p2.Y - p1.Y);

			//if you click without dragging the mouse
			if (size.Width < 1)
				size.Width = 1;
			if (size.Height < 1)
				size.Height = 1;
		}

		/// <summary>
		/// Orders the corners of a drag so <paramref name="p1"/> is the top-left one and
		/// <paramref name="p2"/> the bottom-right one, whichever way the mouse went.
		/// </summary>
		private static void PrepareSelectionPoints(ref Point p1, ref Point p2)
		{
			// The top-left corner is built before p2 is overwritten, since computing p2 first
			// would make the Math.Min calls read the new p2. Example: (50,10) and (20,30) become
			// (20,10) and (50,30).
			Point topLeft = new Point(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y));
			p2 = new Point(Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y));
			p1 = topLeft;
		}

		/// <summary>
		/// Process the selection according to a selection polygon.
		/// </summary>
		/// <param name="selectionPolygon"></param>
		/// <param name="invert"></param>
		/// <param name="added"></param>
		/// <param name="removed"></param>
		[Obsolete("Use the overload with the SelectionChangedEventArgs parameter.")]
		protected virtual void ProcessSelectionByPolygon(List<Point2D> selectionPolygon, bool invert, out int[] added, List<int> removed)
		{
			// Index-based wrapper: the caller's removed indexes are wrapped as SelectedItems and
			// seeded as already removed, the event-args overload runs, and ExportSelectionIndices
			// turns both result lists back into indexes, refilling the same removed list.
			SelectionChangedEventArgs eventArgs = new SelectionChangedEventArgs(null, SelectedItem.CreateSelectedItems(removed, GetSelectionSourceEntities()).ToArray(), this);

			ProcessSelectionByPolygon(selectionPolygon, invert, eventArgs);

			ExportSelectionIndices(eventArgs, out added, removed);
		}

		/// <summary>
		/// Process the selection according to a selection polygon.
		/// </summary>
		/// <param name="selectionPolygon"></param>
		/// <param name="invert"></param>
		/// <param name="eventArgs"></param>
		public virtual void ProcessSelectionByPolygon(List<Point2D> selectionPolygon, bool invert, SelectionChangedEventArgs eventArgs)
		{
			// The polygon work is delegated to polygonSelector with the action kind naming the
			// mode; post-processing of the selected items must follow it.
			polygonSelector.ProcessSelectSegment2D(this, selectionPolygon, invert, eventArgs, actionType.SelectByPolygon);
			polygonSelector.DoPostProcessingOnSelectedItems();
		}

		/// <summary>
		/// Process the selection according to a selection polygon.
		/// </summary>
		/// <param name="selectionPolygon"></param>
		/// <param name="invert"></param>
		/// <param name="added"></param>
		/// <param name="removed"></param>
		[Obsolete("Use the overload with the SelectionChangedEventArgs parameter.")]
		protected virtual void ProcessSelectionByPolygonEnclosed(List<Point2D> selectionPolygon, bool invert, out int[] added, List<int> removed)
		{
			SelectionChangedEventArgs eventArgs = new SelectionChangedEventArgs(null, SelectedItem.CreateSelectedItems(removed, GetSelectionSourceEntities()).ToArray(), this);

			ProcessSelectionByPolygonEnclosed(selectionPolygon, invert, eventArgs);

			ExportSelectionIndices(eventArgs, out added, removed);
		}

		/// <summary>
		/// Process the selection according to a selection polygon.
		/// </summary>
		/// <param name="selectionPolygon"></param>
		/// <param name="invert"></param>
		/// <param name="eventArgs"></param>
		public virtual void ProcessSelectionByPolygonEnclosed(List<Point2D> selectionPolygon, bool invert, SelectionChangedEventArgs eventArgs)
		{
			// Same path as the crossing polygon overload; only the action kind passed differs,
			// which selects enclosed-only behaviour inside polygonSelector.
			polygonSelector.ProcessSelectSegment2D(this, selectionPolygon, invert, eventArgs, actionType.SelectByPolygonEnclosed);
			polygonSelector.DoPostProcessingOnSelectedItems();
		}

		/// <summary>
		/// Process the selection according to a selection polygon.
		/// </summary>
		/// <param name="selectionPolygon"></param>
		/// <param name="invert"></param>
		/// <param name="added"></param>
		/// <param name="removed"></param>
		[Obsolete("Use the overload with the SelectionChangedEventArgs parameter.")]
		protected virtual void ProcessSelectionByPolygonVisibleOnly(List<Point2D> selectionPolygon, bool invert, out int[] added, List<int> removed)
		{
			SelectionChangedEventArgs eventArgs = new SelectionChangedEventArgs(null, SelectedItem.CreateSelectedItems(removed, GetSelectionSourceEntities()).ToArray(), this);

			ProcessSelectionByPolygonVisibleOnly(selectionPolygon, invert, eventArgs);

			ExportSelectionIndices(eventArgs, out added, removed);
		}

		/// <summary>
		/// Process the selection according to a selection polygon.
		/// </summary>
		/// <param name="selectionPolygon"></param>
		/// <param name="invert"></param>
		/// <param name="eventArgs"></param>
		public virtual void ProcessSelectionByPolygonVisibleOnly(List<Point2D> selectionPolygon, bool invert, SelectionChangedEventArgs eventArgs)
		{
			// Same path again, with the visible-only action kind.
			polygonSelector.ProcessSelectSegment2D(this, selectionPolygon, invert, eventArgs, actionType.SelectVisibleByPolygon);
			polygonSelector.DoPostProcessingOnSelectedItems();
		}

		/// <summary>
		/// Converts a viewport point to screen space and builds a rectangle of the given size
		/// there. When centered, the point becomes the middle using integer halving: a 5x5 size at
		/// screen (100,100) gives a rectangle at (98,98).
		/// </summary>
		private System.Drawing.Rectangle GetScreenRectangle(Viewport vp, Point scPos, Size size, bool centered)
		{
			Point p = vp.ViewportToScreen(scPos);

			if (centered)
				return new System.Drawing.Rectangle(p.X - size.Width / 2, p.Y - size.Height / 2, size.Width, size.Height);
			else
				return new System.Drawing.Rectangle(p.X, p.Y, size.Width, size.Height);
		}

		/// <summary>
		/// Converts the event's added and removed items into indexes within Entities. removed is an
		/// in-out list: it must not be null, and its previous content is cleared and replaced by
		/// the new removed indexes.
		/// </summary>
		internal void ExportSelectionIndices(SelectionChangedEventArgs eventArgs, out int[] added, List<int> removed)
		{
			added = SelectedItem.GetEntityIndices(eventArgs.AddedItems, Entities).ToArray();
			if (removed == null)
				throw new EyeshotException(StringTable.GetString(-908597409));
			removed.Clear();
			removed.AddRange(SelectedItem.GetEntityIndices(eventArgs.RemovedItems, Entities));
		}

		/// <summary>
		/// Process the selection according to a selection box.
		/// </summary>
		/// <param name="selectionBox"></param>
		/// <param name="firstOnly"></param>
		/// <param name="invert"></param>
		/// <param name="eventArgs"></param>
		/// <param name="selectableOnly"></param>
		/// <param name="temporarySelection"></param>
		public virtual void ProcessSelectionVisibleOnly(System.Drawing.Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool selectableOnly = true, bool temporarySelection = false)
		{
			var vp = GetActiveViewport();
			// Face filtering is refused in wireframe display mode and throws before any selection
			// state is touched.
			if (vp.DisplayMode == displayType.Wireframe && GetSelectionFilterType() == selectionFilterType.Face)
				throw new EyeshotException(StringTable.GetString(-908597337));

			// Leaf assembly selection makes the visible-item query go down to the innermost
			// entities instead of stopping at the top-level reference.
			var selectedItems = GetVisibleItems<Entity>(vp, selectionBox, firstOnly, GetSelectionSourceEntities(), SelectionPass.Entities, selectableOnly, false, GetAssemblySelectionType() == assemblySelectionType.Leaf);

			// Drawings also pick their visible views and merge them into the same selectedItems
			// array before it is applied.
			if (this is Drawings drawings)
				drawings.ProcessVisibleViews(selectionBox, firstOnly, selectableOnly, temporarySelection, ref selectedItems);

			// With several hits the cached inner selection image and currentSelectedItem are dropped. With one
			// hit they are reset only when that item differs from currentSelectedItem, so repeated picks of the
			// same item keep the cache.
			if (selectedItems.Length > 1)
			{
				vp.Camera.ZBufferData.SelectionImage.InnerSelectionImage = null;
				currentSelectedItem = null;
			}
			else if (selectedItems.Length == 1 && ReferenceEquals(selectedItems[0], currentSelectedItem) == false)
			{
				vp.Camera.ZBufferData.SelectionImage.InnerSelectionImage = null;
				currentSelectedItem = selectedItems[0];
			}

			// Entity-level flags and event lists are updated first; the sub-item pass below reads
			// the resulting event lists.
			ApplySelectionItems(invert, selectedItems, eventArgs, temporarySelection);

			// Sub-item handling is skipped when nothing was added or removed, so an empty pick
			// leaves faces and selection modes untouched.
			if (eventArgs.AddedItems.Count > 0 || eventArgs.RemovedItems.Count > 0)
				ApplySubItemSelection(vp, selectionBox, firstOnly, invert, eventArgs, temporarySelection);
		}

		/// <summary>
		/// Maps the user-facing filter to the pass kind used for picking; any filter other than
		/// Edge, Face or Vertex maps to whole entities.
		/// </summary>
		private SelectionPass ToSubItemKind(selectionFilterType selectionMode)
		{
			switch (selectionMode)
			{
				case selectionFilterType.Edge:
					return SelectionPass.Edges;
				case selectionFilterType.Face:
					return SelectionPass.Faces;
				case selectionFilterType.Vertex:
					return SelectionPass.Vertices;
				default:
					return SelectionPass.Entities;
			}
		}

		/// <summary>
		/// Second stage of visible-only selection. It works on copies of the event's lists; Edge
		/// and Vertex filters only refresh the visible-only selection buffer for the added items,
		/// the Entity filter resets sub-item selection mode, and the Face filter rebuilds face
		/// selection and then clears faces on items left with none.
		/// </summary>
		private void ApplySubItemSelection(Viewport vp, System.Drawing.Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool temporarySelection)
		{
			var addedItems = new List<SelectedItem>();
			var removedItems = new List<SelectedItem>();
			var partitionedSelected = new List<SelectedItem>();
			foreach (var remItem in eventArgs.RemovedItems)
				removedItems.Add(remItem);
			foreach (var addedItem in eventArgs.AddedItems)
				addedItems.Add(addedItem);

			// Any filter besides Entity and Face, which means Edge or Vertex here, takes this
			// branch.
			if (GetSelectionFilterType() != selectionFilterType.Entity && GetSelectionFilterType() != selectionFilterType.Face)
				RefreshSelectedFaces(vp, addedItems);
			else
			{
				var selectionStatus = SelectionInfo.GetSelectionStatus(temporarySelection);
				switch (GetSelectionFilterType())
				{
					// Both removed and added items are switched back to whole-entity mode so
					// earlier face or edge highlighting on them no longer applies.
					case selectionFilterType.Entity: //entity selection
						foreach (var item in removedItems)
							if (item.Item is ISelectableSubItems si)
								si.SelectionMode = selectionFilterType.Entity;
						foreach (var item in addedItems)
							if (item.Item is ISelectableSubItems si)
								si.SelectionMode = selectionFilterType.Entity;
						break;
					case selectionFilterType.Face: //face selection
						// After the face buffers are updated, items in either event list that
						// ended up with no selected face lose face selection on all instances.
						UpdateSelectionBuffersForFaces(vp, selectionBox, firstOnly, invert, eventArgs, temporarySelection, selectionStatus, addedItems, removedItems, partitionedSelected);
						ClearUnselectedFaces(eventArgs.AddedItems);
						ClearUnselectedFaces(eventArgs.RemovedItems);
						break;
				}
			}
		}

		/// <summary>
		/// Only items that are IFaceSelectable and report no selected face are cleared; items with
		/// at least one selected face keep their face state.
		/// </summary>
		private static void ClearUnselectedFaces(IList<SelectedItem> selectedItems)
		{
			for (int i = 0; i < selectedItems.Count; i++)
			{
				SelectedItem selectedItem = selectedItems[i];
				if (selectedItem.Item is IFaceSelectable faceSelectable && faceSelectable.IsAnyFaceSelected() == false)
					faceSelectable.ClearFacesSelectionForAllInstances();
			}
		}

		/// <summary>
		/// The angle between adjacent triangle normals up to which a picked face of a mesh grows.
		/// </summary>
		private double faceSelectionTolerance = 0.5;

		/// <summary>
		/// Read by BuildFaceSubItems when growing a picked triangle into a whole face.
		/// </summary>
		internal double GetFaceSelectionTolerance()
		{
			return faceSelectionTolerance;
		}

		/// <summary>
		/// Builds the entity list for the visible-only selection buffer update: items reached
		/// through block references are wrapped in a GroupMarker built from the item and its
		/// parents together with the layers, blocks and materials, and top-level items are cast to
		/// Entity directly. Nothing is refreshed when no item was added.
		/// </summary>
		private void RefreshSelectedFaces(Viewport vp, List<SelectedItem> addedItems)
		{
			if (addedItems.Count > 0)
			{
				var list = new List<Entity>();
				for (int i = 0; i < addedItems.Count; i++)
				{
					SelectedItem si = addedItems[i];
					if (si.HasParents())
						list.Add(new GroupMarker(si, Layers, Blocks, Materials));
					else
						list.Add((Entity)si.Item);
				}
				UpdateSelectionBufferForVisibleOnlyOnEntities(vp, list);
			}
		}

		/// <summary>
		/// Reverse of ToSubItemKind for the sub-item passes; every other pass, Entities included,
		/// maps to Face.
		/// </summary>
		private selectionFilterType ToFilterType(SelectionPass crossingSelection)
		{
			switch (crossingSelection)
			{
				case SelectionPass.Edges:
					return selectionFilterType.Edge;
				case SelectionPass.Vertices:
					return selectionFilterType.Vertex;
				default:
					return selectionFilterType.Face;
			}
		}

		/// <summary>
		/// Groups picked triangle indexes into mesh faces and returns one SelectedFace per face
		/// found. Example: picks {7,3,5} sort to {3,5,7}; if face 0 holds triangles {1,2,3,4,5},
		/// triangle 3 finds it, 3 and 5 are removed, and {7} is handled in the next round, giving
		/// two SelectedFace items. Only a Mesh is accepted; any other item throws.
		/// </summary>
		private List<SelectedSubItem> BuildFaceSubItems(selectionStatusType selectionStatus, int[] faceIndexes, SelectedItem selectedItem)
		{
			List<int> allTriangles;

			var entWithFace2 = (IFaceSelectable)selectedItem.Item;

			//Indexes of the triangles that define the parameteric faces of the object.
			var faceIndexesList = new List<int>(faceIndexes);
			// Sorted so BinarySearch can find and remove picked triangles in the loop below.
			faceIndexesList.Sort();

			Mesh.FaceCollection faces;
			if (entWithFace2 is Mesh mesh)
			{
				// A mesh without a face collection gets an empty one tied to this environment
				// before faces are looked up or added.
				if (mesh.Faces is null)
				{
					mesh.Faces = new Mesh.FaceCollection();
					mesh.Faces.AssignEnvironment(this);
				}

				faces = mesh.Faces;
			}
			else
				throw new EyeshotException(StringTable.GetString(-908597277));

			var selectedSubItems = new List<SelectedSubItem>();

			// Each round consumes at least the first remaining picked triangle when its face
			// contains it, so the list shrinks round by round.
			while (faceIndexesList.Count > 0)
			{
				int i;
				allTriangles = null;

				if (faces is not null && faceIndexesList.Count > 0)
				{
					// Existing face elements are searched first; BinarySearch here expects each
					// face's Triangles list to be sorted.
					for (i = 0; i < faces.Count; i++)
					{
						if (faces[i].Triangles.BinarySearch(faceIndexesList[0]) >= 0)
						{
							allTriangles = faces[i].Triangles;
							break;
						}
					}
				}

				// No stored face holds the triangle, so the face is grown from it using the
				// tolerance, and sorted so later binary searches and the first-triangle key work.
				if (allTriangles is null)
				{
					allTriangles = mesh.GetFaceTriangles(faceIndexesList[0], GetFaceSelectionTolerance());

					allTriangles.Sort();
				}

				if (allTriangles.Count > 0)
				{
					// Every picked triangle that lies in this face is dropped so the same face is
					// not produced twice; the scan stops early once no picks remain.
					for (i = 0; i < allTriangles.Count; i++)
					{
						int ind = faceIndexesList.BinarySearch(allTriangles[i]);
						if (ind >= 0)
						{
							faceIndexesList.RemoveAt(ind);
						}

						if (faceIndexesList.Count == 0)
							break;
					}

					Mesh.FaceElement fe;

					// A face element is identified by its first, smallest triangle; a new one is
					// added and compiled for display only when no stored element starts with it.
					int fin = allTriangles[0];
					int idxFace = FindFaceElementIndex(faces, fin);
					if (idxFace < 0)
					{
						fe = new Mesh.FaceElement(allTriangles);
						faces.Add(fe);
						mesh.CompileSelectedFace(this.renderContext, fe);
						idxFace = faces.Count - 1;
					}

					// The returned sub-item refers to the face by its index in mesh.Faces and
					// keeps the picked item's parent chain.
					selectedSubItems.Add(new SelectedFace(selectedItem.Parents, selectedItem.Item, idxFace));
				}
			}

			return selectedSubItems;
		}

		/// <summary>
		/// Applies the flags for the given face sub-items and then sets the item's selection mode
		/// to Face if any face remains selected, otherwise back to Entity.
		/// </summary>
		private void UpdateFaceSelectionMode(bool isInvertSelection, bool isSilhouette, selectionStatusType selectionStatus, List<SelectedItem> items, SelectedItem selectedItem, SelectedItem[] toUpdateSelectedItems, SelectionInfoSubItems subItemsInfo, SelectionInfoSubItemsArray shellsInfo, List<SelectedItem> selectedFaces, List<SelectedItem> unselectedFaces)
		{
			SortSubItemSelection(toUpdateSelectedItems, subItemsInfo, shellsInfo, isInvertSelection, selectionStatus, isSilhouette, selectedFaces, unselectedFaces);

			var faceSelectable = (IFaceSelectable)selectedItem.Item;
			if (faceSelectable.IsAnyFaceSelected())
				faceSelectable.SelectionMode = selectionFilterType.Face;
			else
				faceSelectable.SelectionMode = selectionFilterType.Entity;
		}

		/// <summary>
		/// For each sub-item, sets or toggles its status flag in the matching info array and then
		/// sorts it into the selected or unselected list by the flag's resulting state.
		/// </summary>
		private void SortSubItemSelection(SelectedItem[] toUpdateSelectedItems, SelectionInfoSubItems subItemsInfo, SelectionInfoSubItemsArray shellsInfo, bool isInvertSelection, selectionStatusType selectionStatus, bool isSilhouette, List<SelectedItem> allSelectedFaces, List<SelectedItem> allUnselectedFaces)
		{
			foreach (var si in toUpdateSelectedItems)
			{
				SelectedSubItem ssi = (SelectedSubItem)si;
				int index = ssi.Index;

				// The info array depends on the shell: shell zero and non-shell items use
				// subItemsInfo.SubItems, shell n uses shell slot n-1.
				SelectionInfo[] toProcessSelInfoList = GetSubItemInfoArray(ssi, subItemsInfo, shellsInfo);

				SetSubItemFlag(index, toProcessSelInfoList, isInvertSelection, selectionStatus, isSilhouette);

				// Checked after setting or toggling, so with invert a face that was selected lands
				// in the unselected list.
				if (toProcessSelInfoList[index].IsFlagSet(selectionStatus))
					allSelectedFaces.Add(ssi);
				else
					allUnselectedFaces.Add(ssi);
			}
		}

		/// <summary>
		/// Returns the SelectionInfo array a sub-item's flags live in. Without shell info the flat
		/// array is created on first use sized so that si.Index is a valid slot. With shell info,
		/// ShellIndex 2 selects shell array [1], and ShellIndex 0 falls through to the flat array.
		/// </summary>
		private SelectionInfo[] GetSubItemInfoArray(SelectedSubItem si, SelectionInfoSubItems subItemsInfo, SelectionInfoSubItemsArray shellsInfo)
		{
			if (shellsInfo is null)
			{
				if (subItemsInfo.SubItems is null)
					subItemsInfo.SubItems = new SelectionInfo[si.Index + 1];
				else if (subItemsInfo.SubItems.Length <= si.Index + 1)
					Array.Resize(ref subItemsInfo.SubItems, si.Index + 1);
			}
			else if (((SelectedFace)si).ShellIndex > 0)
				return shellsInfo.GetSubItemsArray()[((SelectedFace)si).ShellIndex - 1];

			return subItemsInfo.SubItems;
		}

		/// <summary>
		/// Invert toggles the status flag, so picking an already flagged face clears it; otherwise
		/// the flag is set regardless of its previous state.
		/// </summary>
		private void SetSubItemFlag(int index, SelectionInfo[] toProcessSelInfoList, bool isInvertSelection, selectionStatusType selectionStatus, bool isSilhouette)
		{
			if (isInvertSelection)
				toProcessSelInfoList[index].InvertFlag(selectionStatus);
			else
				toProcessSelInfoList[index].SetFlag(selectionStatus);
		}

		/// <summary>
		/// Linear search by first triangle, the key BuildFaceSubItems uses; returns -1 when no face
		/// element starts with that triangle.
		/// </summary>
		private int FindFaceElementIndex(EyeshotDisposableCollection<Mesh.FaceElement> collection, int index)
		{
			for (int i = 0; i < collection.Count; i++)
			{
				if (collection[i].Triangles[0] == index)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Extends a selection to the other members of the picked entity's group. Items that are
		/// not entities, or entities with GroupIndex -1, are left alone.
		/// </summary>
		private void SelectGroupMembers(SelectedItem selectedItem, bool invert, List<SelectedItem> addedItems, List<SelectedItem> removedItems, selectionStatusType selectionStatus)
		{
			if (selectedItem.Item is not Entity ent || ent.GroupIndex == -1)
				return;

			// Group tables and entity lists come from the current block, or from the block named
			// by the last parent when the item is nested, because group member numbers index that
			// block's entity list.
			List<List<int>> groups = CurrentBlock.Groups;
			IList<Entity> entities = Entities;
			if (selectedItem.HasParents())
			{
				var block = Blocks[selectedItem.Parents.Last().BlockName]!;
				groups = block.Groups;
				entities = block.Entities;
			}

			// In invert mode each other member is toggled on its own and reported as added or
			// removed by its new state; the picked entity is skipped because ApplySelectionItems
			// already toggled it.
			if (invert)
			{
				foreach (var g in groups[ent.GroupIndex])
				{
					var ent2 = entities[g];
					if (ReferenceEquals(ent2, ent) == false)
					{
						ent2.GetSelectionInfoItem().selectionInfo.InvertFlag(selectionStatus);
						var s2 = new SelectedItem(selectedItem.Parents, ent2);
						if (ent2.Selected)
							addedItems.Add(s2);
						else
							removedItems.Add(s2);
					}
				}
			}
			else
			{
				// Without invert every member, the picked one included, gets the flag set, but
				// only the other members are reported, since the picked one is already in the
				// added list.
				foreach (var g in groups[ent.GroupIndex])
				{
					var ent2 = entities[g];
					ent2.GetSelectionInfoItem().selectionInfo.SetFlag(selectionStatus);

					if (ReferenceEquals(ent2, ent) == false)
						addedItems.Add(new SelectedItem(selectedItem.Parents, ent2));
				}
			}
		}

		/// <summary>
		/// Process the selection according to a selection box.
		/// </summary>
		/// <param name="selectionBox"></param>
		/// <param name="firstOnly"></param>
		/// <param name="invert"></param>
		/// <param name="eventArgs"></param>
		/// <param name="selectableOnly"></param>
		public virtual void ProcessSelectionVisibleOnlyLabels(System.Drawing.Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool selectableOnly = true)
		{
			var vp = GetActiveViewport();

			// Labels are always picked from the top-level Entities, not from the edited block, and
			// every hit is cast to a label.
			var selectedItems = GetVisibleItems<Entity>(vp, selectionBox, firstOnly, Entities, SelectionPass.Labels, selectableOnly, false, false);

			// Unlike ApplySelectionItems this appends to the event's existing lists instead of
			// replacing them.
			for (int i = 0; i < selectedItems.Length; i++)
			{
				Control.Labels.Label lb = (Control.Labels.Label)selectedItems[i].Item;
				// Invert flips each label's selection; otherwise every hit is selected, even if it
				// already was.
				if (invert)
					lb.Selected = !lb.Selected;
				else
					lb.Selected = true;

				if (lb.Selected)
					eventArgs.AddedItems.Add(selectedItems[i]);
				else
					eventArgs.RemovedItems.Add(selectedItems[i]);
			}
		}

		/// <summary>
		/// Process the selection according to a selection box.
		/// </summary>
		/// <param name="selectionBox"></param>
		/// <param name="firstOnly"></param>
		/// <param name="invert"></param>
		/// <param name="added"></param>
		/// <param name="removed"></param>
		[Obsolete("Use the overload with the SelectionChangedEventArgs parameter.")]
		public virtual void ProcessSelection(System.Drawing.Rectangle selectionBox, bool firstOnly, bool invert, out int[] added, List<int> removed, bool selectableOnly = true)
		{
			SelectionChangedEventArgs eventArgs = new SelectionChangedEventArgs(null, SelectedItem.CreateSelectedItems(removed, GetSelectionSourceEntities()).ToArray(), this);

			ProcessSelection(selectionBox, firstOnly, invert, eventArgs, selectableOnly);

			ExportSelectionIndices(eventArgs, out added, removed);
		}

		/// <summary>
		/// Process the selection according to a selection box.
		/// </summary>
		/// <param name="selectionBox"></param>
		/// <param name="firstOnly"></param>
		/// <param name="invert"></param>
		/// <param name="eventArgs"></param>
		/// <param name="selectableOnly"></param>
		public virtual void ProcessSelection(System.Drawing.Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool selectableOnly = true)
		{
			// Indexes are positions in GetSelectionSourceEntities, and ParentStack supplies the
			// parent chain for each resulting item.
			int[] screenCrossIndexes = GetCrossingEntities(selectionBox, firstOnly, selectableOnly);

			ApplySelectionItems(invert, SelectedItem.CreateSelectedItems(screenCrossIndexes, ParentStack, GetSelectionSourceEntities()), eventArgs, false);
		}

		/// <summary>
		/// True for the three rectangle-based selection actions.
		/// </summary>
		protected bool IsSelectByBoxAction()
		{
			return currentAction == actionType.SelectByBox ||
				currentAction == actionType.SelectVisibleByBox ||
				currentAction == actionType.SelectByBoxEnclosed;
		}

		/// <summary>
		/// True for the three polygon-based selection actions.
		/// </summary>
		protected bool IsSelectByPolygonAction()
		{
			return currentAction == actionType.SelectByPolygon ||
				currentAction == actionType.SelectByPolygonEnclosed ||
				currentAction == actionType.SelectVisibleByPolygon;
		}

		/// <summary>
		/// Control held down acts like MultipleSelection: the new selection toggles into the
		/// existing one instead of replacing it.
		/// </summary>
		internal bool IsInvertSelection()
		{
			// The comparison is exact, so Control combined with Shift or Alt does not count as
			// invert.
			return MultipleSelection || ModifierKeys == Keys.Control;
		}

		private bool IsVisibleSelectionActive()
		{
			return IsVisibleSelectionAction(ActionMode);
		}

		/// <summary>
		/// The four visible-only actions, which pick through the rendered image instead of a
		/// geometric frustum test.
		/// </summary>
		private static bool IsVisibleSelectionAction(actionType actionType)
		{
			return actionType == actionType.SelectVisibleByBox ||
				   actionType == actionType.SelectVisibleByPick ||
				   actionType == actionType.SelectVisibleByPolygon ||
				   actionType == actionType.SelectVisibleByPickDynamic;
		}

		/// <summary>
		/// True only when a Face, Edge or Vertex filter is set and the current action is
		/// visible-only; in that case entity flags are left alone here and sub-item handling
		/// decides.
		/// </summary>
		private bool IsSubItemFilterActive(selectionFilterType backendSelectionFilter)
		{
			return (backendSelectionFilter == selectionFilterType.Face || backendSelectionFilter == selectionFilterType.Edge || backendSelectionFilter == selectionFilterType.Vertex) && IsVisibleSelectionActive();
		}

		/// <summary>
		/// Writes selection flags for each candidate and replaces the event's AddedItems and
		/// RemovedItems with the results. Only Entity items are accepted; anything else throws.
		/// </summary>
		internal void ApplySelectionItems(bool invert, IList<SelectedItem> screenCrossIndexes, SelectionChangedEventArgs eventArgs, bool temporarySelection)
		{
			Entity entity;
			SelectionInfoItem selectionInfo;

			// The status flag written depends on whether this is a temporary selection, so a
			// temporary pick does not overwrite the regular selection flag.
			selectionStatusType selectionMode = SelectionInfo.GetSelectionStatus(temporarySelection);
			var backendFilteringEnabled = IsSubItemFilterActive(GetSelectionFilterType());

			var addedItems = new List<SelectedItem>();

			// Starts from the removals already in the event, such as those gathered by
			// CollectDeselectedItems, and adds new ones to them.
			var removedItems = new List<SelectedItem>(eventArgs.RemovedItems);
			int i;
			for (i = 0; i < screenCrossIndexes.Count; i++)
			{
				entity = null;
				selectionInfo = null;

				var current = screenCrossIndexes[i];
				switch (current.Item)
				{
					case Entity ent:
						entity = ent;
						selectionInfo = entity.GetSelectionInfo(current.Parents);
						break;
					default:
						throw new EyeshotException(StringTable.GetString(-908597296));
				}

				// A regular selection first clears an entity that was only temporarily selected,
				// so the set or toggle below starts from a cleared state.
				if (temporarySelection is false && selectionInfo.selectionInfo.flags == selectionStatusType.Temporary)
					selectionInfo.selectionInfo.flags = selectionStatusType.None;
				if (invert)
				{
					// Read before the flag is toggled. With sub-item filtering active, an already
					// selected entity is still reported as added and its flag is left unchanged.
					bool removed = current.Item.GetSelection(current.Parents);
					if (removed is true && backendFilteringEnabled is false)
						removedItems.Add(current);
					else
						addedItems.Add(current);

					if (backendFilteringEnabled is false)
						selectionInfo.selectionInfo.InvertFlag(selectionMode);
				}
				else
				{
					// Without invert every candidate is reported as added, whether or not it was
					// already selected.
					addedItems.Add(current);

					if (backendFilteringEnabled is false)
						selectionInfo.selectionInfo.SetFlag(selectionMode);
				}

				// Branch assembly selection pulls in the rest of the entity's group, except when
				// sub-item filtering handles the pick.
				if (GetAssemblySelectionType() == assemblySelectionType.Branch && backendFilteringEnabled is false)
					SelectGroupMembers(current, invert, addedItems, removedItems, selectionMode);
			}

			// Replaced, not merged, so anything the caller put in AddedItems beforehand is
			// dropped.
			eventArgs.AddedItems = addedItems;
			eventArgs.RemovedItems = removedItems;
		}

		/// <summary>
		/// Returns the indexes of the entities contained in the screen selection box.
		/// </summary>
		/// <param name="selectionBox"></param>
		/// <param name="selectableOnly"></param>
		/// <returns>An array holding the indexes of the entities.</returns>
		public int[] GetAllCrossingEntities(System.Drawing.Rectangle selectionBox, bool selectableOnly = true)
		{
			// Same as GetCrossingEntities with firstOnly off, so every crossing entity is
			// returned.
			return GetCrossingEntities(selectionBox, false, selectableOnly);
		}

		/// <summary>
		/// Returns the indexes of the entities crossed by the screen selection box.
		/// </summary>
		/// <param name="selectionBox"></param>
		/// <param name="firstOnly"></param>
		/// <param name="selectableOnly"></param>
		/// <returns>An array holding the indexes of the entities.</returns>
		protected virtual int[] GetCrossingEntities(System.Drawing.Rectangle selectionBox, bool firstOnly, bool selectableOnly = true)
		{
			var entities = new List<int>();
			Diagnostics2.GetInstance().Check(Diagnostics2.GetContext(), "$UXYS7n,p8", new object[] { this });
			var vp = GetActiveViewport();

			// A null plane set means no frustum could be built for the rectangle, and an empty
			// result is returned.
			var planesEquations = vp.CreateFrustumFromScreenRectangle(selectionBox, out var selectionPolyLine3D);
			if (planesEquations is null)
				return entities.ToArray();

			var entList = GetSelectionSourceEntities();

			// The frustum test uses the edited block's accumulated transform, so entities inside a
			// block are tested where they appear on screen.
			var frustumParams = new FrustumParams(planesEquations, selectionPolyLine3D, vp.screenWidth, vp.screenHeight, null, MaxPatternRepetitions, this, GetSelectionTransformation());
			// When small-object culling is on, entities reported as too small on screen are
			// skipped before any frustum test.
			if (IsSmallObjectCullingEnabled(false))
				frustumParams.SmallParams = new IsSmallParams(vp);

			for (int i = 0; i < entList.Count; i++)
			{
				Entity ent = entList[i];
				Layer layer = LayerCollection[ent.LayerName];
				if (frustumParams.SmallParams != null && ent.IsSmall(frustumParams.SmallParams))
					continue;
				if (layer.Visible && ent.Visible)
				{
					// With selectableOnly, an entity must be marked selectable and sit on an
					// unlocked layer; without it, visibility alone decides.
					if (!selectableOnly || ent.Selectable && !layer.Locked)
						if (ent.IsInFrustum(frustumParams) && ent.InsideOrCrossingFrustum(frustumParams))
						{
							// The stored value is the position in entList, not an entity id; with
							// firstOnly the loop stops at the first hit.
							entities.Add(i);
							if (firstOnly)
								break;
						}
				}
			}

			return entities.ToArray();
		}

		/// <summary>
		/// Returns the indexes of the entities crossed by the screen selection box.
		/// </summary>
		/// <param name="selectionBox"></param>
		/// <param name="entList"></param>
		/// <param name="firstOnly"></param>
		/// <param name="selectableOnly"></param>
		/// <param name="accParentTransform"></param>
		/// <returns>An array holding the indexes of the entities.</returns>
		public virtual int[] GetCrossingEntities(System.Drawing.Rectangle selectionBox, IList<Entity> entList, bool firstOnly, bool selectableOnly = true, Transformation accParentTransform = null)
		{
			// Same test as the protected overload, but over a list and transform the caller
			// supplies; with a null transform none is given to the frustum test.
			var entities = new List<int>();
			Diagnostics2.GetInstance().Check(Diagnostics2.GetContext(), "$UXYS7n,p8", new object[] { this });
			var vp = GetActiveViewport();

			//Camera Frustum creation
			var planesEquations = vp.CreateFrustumFromScreenRectangle(selectionBox, out var selectionPolyLine3D);
			if (planesEquations is null)
				return entities.ToArray();

			var frustumParams = new FrustumParams(planesEquations, selectionPolyLine3D, vp.screenWidth, vp.screenHeight, null, MaxPatternRepetitions, this, accParentTransform);
			if (IsSmallObjectCullingEnabled(false))
				frustumParams.SmallParams = new IsSmallParams(vp);

			for (int i = 0; i < entList.Count; i++)
			{
				Entity ent = entList[i];
				if (frustumParams.SmallParams != null && ent.IsSmall(frustumParams.SmallParams))
					continue;

				Layer layer = LayerCollection[ent.LayerName];

				if (layer.Visible && ent.Visible)
				{
					if (!selectableOnly || ent.Selectable && !layer.Locked)
						if (ent.IsInFrustum(frustumParams) && ent.InsideOrCrossingFrustum(frustumParams))
						{
							entities.Add(i);
							if (firstOnly)
								break;
						}
				}
			}

			return entities.ToArray();
		}

		/// <summary>
		/// The list selection indexes refer to: top-level Entities when no block is being edited,
		/// else the entity list of the block referenced by the top of ParentStack.
		/// </summary>
		internal IList<Entity> GetSelectionSourceEntities()
		{
			if (ParentStack is null || ParentStack.Count == 0)
				return Entities;
			var transform = Blocks[ParentStack.Peek().BlockName]!;
			return (IList<Entity>)transform.Entities;
		}

		/// <summary>
		/// Combined transform of every block reference on ParentStack, or CurrentTransformation
		/// when the stack is empty or null.
		/// </summary>
		private Transformation GetSelectionTransformation()
		{
			Transformation transl;
			if (ParentStack is not null && ParentStack.Count > 0)
			{
				transl = new Identity();
				//Ordered from last added to earliest added, that's because of inserting the new one in head.
				foreach (Eyeshot.Entities.BlockReference blckRef in ParentStack)
					transl *= blckRef.GetFullTransformation(Blocks);
			}
			else
				transl = CurrentTransformation;
			return transl;
		}

		/// <summary>
		/// Returns the full transformation of the provided stack: the parents enumerate top first
		/// and each one is multiplied on the left, so an empty stack gives the identity.
		/// </summary>
		public Transformation GetStackTransformation(Stack<BlockReference> parents)
		{
			// Example: a stack whose top is A with B below gives B's transform times A's, since A
			// is multiplied first and B then goes on the left.
			Transformation transformation = new Identity();
			foreach (BlockReference parent in parents)
				transformation = parent.GetFullTransformation(Blocks) * transformation;

			return transformation;
		}

		/// <summary>
		/// Polygon counterpart of GetCrossingEntities: it returns positions in
		/// GetSelectionSourceEntities of entities that are selection candidates by layer and lie
		/// inside or cross the screen polygon, stopping at the first hit when firstOnly is set.
		/// </summary>
		internal int[] GetEntitiesInScreenPolygon(IList<Point2D> selectionPolygon, IList<Segment2D> selectionPolyLine2D, int[] polyLineIndexes, double[] vhs, Point2D max2D, Point2D min2D, bool firstOnly)
		{
			int i;
			var entitiesCrossing = new List<int>();
			Diagnostics2.GetInstance().Check(Diagnostics2.GetContext(), "$UXYS7n,p8", new object[] { this });

			var vp = GetActiveViewport();
			var entList = GetSelectionSourceEntities();
			// The polygon test gets the same edited-block transform as the frustum test, so nested
			// entities are matched where they are drawn.
			var planesParams = new ScreenPolygonParams(polyLineIndexes, vhs, selectionPolygon, selectionPolyLine2D, max2D, min2D, vp.screenWidth, vp.screenHeight, this, GetSelectionTransformation());
			if (IsSmallObjectCullingEnabled(false))
				planesParams.SmallParams = new IsSmallParams(vp);
			for (i = 0; i < entList.Count; i++)
			{
				Entity ent = entList[i];
				if (planesParams.SmallParams != null && ent.IsSmall(planesParams.SmallParams))
					continue;
				if (ent.IsCandidateOfSelection(LayerCollection) && ent.InsideOrCrossingScreenPolygon(planesParams))
				{
					entitiesCrossing.Add(i);
					if (firstOnly)
						return entitiesCrossing.ToArray();
				}
			}

			return entitiesCrossing.ToArray();
		}

		/// <summary>
		/// Process the selection according to a selection box.
		/// </summary>
		/// <param name="selectionBox"></param>
		/// <param name="firstOnly"></param>
		/// <param name="invert"></param>
		/// <param name="added"></param>
		/// <param name="removed"></param>
		[Obsolete("Use the overload with the SelectionChangedEventArgs parameter.")]
		public virtual void ProcessSelectionEnclosed(System.Drawing.Rectangle selectionBox, bool firstOnly, bool invert, out int[] added, List<int> removed)
		{
			SelectionChangedEventArgs eventArgs = new SelectionChangedEventArgs(null, SelectedItem.CreateSelectedItems(removed, GetSelectionSourceEntities()).ToArray(), this);

			ProcessSelectionEnclosed(selectionBox, firstOnly, invert, eventArgs);

			ExportSelectionIndices(eventArgs, out added, removed);
		}

		/// <summary>
		/// Process the selection according to a selection box.
		/// </summary>
		/// <param name="selectionBox"></param>
		/// <param name="firstOnly"></param>
		/// <param name="invert"></param>
		/// <param name="eventArgs"></param>
		public virtual void ProcessSelectionEnclosed(System.Drawing.Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs)
		{
			// FindEntitiesInFrustum gives positions in GetSelectionSourceEntities, which are
			// turned into items with no parent chain before flags are applied.
			var screenCrossIndexes = SelectedItem.CreateSelectedItems(FindEntitiesInFrustum(selectionBox, firstOnly), GetSelectionSourceEntities());

			ApplySelectionItems(invert, screenCrossIndexes.ToArray(), eventArgs, false);
		}

		/// <summary>
		/// Returns the indexes of the entities enclosed in the screen selection box.
		/// </summary>
		/// <param name="selectionBox"></param>
		/// <returns>An array holding the indexes of the entities.</returns>
		public int[] GetAllEnclosedEntities(System.Drawing.Rectangle selectionBox)
		{
			// Same enclosed search as the box selection, with firstOnly off so every enclosed
			// entity is returned.
			return FindEntitiesInFrustum(selectionBox, false);
		}

	}
}
