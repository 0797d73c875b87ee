/*
 * Tracks selection in the scene as entries keyed by an object plus the stack of block references
 * that leads to it, so one entity reached through different nested blocks counts as separate
 * selections. SelectedItemBase defines that identity: same item reference and an element-wise
 * equal parent stack, with subclasses adding a sub-item index, a per-entity selection state, or
 * arrays of states. Static helpers find, add or remove entries in an entity's list by building a
 * probe of the wanted type and comparing it with Equals. When there are no parents, they return
 * the entity's root info instead. SelectionChangedEventArgs carries added and removed items for
 * change notifications, and the file also declares view-change arguments, enums and delegate types
 * for the control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;


namespace devDept.Eyeshot
{
	/// <summary>
	/// Base class for most of Eyeshot controls.
	/// </summary>
	public abstract partial class Environment : EnvironmentBase
	{
		#region SelectedItem Class

		/// <summary>
		/// Stores indexes to selected entities and nested entites in case of a block reference.
		/// </summary>
		public partial class SelectedItem : SelectedItemBase
		{
			/// <summary>
			/// Wraps each listed entity with no parent chain, keeping the order of indices. Every
			/// index must be valid for entities, since it is used directly as a list position.
			/// </summary>
			internal static List<SelectedItem> CreateFromEntityIndices(IList<int> indices, IList<Entity> entities)
			{
				List<SelectedItem> items = new List<SelectedItem>();
				for (int i = 0; i < indices.Count; i++)
				{
					items.Add(new SelectedItem((Stack<BlockReference>)null, (ISelectableItem)entities[indices[i]]));
				}
				return items;
			}
			/// <summary>
			/// Only entity items are handled; any other ISelectableItem is left as is.
			/// </summary>
			public virtual void Select(Environment environment, bool select)
			{
				if (Item is Entity)
				{
					Entity entity = (Entity)Item;
					SelectionInfoItem info;
					if (select)
					{
						// Selecting goes through GetOrAddItem, so a block instance seen for the
						// first time gets its own entry in the entity's list. With no parents, the
						// entity's root info is used instead.
						info = Environment.SelectionInfoItemBase.GetOrAddItem<SelectionInfoItem>(Parents, entity, entity.GetSelectionInfo(), entity.GetSelectionInfoList(), -1, null);
					}
					else
					{
						// Deselecting only looks entries up, so clearing a selection that was
						// never made adds nothing to the list and leaves info null.
						info = Environment.SelectionInfoItemBase.FindExistingItem<SelectionInfoItem>(Parents, entity, entity.GetSelectionInfo(), entity.GetSelectionInfoList());
					}
					if (info != null)
					{
						info.selectionState.SetPersistent(select);
					}
				}
			}
		}

		#endregion

		#region SelectedItemBase Class

		/// <summary>
		/// Base class for a selected item.
		/// </summary>
		public abstract class SelectedItemBase
		{
			/// <summary>
			/// Init copies the given stack rather than keeping the caller's instance.
			/// </summary>
			public SelectedItemBase(Stack<BlockReference> parents)
			{
				this.Init(parents, null);
			}

			/// <summary>
			/// Keeps the field's initial empty stack as Parents, so HasParents is false without a
			/// call to Init.
			/// </summary>
			public SelectedItemBase(ISelectableItem item)
			{
				Item = item;
			}

			public SelectedItemBase(Stack<BlockReference> parents, ISelectableItem item)
			{
				this.Init(parents, item);
			}

			public SelectedItemBase()
			{
			}

			public Stack<BlockReference> Parents
			{
				get => this.parentStack;
				set => this.parentStack = value;
			}

			public ISelectableItem Item
			{
				get => this.currentItem;
				set => this.currentItem = value;
			}

			/// <summary>
			/// The index, shell and sub-item arguments are ignored here; subclasses that size state
			/// arrays override this and read them. The parent stack is copied with its order kept:
			/// a stack pushed A then B enumerates B, A; Reverse yields A, B; pushing those back
			/// leaves B on top again. A null stack becomes an empty one, so Parents is non-null
			/// after Init.
			/// </summary>
			public virtual void Init(Stack<BlockReference> parents, ISelectableItem item, int subItemIndex = -1, int shellIndex = -1, int nSubItems = -1, object[][] subItemsArray = null)
			{
				if (parents != null)
				{
					Parents = new Stack<BlockReference>(parents.Reverse());
				}
				else
				{
					Parents = new Stack<BlockReference>();
				}
				Item = item;
			}

			public bool HasParents()
			{
				return this.Parents != null && this.Parents.Count > 0;
			}

			/// <summary>
			/// Two items match only if they hold the same item reference, both have or both lack
			/// parents, and their parent stacks are equal element by element from top to bottom.
			/// The base check does not compare runtime types, so subclasses add their own fields.
			/// </summary>
			public override bool Equals(object other)
			{
				SelectedItemBase selectedItemBase = other as SelectedItemBase;
				if (selectedItemBase == null)
				{
					return false;
				}
				if (this.Item != selectedItemBase.Item)
				{
					return false;
				}
				// Lets an item with no parents be told apart from one with parents before the
				// sequence comparison runs.
				if (this.HasParents() && !selectedItemBase.HasParents() || !this.HasParents() && selectedItemBase.HasParents())
				{
					return false;
				}
				return this.AreEqualParents(selectedItemBase);
			}

			public bool AreEqualParents(SelectedItemBase item2)
			{
				return SelectedItemBase.ParentsEqual(this.Parents, item2.Parents);
			}

			internal static bool ParentsEqual(Stack<BlockReference> first, Stack<BlockReference> second)
			{
				// Compares in enumeration order, top of stack first, using each BlockReference's
				// Equals, so the same blocks nested in a different order do not match.
				return Enumerable.SequenceEqual<BlockReference>(first, second);
			}

			/// <summary>
			/// Linear search using the item's own Equals override, so subclass fields such as Index
			/// take part. A null list is treated as empty and gives -1.
			/// </summary>
			internal static int IndexOfItem<T>(T item, List<T> items) where T : SelectedItemBase
			{
				if (items == null)
				{
					items = new List<T>();
				}
				for (int i = 0; i < items.Count; i++)
				{
					if (item.Equals(items[i]))
					{
						return i;
					}
				}
				return -1;
			}

			/// <summary>
			/// Matches by reference, not by Equals, and returns the first position or -1.
			/// </summary>
			protected static int FindEntityIndex(Entity ent, IList<Entity> entities)
			{
				for (int i = 0; i < entities.Count; i++)
				{
					if (ent == entities[i])
					{
						return i;
					}
				}
				return -1;
			}

			private ISelectableItem currentItem;

			/// <summary>
			/// Starts as an empty stack so items built without Init still report no parents.
			/// </summary>
			private Stack<BlockReference> parentStack = new Stack<BlockReference>();
		}

		#endregion

		#region SelectedSubItem Class

		/// <summary>
		/// Stores index to selected face, edge or vertex.
		/// </summary>
		public abstract class SelectedSubItem : SelectedItem
		{
			public SelectedSubItem()
			{

			}

			public SelectedSubItem(Stack<BlockReference> parents, ISelectableItem item, int index) : base(parents, item)
			{
				this.Index = index;
			}

			public int Index
			{
				get => this.subItemIndex;
				set => this.subItemIndex = value;
			}

			/// <summary>
			/// Stores the sub-item index before base.Init runs; the shell and count arguments are
			/// not passed on.
			/// </summary>
			public override void Init(Stack<BlockReference> parents, ISelectableItem item, int subItemIndex = -1, int shellIndex = -1, int nSubItems = -1, object[][] subItemsArray = null)
			{
				this.Index = subItemIndex;
				base.Init(parents, item);
			}

			/// <summary>
			/// Adds the sub-item index to the base identity, so edge 2 and edge 5 of the same
			/// entity under the same blocks are different selections.
			/// </summary>
			public override bool Equals(object other)
			{
				return base.Equals(other) && other is SelectedSubItem && this.Index == ((SelectedSubItem)other).Index;
			}

			/// <summary>
			/// -1 until a constructor or Init sets an index.
			/// </summary>
			private int subItemIndex = -1;
		}

		#endregion

		#region SelectionChangedEventArgs Class

		public class SelectionChangedEventArgs : EventArgs
		{
			public SelectionChangedEventArgs(Environment env)
			{
				AddedItems = new List<SelectedItem>();
				RemovedItems = new List<SelectedItem>();
				environment = env;
			}

			/// <summary>
			/// Each index is resolved against env.Entities at construction time, so the args hold
			/// entity references, not indices. A null array adds nothing.
			/// </summary>
			public SelectionChangedEventArgs(int[] added, int[] removed, Environment env) : this(env)
			{
				AddedItems = new List<SelectedItem>();
				RemovedItems = new List<SelectedItem>();
				if (added != null)
				{
					for (int i = 0; i < added.Length; i++)
						AddedItems.Add(new SelectedItem(env.Entities[added[i]]));
				}
				if (removed != null)
				{
					for (int i = 0; i < removed.Length; i++)
						RemovedItems.Add(new SelectedItem(env.Entities[removed[i]]));
				}
			}

			/// <summary>
			/// Arrays are appended to the lists made by the chained constructor; null arrays leave
			/// the lists empty.
			/// </summary>
			public SelectionChangedEventArgs(SelectedItem[] added, SelectedItem[] removed, Environment env) : this(env)
			{
				if (added != null)
					AddedItems.AddRange(added);
				if (removed != null)
					RemovedItems.AddRange(removed);
			}

			[Obsolete("Use AddedItems instead.")]
			public int[] Added
			{
				get
				{
					// Converts the stored items back to positions in the environment's current
					// entity list.
					return SelectedItem.GetEntityIndices(AddedItems, environment.Entities).ToArray();
				}
			}

			[Obsolete("Use RemovedItems instead.")]
			public int[] Removed
			{
				get
				{
					return SelectedItem.GetEntityIndices(RemovedItems, environment.Entities).ToArray();
				}
			}

			public void Clear()
			{
				AddedItems.Clear();
				RemovedItems.Clear();
			}

			public List<SelectedItem> AddedItems
			{
				get => this.addedItems;
				set => this.addedItems = value;
			}

			public List<SelectedItem> RemovedItems
			{
				get => this.removedItems;
				set => this.removedItems = value;
			}

			/// <summary>
			/// Clears and refills the existing lists rather than replacing them, so handlers
			/// holding AddedItems or RemovedItems see the new contents.
			/// </summary>
			internal void ReplaceItems(IList<SelectedItem> added, IList<SelectedItem> removed)
			{
				this.Clear();
				this.AddedItems.AddRange(added);
				this.RemovedItems.AddRange(removed);
			}

			private List<SelectedItem> addedItems;

			private List<SelectedItem> removedItems;

			/// <summary>
			/// Used only to map items back to entity indices for Added and Removed.
			/// </summary>
			private Environment environment;
		}

		#endregion

		#region SelectionInfoItem Class

		/// <summary>
		/// Info from a selected entity.
		/// </summary>
		public class SelectionInfoItem : SelectionInfoItemBase
		{
			public SelectionInfoItem()
			{
			}

			/// <summary>
			/// Copies identity through the base constructor, which rebuilds the parent stack from
			/// another's Parents, then takes over another's selection state.
			/// </summary>
			public SelectionInfoItem(SelectionInfoItem another) : base(another.Parents, another.Item)
			{
				this.selectionState = another.selectionState;
			}

			public SelectionInfoItem(ISelectableItem item) : base(item)
			{
			}

			public SelectionInfoItem(Stack<BlockReference> parents, ISelectableItem item) : base(parents, item)
			{
			}

			internal static bool TryGetItem(Stack<BlockReference> parents, Entity entity, out SelectionInfoItem item)
			{
				return SelectionInfoItem.TryFindItem<SelectionInfoItem>(parents, entity, entity.GetSelectionInfoList(), out item);
			}

			/// <summary>
			/// An empty list returns false without building a probe. The probe is created through
			/// the parameterless constructor and set up with Init so T's own Init override runs. An
			/// ItemWrapper is replaced by its inner entity, so lookups match entries stored against
			/// that inner entity.
			/// </summary>
			internal static bool TryFindItem<T>(Stack<BlockReference> parents, Entity entity, List<T> items, out T found) where T : SelectionInfoItemBase, new()
			{
				found = default(T);
				if (items.Count == 0)
				{
					return false;
				}
				T probe = Activator.CreateInstance<T>();
				probe.Init(parents, entity is ItemWrapper ? ((ItemWrapper)entity).innerEntity : entity, -1, -1, -1, null);
				int index = SelectedItemBase.IndexOfItem<T>(probe, items);
				if (index >= 0)
				{
					found = items[index];
					return true;
				}
				return false;
			}

			/// <summary>
			/// Unlike TryFindItem, no ItemWrapper unwrapping is done here; the entity is compared
			/// as given.
			/// </summary>
			internal static int FindItemIndex(Stack<BlockReference> parents, Entity entity, List<SelectionInfoItem> items)
			{
				return SelectedItemBase.IndexOfItem<SelectionInfoItem>(new SelectionInfoItem(parents, entity), items);
			}

			/// <summary>
			/// Holds the persistent and temporary flags for this entity under this parent chain;
			/// Select writes it through SetPersistent.
			/// </summary>
			internal SelectionState selectionState;
		}

		#endregion

		#region SelectionInfoItemBase Class

		/// <summary>
		/// Contains info about selected items.
		/// </summary>
		public abstract class SelectionInfoItemBase : SelectedItemBase
		{
			public SelectionInfoItemBase()
			{
			}

			public SelectionInfoItemBase(ISelectableItem item) : base(item)
			{
			}

			public SelectionInfoItemBase(Stack<BlockReference> parents, ISelectableItem item) : base(parents, item)
			{
			}

			/// <summary>
			/// With no parents and a root info present, the root info is returned and the list is
			/// not touched. Otherwise the probe is built with nSubItems and subItemsArray, so a
			/// newly added entry already has state arrays of the right size. An existing match is
			/// returned as is, whatever its sizes.
			/// </summary>
			internal static T GetOrAddItem<T>(Stack<BlockReference> parents, ISelectableItem item, T rootInfo, List<T> items, int nSubItems, object[][] subItemsArray) where T : SelectionInfoItemBase, new()
			{
				if ((parents == null || parents.Count == 0) && rootInfo != null)
				{
					return rootInfo;
				}
				T probe = Activator.CreateInstance<T>();
				probe.Init(parents, item, -1, -1, nSubItems, subItemsArray);
				foreach (T existing in items)
				{
					if (probe.Equals(existing))
					{
						return existing;
					}
				}
				items.Add(probe);
				return probe;
			}

			/// <summary>
			/// The root info is never removed. Only the first matching entry is removed, and the
			/// loop stops there.
			/// </summary>
			internal static void RemoveItem<T>(Stack<BlockReference> parents, ISelectableItem item, T rootInfo, List<T> items, int nSubItems, object[][] subItemsArray) where T : SelectionInfoItemBase, new()
			{
				if ((parents == null || parents.Count == 0) && rootInfo != null)
				{
					return;
				}
				T probe = Activator.CreateInstance<T>();
				probe.Init(parents, item, -1, -1, nSubItems, subItemsArray);
				for (int i = 0; i < items.Count; i++)
				{
					T existing = items[i];
					if (probe.Equals(existing))
					{
						items.RemoveAt(i);
						break;
					}
				}
			}

			/// <summary>
			/// Same lookup as GetOrAddItem, but returns null when nothing matches instead of
			/// adding, so callers must check the result.
			/// </summary>
			internal static T FindExistingItem<T>(Stack<BlockReference> parents, ISelectableItem item, T rootInfo, List<T> items) where T : SelectionInfoItemBase, new()
			{
				if ((parents == null || parents.Count == 0) && rootInfo != null)
				{
					return rootInfo;
				}
				T probe = Activator.CreateInstance<T>();
				probe.Init(parents, item, -1, -1, -1, null);
				foreach (T existing in items)
				{
					if (probe.Equals(existing))
					{
						return existing;
					}
				}
				return default(T);
			}

			/// <summary>
			/// A null list means the entity has no such sub-items, so the answer is false. Even
			/// this query goes through GetOrAddItem with no root info, so the first check for a
			/// parent chain adds an entry with all states clear.
			/// </summary>
			internal static bool IsSubItemSelected<T>(ISelectableItem item, IList<T> subItemList, List<SelectionInfoSubItems> infos, int index, Stack<BlockReference> parents) where T : class
			{
				if (subItemList == null)
				{
					return false;
				}
				if (index >= subItemList.Count)
				{
					throw new EyeshotException(ResourceStrings.cyu(1541963998));
				}
				return SelectionInfoItemBase.GetOrAddItem<SelectionInfoSubItems>(parents, item, null, infos, subItemList.Count, null).subItems[index].IsAnySet();
			}
		}

		#endregion

		#region SelectionInfoSubItems Class

		public class SelectionInfoSubItems : SelectionInfoItemBase
		{
			public SelectionInfoSubItems()
			{
			}

			public SelectionInfoSubItems(Entity entity) : base(entity)
			{
			}

			public SelectionInfoSubItems(Stack<BlockReference> parents, Entity entity) : base(parents, entity)
			{
			}

			/// <summary>
			/// A count of zero or less leaves subItems unchanged, null for a new entry, which the
			/// HasAnySelected and HasSubItemStatus helpers accept.
			/// </summary>
			public void InitSubItems(int nSubItems)
			{
				if (nSubItems > 0)
				{
					this.subItems = new SelectionState[nSubItems];
				}
			}

			public override void Init(Stack<BlockReference> parents, ISelectableItem item, int subItemIndex = -1, int shellIndex = -1, int nSubItems = -1, object[][] subItemsArray = null)
			{
				base.Init(parents, item, subItemIndex, shellIndex, nSubItems, subItemsArray);
				// Sizes the state array after base.Init so each new entry has one state per
				// sub-item.
				this.InitSubItems(nSubItems);
			}

			internal static void SetSubItemSelection<T>(selectionFilterType filter, int index, bool select, ISelectionModeHolder owner, IList<T> subItemList, List<SelectionInfoSubItems> infos, Stack<BlockReference> parents) where T : class
			{
				if (subItemList == null)
				{
					throw new EyeshotException(SelectionInfoSubItems.GetSelectionTypeName<T>(filter) + ResourceStrings.cyu(1541963973));
				}
				// The entry is fetched or added before the index is checked, so an out-of-range
				// index still leaves an entry in infos before the exception.
				SelectionInfoSubItems selectionInfoSubItems = SelectionInfoItemBase.GetOrAddItem<SelectionInfoSubItems>(parents, (ISelectableItem)owner, null, infos, subItemList.Count, null);
				if (index >= subItemList.Count)
				{
					throw new EyeshotException(SelectionInfoSubItems.GetSelectionTypeName<T>(filter) + ResourceStrings.cyu(1541963934));
				}
				selectionInfoSubItems.subItems[index].SetPersistent(select);
				// The owner's mode follows the sub-items. For example, selecting edge 3 sets the
				// mode to Edge. Clearing it, with no other flags left on this entry, returns the
				// mode to Entity, but only if the mode is still Edge.
				if (SelectionInfoSubItems.HasAnySelected(selectionInfoSubItems.subItems))
				{
					owner.SelectionMode = filter;
					return;
				}
				if (owner.SelectionMode == filter)
				{
					owner.SelectionMode = selectionFilterType.Entity;
				}
			}

			/// <summary>
			/// Filters other than Edge, Face and Vertex fall back to the default text set first; T
			/// is not used.
			/// </summary>
			private static string GetSelectionTypeName<T>(selectionFilterType filter) where T : class
			{
				string result = ResourceStrings.cyu(1541963958);
				switch (filter)
				{
					case selectionFilterType.Edge:
						result = ResourceStrings.cyu(1542164329);
						break;
					case selectionFilterType.Face:
						result = ResourceStrings.cyu(1542164324);
						break;
					case selectionFilterType.Vertex:
						result = ResourceStrings.cyu(1542164243);
						break;
				}
				return result;
			}

			internal static bool HasSelectedSubItems<T>(List<T> infos) where T : SelectionInfoSubItems
			{
				if (infos == null)
				{
					return false;
				}
				foreach (T info in infos)
				{
					if (SelectionInfoSubItems.HasAnySelected(info.subItems))
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Any non-zero flag counts, temporary or persistent. A null array means nothing is
			/// selected.
			/// </summary>
			internal static bool HasAnySelected(SelectionState[] states)
			{
				if (states == null)
				{
					return false;
				}
				foreach (SelectionState state in states)
				{
					if (state.flags != 0)
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Unlike HasAnySelected, this looks for one given status flag and ignores the others.
			/// </summary>
			internal static bool HasSubItemStatus(SelectionState[] states, selectionStatusType status)
			{
				if (states == null)
				{
					return false;
				}
				foreach (SelectionState state in states)
				{
					if (state.HasFlag(status))
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// A temporary clear only drops that flag and keeps every entry with its other flags.
			/// Any other status removes all entries at once. In both cases the owner goes back to
			/// entity-level selection.
			/// </summary>
			internal static void ClearSelection(selectionStatusType status, ISelectionModeHolder owner, List<SelectionInfoSubItems> infos)
			{
				if (status == selectionStatusType.Temporary)
				{
					foreach (SelectionInfoSubItems selectionInfoSubItems in infos)
					{
						for (int i = 0; i < selectionInfoSubItems.subItems.Length; i++)
						{
							selectionInfoSubItems.subItems[i].ClearFlag(status);
						}
					}
				}
				else
				{
					infos.Clear();
				}
				owner.SelectionMode = selectionFilterType.Entity;
			}

			/// <summary>
			/// One state per sub-item, indexed the same way as the owner's sub-item list.
			/// </summary>
			internal SelectionState[] subItems;
		}

		#endregion

		#region SelectionInfoSubItemsArray Class

		public class SelectionInfoSubItemsArray : SelectionInfoItemBase
		{
			public SelectionInfoSubItemsArray(Stack<BlockReference> parents, ISelectableItem item) : base(parents, item)
			{
			}

			public SelectionInfoSubItemsArray()
			{
			}

			internal SelectionState[][] GetSubItemArrays()
			{
				return this.subItemArrays;
			}

			internal void SetSubItemArrays(SelectionState[][] arrays)
			{
				this.subItemArrays = arrays;
			}

			/// <summary>
			/// The state arrays mirror the shape of inners. For example, inners with rows of 3 and
			/// 5 objects gives two state arrays of lengths 3 and 5. A null inners leaves the arrays
			/// as they were.
			/// </summary>
			public void InitSubItemsArray(object[][] inners)
			{
				if (inners != null)
				{
					this.SetSubItemArrays(new SelectionState[inners.GetLength(0)][]);
					for (int num = 0; num < this.GetSubItemArrays().GetLength(0); num++)
					{
						this.GetSubItemArrays()[num] = new SelectionState[inners[num].Length];
					}
				}
			}

			/// <summary>
			/// Calls base.Init first, then builds the jagged state arrays from subItemsArray.
			/// </summary>
			public override void Init(Stack<BlockReference> parents, ISelectableItem item, int subItemIndex = -1, int shellIndex = -1, int nSubItems = -1, object[][] subItemsArray = null)
			{
				base.Init(parents, item, subItemIndex, shellIndex, nSubItems, subItemsArray);
				this.InitSubItemsArray(subItemsArray);
			}

			/// <summary>
			/// Scans every row and returns at the first state carrying the status; null arrays give
			/// false.
			/// </summary>
			internal static bool HasStatusInArrays(SelectionState[][] arrays, selectionStatusType status)
			{
				if (arrays == null)
				{
					return false;
				}
				for (int num = 0; num < arrays.GetLength(0); num++)
				{
					for (int i = 0; i < arrays[num].Length; i++)
					{
						if (arrays[num][i].HasFlag(status))
						{
							return true;
						}
					}
				}
				return false;
			}

			/// <summary>
			/// One state array per group in the subItemsArray passed to Init, sized to match that
			/// group.
			/// </summary>
			private SelectionState[][] subItemArrays;
		}

		#endregion

		#region ViewChangedEventArgs Class

		/// <summary>
		/// Carries the view type chosen when the event is raised; it cannot be changed afterwards.
		/// </summary>
		public class ViewChangedEventArgs : EventArgs
		{
			public ViewChangedEventArgs(viewType viewType)
			{
				currentViewType = viewType;
			}

			public viewType ViewType
			{
				get => currentViewType;
			}

			private viewType currentViewType;
		}

		#endregion

		internal delegate void DrawSceneCallback(DrawSceneParams data);

		internal delegate void DrawSceneNotifyDelegate(DrawSceneParams data);

		internal delegate void EnvironmentAction();

		internal delegate void DrawEntityWireDelegate(DrawParams data, Entity entity, bool flag, GfxAttributesWire attributes);

		internal delegate void BackfaceColorCallback(DrawParams data, Entity entity, GfxAttributesWire attributes);

		internal delegate void DrawMaterialDelegate(ShaderParameters shaderParams, DrawParams data, entityNatureType nature, Color color, Material material, bool flag, Color secondColor, bool secondFlag);

		/// <summary>
		/// Options for eyepoint of the left channel for stereographic view in Classic Shutters mode.
		/// </summary>
		public enum CameraEyePosType
		{
			/// <summary>
			/// Chooses camera left channel stereographic eye point as camera.Target + 0.5 * RightDirection * camera.ProjectionPlanarDistance.
			/// </summary>
			Left,
			/// <summary>
			/// Chooses camera left channel stereographic eye point as camera.Target - 0.5 * RightDirection * camera.ProjectionPlanarDistance.
			/// </summary>
			Right,
			/// <summary>
			/// Chooses camera left channel stereographic eye point as camera.Target.
			/// </summary>
			Center
		}

		/// <summary>
		/// Defines preferred selection other than entity level.
		/// </summary>
		public enum assemblySelectionType
		{
			/// <summary>
			/// Selects the root entity in a navigation tree.
			/// </summary>
			Branch,
			/// <summary>
			/// Selects the leaf object in a navigation tree.
			/// </summary>
			Leaf
		}

		/// <summary>
		/// Generic delegate for <see cref="DrawCallback">DrawCallback</see>.
		/// </summary>
		public delegate void drawCallback<T>(T myParams) where T : Environment.DrawEntitiesParams;

		/// <summary>
		/// Generic delegate for <see cref="DrawForSelectionCallback">DrawForSelectionCallback</see>.
		/// </summary>
		public delegate void drawForSelectionCallback<T>(DrawForSelectionParams<T> myParams) where T : Entity;

		public delegate void ViewChangedEventHandler(object sender, ViewChangedEventArgs e);

		/// <summary>
		/// Handlers receive SelectionChangedEventArgs built by the constructors above, whose
		/// AddedItems and RemovedItems hold entity references resolved when the args were created.
		/// </summary>
		public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

		public delegate void BoundingBoxChangedHandler(object sender);

		public delegate void WorkCompletedEventHandler(object sender, WorkCompletedEventArgs e);

		public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs e);

		public delegate void WorkFailedEventHandler(object sender, WorkFailedEventArgs e);

		public delegate void WorkCancelledEventHandler(object sender, EventArgs e);

		public delegate void ErrorEventHandler(object sender, ErrorOccurredEventArgs args);

		public delegate void DesignTimeFuncHandler();

		public delegate void DrawForSelectionEntityDelegate(Entity ent, GfxDrawForSelectionParams data);

		public delegate void DrawTransparentEntityRenderedDelegate(RenderParams gfxData, Entity ent, GfxAttributesWire attributes);

		public delegate void NavigationTimerHandler(object sender, EventArgs e);

		public delegate void CameraMoveEventHandler(object sender, CameraMoveEventArgs e);
	}
}
