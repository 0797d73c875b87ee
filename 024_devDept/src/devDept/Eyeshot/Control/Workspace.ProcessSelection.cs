using System;
using System.Collections.Generic;
using devDept.Eyeshot.Control.Labels;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
		#region ProcessSelection
		/// <summary>
		/// Sets face sub-item flags for the picked face-selectable items and entity-level removals
		/// for the rest, then reports both lists on eventArgs. Each call replaces AddedItems and
		/// RemovedItems on eventArgs.
		/// </summary>
		private void ApplySelectionChange(Viewport activeViewport, System.Drawing.Rectangle selectionBox, bool firstOnly, bool IsInvertModifierKeyActive, SelectionChangedEventArgs eventArgs, bool faceSelectionEnabled, selectionStatusType flag, List<SelectedItem> faceItems, List<SelectedItem> otherItems, List<SelectedItem> allItems)
		{
			List<SelectedItem> received = new List<SelectedItem>();
			var filteredOtherItems = new List<SelectedItem>();
			for (int j = 0; j < otherItems.Count; j++)
			{
				SelectedItem sel = otherItems[j];

				List<SelectedSubItem> subItems = null;

				ISelectableItem selectableItem = sel.Item;
				if (selectableItem is IFaceSelectable)
				{
					// A face-selectable item in otherItems gives up its face flags. Each cleared
					// face is reported as removed instead of the whole entity. When no face was
					// cleared, the entity itself is reported.
					subItems = ((Entity)selectableItem).ClearSelectionFaces(sel.Parents, flag);
					((ISelectableSubItems)selectableItem).ResetSelectionMode();
				}

				if (subItems != null && subItems.Count > 0)
				{
					filteredOtherItems.AddRange(subItems);
				}
				else
				{
					filteredOtherItems.Add(sel);
				}
			}

			// Only face-selectable items are handled. Other entries in faceItems are left out of
			// both result lists.
			for (int j = 0; j < faceItems.Count; j++)
			{
				SelectedItem face = faceItems[j];
				if (face.Item is IFaceSelectable)
				{
					List<Entity> ent = new List<Entity>();
					if (face.Parents.Count > 0)
					{
						// An item reached through block references is wrapped with its parent
						// chain. This lets the picking pass test it in world placement and not in
						// block-local space.
						ent.Add(new NestedEntity(face, Layers, Blocks, Materials, true));
					}
					else
					{
						ent.Add((Entity)face.Item);
					}

					SelectionInfoSubItems parentInfo = null;
					SelectionInfoSubItemsArray shell = null;

					SelectedItem[] subItems = null;
					if (face.Item is Brep)
					{
						// For a Brep the picking pass returns the selected faces directly as
						// sub-items. Meshes and solids return triangle indices instead, and those
						// are grouped into faces below.
						GetVisibleEntitiesFromBackBuffer(GetActiveViewport(), selectionBox, firstOnly, ent, SelectionFlags.Entities, false, false, false, out subItems);

						parentInfo = SelectionInfoItemBase.FindInstanceOrCreate(face.Parents, face.Item, null, ((Brep)face.Item).FacesSelectionInfo, ((Brep)face.Item).Faces.Length);
						// Inner shells keep their own selection info, apart from the outer faces.
						// GetSubItemSelectionInfo picks between the two by ShellIndex.
						shell = SelectionInfoItemBase.FindInstanceOrCreate(face.Parents, face.Item, null, ((Brep)face.Item).InnerFacesSelectionInfo, -1, ((Brep)face.Item).Inners);

						// The info record may be found or created without its per-face array, so
						// it is allocated here at the Brep face count before any flag is set.
						if (parentInfo.SubItems == null)
						{
							parentInfo.InitSubItems(((Brep)face.Item).Faces.Length);
						}

						if (shell.GetSubItemsArray() == null)
						{
							shell.InitSubItemsArray(((Brep)face.Item).Inners);
						}
					}
					else if (face.Item is IFaceSelectable)
					{
						int[] idx = GetVisibleEntitiesFromBackBuffer(GetActiveViewport(), selectionBox, firstOnly, ent, SelectionFlags.Entities, false, false, false, out _);
						// Triangle indices from the pick are turned into one SelectedFace per face
						// element. Several triangles of the same face produce a single entry.
						subItems = CollectSelectedFaces(flag, idx, face).ToArray();

						EyeshotCollection<Mesh.FaceElement> faceCollection;
						List<SelectionInfoSubItems> faceSelectionInfo;
						if (face.Item is Solid)
						{
							faceCollection = ((Solid)face.Item).Faces;
							faceSelectionInfo = ((Solid)face.Item).FacesSelectionInfo;
						}
						else
						{
							faceCollection = ((Mesh)face.Item).Faces;
							faceSelectionInfo = ((Mesh)face.Item).FacesSelectionInfo;
						}

						// There is no shell record here, so GetSubItemSelectionInfo grows
						// parentInfo.SubItems whenever a face index goes past its end.
						parentInfo = SelectionInfoItemBase.FindInstanceOrCreate(face.Parents, face.Item, null, faceSelectionInfo, faceCollection.Count);
					}

					// subItems stays null only for a face-selectable type that is neither Brep nor
					// the Solid/Mesh branch. That item is then skipped.
					if (subItems != null)
					{
						UpdateFaceSelectionMode(IsInvertModifierKeyActive, faceSelectionEnabled, flag, allItems, face, subItems, parentInfo, shell, received, filteredOtherItems);
					}

					// force regeneration of the inner selection image
					if (faceItems.Count > 0 || otherItems.Count > 0)
					{
						activeViewport.Camera.ZBufferData.SelectionImage.InnerSelectionImage = null;
					}
				}
			}

			eventArgs.AddedItems = received;
			eventArgs.RemovedItems = filteredOtherItems;
		}

		/// <summary>
		/// Groups picked triangle indices into face elements and returns one SelectedFace for each
		/// distinct face. Throws for anything that is not a Solid or a Mesh.
		/// </summary>
		private List<SelectedItem> CollectSelectedFaces(selectionStatusType flag, int[] idx, SelectedItem face)
		{
			var faceItem = (IFaceSelectable)face.Item;

			var triangleIndices = new List<int>(idx);
			// Sorting is required because the loop below finds and removes indices with
			// BinarySearch.
			triangleIndices.Sort();

			Mesh.FaceCollection faces;
			var ret = new List<SelectedItem>();

			if (faceItem is Solid solid)
			{
				// A null face collection is created on first use, so faces found through picking
				// can be stored and reused by later picks.
				if (solid.Faces == null)
				{
					solid.Faces = new Mesh.FaceCollection();
					solid.Faces.SetDocument(attachedDocument);
				}

				faces = solid.Faces;
			}
			else if (faceItem is Mesh mesh)
			{
				if (mesh.Faces == null)
				{
					mesh.Faces = new Mesh.FaceCollection();
					mesh.Faces.SetDocument(attachedDocument);
				}

				faces = mesh.Faces;
			}
			else
			{
				throw new EyeshotException(StringTable.lha(873818431));
			}

			// Each pass takes the smallest remaining triangle, finds its whole face, and removes
			// every triangle of that face. For example, picks {3,4,9} with face {3,4,5} leave {9}
			// for the next pass.
			while (triangleIndices.Count > 0)
			{
				List<int> triangles = null;
				if (faces != null)
				{
					for (int i = 0; i < faces.Count; i++)
					{
						// try find triangle index in each mesh face
						if (faces[i].Triangles.BinarySearch(triangleIndices[0]) >= 0)
						{
							// store triangle indices
							triangles = faces[i].Triangles;
							break;
						}
					}
				}

				// The triangle is not in any stored face yet, so its face is computed from the
				// geometry. The result is sorted for the binary searches that follow.
				if (triangles == null)
				{
					// get triangle indices for current selected mesh face
					triangles = faceItem is Solid ? ((Solid)faceItem).GetFaceTriangles(triangleIndices[0], GetEntityScale()) : ((Mesh)faceItem).GetFaceTriangles(triangleIndices[0], GetEntityScale());
					triangles.Sort();
				}

				int j;
				// When GetFaceTriangles returns an empty list, nothing is removed from
				// triangleIndices. The while loop then keeps running on the same index.
				if (triangles.Count > 0)
				{
					// if found just remove them from the list
					for (j = 0; j < triangles.Count; j++)
					{
						int newIdx = triangleIndices.BinarySearch(triangles[j]);

						// check if at given index an item is present
						if (newIdx >= 0)
						{
							triangleIndices.RemoveAt(newIdx);
						}

						if (triangleIndices.Count == 0)
						{
							break;
						}
					}

					// A face element is identified by its smallest triangle, since the lists are
					// sorted. FindFaceElementIndex therefore compares only Triangles[0].
					int tIdx = triangles[0];
					j = FindFaceElementIndex(faces, tIdx);
					if (j < 0)
					{
						var meshFace = new Mesh.FaceElement(triangles);
						faces.Add(meshFace);

						// force regeneration of selection buffers due to new face addition
						if (face.Item is Solid)
						{
							((Solid)face.Item).CompileSelectedFace(renderContext, meshFace);
						}
						else
						{
							((Mesh)face.Item).CompileSelectedFace(renderContext, meshFace);
						}

						// The new face element is appended last, so its index is Count - 1.
						j = faces.Count - 1;
					}

					ret.Add(new SelectedFace(face.Parents, face.Item, j));
				}
			}

			return ret;
		}

		/// <summary>
		/// Applies the flags for the face's sub-items, then switches the item to Face mode while
		/// any face stays selected, and back to Entity mode when none is. The value passed as
		/// firstOnly is the caller's faceSelectionEnabled flag.
		/// </summary>
		private void UpdateFaceSelectionMode(bool IsInvertModifierKeyActive, bool firstOnly, selectionStatusType flag, List<SelectedItem> allItems, SelectedItem face, SelectedItem[] subItems, SelectionInfoSubItems parentInfo, SelectionInfoSubItemsArray shell, List<SelectedItem> received, List<SelectedItem> filteredOtherItems)
		{
			ClassifySelectedItems(subItems, parentInfo, shell, IsInvertModifierKeyActive, flag, firstOnly, received, filteredOtherItems);
			var selectableItem = (IFaceSelectable)face.Item;
			if (selectableItem.IsAnyFaceSelected())
			{
				selectableItem.SelectionMode = selectionFilterType.Face;
			}
			else
			{
				selectableItem.SelectionMode = selectionFilterType.Entity;
			}
		}

		/// <summary>
		/// Retrieves selection information for each entities record related to each subItem.
		/// </summary>
		/// <param name="subItems">List of selected faces, edges or vertices related to current face.</param>
		/// <param name="parentInfo">Selection information relative to this face.</param>
		/// <param name="shell">Selection information relative to this shell</param>
		/// <param name="IsInvertModifierKeyActive">True to invert the flag. False to set it.</param>
		/// <param name="flag">selection flag property ref <see cref="SelectionInfo.selectionFlag"/>.</param>
		/// <param name="firstOnly">True to select only the first face entity crossed.</param>
		/// <param name="received">Received items collection.</param>
		/// <param name="otherItems">Other item collection.</param>
		private void ClassifySelectedItems(SelectedItem[] subItems, SelectionInfoSubItems parentInfo, SelectionInfoSubItemsArray shell, bool IsInvertModifierKeyActive, selectionStatusType flag, bool firstOnly, List<SelectedItem> received, List<SelectedItem> otherItems)
		{
			for (int j = 0; j < subItems.Length; j++)
			{
				var sub = (SelectedSubItem)subItems[j];

				int subItemIdx = sub.Index;

				var rec = GetSubItemSelectionInfo(sub, parentInfo, shell);

				SetSelectionFlag(subItemIdx, rec, IsInvertModifierKeyActive, flag, firstOnly);

				// The item is sorted by its flag state after the change. With invert active, a
				// face that was already selected ends up in otherItems, which makes it a removal.
				if (rec[subItemIdx].IsFlagSet(flag))
				{
					received.Add(sub);
				}
				else
				{
					otherItems.Add(sub);
				}
			}
		}

		/// <summary>
		/// Retrieves selection information for each subItem selection (<see cref="selectionFilterType.Vertex"/>, <see cref="selectionFilterType.Edge"/>, <see cref="selectionFilterType.Face"/>, <see cref="selectionFilterType.SubCurve"/>, <see cref="selectionFilterType.Contour"/>, <see cref="selectionFilterType.SketchCurve"/>).
		/// </summary>
		/// <param name="subItems">List of selected faces, edges or vertices related to current face.</param>
		/// <param name="infoTable">Selection information related for each subitem record.</param>
		/// <param name="IsInvertModifierKeyActive">True to invert the flag. False to set it.</param>
		/// <param name="flag">selection flag property ref <see cref="SelectionInfo.selectionFlag"/>.</param>
		/// <param name="firstOnly">True to select only the first face entity crossed.</param>
		/// <param name="received">Received items collection.</param>
		/// <param name="otherItems">Other item collection.</param>
		private void ClassifySelectedSubItems(SelectedItem[] subItems, Dictionary<selectionFilterType, Tuple<SelectionInfoSubItems, SelectionInfoSubItemsArray>> infoTable, bool IsInvertModifierKeyActive, selectionStatusType flag, bool firstOnly, List<SelectedItem> received, List<SelectedItem> otherItems)
		{
			for (int j = 0; j < subItems.Length; j++)
			{
				var sel = (SelectedSubItem)subItems[j];
				int subItemIdx = sel.Index;

				SelectionInfo[] rec = null;

				// infoTable must hold an entry for every sub-item kind that appears, or the
				// indexer throws. A sub-item of any other type leaves rec null.
				if (sel is SelectedVertex)
				{
					var it = infoTable[selectionFilterType.Vertex];
					rec = GetSubItemSelectionInfo(sel, it.Item1, it.Item2);
				}
				else if (sel is SelectedEdge)
				{
					var it = infoTable[selectionFilterType.Edge];
					rec = GetSubItemSelectionInfo(sel, it.Item1, it.Item2);
				}
				else if (sel is SelectedFace)
				{
					var it = infoTable[selectionFilterType.Face];
					rec = GetSubItemSelectionInfo(sel, it.Item1, it.Item2);
				}
				else if (sel is SelectedSubCurve)
				{
					var it = infoTable[selectionFilterType.SubCurve];
					rec = GetSubItemSelectionInfo(sel, it.Item1, it.Item2);
				}
				else if (sel is SelectedContour)
				{
					var it = infoTable[selectionFilterType.Contour];
					rec = GetSubItemSelectionInfo(sel, it.Item1, it.Item2);
				}
				else if (sel is SelectedSketchCurve)
				{
					var it = infoTable[selectionFilterType.SketchCurve];
					rec = GetSubItemSelectionInfo(sel, it.Item1, it.Item2);
				}

				SetSelectionFlag(subItemIdx, rec, IsInvertModifierKeyActive, flag, firstOnly);

				if (rec[subItemIdx].IsFlagSet(flag))
				{
					received.Add(sel);
				}
				else
				{
					otherItems.Add(sel);
				}
			}
		}

		/// <summary>
		/// Returns the flag array that holds this sub-item's index. For a Brep, ShellIndex 0 means
		/// the outer faces, and n means inner shell n-1.
		/// </summary>
		private SelectionInfo[] GetSubItemSelectionInfo(SelectedSubItem sub, SelectionInfoSubItems parentInfo, SelectionInfoSubItemsArray shell)
		{
			if (shell == null)
			{
				if (parentInfo.SubItems == null)
				{
					// Without a shell record the array is sized lazily, so index sub.Index always
					// exists. For example, index 7 on a null array allocates 8 slots.
					parentInfo.SubItems = new SelectionInfo[sub.Index + 1];
				}
				else if (parentInfo.SubItems.Length <= sub.Index + 1)
				{
					Array.Resize(ref parentInfo.SubItems, sub.Index + 1);
				}
			}
			else if (((SelectedFace)sub).ShellIndex > 0)
			{
				// Shell arrays are not resized here. ApplySelectionChange sizes them in advance
				// from the Brep's inner shells.
				return shell.GetSubItemsArray()[((SelectedFace)sub).ShellIndex - 1];
			}

			return parentInfo.SubItems;
		}

		/// <summary>
		/// Completed subItem group selection.
		/// </summary>
		/// <param name="j">The subItem index.</param>
		/// <param name="selRec">SelectionInfo array for this item.</param>
		/// <param name="IsInvertModifierKeyActive">True to invert flag. False to set this.</param>
		/// <param name="flag">Indicates filter type.</param>
		/// <param name="firstOnly">If true the selection has been setted on the element crossed by the mouse only.</param>
		private void SetSelectionFlag(int j, SelectionInfo[] selRec, bool IsInvertModifierKeyActive, selectionStatusType flag, bool firstOnly)
		{
			// firstOnly is not read here. The only choice is between toggling the flag and forcing
			// it on.
			if (IsInvertModifierKeyActive)
			{
				selRec[j].InvertFlag(flag);
			}
			else
			{
				selRec[j].SetFlag(flag);
			}
		}

		/// <summary>
		/// Find triangle index in each mesh face.
		/// </summary>
		/// <param name="faces">Mesh faces collection.</param>
		/// <param name="value">Triangle Index.</param>
		/// <returns>List index of the first mesh face whose Triangle array starts with value.</returns>
		private int FindFaceElementIndex(EyeshotDisposableCollection<Mesh.FaceElement> faces, int value)
		{
			for (int i = 0; i < faces.Count; i++)
			{
				if (faces[i].Triangles[0] == value)
				{
					return i;
				}
			}

			return -1;
		}
		#endregion

		#region ProcessSelectionHidden
		/// <summary>
		/// With branch assembly selection, extends the change to every entity that shares a group
		/// with a changed one. Each group is visited once, with hs recording groups already done.
		/// </summary>
		private void ApplyGroupSelection(bool IsInvertModifierKeyActive, List<SelectedItem> received, List<SelectedItem> otherItems, selectionStatusType flag)
		{
			var hc = new HashSet<Entities.Entity>(received.Count);

			received.ForEach(sel => hc.Add((Entities.Entity)sel.Item));

			// A highlight pass spreads only from newly received items. Other passes also spread
			// from removed items, so a whole group is deselected together.
			if (flag != selectionStatusType.Temporary)
			{
				otherItems.ForEach(sel => hc.Add((Entities.Entity)sel.Item));
			}

			Entities.Entity e;
			var hs = new HashSet<int>();
			foreach (Entities.Entity sel in hc)
			{
				int groupIdx = sel.GroupIndex;

				// If this entity is a part of group , AND the group was not proceeded before (is not in hs ) then select also the other entities/blocks in that group
				if (groupIdx != -1 && hs.Add(groupIdx))
				{
					foreach (int hiddenItem in CurrentBlock.Groups[groupIdx])
					{
						e = Entities[hiddenItem];
						// Entities already in the change set are skipped, so none is toggled twice
						// or reported twice.
						if (!hc.Contains(e))
						{
							var s = new SelectedItem(e);
							if (IsInvertModifierKeyActive)
							{
								e._selectionInfo.SelectionInfo.InvertFlag(flag);
								// After inverting, the entity's Selected state decides which list
								// it goes to.
								if (e.Selected)
								{
									received.Add(s);
								}
								else
								{
									otherItems.Add(s);
								}
							}
							else
							{
								e._selectionInfo.SelectionInfo.SetFlag(flag);
								received.Add(s);
							}
						}
					}
				}
			}
		}
		#endregion


		#region ProcessSelectionVisibleOnlyLabels


		/// <summary>
		/// Updates the selection of the <see cref="Control.Labels.Label">Label</see> entities crossing the selection box.
		/// </summary>
		/// <param name="selectionBox">The selection box.</param>
		/// <param name="firstOnly">If true only the first label inside the box is considered.</param>
		/// <param name="invert">If true then the selection gets inverted.</param>
		/// <param name="eventArgs">The event arguments.</param>
		/// <param name="selectableOnly">If true only selectable entities are returned.</param>
		public virtual void ProcessSelectionVisibleOnlyLabels(System.Drawing.Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool selectableOnly = true)
		{
			GetVisibleEntitiesFromBackBuffer(GetActiveViewport(), selectionBox, firstOnly, Entities, SelectionFlags.Labels, selectableOnly, false, false, out SelectedItem[] selItems);

			for (int i = 0; i < selItems.Length; i++)
			{
				var label = (Label)selItems[i].Item;
				if (invert)
				{
					label.Selected = !label.Selected;
				}
				else
				{
					label.Selected = true;
				}

				if (label.Selected)
				{
					eventArgs.AddedItems.Add(selItems[i]);
				}
				else
				{
					eventArgs.RemovedItems.Add(selItems[i]);
				}
			}
		}
		#endregion


		#region ProcessSelection
		/// <summary>
		/// Updates the selection for the entities crossing the selection box.
		/// </summary>
		/// <param name="selectionBox">The selection box.</param>
		/// <param name="firstOnly">If true only the first entity inside the box is selected.</param>
		/// <param name="invert">If true then the selection gets inverted (i.e. non-selected entities get selected and selected entities get deselected).</param>
		/// <param name="eventArgs">The event args might be null when called outside the mouse events code.</param>
		/// <param name="selectableOnly">If true only selectable entities are returned.</param>
		public virtual void ProcessSelection(System.Drawing.Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool selectableOnly = true)
		{
			SelectedItem[] selItems = GetCrossingEntities(selectionBox, firstOnly, out int[] selectedIndices, selectableOnly);
			ApplySelectionItems(invert, selItems, eventArgs, false);
		}
		#endregion


		private bool IsSelectionAction()
		{
			return IsSelectionAction(ActionMode);
		}

		private static bool IsSelectionAction(actionType action)
		{
			// Only these window/polygon actions allow filter-based direct picking.
			return action is actionType.SelectPlane or actionType.SelectWindowPolygon or actionType.AnnotationWindowPolygon or actionType.AnnotationWindow;
		}

		private bool IsFilterActive(selectionFilterType filter)
		{
			// True only when a sub-entity filter is set and a selection action is running. In that
			// case ApplySelectionItems reports items without changing their flags.
			return !(filter == selectionFilterType.Entity ||
					!IsSelectionAction());
		}

		/// <summary>
		/// Selects and adds the relevant Entity objects to the given eventArgs.
		/// </summary>
		/// <param name="IsInvertModifierKeyActive">If true then selection gets inverted.</param>
		/// <param name="selItems">The selected entities.</param>
		/// <param name="eventArgs">The event args.</param>
		/// <param name="hidden">The hidden.</param>
		internal void ApplySelectionItems(bool IsInvertModifierKeyActive, System.Collections.Generic.IList<SelectedItem> selItems, SelectionChangedEventArgs eventArgs, bool hidden)
		{
			SelectionInfoItem selRec;
			SelectedItem item;

			selectionStatusType flag = SelectionInfo.GetSelectionStatus(hidden);

			bool direct = IsFilterActive(GetSelectionFilter());

			var newSelectedItems = new List<SelectedItem>();
			// Seeded with removals already present on eventArgs, such as face deselections, so
			// SetItems keeps them.
			var newUnselectedItems = eventArgs != null ? new List<SelectedItem>(eventArgs.RemovedItems) : new List<SelectedItem>();

			for (int i = 0; i < selItems.Count; i++)
			{
				item = selItems[i];

				selRec = null;

				if (item.Item is Entity e)
				{
					selRec = e.GetSelectionInfo(item.Parents);
				}
				else
				{
					throw new EyeshotException("Cannot evaluating this type for selection.");
				}

				// A real selection clears any hover highlight first. Otherwise the stale
				// Highlighted status would stay combined with the selected flag.
				if (!hidden && selRec.SelectionInfo.flags == selectionStatusType.Temporary)
				{
					selRec.SelectionInfo.flags = selectionStatusType.None;
				}

				if (IsInvertModifierKeyActive)
				{
					// In direct mode an invert is always reported as an addition and leaves the
					// flags as they are.
					if (item.Item.GetSelection(item.Parents) && !direct)
					{
						newUnselectedItems.Add(item);
					}
					else
					{
						newSelectedItems.Add(item);
					}
					if (!direct)
					{
						selRec.SelectionInfo.InvertFlag(flag);
					}
				}
				else
				{
					newSelectedItems.Add(item);
					if (!direct)
					{
						selRec.SelectionInfo.SetFlag(flag);
					}
				}
			}

			if (GetAssemblySelectionType() == assemblySelectionType.Branch && !direct)
			{
				ApplyGroupSelection(IsInvertModifierKeyActive, newSelectedItems, newUnselectedItems, flag);
			}

			eventArgs?.SetItems(newSelectedItems, newUnselectedItems);

			// The flattened tree cache is rebuilt only when a visible selection actually changed.
			if (!hidden && (newSelectedItems.Count > 0 || newUnselectedItems.Count > 0))
			{
				ClearFlattenedTree(true);
			}
		}

		/// <summary>
		/// Gets the entities crossing the given polygon.
		/// </summary>
		/// <param name="screenSelectionPolygon">The polygon boundary.</param>
		/// <param name="firstOnly">Returns only the first item found (not available for vertex or edge picking).</param>
		/// <param name="selectedIndices">The indices of the entities selected.</param>
		/// <param name="selectableOnly">If true only selectable entities are considered.</param>
		/// <param name="accParentTransform">The parent transformation. Usually null unless used inside a Block.</param>
		/// <returns>An array of SelectedItem that represents the crossing entities.</returns>
		public SelectedItem[] GetCrossingEntitiesByPolygon(System.Collections.Generic.IList<Point2D> screenSelectionPolygon, bool firstOnly, out int[] selectedIndices, bool selectableOnly = true, Transformation accParentTransform = null)
		{
			var selector = new LassoSelector();
			return selector.SelectEntities(this, screenSelectionPolygon, false, null, false, firstOnly, selectableOnly, out selectedIndices, actionType.SelectByPolygon);
		}

		/// <summary>
		/// Gets the entities crossing the given rectangle.
		/// </summary>
		/// <param name="selectionBox">The rectangle boundary.</param>
		/// <param name="firstOnly">Returns only the first item found (not available for vertex or edge picking).</param>
		/// <param name="selectedIndices">The indices of the entities selected.</param>
		/// <param name="selectableOnly">If true only selectable entities are considered.</param>
		/// <returns>An array of SelectedItem that represents the crossing entities.</returns>
		public SelectedItem[] GetCrossingEntities(System.Drawing.Rectangle selectionBox, bool firstOnly, out int[] selectedIndices, bool selectableOnly = true)
		{
			selectedIndices = GetCrossingIndices(selectionBox, GetSelectionSourceEntities(), firstOnly, selectableOnly, ComputeFullTransformation(), out SelectedItem[] selItems, (ent, fp) => ent.IsCrossing((FrustumParams)fp), BlockReferenceStack);
			return selItems;
		}

		/// <summary>
		/// Gets the entities crossing the selection box.
		/// </summary>
		/// <param name="selectionBox">The rectangle area.</param>
		/// <param name="entList">The entities to check.</param>
		/// <param name="firstOnly">Returns only the first item found (not available for vertex or edge picking).</param>
		/// <param name="selectedIndices">The indices of the entities selected.</param>
		/// <param name="selectableOnly">If true only selectable entities are considered.</param>
		/// <param name="accParentTransform">The parent transformation. Usually null unless used inside a Block.</param>
		/// <returns>An array of SelectedItem that represents the crossing entities.</returns>
		public virtual SelectedItem[] GetCrossingEntities(System.Drawing.Rectangle selectionBox, System.Collections.Generic.IList<Entity> entList, bool firstOnly, out int[] selectedIndices, bool selectableOnly = true, Transformation accParentTransform = null)
		{
			selectedIndices = GetCrossingIndices(selectionBox, entList, firstOnly, selectableOnly, accParentTransform, out SelectedItem[] selItems, (ent, fp) => ent.IsCrossing((FrustumParams)fp), null);
			return selItems;
		}

		private int[] GetCrossingIndices(System.Drawing.Rectangle selectionBox, System.Collections.Generic.IList<Entity> entList, bool firstOnly, bool selectableOnly, Transformation accParentTransform, out SelectedItem[] selItems, IsInScreenDelegate IsInsideFrustumCallback, Stack<BlockReference> currentParents)
		{
			selItems = null;

			Workspace extractedThis = this;
			bool extractedUIDs = true;
			global::EventLogger.dje_zEXQB9YZ8RLWFTZRQKG38UE6ZDWGBHHPWNJEN3JA7KGJ9BCF98AP7E26RQZSA_ejd().aifq(global::EventLogger.yxr(), "pLe#J@Uids", new object[] { extractedThis, extractedUIDs });

			Viewport activeViewport = GetActiveViewport();
			PlaneEquation[] planes = activeViewport.CreateFrustumFromScreenRectangle(selectionBox, out Segment3D[] extrusions);
			// Null planes mean the box gave no usable frustum, and an empty index array is
			// returned.
			if (planes == null)
			{
				return Array.Empty<int>();
			}

			var fParams = new FrustumParams(planes, extrusions, activeViewport.DisplayMode, activeViewport.MinimumLineWidth, null, MaxPatternRepetitions, this, accParentTransform)
			{
				IsLeafSelection = assemblySelection == assemblySelectionType.Leaf,
				FirstOnly = firstOnly
			};

			if (currentParents != null)
			{
				// The parent stack is cloned so that descending into nested blocks does not change
				// the caller's BlockReferenceStack.
				fParams.Parents = devDept.Geometry.Utility.CloneStack(currentParents);
			}

			return CollectCrossingItems(fParams, entList, selectableOnly, out selItems, IsInsideFrustumCallback, true);
		}

		private int[] CollectCrossingItems(FrustumParams frustumParams, System.Collections.Generic.IList<Entity> entList, bool selectableOnly, out SelectedItem[] selItems, IsInScreenDelegate IsInsideFrustumCallback, bool withPreselect)
		{
			List<int> idx = new List<int>();
			selItems = null;

			var items = new List<SelectedItem>();

			bool isolationActive = IsIsolationActive();
			for (int i = 0; i < entList.Count; i++)
			{
				Entity ent = entList[i];

				// do a fast pre-selection
				if (!IsEntityCandidate(frustumParams, ent) || !ent.IsSelectable(Layers, !selectableOnly))
				{
					continue;
				}

				// frustum selection check. if this fails the ent hasn't been selected
				if (withPreselect && !ent.IsInFrustum(frustumParams))
				{
					continue;
				}

				// With isolation active, a block that is not itself isolated is searched
				// recursively so its isolated children can still be picked.
				if (!frustumParams.IsLeafSelection && isolationActive)
				{
					// blocks need special treatment in order to get added to the selection array
					if (ent is BlockReference br && !IsEntityIsolated(frustumParams, ent))
					{
						br.GetEntitiesInPolygon(frustumParams, selectableOnly, out SelectedItem[] innerSelItems, IsInsideFrustumCallback, withPreselect, CollectCrossingItems);

						items.AddRange(innerSelItems);

						// A hit inside a block ends the scan in first-only mode, just as a direct
						// hit does.
						if (innerSelItems.Length != 0 && frustumParams.FirstOnly)
						{
							break;
						}
						else
						{
							continue;
						}
					}
				}

				if (IsInsideFrustumCallback(ent, frustumParams))
				{
					idx.Add(i);
					if (frustumParams.FirstOnly)
					{
						break;
					}
				}
			}

			// Leaf selection collects its items inside FrustumParams while the frustum is tested.
			// The index list is not built, and null is returned.
			if (frustumParams.IsLeafSelection)
			{
				selItems = frustumParams.LeafSelectionInfo.ToArray();
				return null;
			}

			items.AddRange(SelectedItem.CreateSelectedItems(idx, frustumParams.Parents, entList));

			selItems = items.ToArray();

			// With isolation the items can come from inside blocks, so top-level indices would not
			// match them and null is returned.
			if (isolationActive)
			{
				return null;
			}

			return idx.ToArray();
		}

		private bool IsEntityCandidate(IIsolateParams isoParams, Entity ent)
		{
			return ent is BlockReference || IsEntityIsolated(isoParams, ent);
		}

		/// <summary>
		/// Gets the entity list for the current selection process: the workspace entities, or the entities of the current block when inside a block.
		/// </summary>
		internal System.Collections.Generic.IList<Entity> GetSelectionSourceEntities()
		{
			// Inside a block edit, picking runs on the block's own entities, taken from the top of
			// the reference stack.
			if (BlockReferenceStack == null || BlockReferenceStack.Count == 0)
			{
				return Entities;
			}

			// returns current block entities
			return Blocks[BlockReferenceStack.Peek().BlockName].Entities;
		}
	}
}
