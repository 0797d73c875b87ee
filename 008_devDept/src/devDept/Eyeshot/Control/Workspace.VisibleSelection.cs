/*
 * Picks the entities that are visible inside a screen rectangle and turns the hits into selection
 * changes. ProcessSelectionVisibleOnly gets the active viewport and collects hit items through
 * GetSelectedItems, plus sheet hits when the workspace is a Drawing. It then updates
 * PrimarySelection and passes the items to ApplySelectionItems, which fills the event arguments.
 * When those arguments report a change, ApplySelectionChanges dispatches on the current selection
 * filter to the matching sub-item routine. The ClearUnselected helpers then reset per-instance
 * sub-item state on entities left with no sub-item of that kind selected.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Entities;


namespace devDept.Eyeshot.Control
{
	#region Workspace

	/// <summary>
	/// Contains a collection of Blocks spaces and a free space for Entities not belonging to any Block. Provides support for selection, visualization and editing.
	/// </summary>
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{

		/// <summary>
		/// Converts the event's added and removed items into indices into Entities. added is always
		/// a new array, while removed must be a list supplied by the caller; it is cleared and
		/// refilled, so the same list can be reused across calls.
		/// </summary>
		internal void GetSelectionIndices( SelectionChangedEventArgs selectArgs,out int[] added, List<int> removed )  
		{ 
			added = SelectedItem.ConvertItemsToIndices( selectArgs.AddedItems, Entities ).ToArray(); 
			// A null removed list raises an EyeshotException instead of allocating a new list.
			if (removed == null)
			{
                throw new EyeshotException(ResourceStrings.GetString(984975865));
            }
            else
            {
				removed.Clear();
            }
				
			removed.AddRange( SelectedItem.ConvertItemsToIndices( selectArgs.RemovedItems, Entities ) );
		}

		/// <summary>
		/// Executes selection using current selection mode (Temporary vs. Selection) and First vs. All for points specified in coordinates of the space not occluded by entities in the Entities collection.
		/// </summary>
		public virtual void ProcessSelectionVisibleOnly( Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool selectableOnly = true, bool temporarySelection = false)
		{
			Viewport vp = GetActiveViewport();

			// The Face test is bitwise, so any filter that includes Face, such as Edge | Face, is
			// rejected in wireframe mode, not only Face alone.
			if (vp.DisplayMode==displayType.Wireframe && (GetSelectionFilter()&selectionFilterType.Face)==selectionFilterType.Face)
				throw new EyeshotException(ResourceStrings.GetString(984975745));

			// executes selection generating SelectedItem For each selected primitive
			var selectedItems = GetSelectedItems( vp, selectionBox, firstOnly, GetVisibleEntityList(), DrawPass2.Entity, selectableOnly,false, GetAssemblySelection()== assemblySelectionType.Leaf);

			// selectedItems is passed by ref, so ExecuteSheetSelection may replace the array with
			// one that also holds sheet hits.
			if (this is Drawing drawing)
				drawing.ExecuteSheetSelection( selectionBox, firstOnly, selectableOnly,temporarySelection, ref selectedItems);
			// Several hits clear PrimarySelection, and one hit that differs from the current
			// primary becomes the new primary. With zero hits, or a single hit equal to the
			// current primary, both PrimarySelection and the inner selection image stay as they
			// are.
			if (selectedItems.Length > 1) {
				vp.Camera.ZBufferData.SelectionImage.InnerSelectionImage=null;
				PrimarySelection=null;
			} else if (selectedItems.Length==1 && PrimarySelection!=selectedItems[0]) {
				vp.Camera.ZBufferData.SelectionImage.InnerSelectionImage=null;
				PrimarySelection=selectedItems[0];
			}
			// handling of the SelectedItem(s)
			ApplySelectionItems( invert, selectedItems, eventArgs, temporarySelection);

			// The filter-specific handling below is skipped when ApplySelectionItems reported no
			// added and no removed items.
			if (eventArgs.AddedItems.Count>0 || eventArgs.RemovedItems.Count>0)
				ApplySelectionChanges( vp, selectionBox, firstOnly, invert, eventArgs, temporarySelection);
		}



		/// <summary>
		/// Maps a selection filter to draw-pass flags. Only the exact combinations listed are
		/// recognized, so a mix such as Vertex | Region, or Entity itself, falls through to
		/// DrawPass2.Entity.
		/// </summary>
		DrawPass2 ConvertFilterToFlag(selectionFilterType filterType)
		{
			switch (filterType)
			{
				case selectionFilterType.Vertex | selectionFilterType.Edge | selectionFilterType.Face: return DrawPass2.Face | DrawPass2.Edge | DrawPass2.Vertex;
				case selectionFilterType.Edge | selectionFilterType.Face: return DrawPass2.Face | DrawPass2.Edge;
				case selectionFilterType.Vertex | selectionFilterType.Face: return DrawPass2.Face | DrawPass2.Vertex;
				case selectionFilterType.Vertex | selectionFilterType.Edge: return DrawPass2.Edge | DrawPass2.Vertex;
				case selectionFilterType.Edge: return DrawPass2.Edge;
				case selectionFilterType.Face: return DrawPass2.Face;
				case selectionFilterType.Vertex: return DrawPass2.Vertex;
				case selectionFilterType.CompositeCurve: return DrawPass2.SubCurve;
				case selectionFilterType.Region: return DrawPass2.SubContour;
				case selectionFilterType.ClosedContour: return DrawPass2.ClosedContour;
				case selectionFilterType.OpenContour: return DrawPass2.OpenContour;
				case selectionFilterType.ClosedContour | selectionFilterType.OpenContour: return DrawPass2.ClosedContour | DrawPass2.OpenContour;
				default: return DrawPass2.Entity;
			}
		}

		void ApplySelectionChanges( Viewport vp, Rectangle probeRect, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool temporarySelection)
		{
			// The event items are copied into new lists, and these copies are what the per-filter
			// routines below receive as addedItems and removedItems.
			List<SelectedItem> removedItems = new List<SelectedItem>();
			List<SelectedItem> addedItems = new List<SelectedItem>();

			foreach (SelectedItem item in eventArgs.RemovedItems) {
				removedItems.Add(item);
			}

			foreach (SelectedItem item in eventArgs.AddedItems)
			{
				addedItems.Add(item);
			}

			// Added items are painted blended for every filter except plain Entity and plain Face,
			// including combined filters.
			if (GetSelectionFilter()!=selectionFilterType.Entity && GetSelectionFilter()!=selectionFilterType.Face)
				ConvertToEntities(vp,addedItems);

			// The status flag depends on temporarySelection, so temporary and real selections are
			// recorded under different flags.
			selectionStatusType status = SelectionInfo.GetSelectionFlag(temporarySelection);

			List<SelectedItem> SubEntityItems = new List<SelectedItem>();
			switch (GetSelectionFilter())
			{
				// entity
				case selectionFilterType.Entity:
					// With the Entity filter, no sub-item routine runs. Instead, any added or
					// removed entity that supports sub-items has its SelectionMode set back to
					// Entity.
					foreach (SelectedItem item in removedItems)
					{
						if (item.Item is ISelectableSubItems)
							((ISelectableSubItems)(item.Item)).SelectionMode=selectionFilterType.Entity;
					}
					foreach (SelectedItem item in addedItems)
					{
						if (item.Item is ISelectableSubItems)
							((ISelectableSubItems)(item.Item)).SelectionMode=selectionFilterType.Entity;
					}
					break;
				// face
				case selectionFilterType.Face:
					// After the face routine, entities are checked in both the added and removed
					// lists, because a removal can leave an entity with no faces selected.
					ApplySelectionChanges(vp, probeRect, firstOnly, invert, eventArgs, temporarySelection, status, addedItems, removedItems, SubEntityItems);
					ClearUnselectedFaces( eventArgs.AddedItems );
					ClearUnselectedFaces( eventArgs.RemovedItems );
					break;
				// edge
				case selectionFilterType.Edge:
					ApplySelectionOf<SelectedEdge>(vp, probeRect, firstOnly, invert, eventArgs, temporarySelection, status, addedItems, removedItems, SubEntityItems, DrawPass2.Edge);
					ClearUnselectedEdges( eventArgs.AddedItems );
					ClearUnselectedEdges( eventArgs.RemovedItems );
					break;
				// vertex
				case selectionFilterType.Vertex:
					ApplySelectionOf<SelectedVertex>(vp, probeRect, firstOnly, invert, eventArgs, temporarySelection, status, addedItems, removedItems, SubEntityItems, DrawPass2.Vertex);
					ClearUnselectedVertices( eventArgs.AddedItems );
					ClearUnselectedVertices( eventArgs.RemovedItems );
					break;

				// All Vertex, Edge and Face combinations share one routine. The Brep cleanup then
				// checks faces, edges and vertices independently, so clearing one kind leaves the
				// others intact.
				case selectionFilterType.Vertex | selectionFilterType.Edge:
				case selectionFilterType.Vertex | selectionFilterType.Face:
				case selectionFilterType.Edge | selectionFilterType.Face:
				case selectionFilterType.Vertex | selectionFilterType.Edge | selectionFilterType.Face:
					ApplySelection(vp, probeRect, firstOnly, invert, eventArgs, temporarySelection, status, addedItems, removedItems, SubEntityItems);
					ClearUnselectedBrepSelections( eventArgs.AddedItems );
					ClearUnselectedBrepSelections( eventArgs.RemovedItems );
					break;

				case selectionFilterType.CompositeCurve:
					ApplySelection(vp, probeRect, firstOnly, invert, eventArgs, temporarySelection, status, addedItems, removedItems, SubEntityItems);
					ClearUnselectedSubCurves( eventArgs.AddedItems );
					ClearUnselectedSubCurves( eventArgs.RemovedItems );
					break;

				case selectionFilterType.Region:
				case selectionFilterType.ClosedContour:
				case selectionFilterType.OpenContour:
				// A filter value matching none of these cases, for example Vertex | Region, gets
				// no further handling beyond the earlier ConvertToEntities call.
				case selectionFilterType.ClosedContour | selectionFilterType.OpenContour:
					ApplySelection(vp, probeRect, firstOnly, invert, eventArgs, temporarySelection, status, addedItems, removedItems, SubEntityItems);
					ClearUnselectedSubContours( eventArgs.AddedItems );
					ClearUnselectedSubContours( eventArgs.RemovedItems );
					break;
            }
		}

		/// <summary>
		/// An entity keeps its face selection while at least one face is still selected. Otherwise
		/// the face selection is cleared for all of its instances.
		/// </summary>
		static void ClearUnselectedFaces(IList<SelectedItem> items) {
			for (int i = 0; i < items.Count; i++) {
				var item = items[i];
				if ((item.Item is IFaceSelectable) && !((IFaceSelectable)item.Item).IsAnyFaceSelected())
					((IFaceSelectable)item.Item).ClearFacesSelectionForAllInstances();
			}
		}

		/// <summary>
		/// Only CompositeCurve items are affected; the as-cast yields null for other types, so they
		/// are skipped.
		/// </summary>
		static void ClearUnselectedSubCurves(IList<SelectedItem> items) {
			for (int i=0;i<items.Count;i++) {
				var item=items[i];
				var compositeCurve=item.Item as CompositeCurve;
				if (compositeCurve!=null && !compositeCurve.IsAnySubCurveSelected())
					compositeCurve.ClearSubCurvesSelectionForAllInstances();
			}
		}

		/// <summary>
		/// The same rule applied to Region sub-contours: the state is cleared across all instances
		/// only when no sub-contour remains selected.
		/// </summary>
		static void ClearUnselectedSubContours(IList<SelectedItem> items) {
			for (int i=0;i<items.Count;i++) {
				var item=items[i];
				var region=item.Item as devDept.Eyeshot.Entities.Region;
				if (region!=null && !region.IsAnySubContourSelected())
					region.ClearSubContoursSelectionForAllInstances();
			}
		}

		/// <summary>
		/// Sketch points and sketch curves are tested separately, so an entity with selected curves
		/// but no selected points loses only its point selection.
		/// </summary>
		static void ClearUnselectedSketchSelections(IList<SelectedItem> items) {
			for (int i=0;i<items.Count;i++) {
				var item=items[i];
				var sketchEntity=item.Item as SketchEntity;
				if (sketchEntity!=null) {
					if (!sketchEntity.IsAnySketchPointSelected())
						sketchEntity.ClearSketchPointsSelectionForAllInstances();
					if (!sketchEntity.IsAnySketchCurveSelected())
						sketchEntity.ClearSketchCurvesSelectionForAllInstances();
				}
			}
		}

		/// <summary>
		/// Every item that is a Brep has its face, edge and vertex selections checked separately.
		/// </summary>
		static void ClearUnselectedBrepSelections(IList<SelectedItem> items) {
			for (int i=0;i<items.Count;i++) {
				var item=items[i];
				var brep=item.Item as Brep;
				if (brep!=null) {
					if (!brep.IsAnyFaceSelected())
						brep.ClearFacesSelectionForAllInstances();
					if (!brep.IsAnyEdgeSelected())
						brep.ClearEdgesSelectionForAllInstances();
					if (!brep.IsAnyVertexSelected())
						brep.ClearVerticesSelectionForAllInstances();
				}
			}
		}

		/// <summary>
		/// Only Brep items are considered; other selectable types are left untouched even when they
		/// have edges.
		/// </summary>
		static void ClearUnselectedEdges(IList<SelectedItem> items) {
			for (int i=0;i<items.Count;i++) {
				var item=items[i];
				if ((item.Item is Brep) && !((Brep)item.Item).IsAnyEdgeSelected())
					((Brep)item.Item).ClearEdgesSelectionForAllInstances();
			}
		}

		/// <summary>
		/// Only Brep items are considered; their vertex selection is cleared for all instances once
		/// no vertex remains selected.
		/// </summary>
		static void ClearUnselectedVertices(IList<SelectedItem> items) {
			for (int i=0;i<items.Count;i++) {
				var item=items[i];
				if ((item.Item is Brep) && !((Brep)item.Item).IsAnyVertexSelected())
					((Brep)item.Item).ClearVerticesSelectionForAllInstances();
			}
		}

		/// <summary>
		/// Builds a list of entities for the selected items and paints them blended in the
		/// viewport; an empty list paints nothing.
		/// </summary>
		void ConvertToEntities(Viewport vp, List<SelectedItem> items) {
			if (items.Count > 0) {
				var selectionList=new List<Entity>();
				for (int i=0;i<items.Count;i++) {
					var item=items[i];
					// Items reached through block parents are wrapped in a NestedEntity built from
					// the workspace's Layers, Blocks and WorkspaceMaterials. Top-level items are
					// cast directly, which throws InvalidCastException if the item is not an
					// Entity.
					if (item.HasParents())
						selectionList.Add(new NestedEntity(item,
															this.Layers,
															this.Blocks,
															this.WorkspaceMaterials, true));
					else
						selectionList.Add((Entity)((SelectedItemBase)item).Item);
				}

				PaintEntitiesWithBlend(vp, selectionList);
			}
		}
	}

	#endregion
}
