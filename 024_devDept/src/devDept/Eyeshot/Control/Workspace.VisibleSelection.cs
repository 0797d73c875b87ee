/*
 * Turns a mouse-button release in zoom-window or selection mode into a zoom or into selection
 * changes. HandleMouseUp compares LastMousePosition with MouseDownPosition and, by currentAction,
 * either zooms or sends a lasso polygon or a screen rectangle to the matching ProcessSelection…
 * method, then raises EyeshotSelectionChanged with one SelectionChangedEventArgs that also carries
 * the deselected items. ProcessSelectionVisibleOnly picks whole entities from the back buffer and
 * applies them. If anything was added or removed, ApplySelectionChanges does a second pass chosen
 * by the selection filter (faces, edges, vertices, curve or region parts). After that pass,
 * per-instance sub-item selection is cleared on entities left with none selected. The code shares
 * isDragging, lassoSelector, m_HighestPrioritySelectedItem and the camera's cached inner selection
 * image.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using Point = System.Drawing.Point;
using Entity = devDept.Eyeshot.Entities.Entity;
using Point2D = devDept.Geometry.Point2D;
using Region = devDept.Eyeshot.Entities.Region;
using devDept.Eyeshot.Control;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Eyeshots base class for all viewable controls.
	/// </summary>
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
		#region zoom and pan

		/// <summary>
		/// Runs on button release. A zoom window needs both coordinates to differ: a press at
		/// (10,10) released at (50,10) keeps the same Y, so no zoom happens, but the drag still
		/// ends.
		/// </summary>
		void HandleMouseUp(MouseEventArgs e)
		{
			var vp = GetActiveViewport();

			if (e.Button == MouseButtons.Left && currentAction == actionType.ZoomWindow)
			{
				if (LastMousePosition.X != MouseDownPosition.X && LastMousePosition.Y != MouseDownPosition.Y)
				{
					ZoomWindow(LastMousePosition, MouseDownPosition);
					Invalidate();
				}

				isDragging = false;
			}

			// Because && binds tighter than ||, box selection actions need the left button, while
			// polygon selection actions enter this block for any button.
			if (e.Button == MouseButtons.Left && IsSelectByBoxAction() || IsSelectByPolygonAction())
			{
				var eventArgs = new SelectionChangedEventArgs();

				// While the manipulator is editing, nothing is selected and isDragging is left as
				// it is.
				if (!Manipulator.IsEditing())
				{
					// Per the parameter docs below, invert set by the multi-select modifier keeps
					// the existing selection and adds to it.
					bool invert = IsMultiSelectModifier();

					if (IsSelectByPolygonAction())
					{
						// Selection is processed only when AddPoint returns true; on other
						// releases nothing is selected or raised.
						if (lassoSelector.AddPoint(e, this, vp))
						{
							// Deselected items are gathered into the same eventArgs first, so the
							// single event raised below reports both removals and additions.
							CollectDeselectedItems(invert, vp, eventArgs, false);

							switch (currentAction)
							{
								case actionType.SelectByPolygon:
									ProcessSelectionByPolygon(lassoSelector.Points, invert, eventArgs);
									EyeshotSelectionChanged(eventArgs);
									break;
								case actionType.SelectByPolygonEnclosed:
									ProcessSelectionByPolygonEnclosed(lassoSelector.Points, invert, eventArgs);
									EyeshotSelectionChanged(eventArgs);
									break;
								case actionType.SelectByPolygonVisibleOnly:
									ProcessSelectionByPolygonVisibleOnly(lassoSelector.Points, invert, eventArgs);
									EyeshotSelectionChanged(eventArgs);
									break;
							}
						}

						// The drag ends only when the lasso holds no points; the
						// ProcessSelectionByPolygon… methods reset the lasso after selecting.
						if (!lassoSelector.HasPoints())
						{
							isDragging = false;
						}
					}
					else
					{
						// Box modes always collect deselected items, even when the scene has no
						// entities.
						CollectDeselectedItems(invert, vp, eventArgs, false);

						// With an empty scene, no pick runs and no event is raised, but the drag
						// still ends below.
						if (Entities.Count > 0)
						{
							// selecting geometry here is optional, it can be used to display informations.
							GetSelectionBox(out var selBoxLocation, out _, out var selBoxSize);

							if (e.Button == MouseButtons.Left)
							{
								// center is false, so the rectangle is anchored at its top-left
								// corner, the normalized location from GetSelectionBox.
								var selectionRect = GetScreenRectangle(vp, selBoxLocation, selBoxSize, false);

								switch (currentAction)
								{
									case actionType.SelectVisibleByPick:
										ProcessSelectionVisibleOnly(selectionRect, false, invert, eventArgs);
										EyeshotSelectionChanged(eventArgs);
										break;
									case actionType.SelectByPick:
										ProcessSelection(selectionRect, false, invert, eventArgs, true);
										EyeshotSelectionChanged(eventArgs);
										break;
									case actionType.SelectEnclosedByPick:
										ProcessSelectionEnclosed(selectionRect, false, invert, eventArgs);
										EyeshotSelectionChanged(eventArgs);
										break;
								}
							}
						}

						isDragging = false;
					}
				}

			}
		}

		/// <summary>
		/// Builds the drag box from the mouse-down and last mouse positions after NormalizeBox.
		/// Each side is clamped to at least 1 pixel, so a click without movement, e.g. down and up
		/// both at (30,40), gives a 1x1 box rather than an empty one.
		/// </summary>
		private void GetSelectionBox(out Point location, out Point secondLocation, out Size size)
		{
			location = new Point(LastMousePosition.X, LastMousePosition.Y);
			secondLocation = new Point(MouseDownPosition.X, MouseDownPosition.Y);
			devDept.Geometry.Utility.NormalizeBox(ref location, ref secondLocation);

			size = new Size(secondLocation.X - location.X, secondLocation.Y - location.Y);
			if (size.Width < 1)
				size.Width = 1;
			if (size.Height < 1)
				size.Height = 1;
		}

		/// <summary>
		/// Processes the selection culling all the faces, edges, vertices, lines, polylines, points not belonging to the polygon 
		/// defined with <paramref name="selectionPolygon"/> parameter. 
		/// </summary>
		/// <param name="selectionPolygon">Polygon in screen coordinates. If the last point is not equal to the first point it is automatically added.</param>
		/// <param name="invert">If true the subsequent selected items will be added to the selection leaving intact the existing selection.</param>
		/// <param name="eventArgs"></param>
		public virtual void ProcessSelectionByPolygon(List<Point2D> selectionPolygon, bool invert, SelectionChangedEventArgs eventArgs)
		{
			int[] pickingResults;
			// The three polygon methods differ only in the actionType passed to SelectEntities.
			// The picking results are not used here, and the lasso is reset afterwards so the next
			// release starts a new polygon.
			lassoSelector.SelectEntities(this, selectionPolygon, invert, eventArgs, true, false, false, out pickingResults, actionType.SelectByPolygon);
			lassoSelector.Reset();
		}

		/// <summary>
		/// Processes the selection culling all the entities not completely enclosed inside the polygon defined with <paramref name="selectionPolygon"/> parameter. 
		/// </summary>
		/// <param name="selectionPolygon">Polygon in screen coordinates. If the last point is not equal to the first point it is automatically added.</param>
		/// <param name="invert">If true the subsequent selected items will be added to the selection leaving intact the existing selection.</param>
		/// <param name="eventArgs"></param>
		public virtual void ProcessSelectionByPolygonEnclosed(List<Point2D> selectionPolygon, bool invert, SelectionChangedEventArgs eventArgs)
		{
			int[] pickingResults;
			// Same call as the crossing variant; SelectByPolygonEnclosed is what asks for fully
			// enclosed entities only.
			lassoSelector.SelectEntities(this, selectionPolygon, invert, eventArgs, true, false, false, out pickingResults, actionType.SelectByPolygonEnclosed);
			lassoSelector.Reset();
		}

		/// <summary>
		/// Processes the selection culling all the faces, edges, vertices, lines, polylines, points not visble belonging to the polygon 
		/// defined with <paramref name="selectionPolygon"/> parameter. 
		/// </summary>
		/// <param name="selectionPolygon">Polygon in screen coordinates. If the last point is not equal to the first point it is automatically added.</param>
		/// <param name="invert">If true the subsequent selected items will be added to the selection leaving intact the existing selection.</param>
		/// <param name="eventArgs"></param>
		public virtual void ProcessSelectionByPolygonVisibleOnly(List<Point2D> selectionPolygon, bool invert, SelectionChangedEventArgs eventArgs)
		{
			int[] pickingResults;
			// Same call again, with SelectByPolygonVisibleOnly as the selection mode.
			lassoSelector.SelectEntities(this, selectionPolygon, invert, eventArgs, true, false, false, out pickingResults, actionType.SelectByPolygonVisibleOnly);
			lassoSelector.Reset();
		}

		/// <summary>
		/// Maps a viewport point to screen coordinates and builds a rectangle from it. With center
		/// true, the point is the middle: p=(100,100) and size 5x5 give (98,98,5,5), because
		/// integer division truncates 5/2 to 2.
		/// </summary>
		private Rectangle GetScreenRectangle(Viewport vp, Point curMCDownLoc, Size selBoxSize, bool center)
		{
			var p = vp.ViewportToScreen(curMCDownLoc);

			if (center)
			{
				return new Rectangle(p.X - selBoxSize.Width / 2, p.Y - selBoxSize.Height / 2, selBoxSize.Width, selBoxSize.Height);
			}
			else
			{
				return new Rectangle(p.X, p.Y, selBoxSize.Width, selBoxSize.Height);
			}
		}

		/// <summary>
		/// Processes the current selection 
		/// by highlighting visible entities overlapping <paramref name="selectionBox"/>. 
		/// </summary>
		/// <param name="selectionBox">The screen pick rectangle.</param>
		/// <param name="firstOnly">If true only the entity closest to the viewer is selected.</param>
		/// <param name="invert">If true the subsequent selected items will be added to the selection leaving intact the existing selection.</param>
		/// <param name="eventArgs"></param>
		/// <param name="selectableOnly"></param>
		/// <param name="temporarySelection"></param>
		public virtual void ProcessSelectionVisibleOnly(Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool selectableOnly = true, bool temporarySelection = false)
		{
			var activeViewport = GetActiveViewport();
			// Face filtering is refused in wireframe display, and the exception is thrown before
			// any buffer is read.
			if (activeViewport.DisplayMode == displayType.Wireframe && (GetSelectionFilter() & selectionFilterType.Face) != 0)
				throw new EyeshotException(Utility.Tr("FaceSelectionModeException"));

			// This first pick is always at whole-entity level; faces, edges and other sub-items
			// are resolved afterwards in ApplySelectionChanges.
			var selActualType = SelectionFlags.Entity;

			SelectedItem[] selItems;
			// The last flag asks for leaf-level picking when the assembly selection type is Leaf.
			GetVisibleEntitiesFromBackBuffer(activeViewport, selectionBox, firstOnly, GetActiveEntities(), selActualType, selectableOnly, false, GetAssemblySelectionType() == assemblySelectionType.Leaf, out selItems);

			// Only a Drawing adds annotations, and it merges them into the same selItems array by
			// reference.
			var drawing = this as Drawing;
			if (drawing != null)
				drawing.TrySelectAnnotation(selectionBox, firstOnly, selectableOnly, temporarySelection, ref selItems);

			// Several hits invalidate the cached inner selection image and forget the remembered
			// top item. One hit does so only when it differs from the remembered one, so hovering
			// the same item causes no redraw. Zero hits change neither.
			if (selItems.Length > 1)
			{
				activeViewport.Camera.ZBufferData.SelectionImage.InnerSelectionImage = null;

				m_HighestPrioritySelectedItem = null;
			}
			else if (selItems.Length == 1)
			{
				// changed last selected item, must re-draw
				if (!selItems[0].Equals(m_HighestPrioritySelectedItem))
				{
					activeViewport.Camera.ZBufferData.SelectionImage.InnerSelectionImage = null;

					m_HighestPrioritySelectedItem = selItems[0];
				}
			}

			// The sub-item pass runs only if applying the picked items actually added or removed
			// something.
			ApplySelectionItems(invert, selItems, eventArgs, temporarySelection);

			if (eventArgs.AddedItems.Count > 0 || eventArgs.RemovedItems.Count > 0)
			{
				ApplySelectionChanges(activeViewport, selectionBox, firstOnly, invert, eventArgs, temporarySelection);
			}
		}

		/// <summary>
		/// Maps a selection filter to picking flags. Only the exact combinations listed are mapped;
		/// any other value, Entity included, falls back to whole-entity picking. For example,
		/// Face|CompositeCurveSubCurves yields Entity.
		/// </summary>
		internal SelectionFlags ToSelectionScope(selectionFilterType selectionFilter)
		{
			switch (selectionFilter)
			{
				case selectionFilterType.Face | selectionFilterType.Edge | selectionFilterType.Vertex:
					return SelectionFlags.Face | SelectionFlags.Edge | SelectionFlags.Vertex;
				case selectionFilterType.Face | selectionFilterType.Edge:
					return SelectionFlags.Face | SelectionFlags.Edge;
				case selectionFilterType.Face | selectionFilterType.Vertex:
					return SelectionFlags.Face | SelectionFlags.Vertex;
				case selectionFilterType.Edge | selectionFilterType.Vertex:
					return SelectionFlags.Edge | SelectionFlags.Vertex;
				case selectionFilterType.Edge:
					return SelectionFlags.Edge;
				case selectionFilterType.Face:
					return SelectionFlags.Face;
				case selectionFilterType.Vertex:
					return SelectionFlags.Vertex;
				case selectionFilterType.CompositeCurveSubCurves:
					return SelectionFlags.CompositeCurveSubCurves;
				case selectionFilterType.RegionContours:
					return SelectionFlags.RegionContours;
				case selectionFilterType.RegionSubContours:
					return SelectionFlags.RegionSubContours;
				case selectionFilterType.RegionCurves:
					return SelectionFlags.RegionCurves;
				case selectionFilterType.RegionSubContours | selectionFilterType.RegionCurves:
					return SelectionFlags.RegionSubContours | SelectionFlags.RegionCurves;
				default:
					return SelectionFlags.Entity;
			}
		}

		/// <summary>
		/// Re-picks each candidate on its own with the requested flags. With the Face scope,
		/// candidates must implement IFaceSelectable; with any other scope, they must be Brep.
		/// Nested items are wrapped in NestedEntity so they are picked with their parents' context.
		/// For non-Brep face candidates, the results are rebuilt by CollectSelectedFaces from the
		/// raw picking indices.
		/// </summary>
		private SelectedItem[] CollectSelectedItems(Viewport activeViewport, Rectangle selectionBox, SelectionFlags selActualType, bool firstOnly, SelectedItem[] intermediateResult)
		{
			var actualResult = new List<SelectedItem>();

			for (var itemIdx = 0; itemIdx < intermediateResult.Length; ++itemIdx)
			{
				var item = intermediateResult[itemIdx];

				bool isValid;

				if (selActualType == SelectionFlags.Face)
				{
					isValid = item.Item is IFaceSelectable;
				}
				else
				{
					isValid = item.Item is Brep;
				}

				if (!isValid)
					continue;

				var entities = new List<Entity>();

				if (item.Parents.Count > 0)
				{
					entities.Add(new NestedEntity(item, Layers, Blocks, Materials, true));
				}
				else
				{
					entities.Add((Entity)item.Item);
				}

				SelectedItem[] selItems;
				int[] pickingResults = GetVisibleEntitiesFromBackBuffer(activeViewport, selectionBox, firstOnly, entities, selActualType, false, false, false, out selItems);

				if (!(item.Item is Brep) && selActualType == SelectionFlags.Face)
					selItems = CollectSelectedFaces(selectionStatusType.None, pickingResults, item).ToArray();

				if (selItems != null)
					actualResult.AddRange(selItems);

				// The cached inner selection image is cleared after each per-entity pick.
				if (intermediateResult.Length > 0)
				{
					activeViewport.Camera.ZBufferData.SelectionImage.InnerSelectionImage = null;
				}
			}

			return actualResult.ToArray();
		}

		/// <summary>
		/// Snapshots the added and removed lists before the filter-specific handlers run. Those
		/// handlers also receive eventArgs, so they iterate these copies rather than the live
		/// collections.
		/// </summary>
		private void ApplySelectionChanges(Viewport activeViewport, Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool temporarySelection)
		{
			var addedItems = new List<SelectedItem>();
			var removedItems = new List<SelectedItem>();

			foreach (var item in eventArgs.RemovedItems)
			{
				removedItems.Add(item);
			}

			foreach (var item in eventArgs.AddedItems)
			{
				addedItems.Add(item);
			}

			// Entities gaining a selection are redrawn for every filter except Entity and Face.
			if (GetSelectionFilter() != selectionFilterType.Entity &&
				GetSelectionFilter() != selectionFilterType.Face)
			{
				NotifySelectedEntities(activeViewport, addedItems);
			}

			selectionStatusType selectionStatus = SelectionInfo.GetSelectionStatus(temporarySelection);
			var processedItems = new List<SelectedItem>();

			switch (GetSelectionFilter())
			{
				// Whole-entity filter: added and removed entities that support sub-items go back
				// to Entity selection mode, and no sub-item pass runs.
				case selectionFilterType.Entity:
					foreach (var item in removedItems)
					{
						if (item.Item is ISelectableSubItems selectableSubItems)
							selectableSubItems.SelectionMode = selectionFilterType.Entity;
					}
					foreach (var item in addedItems)
					{
						if (item.Item is ISelectableSubItems selectableSubItems)
							selectableSubItems.SelectionMode = selectionFilterType.Entity;
					}
					break;
				case selectionFilterType.Face:
					ApplySelectionChange(activeViewport, selectionBox, firstOnly, invert, eventArgs, temporarySelection, selectionStatus, addedItems, removedItems, processedItems);
					// The clearing runs after the apply step, so it sees the final state. Entities
					// left with no selected face have face selection cleared on all their
					// instances.
					ClearFaceSelections(eventArgs.AddedItems);
					ClearFaceSelections(eventArgs.RemovedItems);
					break;
				case selectionFilterType.Edge:
					this.ApplySubItemSelection<SelectedEdge>(activeViewport, selectionBox, firstOnly, invert, eventArgs, temporarySelection, selectionStatus, addedItems, removedItems, processedItems, SelectionFlags.Edge);
					ClearBrepEdgeSelections(eventArgs.AddedItems);
					ClearBrepEdgeSelections(eventArgs.RemovedItems);
					break;
				case selectionFilterType.Vertex:
					this.ApplySubItemSelection<SelectedVertex>(activeViewport, selectionBox, firstOnly, invert, eventArgs, temporarySelection, selectionStatus, addedItems, removedItems, processedItems, SelectionFlags.Vertex);
					ClearBrepVertexSelections(eventArgs.AddedItems);
					ClearBrepVertexSelections(eventArgs.RemovedItems);
					break;
				case selectionFilterType.CompositeCurveSubCurves:
					ApplySelectionFilter(activeViewport, selectionBox, firstOnly, invert, eventArgs, temporarySelection, selectionStatus, addedItems, removedItems, processedItems);
					ClearCurveSubCurveSelections(eventArgs.AddedItems);
					ClearCurveSubCurveSelections(eventArgs.RemovedItems);
					break;
				case selectionFilterType.RegionContours:
				case selectionFilterType.RegionSubContours:
				case selectionFilterType.RegionCurves:
				case selectionFilterType.RegionSubContours | selectionFilterType.RegionCurves:
					ApplySelectionFilter(activeViewport, selectionBox, firstOnly, invert, eventArgs, temporarySelection, selectionStatus, addedItems, removedItems, processedItems);
					ClearRegionSubContourSelections(eventArgs.AddedItems);
					ClearRegionSubContourSelections(eventArgs.RemovedItems);
					break;
				case selectionFilterType.Edge | selectionFilterType.Vertex:
				case selectionFilterType.Face | selectionFilterType.Vertex:
				case selectionFilterType.Face | selectionFilterType.Edge:
				case selectionFilterType.Face | selectionFilterType.Edge | selectionFilterType.Vertex:
					ApplySelectionFilter(activeViewport, selectionBox, firstOnly, invert, eventArgs, temporarySelection, selectionStatus, addedItems, removedItems, processedItems);
					ClearBrepSelections(eventArgs.AddedItems);
					ClearBrepSelections(eventArgs.RemovedItems);
					break;
			}
		}

		/// <summary>
		/// This helper and the ones below share one pattern: only entities whose query reports
		/// nothing selected get that kind of sub-item selection cleared on all instances. Entities
		/// that still have a selection keep it.
		/// </summary>
		private static void ClearFaceSelections(IList<SelectedItem> selectedItems)
		{
			for (int i = 0; i < selectedItems.Count; i++)
			{
				var item = selectedItems[i];

				if (item.Item is IFaceSelectable faceSelectable && !faceSelectable.IsAnyFaceSelected())
					faceSelectable.ClearFacesSelectionForAllInstances();
			}
		}

		private static void ClearCurveSubCurveSelections(IList<SelectedItem> selectedItems)
		{
			for (int i = 0; i < selectedItems.Count; i++)
			{
				var compositeCurve = selectedItems[i].Item as CompositeCurve;

				if (compositeCurve != null && !compositeCurve.IsAnySubCurveSelected())
					compositeCurve.ClearSubCurvesSelectionForAllInstances();
			}
		}

		private static void ClearRegionSubContourSelections(IList<SelectedItem> selectedItems)
		{
			for (int i = 0; i < selectedItems.Count; i++)
			{
				var region = selectedItems[i].Item as Region;

				if (region != null && !region.IsAnySubContourSelected())
					region.ClearSubContoursSelectionForAllInstances();
			}
		}

		/// <summary>
		/// For Brep entities, faces, edges and vertices are checked separately, so a Brep with only
		/// an edge selected still has its face and vertex selections cleared.
		/// </summary>
		private static void ClearBrepSelections(IList<SelectedItem> selectedItems)
		{
			for (int i = 0; i < selectedItems.Count; i++)
			{
				var brep = selectedItems[i].Item as Brep;

				if (brep != null)
				{
					if (!brep.IsAnyFaceSelected())
						brep.ClearFacesSelectionForAllInstances();

					if (!brep.IsAnyEdgeSelected())
						brep.ClearEdgesSelectionForAllInstances();

					if (!brep.IsAnyVertexSelected())
						brep.ClearVerticesSelectionForAllInstances();
				}
			}
		}

		private static void ClearBrepEdgeSelections(IList<SelectedItem> selectedItems)
		{
			for (int i = 0; i < selectedItems.Count; i++)
			{
				var item = selectedItems[i];

				if (item.Item is Brep brep && !brep.IsAnyEdgeSelected())
					brep.ClearEdgesSelectionForAllInstances();
			}
		}

		private static void ClearBrepVertexSelections(IList<SelectedItem> selectedItems)
		{
			for (int i = 0; i < selectedItems.Count; i++)
			{
				var item = selectedItems[i];

				if (item.Item is Brep brep && !brep.IsAnyVertexSelected())
					brep.ClearVerticesSelectionForAllInstances();
			}
		}

		/// <summary>
		/// Redraws the newly added entities. Items with parents are drawn as NestedEntity built
		/// with the workspace's layers, blocks and materials; an empty list draws nothing.
		/// </summary>
		private void NotifySelectedEntities(Viewport activeViewport, List<SelectedItem> addedItems)
		{
			if (addedItems.Count > 0)
			{
				List<Entity> entities = new List<Entity>();

				for (int i = 0; i < addedItems.Count; i++)
				{
					var item = addedItems[i];

					if (item.HasParents())
					{
						entities.Add(new NestedEntity(item, Layers, Blocks, Materials, true));
					}
					else
					{
						entities.Add((Entity)item.Item);
					}
				}

				DrawViewportEntities(activeViewport, entities);
			}
		}

		#endregion
	}
}
