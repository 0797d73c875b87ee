/*
 * Tracks what is selected in an Environment and exposes the control to UI Automation. A selected
 * item is an ISelectableItem plus its own copy of a stack of parent block references. Two items
 * are equal when they hold the same item reference, the same parent sequence and, for sub-items,
 * the same index. Selection-info items hold SelectionInfo flag structs for the item, and
 * optionally arrays of flags for its sub-items; they are found, created or removed in lists by
 * building a probe with Init and comparing it with Equals. Event-args classes carry added and
 * removed item lists and can map them back to top-level entity indices. The automation peer uses a
 * bridge to report status and to run action strings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
	public abstract partial class Environment : EnvironmentBase
	{
		public partial class SelectedItem : SelectedItemBase
		{
			/// <summary>
			/// Maps items back to positions in entities and skips two kinds of item: those with any
			/// parents, and those whose item is not in the list. The result can therefore be
			/// shorter than items. For example, with items A (no parents), B (one parent) and C
			/// (not in entities), the result holds only A's index. The cast to Entity throws if a
			/// top-level item is not an Entity.
			/// </summary>
			internal static List<int> GetTopLevelEntityIndices(List<SelectedItem> items, IList<Entity> entities)
			{
				List<int> indices = new List<int>();
				for (int i = 0; i < items.Count; i++)
				{
					SelectedItem item = items[i];
					int index = -1;
					// Null and empty parent stacks both count as top level; nested items keep
					// index -1 and are never added.
					if (item.Parents == null || item.Parents.Count == 0)
					{
						index = FindEntityIndex((Entity)item.Item, entities);
					}
					if (index >= 0)
					{
						indices.Add(index);
					}
				}
				return indices;
			}

			/// <summary>
			/// The same parents stack is passed to every new item. Each value in indices must be a
			/// valid position in entities, or the indexer throws.
			/// </summary>
			internal static List<SelectedItem> CreateSelectedItems(IList<int> indices, Stack<BlockReference> parents, IList<Entity> entities)
			{
				List<SelectedItem> items = new List<SelectedItem>();
				for (int i = 0; i < indices.Count; i++)
				{
					items.Add(new SelectedItem(parents, entities[indices[i]]));
				}
				return items;
			}

			/// <summary>
			/// Builds items with no parents; the explicit cast picks the stack-taking constructor
			/// rather than the ISelectableItem one.
			/// </summary>
			internal static List<SelectedItem> CreateSelectedItems(IList<int> indices, IList<Entity> entities)
			{
				List<SelectedItem> items = new List<SelectedItem>();
				for (int i = 0; i < indices.Count; i++)
				{
					items.Add(new SelectedItem((Stack<BlockReference>)null, entities[indices[i]]));
				}
				return items;
			}
		}

		/// <summary>
		/// Base class for a selectable item together with its chain of parent block references.
		/// </summary>
		public abstract class SelectedItemBase
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private ISelectableItem selectedItem;

			/// <summary>
			/// Starts as an empty stack, so objects built by constructors that skip Init still have
			/// a non-null Parents unless a caller assigns null.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private Stack<BlockReference> parentStack = new Stack<BlockReference>();

			public SelectedItemBase(Stack<BlockReference> parents)
			{
				Init(parents, null);
			}

			public SelectedItemBase(ISelectableItem item)
			{
				Item = item;
			}

			public SelectedItemBase(Stack<BlockReference> parents, ISelectableItem item)
			{
				Init(parents, item);
			}

			public SelectedItemBase()
			{
			}

			public Stack<BlockReference> Parents
			{
				get
				{
					return parentStack;
				}
				set
				{
					parentStack = value;
				}
			}

			public ISelectableItem Item
			{
				get
				{
					return selectedItem;
				}
				set
				{
					selectedItem = value;
				}
			}

			/// <summary>
			/// Stores a copy of parents, so later pushes or pops on the caller's stack do not
			/// change this item. This base version ignores the sub-item arguments; subclasses
			/// override it to size their flag arrays from them.
			/// </summary>
			public virtual void Init(Stack<BlockReference> parents, ISelectableItem item, int subItemIndex = -1, int shellIndex = -1, int nSubItems = -1, object[][] subItemsArray = null)
			{
				if (parents != null)
				{
					// A stack enumerates top first, so it is reversed before being pushed back.
					// For example, a stack holding A under B enumerates B, A; reversed that is A,
					// B; pushing A then B leaves B on top again, the same order as the source.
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
				// Treats a null stack and an empty stack the same way.
				return Parents != null && Parents.Count > 0;
			}

			/// <summary>
			/// Item is compared by reference through the interface, not with the item's own Equals.
			/// After that, the parents are compared in stack order.
			/// </summary>
			public override bool Equals(object other)
			{
				if (!(other is SelectedItemBase))
				{
					return false;
				}
				SelectedItemBase otherItem = (SelectedItemBase)other;
				if (Item != otherItem.Item)
				{
					return false;
				}
				// Returns false when exactly one side has parents, before any element-by-element
				// comparison of the stacks.
				if (HasParents() && !otherItem.HasParents() || !HasParents() && otherItem.HasParents())
				{
					return false;
				}
				return AreEqualParents(otherItem);
			}

			public bool AreEqualParents(SelectedItemBase item2)
			{
				return AreEqualParentStacks(Parents, item2.Parents);
			}

			internal static bool AreEqualParentStacks(Stack<BlockReference> first, Stack<BlockReference> second)
			{
				return first.SequenceEqual(second);
			}

			/// <summary>
			/// A linear search that uses the virtual Equals, so subclass rules such as the sub-item
			/// index apply. A null list is treated as empty and gives -1.
			/// </summary>
			internal static int FindIndexOfItem<T>(T item, List<T> items) where T : SelectedItemBase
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
			/// Matches by reference only, so an equal but different Entity instance is not found.
			/// </summary>
			protected static int FindEntityIndex(Entity ent, IList<Entity> entities)
			{
				for (int i = 0; i < entities.Count; i++)
				{
					if (ReferenceEquals(ent, entities[i]))
					{
						return i;
					}
				}
				return -1;
			}
		}

		/// <summary>
		/// A selected item that refers to a sub-item by index.
		/// </summary>
		public abstract class SelectedSubItem : SelectedItem
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private int currentIndex = -1;

			public SelectedSubItem()
			{
			}

			public SelectedSubItem(Stack<BlockReference> parents, ISelectableItem item, int index) : base(parents, item)
			{
				Index = index;
			}

			public int Index
			{
				get
				{
					return currentIndex;
				}
				set
				{
					currentIndex = value;
				}
			}

			/// <summary>
			/// Index is set before the base Init runs. Only parents and item are passed on to the
			/// base; the other optional arguments are dropped there.
			/// </summary>
			public override void Init(Stack<BlockReference> parents, ISelectableItem item, int subItemIndex = -1, int shellIndex = -1, int nSubItems = -1, object[][] subItemsArray = null)
			{
				Index = subItemIndex;
				base.Init(parents, item);
			}

			/// <summary>
			/// Two sub-items match only if item, parents and Index all match. A plain SelectedItem
			/// compared with a sub-item gives false here because of the type check.
			/// </summary>
			public override bool Equals(object other)
			{
				return base.Equals(other) && other is SelectedSubItem && Index == ((SelectedSubItem)other).Index;
			}
		}

		/// <summary>
		/// Provides data for the selection changed event.
		/// </summary>
		public class SelectionChangedEventArgs : EventArgs
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private Environment environment;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private List<SelectedItem> addedList;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private List<SelectedItem> removedList;

			public SelectionChangedEventArgs(Environment env)
			{
				AddedItems = new List<SelectedItem>();
				RemovedItems = new List<SelectedItem>();
				environment = env;
			}

			/// <summary>
			/// Each index is looked up in env.Entities and wrapped as a top-level item with no
			/// parents. A null array leaves its list empty.
			/// </summary>
			public SelectionChangedEventArgs(int[] added, int[] removed, Environment env) : this(env)
			{
				AddedItems = new List<SelectedItem>();
				RemovedItems = new List<SelectedItem>();
				if (added != null)
				{
					for (int i = 0; i < added.Length; i++)
					{
						AddedItems.Add(new SelectedItem((ISelectableItem)env.Entities[added[i]]));
					}
				}
				if (removed != null)
				{
					for (int i = 0; i < removed.Length; i++)
					{
						RemovedItems.Add(new SelectedItem((ISelectableItem)env.Entities[removed[i]]));
					}
				}
			}

			/// <summary>
			/// The given items are added as they are, not copied; null arrays leave the lists
			/// empty.
			/// </summary>
			public SelectionChangedEventArgs(SelectedItem[] added, SelectedItem[] removed, Environment env) : this(env)
			{
				if (added != null)
				{
					AddedItems.AddRange(added);
				}
				if (removed != null)
				{
					RemovedItems.AddRange(removed);
				}
			}

			/// <summary>
			/// Rebuilds indices from AddedItems each time it is read, so nested items and items no
			/// longer in Entities are left out.
			/// </summary>
			[Obsolete("Use AddedItems instead.")]
			public int[] Added
			{
				get
				{
					return SelectedItem.GetTopLevelEntityIndices(AddedItems, environment.Entities).ToArray();
				}
			}

			[Obsolete("Use RemovedItems instead.")]
			public int[] Removed
			{
				get
				{
					return SelectedItem.GetTopLevelEntityIndices(RemovedItems, environment.Entities).ToArray();
				}
			}

			public void Clear()
			{
				AddedItems.Clear();
				RemovedItems.Clear();
			}

			public List<SelectedItem> AddedItems
			{
				get
				{
					return addedList;
				}
				set
				{
					addedList = value;
				}
			}

			public List<SelectedItem> RemovedItems
			{
				get
				{
					return removedList;
				}
				set
				{
					removedList = value;
				}
			}

			/// <summary>
			/// The lists are cleared before the new items are added. Passing the object's own
			/// AddedItems or RemovedItems as an argument would therefore add nothing. Null
			/// arguments make AddRange throw.
			/// </summary>
			internal void ReplaceItems(IList<SelectedItem> added, IList<SelectedItem> removed)
			{
				Clear();
				AddedItems.AddRange(added);
				RemovedItems.AddRange(removed);
			}
		}

		/// <summary>
		/// Selection status flags of a single item.
		/// </summary>
		public struct SelectionInfo
		{
			/// <summary>
			/// None means not selected; any other value, Temporary or Permanent, counts as
			/// selected.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal selectionStatusType flags;

			public void SetFlag(selectionStatusType flag)
			{
				devDept.Geometry.FlagsHelper.Set(ref flags, flag);
			}

			public void InvertFlag(selectionStatusType flag)
			{
				devDept.Geometry.FlagsHelper.Invert(ref flags, flag);
			}

			public bool IsFlagSet(selectionStatusType flag)
			{
				return devDept.Geometry.FlagsHelper.IsSet(flags, flag);
			}

			public void UnsetFlag(selectionStatusType flag)
			{
				devDept.Geometry.FlagsHelper.Unset(ref flags, flag);
			}

			public bool Selected
			{
				get
				{
					return IsSelected();
				}
				set
				{
					SetSelectedState(value);
				}
			}

			/// <summary>
			/// Reports true for temporary and for permanent selection alike.
			/// </summary>
			public bool IsSelected()
			{
				return flags != selectionStatusType.None;
			}

			/// <summary>
			/// Selecting adds the Permanent flag and keeps any flags already set, while deselecting
			/// clears every flag at once.
			/// </summary>
			internal void SetSelectedState(bool selected)
			{
				if (selected)
				{
					devDept.Geometry.FlagsHelper.Set(ref flags, selectionStatusType.Permanent);
					return;
				}
				flags = selectionStatusType.None;
			}

			/// <summary>
			/// Chooses the flag a selection pass should use: Temporary when true, Permanent when
			/// false.
			/// </summary>
			internal static selectionStatusType GetSelectionStatus(bool temporary)
			{
				if (!temporary)
				{
					return selectionStatusType.Permanent;
				}
				return selectionStatusType.Temporary;
			}
		}

		/// <summary>
		/// Selection information of an item.
		/// </summary>
		public class SelectionInfoItem : SelectionInfoItemBase
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal SelectionInfo selectionInfo;

			public SelectionInfoItem()
			{
			}

			/// <summary>
			/// Parents go through Init and are copied; selectionInfo is a struct, so its flags are
			/// copied by value and the two objects then change independently.
			/// </summary>
			public SelectionInfoItem(SelectionInfoItem another) : base(another.Parents, another.Item)
			{
				selectionInfo = another.selectionInfo;
			}

			public SelectionInfoItem(ISelectableItem item) : base(item)
			{
			}

			public SelectionInfoItem(Stack<BlockReference> parents, ISelectableItem item) : base(parents, item)
			{
			}

			internal static bool TryFindSelectionItem(Stack<BlockReference> parents, Entity entity, out SelectionInfoItem result)
			{
				return TryFindSelectionItem(parents, entity, entity.GetSelectionInfoItems(), out result);
			}

			/// <summary>
			/// Returns false at once for an empty list. Otherwise it builds a probe of type T and
			/// returns the first stored item equal to it; on failure, result is left as default(T).
			/// </summary>
			internal static bool TryFindSelectionItem<T>(Stack<BlockReference> parents, Entity entity, List<T> items, out T result) where T : SelectionInfoItemBase, new()
			{
				result = default(T);
				if (items.Count == 0)
				{
					return false;
				}
				T probe = new T();
				// A NestedEntity is replaced by its InnerEntity, so stored items keyed by the
				// inner entity still match.
				probe.Init(parents, entity is NestedEntity ? ((NestedEntity)entity).InnerEntity : entity);
				int index = FindIndexOfItem(probe, items);
				if (index >= 0)
				{
					result = items[index];
					return true;
				}
				return false;
			}

			/// <summary>
			/// Unlike TryFindSelectionItem, the entity is used as given, without unwrapping a
			/// NestedEntity.
			/// </summary>
			internal static int IndexOfSelectionItem(Stack<BlockReference> parents, Entity entity, List<SelectionInfoItem> items)
			{
				return FindIndexOfItem(new SelectionInfoItem(parents, entity), items);
			}
		}

		/// <summary>
		/// Base class for selection information items.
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
			/// Top-level lookups with an existing selectionItem return it and leave instances
			/// untouched. In every other case, a new T is built with the sub-item sizes so its flag
			/// arrays are allocated. If an equal stored instance exists, that instance is returned
			/// with its flags kept; if not, the new one is appended.
			/// </summary>
			internal static T GetOrAddInstance<T>(Stack<BlockReference> parents, ISelectableItem item, T selectionItem, List<T> instances, int nSubItems, object[][] subItemsArray) where T : SelectionInfoItemBase, new()
			{
				// If parents are empty but selectionItem is null, the code falls through to the
				// list search, so a top-level item can also be stored in instances.
				if (parents == null || parents.Count == 0)
				{
					if (selectionItem != null)
					{
						return selectionItem;
					}
				}
				T newItem = new T();
				newItem.Init(parents, item, -1, -1, nSubItems, subItemsArray);
				foreach (T instance in instances)
				{
					if (newItem.Equals(instance))
					{
						return instance;
					}
				}
				instances.Add(newItem);
				return newItem;
			}

			/// <summary>
			/// Does nothing for a top-level call that has a selectionItem. Otherwise it removes
			/// only the first stored instance equal to the probe, and does nothing if none matches.
			/// </summary>
			internal static void RemoveInstance<T>(Stack<BlockReference> parents, ISelectableItem item, T selectionItem, List<T> instances, int nSubItems, object[][] subItemsArray) where T : SelectionInfoItemBase, new()
			{
				if (parents == null || parents.Count == 0)
				{
					if (selectionItem != null)
					{
						return;
					}
				}
				T probe = new T();
				probe.Init(parents, item, -1, -1, nSubItems, subItemsArray);
				for (int i = 0; i < instances.Count; i++)
				{
					T instance = instances[i];
					if (probe.Equals(instance))
					{
						instances.RemoveAt(i);
						return;
					}
				}
			}

			/// <summary>
			/// Same lookup as GetOrAddInstance but never adds anything. The probe is built without
			/// sub-item sizes, and default(T) is returned when no match exists.
			/// </summary>
			public static T FindInstance<T>(Stack<BlockReference> parents, ISelectableItem ent, T selectionItem, List<T> selectionItemsInstances) where T : SelectionInfoItemBase, new()
			{
				if (parents == null || parents.Count == 0)
				{
					if (selectionItem != null)
					{
						return selectionItem;
					}
				}
				T probe = new T();
				probe.Init(parents, ent);
				foreach (T instance in selectionItemsInstances)
				{
					if (probe.Equals(instance))
					{
						return instance;
					}
				}
				return default(T);
			}
		}

		/// <summary>
		/// Selection information of an item and of its sub-items.
		/// </summary>
		public class SelectionInfoSubItems : SelectionInfoItemBase
		{
			public SelectionInfo[] SubItems;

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
			/// Allocates a fresh all-None array only for a positive count. Zero or a negative count
			/// leaves SubItems as it was, which is null on a new object.
			/// </summary>
			public void InitSubItems(int nSubItems)
			{
				if (nSubItems > 0)
				{
					SubItems = new SelectionInfo[nSubItems];
				}
			}

			public override void Init(Stack<BlockReference> parents, ISelectableItem item, int subItemIndex = -1, int shellIndex = -1, int nSubItems = -1, object[][] subItemsArray = null)
			{
				base.Init(parents, item, subItemIndex, shellIndex, nSubItems, subItemsArray);
				InitSubItems(nSubItems);
			}

			/// <summary>
			/// Starts from a default name and replaces it only for the Edge, Face and Vertex
			/// filters; any other filter keeps the default.
			/// </summary>
			private static string GetSubItemTypeName<T>(selectionFilterType filter) where T : class
			{
				string name = StringResolver.Lookup(965884226);
				switch (filter)
				{
					case selectionFilterType.Edge:
						name = StringResolver.Lookup(966189203);
						break;
					case selectionFilterType.Face:
						name = StringResolver.Lookup(966189166);
						break;
					case selectionFilterType.Vertex:
						name = StringResolver.Lookup(966189177);
						break;
				}
				return name;
			}

			internal static bool HasAnySubItemSelected<T>(List<T> items) where T : SelectionInfoSubItems
			{
				if (items == null)
				{
					return false;
				}
				foreach (T item in items)
				{
					if (HasAnySubItemSelected(item.SubItems))
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Checks against None directly, which matches SelectionInfo.IsSelected for each
			/// element.
			/// </summary>
			internal static bool HasAnySubItemSelected(SelectionInfo[] subItems)
			{
				if (subItems == null)
				{
					return false;
				}
				for (int i = 0; i < subItems.Length; i++)
				{
					if (subItems[i].flags != selectionStatusType.None)
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Unlike the overload above, this one looks for one specific flag, for example
			/// Temporary alone, and ignores the others.
			/// </summary>
			internal static bool HasAnySubItemSelected(SelectionInfo[] subItems, selectionStatusType flag)
			{
				if (subItems == null)
				{
					return false;
				}
				foreach (SelectionInfo info in subItems)
				{
					if (info.IsFlagSet(flag))
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// A temporary reset clears only the Temporary flag on every sub-item, so permanent
			/// sub-item selections survive. Any other status discards every item from the list. In
			/// both cases the geometry is put back into Entity selection mode. On the temporary
			/// path each item must have a non-null SubItems array.
			/// </summary>
			internal static void ResetSelectionState(selectionStatusType status, IMeshGeometry geometry, List<SelectionInfoSubItems> items)
			{
				if (status == selectionStatusType.Temporary)
				{
					foreach (SelectionInfoSubItems item in items)
					{
						for (int i = 0; i < item.SubItems.Length; i++)
						{
							// The array element is changed in place; calling the same method on a
							// copied SelectionInfo struct would change only that copy.
							item.SubItems[i].UnsetFlag(status);
						}
					}
				}
				else
				{
					items.Clear();
				}
				geometry.SelectionMode = selectionFilterType.Entity;
			}
		}

		/// <summary>
		/// Selection information of an item and of its arrays of sub-items.
		/// </summary>
		public class SelectionInfoSubItemsArray : SelectionInfoItemBase
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private SelectionInfo[][] subItemFlags;

			public SelectionInfoSubItemsArray(Stack<BlockReference> parents, ISelectableItem item) : base(parents, item)
			{
			}

			public SelectionInfoSubItemsArray()
			{
			}

			internal SelectionInfo[][] GetSubItemFlags()
			{
				return subItemFlags;
			}

			internal void SetSubItemFlags(SelectionInfo[][] flags)
			{
				subItemFlags = flags;
			}

			/// <summary>
			/// Gives the flags the same jagged shape as inners. For example, rows of length 3 and 5
			/// give flag rows of 3 and 5, all None. A null inners leaves any existing flags
			/// unchanged.
			/// </summary>
			public void InitSubItemsArray(object[][] inners)
			{
				if (inners != null)
				{
					SetSubItemFlags(new SelectionInfo[inners.GetLength(0)][]);
					for (int i = 0; i < GetSubItemFlags().GetLength(0); i++)
					{
						GetSubItemFlags()[i] = new SelectionInfo[inners[i].Length];
					}
				}
			}

			public override void Init(Stack<BlockReference> parents, ISelectableItem item, int subItemIndex = -1, int shellIndex = -1, int nSubItems = -1, object[][] subItemsArray = null)
			{
				base.Init(parents, item, subItemIndex, shellIndex, nSubItems, subItemsArray);
				InitSubItemsArray(subItemsArray);
			}

			/// <summary>
			/// Scans every row and returns true at the first element that has the given flag; a
			/// null array gives false.
			/// </summary>
			internal static bool HasFlaggedSubItem(SelectionInfo[][] flags, selectionStatusType flag)
			{
				if (flags == null)
				{
					return false;
				}
				for (int i = 0; i < flags.GetLength(0); i++)
				{
					for (int j = 0; j < flags[i].Length; j++)
					{
						if (flags[i][j].IsFlagSet(flag))
						{
							return true;
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Provides data for the view changed event.
		/// </summary>
		public class ViewChangedEventArgs : EventArgs
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private viewType viewKind;

			public ViewChangedEventArgs(viewType viewType)
			{
				viewKind = viewType;
			}

			public viewType ViewType
			{
				get
				{
					return viewKind;
				}
			}
		}

		/// <summary>
		/// Groups a camera, its owning Environment and an untyped state object so they can travel
		/// together as one reference.
		/// </summary>
		private sealed class EnvironmentState
		{
			public Camera Camera;

			public Environment Owner;

			public object State;
		}

		/// <summary>
		/// Callback signatures used inside the environment for drawing entities and scenes and for
		/// plain actions.
		/// </summary>
		internal delegate void DrawEntityWireCallback(DrawParams data, Entity entity, GfxAttributesWire attributes);

		internal delegate void DrawSceneCallback(DrawSceneParams data);

		internal delegate void DrawSceneDelegate(DrawSceneParams data);

		internal delegate void ActionCallback();

		internal delegate void DrawEntityWithFlagCallback(DrawParams data, Entity entity, bool flag, GfxAttributesWire attributes);

		internal delegate void DrawEntityShaderCallback(devDept.Graphics.ShaderParameters shaderParams, DrawParams data, entityNatureType nature, System.Drawing.Color color, devDept.Eyeshot.Material material, bool firstFlag, System.Drawing.Color otherColor, bool secondFlag);

		public delegate void BoundingBoxChangedHandler(object sender);

		public enum CameraEyePosType
		{
			Left = 0,
			Right = 1,
			Center = 2,
		}

		public delegate void CameraMoveEventHandler(object sender, CameraMoveEventArgs e);

		public delegate void DesignTimeFuncHandler();

		public delegate void DrawForSelectionEntityDelegate(Entity ent, GfxDrawForSelectionParams data);

		public delegate void DrawTransparentEntityRenderedDelegate(RenderParams gfxData, Entity ent, GfxAttributesWire attributes);

		public delegate void ErrorEventHandler(object sender, ErrorOccurredEventArgs args);

		public delegate void NavigationTimerHandler(object sender, EventArgs e);

		public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs e);

		public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

		public delegate void ViewChangedEventHandler(object sender, ViewChangedEventArgs e);

		public delegate void WorkCancelledEventHandler(object sender, EventArgs e);

		public delegate void WorkCompletedEventHandler(object sender, WorkCompletedEventArgs e);

		public delegate void WorkFailedEventHandler(object sender, WorkFailedEventArgs e);

		public enum assemblySelectionType
		{
			Branch = 0,
			Leaf = 1,
		}

		public delegate void drawCallback<T>(T myParams) where T : DrawEntitiesParams;

		public delegate void drawForSelectionCallback<T>(DrawForSelectionParams<T> myParams) where T : Entity;
	}

	/// <summary>
	/// Exposes <see cref="T:System.Windows.UIElement"/> types to UI Automation.
	/// </summary>
	public class EnvironmentAutomationPeer : FrameworkElementAutomationPeer, IValueProvider
	{
		/// <summary>
		/// Every call for the Value pattern is forwarded to this bridge, built once for the
		/// environment passed to the constructor.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ViewportAutomationBridge helper;

		/// <summary>
		/// Initializes a new instance of the <see cref="EnvironmentAutomationPeer"/> class.
		/// </summary>
		/// <param name="environment">The environment.</param>
		public EnvironmentAutomationPeer(Environment environment) : base(environment)
		{
			helper = new ViewportAutomationBridge(environment);
		}

		/// <summary>
		/// Gets the value of the <see cref="Environment"/>.
		/// </summary>
		/// <returns>
		/// The value of the <see cref="Environment"/>.
		/// </returns>
		public string Value
		{
			get
			{
				return helper.GetStatus();
			}
		}

		/// <summary>
		/// Gets the value indicating whether the element can take text inputs.
		/// </summary>
		/// <returns>
		/// <value>
		/// <c>true</c> if [is read only]; otherwise, <c>false</c>.
		/// </value>
		/// </returns>
		public bool IsReadOnly
		{
			get
			{
				// Always false, so automation clients are allowed to call SetValue.
				return false;
			}
		}

		/// <summary>
		/// Sets the control value.
		/// </summary>
		/// <param name="value">The value.</param>
		public void SetValue(string value)
		{
			// The string is not stored; it is passed to the bridge as an action to run, and Value
			// then reports the bridge's status again.
			helper.ExecuteAction(value);
		}

		/// <summary>
		/// Gets the control pattern that is associated with a specified <see cref="PatternInterface"/>.
		/// </summary>
		/// <param name="patternInterface">Value from the PatternInterface enumeration.</param>
		/// <returns>
		/// The object that supports the specified pattern, or null if unsupported.
		/// </returns>
		public override object GetPattern(PatternInterface patternInterface)
		{
			// Returns this peer for the Value pattern, which exposes Value and SetValue to
			// clients; every other pattern is left to the base peer.
			if (patternInterface == PatternInterface.Value)
			{
				return this;
			}

			return base.GetPattern(patternInterface);
		}
	}
}
