/*
 * Turns the items that a pick or box selection added or removed into selection changes on
 * sub-items: vertices, edges and faces of a Brep, sub-curves of a CompositeCurve, sub-contours of
 * a Region and curves of a SketchEntity. For a removed item, its per-instance selection records
 * are cleared, and the cleared sub-items take the place of the whole item in the removal list. For
 * an added item, the item is drawn alone into the back buffer inside the selection rectangle to
 * find which of its sub-items lie there, and those hits are sorted into additions and removals.
 * Both methods then set each item's SelectionMode from whether any sub-item is still selected, and
 * finally write the two lists into the SelectionChangedEventArgs. ApplySubItemSelection is a
 * narrower variant, driven by an explicit SelectionFlags value and limited to Brep vertices or
 * edges.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Entities;
using Region = devDept.Eyeshot.Entities.Region;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
		/// <summary>
		/// The current selection filter decides the work: bit tests pick the Brep and sketch kinds,
		/// but SubCurve and SubContour are handled only when the filter equals that value exactly,
		/// so a combined filter that includes SubCurve skips composite curves in the removal pass.
		/// </summary>
		private void ApplySelectionFilter(Viewport viewport, Rectangle rectangle, bool isSelection, bool isSelectDeselectAll,
			SelectionChangedEventArgs se, bool selectAnyhow, selectionStatusType action, List<SelectedItem> addedItems, List<SelectedItem> removedItems, List<SelectedItem> si)
		{
			// While a selection filter is active, a removed item that yields no cleared sub-items
			// is left out of the removal list, so only changes at sub-item level are reported.
			var selectionEnabled = !HasActiveSelectionFilter();

			List<SelectedItem> toAdd = new List<SelectedItem>();// entities to add to the selection
			List<SelectedItem> toRemove = new List<SelectedItem>();// entities to remove from the selection

			// Removal pass: each removed item contributes either the sub-items cleared from it or,
			// if none were cleared, the item itself.
			for (var i = 0; i < removedItems.Count; i++)
			{
				SelectedItem r = removedItems[i];
				var selectedSubItems = new List<SelectedSubItem>();

				if (r.Item is Brep br)
				{
					SelectionInfoSubItems brInfo = null;

					if ((GetSelectionFilter() & selectionFilterType.Vertex) != 0)
					{
						// The lookup passes r.Parents along with the Brep, so the record found is
						// the one for this nesting path; when no record is found, this kind is
						// skipped.
						brInfo = SelectionInfoItemBase.FindInstance(r.Parents, br, null, br.VerticesSelectionInfo);
						if (brInfo != null)
						{
							selectedSubItems.AddRange(Entity.ClearChildrenItemsSelection<SelectedVertex>(action, r.Parents, r.Item, brInfo.SubItems));
						}
					}

					if ((GetSelectionFilter() & selectionFilterType.Edge) != 0)
					{
						brInfo = SelectionInfoItemBase.FindInstance(r.Parents, br, null, br.EdgesSelectionInfo);
						if (brInfo != null)
						{
							selectedSubItems.AddRange(Entity.ClearChildrenItemsSelection<SelectedEdge>(action, r.Parents, r.Item, brInfo.SubItems));
						}
					}

					if ((GetSelectionFilter() & selectionFilterType.Face) != 0)
					{
						brInfo = SelectionInfoItemBase.FindInstance(r.Parents, br, null, br.FacesSelectionInfo);
						if (brInfo != null)
						{
							selectedSubItems.AddRange(Entity.ClearChildrenItemsSelection<SelectedFace>(action, r.Parents, r.Item, brInfo.SubItems));
						}

						// Inner faces live in a separate array record with one sub-item list per
						// entry of br.Inners, and FindInstanceOrCreate may create that record here
						// even while removing; the extra argument j + 1 tags the cleared faces
						// with their inner-list position, counted from one.
						var info = SelectionInfoItemBase.FindInstanceOrCreate(r.Parents, br, null, br.InnerFacesSelectionInfo, -1, br.Inners);
						if (info != null && info.SubItems != null)
						{
							for (var j = 0; j < br.Inners.Length; j++)
							{
								selectedSubItems.AddRange(Entity.ClearChildrenItemsSelection<SelectedFace>(action, r.Parents, r.Item, info.SubItems[j], j + 1));
							}
						}
					}

					// The Brep's selection mode is reset whatever the filter is, even when no
					// record was found.
					br.ResetSelectionMode();
				}
				else if (r.Item is CompositeCurve cc)
				{
					if (GetSelectionFilter() == selectionFilterType.SubCurve)
					{
						var info = SelectionInfoItemBase.FindInstance(r.Parents, cc, null, cc.SubCurvesSelectionInfo);
						if (info != null)
						{
							selectedSubItems.AddRange(Entity.ClearChildrenItemsSelection<SelectedSubCurve>(action, r.Parents, r.Item, info.SubItems));
						}
					}
				}
				else if (r.Item is Region reg)
				{
					if (GetSelectionFilter() == selectionFilterType.SubContour)
					{
						var info = SelectionInfoItemBase.FindInstance(r.Parents, reg, null, reg.SubContoursSelectionInfo);
						if (info != null)
						{
							selectedSubItems.AddRange(Entity.ClearChildrenItemsSelection<SelectedSubCurve>(action, r.Parents, r.Item, info.SubItems));
						}
					}
				}
				else if (r.Item is SketchEntity sketch)
				{
					if ((GetSelectionFilter() & selectionFilterType.SketchCurve) != 0 ||
						(GetSelectionFilter() & selectionFilterType.SketchPoint) != 0)
					{
						var info = SelectionInfoItemBase.FindInstance(r.Parents, sketch, null, sketch.SketchCurvesSelectionInfo);
						if (info != null)
						{
							selectedSubItems.AddRange(Entity.ClearChildrenItemsSelection<SelectedSketchCurve>(action, r.Parents, r.Item, info.SubItems));
						}
					}
				}
				else
				{
					// Other entities that expose sub-items only get their selection mode reset;
					// nothing is cleared, so they fall through to removal as a whole item.
					if (r.Item is ISelectableSubItems)
					{
						((ISelectableSubItems)r.Item).ResetSelectionMode();
					}
				}

				// Example: removing a Brep with two selected edges under an Edge filter yields two
				// SelectedEdge removals and not the Brep itself.
				if (selectedSubItems.Count > 0)
				{
					toRemove.AddRange(selectedSubItems);
				}
				else
				{
					if (selectionEnabled)
					{
						toRemove.Add(r);
					}
				}
			}
			
			// Addition pass: only Brep, CompositeCurve, Region and SketchEntity items are
			// processed; any other added item never reaches toAdd.
			for (var i = 0; i < addedItems.Count; i++)
			{
				SelectedItem a = addedItems[i];

				if (!TryGetSelectableItem(a, out Brep br, out CompositeCurve cc, out Region reg, out SketchEntity sketch))
				{
					continue;
				}

				var ent = new List<Entity>();
				// An item that has parents is wrapped in a NestedEntity built from that chain and
				// from the workspace's layers, blocks and materials; a top-level item is passed
				// directly.
				if (a.Parents.Count > 0)
				{
					ent.Add(new NestedEntity(a, Layers, Blocks, Materials, true));
				}
				else
				{
					ent.Add((Entity)a.Item);
				}

				// Only this one entity is drawn into the back buffer, using the scope derived from
				// the filter, so ss holds just the sub-items of this item that are visible inside
				// the rectangle; an empty result leaves the item unchanged.
				var sim = ToSelectionScope(GetSelectionFilter());
				GetVisibleEntitiesFromBackBuffer(GetActiveViewport(), rectangle, isSelection, ent, sim, false,
					                    false, false, out SelectedItem[] ss);

				if (ss.Length == 0)
				{
					continue;
				}
				
				SelectionInfoSubItems ccInfo = null;
				SelectionInfoSubItems regInfo = null;
				SelectionInfoSubItems vInfo = null;
				SelectionInfoSubItems eInfo = null;
				SelectionInfoSubItems fInfo = null;
				SelectionInfoSubItemsArray fOuterInfo = null;
				SelectionInfoSubItems scvInfo = null;

				var infos = new List<SelectionInfoSubItems>();
				// The SubCurve and SubContour scopes exclude all other kinds, whereas the Vertex,
				// Edge, Face and sketch bits can combine, and each active bit finds or creates its
				// own record.
				if (sim == SelectionFlags.SubCurve)
				{
					ccInfo = SelectionInfoItemBase.FindInstanceOrCreate(a.Parents, cc, null, cc.SubCurvesSelectionInfo, cc.CurveList.Count);
					infos.AddRange(cc.SubCurvesSelectionInfo);
					// A record without a sub-item list gets one sized to the current count; for
					// example, a composite of five curves gets five slots.
					if (ccInfo.SubItems == null)
					{
						ccInfo.InitSubItems(cc.CurveList.Count);
					}
				}
				else
				{
					if (sim == SelectionFlags.SubContour)
					{
						regInfo = SelectionInfoItemBase.FindInstanceOrCreate(a.Parents, reg, null, reg.SubContoursSelectionInfo, reg.ContourList.Count);
						infos.AddRange(reg.SubContoursSelectionInfo);
						if (regInfo.SubItems == null)
						{
							regInfo.InitSubItems(reg.ContourList.Count);
						}
					}
					else
					{
						if ((sim & SelectionFlags.Vertex) != 0)
						{
							vInfo = SelectionInfoItemBase.FindInstanceOrCreate(a.Parents, br, null, br.VerticesSelectionInfo, ((Entity)br).Vertices.Length);
							infos.AddRange(br.VerticesSelectionInfo);
							if (vInfo.SubItems == null)
							{
								vInfo.InitSubItems(((Entity)br).Vertices.Length);
							}
						}

						if ((sim & SelectionFlags.Edge) != 0)
						{
							eInfo = SelectionInfoItemBase.FindInstanceOrCreate(a.Parents, br, null, br.EdgesSelectionInfo, br.Edges.Length);
							infos.AddRange(br.EdgesSelectionInfo);
							if (eInfo.SubItems == null)
							{
								eInfo.InitSubItems(br.Edges.Length);
							}
						}

						if ((sim & SelectionFlags.Face) != 0)
						{
							fInfo = SelectionInfoItemBase.FindInstanceOrCreate(a.Parents, br, null, br.FacesSelectionInfo, ((Brep)a.Item).Faces.Length);
							// Inner faces use an array record built from br.Inners, and its lists
							// are initialised separately from the outer face list.
							fOuterInfo = SelectionInfoItemBase.FindInstanceOrCreate(a.Parents, br, null, br.InnerFacesSelectionInfo, -1, br.Inners);
							infos.AddRange(br.FacesSelectionInfo);
							if (fInfo.SubItems == null)
							{
								fInfo.InitSubItems(br.Faces.Length);
							}

							if (fOuterInfo.GetSubItemsArray() == null)
							{
								fOuterInfo.InitSubItemsArray(br.Inners);
							}
						}

						if ((sim & SelectionFlags.SketchCurve) != 0 ||
							(sim & SelectionFlags.SketchPoint) != 0)
						{
							int n = sketch.CurveList.Count;
							scvInfo = SelectionInfoItemBase.FindInstanceOrCreate(a.Parents, sketch, null, sketch.SketchCurvesSelectionInfo, n);
							infos.AddRange(sketch.SketchCurvesSelectionInfo);
							if (scvInfo.SubItems == null)
							{
								scvInfo.InitSubItems(n);
							}
						}
					}
				}
				
				// The map gives ClassifySelectedSubItems the record for each filter kind, with
				// null for kinds that are not active here; Face carries both the face record and
				// the inner-face array.
				var infoMap = new Dictionary<selectionFilterType, Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>>()
				{
					{selectionFilterType.Vertex, new Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>(vInfo, null)},
					{selectionFilterType.Edge, new Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>(eInfo, null)},
					{selectionFilterType.Face, new Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>(fInfo, fOuterInfo)},
					{selectionFilterType.SubCurve, new Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>(ccInfo, null)},
					{selectionFilterType.SubContour, new Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>(regInfo, null)},
					{selectionFilterType.SketchCurve, new Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>(scvInfo, null)},
				};
				ClassifySelectedSubItems(ss, infoMap, isSelectDeselectAll, action, selectAnyhow, toAdd, toRemove);
				
				// infos holds the whole record lists of the active kinds, so the item keeps the
				// filter as its mode while any recorded sub-item is selected, and falls back to
				// Default otherwise.
				if (SelectionInfoSubItems.IsAnySelected(infos))
				{
					((ISelectableSubItems)a.Item).SelectionMode = GetSelectionFilter();
				}
				else
				{
					((ISelectableSubItems)a.Item).SelectionMode = selectionFilterType.Default;
				}

				// toAdd and toRemove accumulate across all items, so once any change exists the
				// inner selection image is cleared on this iteration and on every later one.
				if (toAdd.Count > 0 || toRemove.Count > 0)
				{
					//Deletes buffered selection data on next repaint to force an actual update.
					viewport.Camera.ZBufferData.SelectionImage.InnerSelectionImage = null;
				}
			}
			
			// The event arguments receive the new lists, replacing whatever they held before.
			se.AddedItems = toAdd;
			se.RemovedItems = toRemove;
		}

		/// <summary>
		/// Each out value is null unless the item is of that type; the method returns true when any
		/// of the four matched.
		/// </summary>
		private static bool TryGetSelectableItem(SelectedItem item, out Brep brep, out CompositeCurve cc, out Region reg,
			out SketchEntity se)
		{
			var si = item.Item;
			brep = si as Brep;
			cc = si as CompositeCurve;
			reg = si as Region;
			se = si as SketchEntity;

			return brep != null || cc != null || reg != null || se != null;
		}

		/// <summary>
		/// Variant limited to Brep vertices or edges and driven by sim: Vertex selects vertices,
		/// and any other value is handled as edges in the addition pass. Unlike
		/// ApplySelectionFilter, it removes a removed item as a whole whenever no sub-items were
		/// cleared, and it classifies an added item even when the back buffer returned no hits.
		/// </summary>
		private void ApplySubItemSelection<T>(Viewport viewport, Rectangle rectangle, bool isSelection, bool isSelectDeselectAll, SelectionChangedEventArgs se, bool selectAnyhow, selectionStatusType action, List<SelectedItem> addedItems, List<SelectedItem> removedItems, List<SelectedItem> si, SelectionFlags sim)
			where T : SelectedSubItem, new()
		{
			List<SelectedItem> toAdd = new List<SelectedItem>();// entities to add to the selection
			List<SelectedItem> toRemove = new List<SelectedItem>();// entities to remove from the selection

			for (int i = 0; i < removedItems.Count; i++)
			{
				SelectedItem r = removedItems[i];
				var selectedSubItems = new List<SelectedSubItem>();

				if (r.Item is Brep br)
				{
					SelectionInfoSubItems brInfo = null;

					if (sim == SelectionFlags.Vertex)
					{
						brInfo = SelectionInfoItemBase.FindInstance(r.Parents, br, null, br.VerticesSelectionInfo);
						if (brInfo != null)
						{
							selectedSubItems.AddRange(Entity.ClearChildrenItemsSelection<T>(action, r.Parents, r.Item, brInfo.SubItems));
						}
					}
					else if (sim == SelectionFlags.Edge)
					{
						brInfo = SelectionInfoItemBase.FindInstance(r.Parents, br, null, br.EdgesSelectionInfo);
						if (brInfo != null)
						{
							selectedSubItems.AddRange(Entity.ClearChildrenItemsSelection<T>(action, r.Parents, r.Item, brInfo.SubItems));
						}
					}

					br.ResetSelectionMode();
				}
				else if (r.Item is ISelectableSubItems)
				{
					((ISelectableSubItems)r.Item).ResetSelectionMode();
				}

				if (selectedSubItems.Count > 0)
				{
					toRemove.AddRange(selectedSubItems);
				}
				else
				{
					toRemove.Add(r);
				}
			}
			
			for (int i = 0; i < addedItems.Count; i++)
			{
				SelectedItem a = addedItems[i];

				// Only Brep items are processed here; any other added item is skipped.
				if (!(a.Item is Brep br))
				{
					continue;
				}

				var ent = new List<Entity>();
				if (a.Parents.Count > 0)
				{
					ent.Add(new NestedEntity(a, Layers, Blocks, Materials, true));
				}
				else
				{
					ent.Add((Entity)a.Item);
				}

				GetVisibleEntitiesFromBackBuffer(GetActiveViewport(), rectangle, isSelection, ent, sim, false,
					false, false, out SelectedItem[] ss);
				
				SelectionInfoSubItems brInfo = null;
				List<SelectionInfoSubItems> infos;
				int count = 0;
				// Example: with sim Vertex, a Brep with 8 vertices gets a vertex record of 8
				// slots; any other sim uses the edge record, sized to br.Edges.Length.
				if (sim == SelectionFlags.Vertex)
				{
					brInfo = SelectionInfoItemBase.FindInstanceOrCreate(a.Parents, br, null, br.VerticesSelectionInfo, ((Entity)br).Vertices.Length);
					infos = br.VerticesSelectionInfo;
					count = ((Entity)br).Vertices.Length;
				}
				else
				{
					brInfo = SelectionInfoItemBase.FindInstanceOrCreate(a.Parents, br, null, br.EdgesSelectionInfo, br.Edges.Length);
					infos = br.EdgesSelectionInfo;
					count = br.Edges.Length;
				}

				if (brInfo.SubItems == null)
				{
					brInfo.InitSubItems(count);
				}
				
				// The hits in ss are classified against this single record into toAdd and
				// toRemove, according to action, isSelectDeselectAll and selectAnyhow.
				ClassifySelectedItems(ss, brInfo, null, isSelectDeselectAll, action, selectAnyhow, toAdd, toRemove);
				
				// ToSelectionFilter maps sim back to the filter value stored as the Brep's mode.
				if (SelectionInfoSubItems.IsAnySelected(infos))
				{
					((ISelectableSubItems)a.Item).SelectionMode = ToSelectionFilter(sim);
				}
				else
				{
					((ISelectableSubItems)a.Item).SelectionMode = selectionFilterType.Default;
				}

				if (toAdd.Count > 0 || toRemove.Count > 0)
				{
					//Deletes buffered selection data on next repaint to force an actual update.
					viewport.Camera.ZBufferData.SelectionImage.InnerSelectionImage = null;
				}
			}
			
			se.AddedItems = toAdd;
			se.RemovedItems = toRemove;
		}

		/// <summary>
		/// Edge and Vertex map to their own filter values; every other flag, including combined
		/// flags, maps to Face.
		/// </summary>
		private selectionFilterType ToSelectionFilter(SelectionFlags sim)
		{
			switch (sim)
			{
				case SelectionFlags.Edge:
					return selectionFilterType.Edge;
				case SelectionFlags.Vertex:
					return selectionFilterType.Vertex;
				default:
					return selectionFilterType.Face;
			}
		}
	}
}
