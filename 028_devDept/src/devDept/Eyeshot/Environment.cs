using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot
{
	public abstract partial class Environment : EnvironmentBase
	{
		/// <summary>
		/// Zooms according to ActionMode, called on MouseUp event.
		/// </summary>
		/// <param name="e">Arguments.</param>
		void ProcessSelectionMouseUp(MouseEventArgs e)
		{
			Viewport v=GetActiveViewport();

			if (e.Button == MouseButtons.Left && currentAction == actionType.ZoomWindow)
			{
				// A zoom window with zero width or height is ignored, but the pending state is
				// still cleared.
				if (selectionStart.X != selectionEnd.X && selectionStart.Y != selectionEnd.Y)
				{
					ZoomWindow(selectionStart, selectionEnd);
					Invalidate();
				}

				SelectionPending = false;
			}

			// SELECTION
			if (e.Button == MouseButtons.Left && IsSelectByBoxAction() || IsSelectByPolygonAction())
			{
				SelectionChangedEventArgs args=new SelectionChangedEventArgs(this);
	
				// No selection is made while the drag helper is still dragging.
				if (!agze.IsDragging())
				{
					bool inv=IsInvertSelectionKeyDown();

					if (IsSelectByPolygonAction())
					{
						// executed when area picked (left mousedown + left mouseup to set up the area)
						if (agwn.SetPoint(e, this, v))
						{
							// Selection-changing notification is raised before any flag changes so
							// handlers see the old state.
							OnSelectionChanging(inv, v, args, false);

							switch (currentAction)
							{
								case actionType.SelectByPolygon:
									ProcessSelectionByPolygon(agwn.Polygon, inv, args);
									PerformBlockViewReSelection(args);
									break;
								case actionType.SelectByPolygonEnclosed:
									ProcessSelectionByPolygonEnclosed(agwn.Polygon, inv, args);
									PerformBlockViewReSelection(args);
									break;
								case actionType.SelectVisibleByPolygon:
									ProcessSelectionByPolygonVisibleOnly(agwn.Polygon, inv, args);
									PerformBlockViewReSelection(args);
									break;
							}
						}

						// if active (meaning mouse not released) the polygon selection process continues.
						if (!agwn.IsActive())
						{
							SelectionPending = false;
							return;
						}
					}
					else // Box
					{
						OnSelectionChanging(inv, v, args, false);

						// With no entities the box pick is skipped, but the pending state is still
						// cleared below.
						if (this.Entities.Count > 0)
						{
							Point selBoxLoc, selBoxBottRightLoc;
							Size selBoxSize;
							GetSelectionBounds(out selBoxLoc, out selBoxBottRightLoc, out selBoxSize);

							switch (currentAction)
							{
								case actionType.SelectVisibleByBox:
									Rectangle selBoxVisibleOnly = ToScreenRectangle(v, selBoxLoc, selBoxSize, false);

									if (e.Button == MouseButtons.Left)
									{
										ProcessSelectionVisibleOnly(selBoxVisibleOnly, false, inv, args, true, false);
										PerformBlockViewReSelection(args);
									}
									break;
								case actionType.SelectByBox:
									Rectangle selBox = ToScreenRectangle(v, selBoxLoc, selBoxSize, false);

									if (currentAction == actionType.SelectByBox && e.Button == MouseButtons.Left)
									{
										ProcessSelection(selBox, false, inv, args);
										PerformBlockViewReSelection(args);
									}
									break;
								case actionType.SelectByBoxEnclosed:
									Rectangle selBoxEnclosed = ToScreenRectangle(v, selBoxLoc, selBoxSize, false);

									if (e.Button == MouseButtons.Left)
									{
										ProcessSelectionEnclosed(selBoxEnclosed, false, inv, args);
										PerformBlockViewReSelection(args);
									}
									break;
							}
						}

						SelectionPending = false;
					}
				}

			}
		}

		void GetSelectionBounds(out Point selBoxLoc, out Point selBoxBottRightLoc, out Size selBoxSize)
		{
			selBoxLoc = new Point(selectionStart.X, selectionStart.Y);
			selBoxBottRightLoc = new Point(selectionEnd.X, selectionEnd.Y);
			// Orders the corners so selBoxLoc is the top-left, whatever direction the box was
			// dragged.
			Rect2d(ref selBoxLoc, ref selBoxBottRightLoc);

			// Size is forced to at least 1 by 1, so a click with no drag still gives a valid
			// one-pixel box.
			selBoxSize = new Size(selBoxBottRightLoc.X - selBoxLoc.X, selBoxBottRightLoc.Y - selBoxLoc.Y);
			if (selBoxSize.Width < 1) { selBoxSize.Width = 1; }
			if (selBoxSize.Height < 1) { selBoxSize.Height = 1; }
		}

		/// <summary>
		/// Returns crossing entities within the given polygon.
		/// </summary>
		/// <param name="selectionPolygon">Selection polygon.</param>
		/// <param name="invert">Indicates whether to invert (select/unselect) the crossing entities within the polygon..</param>
		/// <param name="added">Entities to be added to the selection list.</param>
		/// <param name="removed">List of existing entities to remove from the selection list.</param>
		[Obsolete("Use the overload with the SelectionChangedEventArgs parameter.")]
		protected virtual void ProcessSelectionByPolygon(List<Point2D> selectionPolygon, bool invert, out int[] added, List<int> removed)
		{
			// The old index-based overload wraps its lists into event args, runs the new overload
			// and copies results back as indices.
			SelectionChangedEventArgs args = new SelectionChangedEventArgs(null, SelectedItem.GetSelectedItems(removed, GetSelectionCandidates()).ToArray(), this);
			ProcessSelectionByPolygon(selectionPolygon, invert, args);
			CopySelectionResults(args, out added, removed);
		}

		/// <summary>
		/// Returns crossing entities within the given polygon.
		/// </summary>
		/// <param name="selectionPolygon">Selection polygon.</param>
		/// <param name="invert">Indicates whether to invert (select/unselect) the crossing entities within the polygon..</param>
		/// <param name="eventArgs">The SelectionChangedEventArgs object to get the list of entities to add to the selection and entities to remove from the selection.</param>
		public virtual void ProcessSelectionByPolygon(List<Point2D> selectionPolygon, bool invert, SelectionChangedEventArgs eventArgs)
		{
			// The polygon tool is disposed after filling the args, so a polygon can be used for
			// only one selection.
			agwn.FillEntities(this, selectionPolygon, invert, eventArgs, actionType.SelectByPolygon);
			agwn.Dispose();
		}

		/// <summary>
		/// Returns fully enclosed entities within the given polygon.
		/// </summary>
		/// <param name="selectionPolygon">Selection polygon.</param>
		/// <param name="invert">Indicates whether to invert (select/unselect) the fully enclosed entities within the polygon.</param>
		/// <param name="added">Entities to be added to the selection list.</param>
		/// <param name="removed">List of existing entities to remove from the selection list.</param>
		[Obsolete("Use the overload with the SelectionChangedEventArgs parameter.")]
		protected virtual void ProcessSelectionByPolygonEnclosed(List<Point2D> selectionPolygon, bool invert, out int[] added, List<int> removed)
		{
			SelectionChangedEventArgs args = new SelectionChangedEventArgs(null, SelectedItem.GetSelectedItems(removed, GetSelectionCandidates()).ToArray(), this);
			ProcessSelectionByPolygonEnclosed(selectionPolygon, invert, args);
			CopySelectionResults(args, out added, removed);
		}

		/// <summary>
		/// Returns fully enclosed entities within the given polygon.
		/// </summary>
		/// <param name="selectionPolygon">Selection polygon.</param>
		/// <param name="invert">Indicates whether to invert (select/unselect) the fully enclosed entities within the polygon.</param>
		/// <param name="eventArgs">The SelectionChangedEventArgs object to get the list of entities to add to the selection and entities to remove from the selection.</param>
		public virtual void ProcessSelectionByPolygonEnclosed(List<Point2D> selectionPolygon, bool invert, SelectionChangedEventArgs eventArgs)
		{
			agwn.FillEntities(this, selectionPolygon, invert, eventArgs, actionType.SelectByPolygonEnclosed);
			agwn.Dispose();
		}

		/// <summary>
		/// Returns crossing visible entities within the given polygon.
		/// </summary>
		/// <param name="selectionPolygon">Selection polygon.</param>
		/// <param name="invert">Indicates whether to invert (select/unselect) the crossing visible entities within the polygon.</param>
		/// <param name="added">Entities to be added to the selection list.</param>
		/// <param name="removed">List of existing entities to remove from the selection list.</param>
		[Obsolete("Use the overload with the SelectionChangedEventArgs parameter.")]
		protected virtual void ProcessSelectionByPolygonVisibleOnly(List<Point2D> selectionPolygon, bool invert, out int[] added, List<int> removed)
		{
			SelectionChangedEventArgs args = new SelectionChangedEventArgs(null, SelectedItem.GetSelectedItems(removed, GetSelectionCandidates()).ToArray(), this);
			ProcessSelectionByPolygonVisibleOnly(selectionPolygon, invert, args);
			CopySelectionResults(args, out added, removed);
		}

		/// <summary>
		/// Returns crossing visible entities within the given polygon.
		/// </summary>
		/// <param name="selectionPolygon">Selection polygon.</param>
		/// <param name="invert">Indicates whether to invert (select/unselect) the crossing visible entities within the polygon.</param>
		/// <param name="eventArgs">The SelectionChangedEventArgs object to get the list of entities to add to the selection and entities to remove from the selection.</param>
		public virtual void ProcessSelectionByPolygonVisibleOnly(List<Point2D> selectionPolygon, bool invert, SelectionChangedEventArgs eventArgs)
		{
			agwn.FillEntities(this, selectionPolygon, invert, eventArgs, actionType.SelectVisibleByPolygon);
			agwn.Dispose();
		}

		Rectangle ToScreenRectangle(Viewport v, Point selBoxLoc, Size selBoxSize, bool centerBox)
		{
			Point screenSelBoxLoc = v.ViewportToScreen(selBoxLoc);
			if (centerBox)
			{
				// When centred, the box is shifted by half its size; a 10 by 10 box at 50,50
				// becomes a rectangle from 45,45.
				return new Rectangle(screenSelBoxLoc.X - selBoxSize.Width / 2, screenSelBoxLoc.Y - selBoxSize.Height / 2, selBoxSize.Width, selBoxSize.Height);
			}
			else
			{
				return new Rectangle(screenSelBoxLoc.X, screenSelBoxLoc.Y, selBoxSize.Width, selBoxSize.Height);
			}
		}

		internal void CopySelectionResults(SelectionChangedEventArgs e, out int[] added, List<int> removed)
		{
			added = SelectedItem.GetSelectedIndices(e.AddedItems, this.Entities).ToArray();

			// removed is filled in place, so callers must pass an existing list; null is reported
			// as an error.
			if (removed == null) { throw new EyeshotException("removed list not created properly"); }

			// Cleared before refill because the list also carried the entities passed in to be
			// removed.
			removed.Clear();
			removed.AddRange(SelectedItem.GetSelectedIndices(e.RemovedItems, this.Entities));
		}

		/// <summary>
		/// Returns visible entities within the given rectangle.
		/// </summary>
		/// <param name="selectionBox">Selection rectangle.</param>
		/// <param name="firstOnly">Indicates whether to return only the first found entity (closest to screen) or not.</param>
		/// <param name="invert">Indicates whether to invert (select/unselect) the entities within the rectangle.</param>
		/// <param name="eventArgs">The SelectionChangedEventArgs object to get the list of entities to add to the selection and entities to remove from the selection.</param>
		/// <param name="selectableOnly">if set to <c>true</c> only unlocked entities are retrieved.</param>
		/// <param name="temporarySelection">If true, specifies if the entity is to be considered selected only temporarily.</param>
		public virtual void ProcessSelectionVisibleOnly(Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool selectableOnly = true, bool temporarySelection = false)
		{
			Viewport v=GetActiveViewport();

			// Face picking relies on a display mode other than Rendered, so this combination is
			// rejected before any picking.
			if (v.DisplayMode == displayType.Rendered && GetSelectionFilterMode() == selectionFilterType.Face) { throw new EyeshotException("Mesh and Solid faces selection is not supported in Rendered display mode"); }

			SelectedItem[] items = GetSelectedItems<Entity>(v, selectionBox, firstOnly, GetIEntityList(), cxt.visibleOnlyEntity, selectableOnly, false, GetAssemblySelectionMode() == assemblySelectionType.Leaf);
			Drawings dwg = this as Drawings;
			// Drawings also resolve items shown inside block views and may replace the item array.
			if (dwg != null) { dwg.UpdateBlockViewSelection(selectionBox, firstOnly, selectableOnly, temporarySelection, ref items); }

			// Makes available only the last selected item. 
			if (items.Length > 1)
			{
				v.Camera.GetData().SelectionImage.InnerSelectionImage = null;
				lastSelectedItem = null;
			}
			else if (items.Length == 1 && items[0] != lastSelectedItem)
			{
				v.Camera.GetData().SelectionImage.InnerSelectionImage = null;
				lastSelectedItem = items[0];
			}

			ApplySelection(invert, items, eventArgs, temporarySelection);

			// Sub-item and selection-mode work runs only when the entity-level pass changed
			// something.
			if (eventArgs.AddedItems.Count > 0 || eventArgs.RemovedItems.Count > 0)
			{
				ApplySelectionModeChanges(v, selectionBox, firstOnly, invert, eventArgs, temporarySelection);
			}

		}

		cxt ToSelectionKind(selectionFilterType f)
		{
			switch (f)
			{
				case selectionFilterType.Face:
					return cxt.visibleOnlyFace;
				case selectionFilterType.Edge:
					return cxt.visibleOnlyEdge;
				case selectionFilterType.Vertex:
					return cxt.visibleOnlyVertex;
				default:
					return cxt.visibleOnlyEntity;
			}
		}

		void ApplySelectionModeChanges(Viewport v, Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool temporarySelection)
		{
			List<SelectedItem> removed;
			List<SelectedItem> added;

			removed = new List<SelectedItem>();
			added = new List<SelectedItem>();

			selectionStatusType selectionType = SelectionInfo.GetSelectionType(temporarySelection);

			List<SelectedItem> selectedButUnselected;

			foreach (SelectedItem a in eventArgs.RemovedItems)
			{
				removed.Add(a);
			}

			foreach (SelectedItem a in eventArgs.AddedItems)
			{
				added.Add(a);
			}

			// Edge and vertex modes need a colour pick of the newly added entities before their
			// sub-items can be resolved.
			if (GetSelectionFilterMode() != selectionFilterType.Entity && GetSelectionFilterMode() != selectionFilterType.Face)
			{
				ApplySelectionToEntities(v, added);
			}

			// In Entity mode every touched host is reset to entity-level selection mode.
			if (GetSelectionFilterMode() == selectionFilterType.Entity)
			{
				foreach (SelectedItem a in removed)
				{
					if (a.Item is ISelectionModeHost)
					{
						((ISelectionModeHost)a.Item).SelectionMode = selectionFilterType.Entity;
					}
				}

				foreach (SelectedItem a in added)
				{
					if (a.Item is ISelectionModeHost)
					{
						((ISelectionModeHost)a.Item).SelectionMode = selectionFilterType.Entity;
					}
				}
			}
			else
			{
				selectedButUnselected = new List<SelectedItem>();

				if (GetSelectionFilterMode() == selectionFilterType.Face)
				{
					ProcessSelectionFace(v, selectionBox, firstOnly, invert, eventArgs, temporarySelection, selectionType, added, removed, selectedButUnselected);

					// After sub-item processing, any entity left with no selected face, edge or
					// vertex has that sub-selection cleared on all its instances.
					ClearUnselectedFaces(eventArgs.AddedItems);
					ClearUnselectedFaces(eventArgs.RemovedItems);
				}
				else if (GetSelectionFilterMode() == selectionFilterType.Edge)
				{
					ProcessSelectionSubEntities<SelectedEdge>(v, selectionBox, firstOnly, invert, eventArgs, temporarySelection, selectionType, added, removed, selectedButUnselected, cxt.visibleOnlyEdge);

					ClearUnselectedEdges(eventArgs.AddedItems);
					ClearUnselectedEdges(eventArgs.RemovedItems);
				}
				else if (GetSelectionFilterMode() == selectionFilterType.Vertex)
				{
					ProcessSelectionSubEntities<SelectedVertex>(v, selectionBox, firstOnly, invert, eventArgs, temporarySelection, selectionType, added, removed, selectedButUnselected, cxt.visibleOnlyVertex);

					ClearUnselectedVertices(eventArgs.AddedItems);
					ClearUnselectedVertices(eventArgs.RemovedItems);
				}
			}
		}

		static void ClearUnselectedFaces(IList<SelectedItem> a)
		{
			for (int i = 0; i < a.Count; i++)
			{
				SelectedItem s = a[i];
				if (s.Item is IFaceSelectable)
				{
					IFaceSelectable f = ((IFaceSelectable)s.Item);
					if (!f.IsAnyFaceSelected()) { f.ClearFacesSelectionForAllInstances(); }
				}
			}
		}

		static void ClearUnselectedEdges(IList<SelectedItem> a)
		{
			for (int i = 0; i < a.Count; i++)
			{
				SelectedItem s = a[i];
				if (s.Item is Brep)
				{
					Brep b = ((Brep)s.Item);
					if (!b.IsAnyEdgeSelected()) { ((Brep)s.Item).ClearEdgesSelectionForAllInstances(); }
				}
			}
		}

		static void ClearUnselectedVertices(IList<SelectedItem> a)
		{
			for (int i = 0; i < a.Count; i++)
			{
				SelectedItem s = a[i];
				if (s.Item is Brep)
				{
					Brep b = ((Brep)s.Item);
					if (!b.IsAnyVertexSelected()) { (b).ClearVerticesSelectionForAllInstances(); }
				}
			}
		}

		void ApplySelectionToEntities(Viewport v, List<SelectedItem> added)
		{
			if (added.Count > 0)
			{
				List<Entity> items = new List<Entity>();

				for (int i = 0; i < added.Count; i++)
				{
					SelectedItem si = added[i];

					if (si.HasParents())
					{
						// Items nested in block references are wrapped so the pick uses their
						// parent transformations.
						items.Add(new TemporaryBlockReference(si, Layers, Blocks, sceneContext));
					}
					else
					{
						items.Add((Entity)si.Item);
					}
				}

				DoZBufferPickOfColors(v, items);
			}
		}

		selectionFilterType ToSelectionFilterType(cxt context)
		{
			switch (context)
			{
				case cxt.visibleOnlyEdge:
					return selectionFilterType.Edge;
				case cxt.visibleOnlyVertex:
					return selectionFilterType.Vertex;
				default:
					return selectionFilterType.Face;
			}
		}

		/// <summary>
		/// Gets the faces that contain the given triangles of the parent item, adding the missing ones to its face collection.
		/// </summary>
		List<SelectedSubItem> GetFaceSubItems(selectionStatusType selectionType, int[] indices, SelectedItem subItem)
		{
			// Callers must pass an item whose Item implements IFaceSelectable, otherwise this cast
			// throws.
			IFaceSelectable parentItem = (IFaceSelectable)subItem.Item;
			List<int> faceIndex;
			List<int> tris = new List<int>(indices);
			tris.Sort();
			List<SelectedSubItem> result = new List<SelectedSubItem>();

			Mesh.FaceCollection faces;
			// Only Solid and Mesh carry a face collection; it is created on first use and owned by
			// this environment so later picks can reuse cached faces.
			if (parentItem is Solid)
			{
				if (((Solid)parentItem).Faces == null)
				{
					((Solid)parentItem).Faces = new Mesh.FaceCollection();
					((Solid)parentItem).Faces.SetOwner(this);
				}
				faces = ((Solid)parentItem).Faces;
			}
			else if (parentItem is Mesh)
			{
				if (((Mesh)parentItem).Faces == null)
				{
					((Mesh)parentItem).Faces = new Mesh.FaceCollection();
					((Mesh)parentItem).Faces.SetOwner(this);
				}
				faces = ((Mesh)parentItem).Faces;
			}
			else { throw new EyeshotException("Impossible to select sub faces from a type different than Mesh or Solid."); }

			// Each pass resolves the face holding the smallest remaining picked triangle and
			// removes all of that face's triangles from tris, so one face yields one SelectedFace
			// however many of its triangles were picked. For example, picked triangles 3, 4 and 9
			// with a face {2,3,4} give one face on the first pass and leave only 9.
			while (tris.Count > 0)
			{
				faceIndex = null;
				if (faces != null && tris.Count > 0)
				{
					for (int i = 0; i < faces.Count; i++)
					{
						// Triangles of each face list are searched by binary search for the
						// smallest remaining picked triangle, so both this list and tris must stay
						// sorted ascending.
						if (faces[i].Triangles.BinarySearch(tris[0]) >= 0) // warning requires tris to be sorted
						{
							faceIndex = faces[i].Triangles;
							break;
						}
					}
				}

				if (faceIndex == null)
				{
					if (parentItem is Solid)
					{
						faceIndex = ((Solid)parentItem).GetFaceTriangles(tris[0], GetRenderContext());
					}
					else
					{
						faceIndex = ((Mesh)parentItem).GetFaceTriangles(tris[0], GetRenderContext());
					}

					// Sorted here so the binary searches below and FindFaceElementIndex, which
					// compares first triangles, see the same order as faces already in the
					// collection.
					faceIndex.Sort();
				}

				// If the face lookup returns no triangles, nothing is removed from tris and the
				// same triangle is tried again on the next pass.
				if (faceIndex.Count > 0)
				{
					// removes all the tris included in the faceIndex found
					for (int i = 0; i < faceIndex.Count; i++)
					{
						int ind = tris.BinarySearch(faceIndex[i]);

						if (ind >= 0) { tris.RemoveAt(ind); }

						// Stops early once every picked triangle is accounted for; the face's
						// remaining triangles need no search.
						if (tris.Count == 0) { break; }
					}

					// Faces are identified by their first sorted triangle, so a face built on the
					// fly is reused if an equal face was already added earlier.
					int firstFaceTri = faceIndex[0];
					int fn = FindFaceElementIndex(faces, firstFaceTri);
					// A face not yet in the collection is appended and compiled for selection
					// drawing, and its index becomes the last slot.
					if (fn < 0)
					{
						Mesh.FaceElement fel = new Mesh.FaceElement(faceIndex);

						faces.Add(fel);

						if (parentItem is Solid)
						{
							((Solid)parentItem).CompileSelectedFace(renderContext, fel);
						}
						else
						{
							((Mesh)parentItem).CompileSelectedFace(renderContext, fel);
						}

						fn = faces.Count - 1;
					}

					result.Add(new SelectedFace(subItem.Parents, subItem.Item, fn));
				}
			}

			return result;
		}

		private void ProcessFaceSelection(bool invert, bool setAddedOrRemoved, selectionStatusType selectionType, List<SelectedItem> removedAll, SelectedItem toSelect, SelectedItem[] selectableItems, SelectionInfoSubItems subInfo, SelectionInfoSubItemsArray subInfoArray, List<SelectedItem> added, List<SelectedItem> removed)
		{
			ProcessSelectedSubItems(selectableItems, subInfo, subInfoArray, invert, selectionType, setAddedOrRemoved, added, removed);

			IFaceSelectable item = (IFaceSelectable)toSelect.Item;
			// The parent's selection mode follows its faces: Face while any face is still
			// selected, otherwise back to Entity.
			if (item.IsAnyFaceSelected())
			{
				item.SelectionMode = selectionFilterType.Face;
			}
			else
			{
				item.SelectionMode = selectionFilterType.Entity;
			}
		}

		private void ProcessSelectedSubItems(SelectedItem[] selectableItems, SelectionInfoSubItems subInfo, SelectionInfoSubItemsArray subInfoArray, bool invert, selectionStatusType selectionType, bool setAddedOrRemoved, List<SelectedItem> added, List<SelectedItem> removed)
		{
			for (int j = 0; j < selectableItems.Length; j++)
			{
				SelectedSubItem si = (SelectedSubItem)selectableItems[j];
				int index = si.Index;

				SelectionInfo[] info = GetSubItemInfos(si, subInfo, subInfoArray);

				SetSubItemFlag(index, info, invert, selectionType, setAddedOrRemoved);

				// Whether the sub-item lands in added or removed is decided by the flag after the
				// set or invert, so inverting an already set flag reports it as removed.
				if (info[index].IsFlagSet(selectionType))
				{
					added.Add(si);
				}
				else
				{
					removed.Add(si);
				}
			}
		}

		SelectionInfo[] GetSubItemInfos(SelectedSubItem si, SelectionInfoSubItems subInfo, SelectionInfoSubItemsArray subInfoArray)
		{
			if (subInfoArray == null)
			{
				// The flag array is grown on demand so that si.Index is a valid position before
				// the flag is written.
				if (subInfo.SubItems == null)
				{
					subInfo.SubItems = new Environment.SelectionInfo[si.Index + 1];
				}
				else if (subInfo.SubItems.Length <= si.Index + 1)
				{
					Array.Resize(ref subInfo.SubItems, si.Index + 1);
				}
			}
			else
			{
				// Faces with a positive ShellIndex read their flags from the shell array, offset
				// by one; shell index 0 falls back to the item's own sub-item array.
				if (((SelectedFace)si).ShellIndex > 0)
				{
					return subInfoArray.GetShells()[((SelectedFace)si).ShellIndex - 1];
				}
			}

			return subInfo.SubItems;
		}

		void SetSubItemFlag(int index, SelectionInfo[] info, bool invert, selectionStatusType selectionType, bool setAddedOrRemoved)
		{
			if (invert)
			{
				info[index].InvertFlag(selectionType);
			}
			else
			{
				info[index].SetFlag(selectionType);
			}
		}

		int FindFaceElementIndex(EyeshotDisposableCollection<Mesh.FaceElement> faceCollection, int triangle)
		{
			for (int i = 0; i < faceCollection.Count; i++)
			{
				if (faceCollection[i].Triangles[0] == triangle) { return i; }
			}
			return -1;
		}

		void SelectGroupMembers(SelectedItem si, bool added, List<SelectedItem> selected, List<SelectedItem> unselected, selectionStatusType selectionType)
		{
			if (!(si.Item is Entity)) { return; }

			Entity firstSelected = (Entity)(si.Item);

			// A group index of -1 means the entity belongs to no group and nothing more is picked.
			if (firstSelected.GroupIndex == -1) { return; }

			Entity tmpEnt, firstSelected2;

			List<List<int>> groups = CurrentBlock.Groups;
			IList<Entity> entities = this.Entities;
			// For an item picked inside a block reference, groups and entity indices come from the
			// innermost parent block rather than the current block.
			if (si.HasParents())
			{
				Block b = Blocks[si.Parents.Last().BlockName];
				groups = b.Groups;
				entities = b.Entities;
			}

			// When inverting, each other group member has its flag flipped and is reported by its
			// new state; the first entity was already handled by the caller.
			if (added)
			{
				SelectedItem itemTmp;
				foreach (int index in groups[firstSelected.GroupIndex])
				{
					tmpEnt = entities[index];

					if (tmpEnt != firstSelected)
					{
						tmpEnt.GetSelectionInfoItem().SelectionInfo.InvertFlag(selectionType);

						itemTmp = new SelectedItem(si.Parents, tmpEnt);

						if (tmpEnt.Selected)
						{
							selected.Add(itemTmp);
						}
						else
						{
							unselected.Add(itemTmp);
						}
					}
				}
			}
			else
			{
				// Without invert, every member including the first gets the flag set, but only the
				// others are reported, since the first is already in the list.
				foreach (int index in groups[firstSelected.GroupIndex])
				{
					firstSelected2 = entities[index];
					firstSelected2.GetSelectionInfoItem().SelectionInfo.SetFlag(selectionType);

					if (firstSelected2 != firstSelected)
					{
						selected.Add(new SelectedItem(si.Parents, firstSelected2));
					}
				}
			}
		}

        /// <summary>
        /// Returns visible entities within the given rectangle.
        /// </summary>
        /// <param name="selectionBox">Selection rectangle.</param>
        /// <param name="firstOnly">Indicates whether to return only the first found entity (closest to screen) or not.</param>
        /// <param name="invert">Indicates whether to invert (select/unselect) the entities within the rectangle.</param>
        /// <param name="eventArgs">The SelectionChangedEventArgs object to get the list of entities to add to the selection and entities to remove from the selection.</param>
        /// <param name="selectableOnly">if set to <c>true</c> only the selectable entities are retrieved.</param>
        /// <remarks>Labels are not selectable with Rendered display mode enabled.</remarks>
        public virtual void ProcessSelectionVisibleOnlyLabels(Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool selectableOnly = true)
        {
            SelectedItem[] selectedItems = GetSelectedItems<Entity>(GetActiveViewport(), selectionBox, firstOnly, this.Entities, cxt.visibleOnlyLabels, selectableOnly, false, false);
            for (int i = 0; i < selectedItems.Length; i++)
            {
                Control.Labels.Label lbl = (Control.Labels.Label)selectedItems[i].Item;

                if (invert)
                {
                    // Labels are toggled or set directly through their Selected property and
                    // reported by the resulting state.
                    lbl.Selected = !lbl.Selected;
                }
                else
                {
                    lbl.Selected = true;
                }

                if (lbl.Selected)
                {
                    eventArgs.AddedItems.Add(selectedItems[i]);
                }
                else
                {
                    eventArgs.RemovedItems.Add(selectedItems[i]);
                }
            }
        }

        /// <summary>
        /// Returns entities within the given screen coordinates.
        /// </summary>
        /// <param name="selectionBox">Selection rectangle.</param>
        /// <param name="firstOnly">Indicates whether to return only the first found entity (closest to screen) or not.</param>
        /// <param name="invert">Indicates whether to invert (select/unselect) the entities within the rectangle.</param>
        /// <param name="added">Entities to be added to the selection list.</param>
        /// <param name="removed">List of existing entities to remove from the selection list.</param>
        /// <param name="selectableOnly">if set to <c>true</c> only the selectable entities are retrieved.</param>
        /// <remarks>Labels are not selectable with Rendered display mode enabled.</remarks>
        [Obsolete("Use the overload with the SelectionChangedEventArgs parameter.")]
        public virtual void ProcessSelection(Rectangle selectionBox, bool firstOnly, bool invert, out int[] added, List<int> removed, bool selectableOnly = true)
        {
            SelectionChangedEventArgs args = new SelectionChangedEventArgs(null, SelectedItem.GetSelectedItems(removed, GetSelectionCandidates()).ToArray(), this);
            ProcessSelection(selectionBox, firstOnly, invert, args, selectableOnly);
            CopySelectionResults(args, out added, removed);
        }

        /// <summary>
        /// Returns entities within the given screen coordinates.
        /// </summary>
        /// <param name="selectionBox">Selection rectangle.</param>
        /// <param name="firstOnly">Indicates whether to return only the first found entity (closest to screen) or not.</param>
        /// <param name="invert">Indicates whether to invert (select/unselect) the entities within the rectangle.</param>
        /// <param name="eventArgs">The SelectionChangedEventArgs object to get the list of entities to add to the selection and entities to remove from the selection.</param>
        /// <param name="selectableOnly">if set to <c>true</c> only the selectable entities are retrieved.</param>
        /// <remarks>Labels are not selectable with Rendered display mode enabled.</remarks>
        public virtual void ProcessSelection(Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool selectableOnly = true)
        {
            int[] toAdd = GetCrossingEntities(selectionBox, firstOnly, selectableOnly);

            ApplySelection(invert, SelectedItem.GetSelectedItems(toAdd, BlockReferenceStack, GetSelectionCandidates()), eventArgs, false);
        }

		bool IsVisibleSelectionAction()
		{
			return IsVisibleSelectionAction(ActionMode);
		}

		static bool IsVisibleSelectionAction(actionType action)
		{
			return action == actionType.SelectVisibleByBox || action == actionType.SelectVisibleByPick || action == actionType.SelectVisibleByPolygon || action == actionType.SelectVisibleByPickDynamic;
		}

		bool IsSubEntityVisibleSelection(selectionFilterType filter)
		{
			return (filter == selectionFilterType.Face || filter == selectionFilterType.Edge || filter == selectionFilterType.Vertex) && IsVisibleSelectionAction();
		}

		internal void ApplySelection(bool invert, IList<SelectedItem> items, SelectionChangedEventArgs eventArgs, bool temporarySelection)
		{
			SelectedItem item;
			SelectionInfoItem info;
			selectionStatusType selectionType = SelectionInfo.GetSelectionType(temporarySelection);
			bool subEntities = IsSubEntityVisibleSelection(GetSelectionFilterMode());
			List<SelectedItem> added = new List<SelectedItem>();
			// Starts from the removed items already in the args, so items removed by earlier steps
			// are kept in the final set.
			List<SelectedItem> removed = new List<SelectedItem>(eventArgs.RemovedItems);

			for (int i = 0; i < items.Count; i++)
			{
				item = items[i];
				Entity ent = item.Item as Entity;

				if (ent != null)
				{
					info = ent.GetSelectionInfoItem(item.Parents);
				}
				else
				{
					throw new EyeshotException(StringResolver.GetString(-436280763));
				}

				// A non-temporary pick first clears a temporary status, so the flag change below
				// starts from a plain unselected state.
				if (!temporarySelection && info.SelectionInfo.Status == selectionStatusType.Temporary)
				{
					info.SelectionInfo.Status = selectionStatusType.None;
				}

				// With invert, an already selected item is reported as removed and others as
				// added. For visible face, edge or vertex selection the entity flag is left alone
				// and the item always goes to added, because sub-item flags are handled
				// afterwards.
				if (invert)
				{
					if (item.Item.GetSelection(item.Parents) && !subEntities)
					{
						removed.Add(item);
					}
					else
					{
						added.Add(item);
					}

					if (!subEntities)
					{
						info.SelectionInfo.InvertFlag(selectionType);
					}
				}
				else
				{
					added.Add(item);

					if (!subEntities)
					{
						info.SelectionInfo.SetFlag(selectionType);
					}
				}

				// In Branch assembly mode, picking one member also toggles or sets the other
				// members of its group.
				if (GetAssemblySelectionMode() == assemblySelectionType.Branch && !subEntities)
				{
					SelectGroupMembers(item, invert, added, removed, selectionType);
				}
			}

			// The event args receive the full added and removed lists in one call, replacing any
			// added items set before.
			eventArgs.SetItems(added, removed);
		}

		/// <summary>
		/// Returns all the crossing entities within the given screen coordinates.
		/// </summary>
		/// <param name="selectionBox">Selection rectangle.</param>
		/// <param name="selectableOnly">if set to <c>true</c> only the selectable entities are retrieved.</param>
		/// <returns>The indices of the crossing entities.</returns>
		public int[] GetAllCrossingEntities(Rectangle selectionBox, bool selectableOnly = true)
		{
			return GetCrossingEntities(selectionBox, false, selectableOnly);
		}

		/// <summary>
		/// Returns the crossing entities within the given screen coordinates.
		/// </summary>
		/// <param name="selectionBox">Selection rectangle.</param>
		/// <param name="firstOnly">Indicates whether to return only the first found entity or not.</param>
		/// <param name="selectableOnly">if set to <c>true</c> only the selectable entities are retrieved.</param>
		/// <returns>The indices of the crossing entities.</returns>
		protected virtual int[] GetCrossingEntities(Rectangle selectionBox, bool firstOnly, bool selectableOnly = true)
		{
			List<int> result = new List<int>();

			RuntimeHook.GetInstance().Invoke(RuntimeHook.GetContext(), "779WUD*UHT", new object[] { this });

			Viewport v = GetActiveViewport();
			Segment3D[] segments;
			PlaneEquation[] planes = v.GetFrustumPlanes(selectionBox, out segments);

			// A null plane set means no pick volume could be built, and an empty result is
			// returned.
			if (planes == null)
			{
				return result.ToArray();
			}

			IList<Entity> entities = GetSelectionCandidates();
			FrustumParams frustum = new FrustumParams(planes, segments, v.ProjectionData, v.ViewportData, null, MaxPatternRepetitions, this, GetAccumulatedTransformation());

			// When enabled, entities too small on screen are skipped before any visibility or
			// frustum test.
			if (ShouldSkipSmallEntities(false))
			{
				frustum.SmallParams = new IsSmallParams(v);
			}

			for (int i = 0; i < entities.Count; i++)
			{
				Entity ent = entities[i];
				Layer layer = agsk[ent.LayerName];

				if (frustum.SmallParams != null && ent.IsSmall(frustum.SmallParams)) { continue; }

				if (!layer.Visible || !ent.Visible) { continue; }

				// With selectableOnly, entities that are not selectable or sit on a locked layer
				// are never returned.
				if (selectableOnly && (!ent.Selectable || layer.Locked)) { continue; }

				// Returned values are indices into the candidate list, which is the entity list of
				// the innermost open block when editing inside a block reference.
				if (ent.IsInFrustum(frustum) && ent.IsCrossing(frustum))
				{
					result.Add(i);

					// firstOnly returns as soon as one crossing entity is found in list order.
					if (firstOnly)
					{
						return result.ToArray();
					}
				}
			}

			return result.ToArray();
		}

		/// <summary>
		/// Returns the crossing entities of the given list within the given screen coordinates.
		/// </summary>
		/// <param name="selectionBox">Selection rectangle.</param>
		/// <param name="entList">The entities to test.</param>
		/// <param name="firstOnly">Indicates whether to return only the first found entity or not.</param>
		/// <param name="selectableOnly">if set to <c>true</c> only the selectable entities are retrieved.</param>
		/// <param name="accParentTransform">The accumulated transformation of the parents of the entities.</param>
		/// <returns>The indices of the crossing entities.</returns>
		public virtual int[] GetCrossingEntities(Rectangle selectionBox, IList<Entity> entList, bool firstOnly, bool selectableOnly = true, Transformation accParentTransform = null)
		{
			List<int> result = new List<int>();

			RuntimeHook.GetInstance().Invoke(RuntimeHook.GetContext(), "779WUD*UHT", new object[] { this });

			Viewport v = GetActiveViewport();
			Segment3D[] segments;
			PlaneEquation[] planes = v.GetFrustumPlanes(selectionBox, out segments);

			if (planes == null)
			{
				return result.ToArray();
			}

			// The caller supplies the parent transformation here instead of it being taken from
			// the block reference stack.
			FrustumParams frustum = new FrustumParams(planes, segments, v.ProjectionData, v.ViewportData, null, MaxPatternRepetitions, this, accParentTransform);

			if (ShouldSkipSmallEntities(false))
			{
				frustum.SmallParams = new IsSmallParams(v);
			}

			for (int i = 0; i < entList.Count; i++)
			{
				Entity ent = entList[i];

				if (frustum.SmallParams != null && ent.IsSmall(frustum.SmallParams)) { continue; }

				Layer layer = agsk[ent.LayerName];

				if (!layer.Visible || !ent.Visible) { continue; }

				if (selectableOnly && (!ent.Selectable || layer.Locked)) { continue; }

				if (ent.IsInFrustum(frustum) && ent.IsCrossing(frustum))
				{
					result.Add(i);

					if (firstOnly)
					{
						return result.ToArray();
					}
				}
			}

			return result.ToArray();
		}

		internal IList<Entity> GetSelectionCandidates()
		{
			// With no open block reference, candidates are the top-level entities; otherwise they
			// come from the block at the top of the stack.
			if (BlockReferenceStack == null || BlockReferenceStack.Count == 0)
			{
				return this.Entities;
			}

			return Blocks[BlockReferenceStack.Peek().BlockName].Entities;
		}

		Transformation GetAccumulatedTransformation()
		{
			Transformation result;

			// The transformation is the product of every open block reference's full
			// transformation, starting from identity.
			if (BlockReferenceStack != null && BlockReferenceStack.Count > 0)
			{
				result = new Identity();

				foreach (BlockReference br in BlockReferenceStack)
				{
					result *= br.GetFullTransformation(Blocks);
				}
			}
			else
			{
				result = CurrentTransformation;
			}

			return result;
		}

		internal int[] GetCrossingScreenPolygonEntities(IList<Point2D> polygon, IList<Segment2D> segments, int[] indices, double[] values, Point2D min, Point2D max, bool firstOnly)
		{
			List<int> result = new List<int>();

			RuntimeHook.GetInstance().Invoke(RuntimeHook.GetContext(), "779WUD*UHT", new object[] { this });

			Viewport v = GetActiveViewport();
			IList<Entity> entities = GetSelectionCandidates();
			ScreenPolygonParams polygonParams = new ScreenPolygonParams(indices, values, polygon, segments, min, max, v.ProjectionData, v.ViewportData, this, GetAccumulatedTransformation());

			if (ShouldSkipSmallEntities(false))
			{
				polygonParams.SmallParams = new IsSmallParams(v);
			}

			for (int i = 0; i < entities.Count; i++)
			{
				Entity ent = entities[i];

				if (polygonParams.SmallParams != null && ent.IsSmall(polygonParams.SmallParams)) { continue; }

				// Visibility, layer and selectable checks are combined in IsVisibleAndSelectable
				// before the polygon crossing test.
				if (ent.IsVisibleAndSelectable(agsk) && ent.IsCrossingScreenPolygon(polygonParams))
				{
					result.Add(i);

					if (firstOnly)
					{
						return result.ToArray();
					}
				}
			}

			return result.ToArray();
		}

	}
}
