// Selection records (flags, selected items and sub-items), moved out of Environment to namespace level where the entities name them.
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;

namespace devDept.Eyeshot
{
    #region SelectionInfo and SelectionInfoItem

    /// <summary>
    /// This is a value type: copies taken from arrays, lists or properties do not write back.
    /// </summary>
    public struct SelectionInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal selectionStatusType flags;

        public void SetFlag(selectionStatusType flag)
        {
            FlagsHelper.Set(ref flags, flag);
        }

        public void InvertFlag(selectionStatusType flag)
        {
            FlagsHelper.Invert(ref flags, flag);
        }

        public bool IsFlagSet(selectionStatusType flag)
        {
            return FlagsHelper.IsSet(flags, flag);
        }

        public void UnsetFlag(selectionStatusType flag)
        {
            FlagsHelper.Unset(ref flags, flag);
        }

        /// <summary>
        /// Get/Set is selected.
        /// </summary>
        public bool Selected
        {
            get { return IsSelected(); }
            set { SetSelected(value); }
        }

        /// <summary>
        /// Is selected.
        /// </summary>
        public bool IsSelected()
        {
            // Any flag counts, so a Temporary highlight alone also reports as selected.
            return flags != 0;
        }

        /// <summary>
        /// Set is selected.
        /// </summary>
        internal void SetSelected(bool value)
        {
            // Setting true adds Permanent and keeps any Temporary flag. Setting false wipes
            // every flag, Temporary included.
            if (value)
                FlagsHelper.Set(ref flags, selectionStatusType.Permanent);
            else
                flags = selectionStatusType.None;
        }

        internal static selectionStatusType GetSelectionStatus(bool selectHighlight)
        {
            // A highlight pass marks Temporary; a real selection marks Permanent.
            return selectHighlight ? selectionStatusType.Temporary : selectionStatusType.Permanent;
        }
    }

    public class SelectionInfoItem : SelectionInfoItemBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SelectionInfo selectionInfo;

        public SelectionInfoItem() { }

        /// <summary>
        /// The selection flags of the item, by reference, so that setting or clearing a flag through
        /// it changes the item itself.
        /// </summary>
        internal ref SelectionInfo SelectionInfo
        {
            get { return ref selectionInfo; }
        }

        public SelectionInfoItem(SelectionInfoItem another) : base(another.Parents, another.Item)
        {
            // The struct is copied by value, so the two items' flags change independently
            // afterwards.
            selectionInfo = another.selectionInfo;
        }

        public SelectionInfoItem(ISelectableItem item) : base(item)
        { }
        public SelectionInfoItem(Stack<BlockReference> parents, ISelectableItem item) : base(parents, item)
        { }

        internal static bool TryFindSelectionInfoItem(Stack<BlockReference> parents, Entity ent, out SelectionInfoItem selectionInfoEnt)
        {
            return TryFindItemIn(parents, ent, ent.InstanceSelectionInfo, out selectionInfoEnt);
        }

        internal static bool TryFindItemIn<T>(Stack<BlockReference> parents, Entity ent, List<T> selectionItemsInstances, out T selectionInfoEnt) where T : SelectionInfoItemBase, new()
        {
            selectionInfoEnt = null;

            // An empty list returns early without allocating a probe instance.
            if (selectionItemsInstances.Count == 0)
                return false;

            T newInstanceToFind = new T();

            // A GroupMarker is looked up through its Target, so the marker finds the entry
            // stored for the entity it stands for.
            if (ent is Environment.GroupMarker)
                newInstanceToFind.Init(parents, ((Environment.GroupMarker)ent).Target);
            else
                newInstanceToFind.Init(parents, ent);

            int index = IndexOfItem(newInstanceToFind, selectionItemsInstances);
            if (index >= 0)
            {
                selectionInfoEnt = selectionItemsInstances[index];
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Unlike TryFindSelectionInfoItem, a GroupMarker is matched as itself here, not
        /// through its Target.
        /// </summary>
        internal static int IndexOfSelectionInfoItem(Stack<BlockReference> parents, Entity ent, List<SelectionInfoItem> selectionItemsInstances)
        {
            return IndexOfItem(new SelectionInfoItem(parents, ent), selectionItemsInstances);
        }
    }

    public abstract class SelectionInfoItemBase : SelectedItemBase
    {
        public SelectionInfoItemBase() { }

        public SelectionInfoItemBase(ISelectableItem item) : base(item)
        { }
        public SelectionInfoItemBase(Stack<BlockReference> parents, ISelectableItem item) : base(parents, item)
        { }

        internal static T FindInstanceOrCreate<T>(Stack<BlockReference> parents, ISelectableItem item, T emptyParentsPossibleInstance, List<T> selectionItemsInstances, int nSubItems, object[][] subItemsArray = null) where T : SelectionInfoItemBase, new()
        {
            // With no parents and a ready instance, that instance is returned and the list is
            // neither searched nor changed. With no parents and a null instance, the call
            // falls through to the list search.
            if ((parents == null || parents.Count == 0) && emptyParentsPossibleInstance != null)
                return emptyParentsPossibleInstance;

            T newInstanceToFind = new T();
            // The probe is built with the same sizes as a real entry, so when nothing matches
            // it is added as the new entry. Lookup is a linear scan using Equals.
            newInstanceToFind.Init(parents, item, -1, -1, nSubItems, subItemsArray);

            foreach (T currentInstance in selectionItemsInstances)
            {
                if (newInstanceToFind.Equals(currentInstance))
                    return currentInstance;
            }

            // Instance not found, add it to the list
            selectionItemsInstances.Add(newInstanceToFind);

            return newInstanceToFind;
        }

        internal static void RemoveInstance<T>(Stack<BlockReference> parents, ISelectableItem item, T emptyParentsPossibleInstance, List<T> selectionItemsInstances, int nSubItems, object[][] subItemsArray) where T : SelectionInfoItemBase, new()
        {
            // With no parents, the entry lives in the instance passed in and not in the list,
            // so nothing is removed here.
            if ((parents == null || parents.Count == 0) && emptyParentsPossibleInstance != null)
                return;

            T newInstanceToFind = new T();
            newInstanceToFind.Init(parents, item, -1, -1, nSubItems, subItemsArray);

            // Only the first match is removed. A missing entry is a no-op.
            for (int i = 0; i < selectionItemsInstances.Count; i++)
            {
                T currentInstance = selectionItemsInstances[i];
                if (newInstanceToFind.Equals(currentInstance))
                {
                    selectionItemsInstances.RemoveAt(i);

                    return;
                }
            }
        }

        /// <summary>
        /// Searches for an equal instance into a list of instances.
        /// </summary>
        /// <typeparam name="T">Any type inherited by SelectionInfoItemBase.</typeparam>
        /// <param name="parents">Parents to look for.</param>
        /// <param name="ent">Item to look for.</param>
        /// <param name="selectionItem">A possible instance found in the emptyParentsKeyedCollection.</param>
        /// <param name="selectionItemsInstances">The keyed collection where the instance must be searched for.</param>
        public static T FindInstance<T>(Stack<BlockReference> parents, ISelectableItem ent, T selectionItem, List<T> selectionItemsInstances) where T : SelectionInfoItemBase, new()
        {
            if ((parents == null || parents.Count == 0) && selectionItem != null)
                return selectionItem;

            T newInstanceToFind = new T();
            newInstanceToFind.Init(parents, ent);

            foreach (T currentInstance in selectionItemsInstances)
            {
                if (newInstanceToFind.Equals(currentInstance))
                    return currentInstance;
            }

            return null;
        }

        /// <summary>
        /// Tells whether the sub-item at index of the item, as placed by parents, is selected (any flag).
        /// Asking creates the item's record, sized to the current sub-item count, when it has none yet.
        /// </summary>
        internal static bool IsSubItemSelected<T>(ISelectableItem item, IList<T> subItems, List<SelectionInfoSubItems> selectionInfo, int index, Stack<BlockReference> parents) where T : class
        {
            if (subItems == null)
                return false;

            if (index < 0 || index >= subItems.Count)
                throw new ArgumentOutOfRangeException(nameof(index));

            return FindInstanceOrCreate(parents, item, null, selectionInfo, subItems.Count).SubItems[index].IsSelected();
        }
    }

    public class SelectionInfoSubItems : SelectionInfoItemBase
    {
        public SelectionInfo[] SubItems;

        public SelectionInfoSubItems() { }

        public SelectionInfoSubItems(Entity entity) : base(entity) { }

        public SelectionInfoSubItems(Stack<BlockReference> parents, Entity entity) : base(parents, entity) { }

        public void InitSubItems(int nSubItems)
        {
            // With zero or negative counts, SubItems is left as it was, which is null on a new
            // instance. IsAnySelected treats null as nothing selected.
            if (nSubItems > 0)
                SubItems = new SelectionInfo[nSubItems];
        }

        public override void Init(Stack<BlockReference> parents, ISelectableItem item, int subItemIndex = -1, int shellIndex = -1, int nSubItems = -1, object[][] subItemsArray = null)
        {
            base.Init(parents, item, subItemIndex, shellIndex, nSubItems, subItemsArray);

            InitSubItems(nSubItems);
        }

        private static string GetFilterLabel<T>(selectionFilterType this_) where T : class
        {
            string name = "Entity";
            switch (this_)
            {
                case selectionFilterType.Edge: name = "Edge"; break;
                case selectionFilterType.Face: name = "Face"; break;
                case selectionFilterType.Vertex: name = "Vertex"; break;
            }
            return name;
        }

        /// <summary>
        /// Selects or unselects (permanently) the sub-item at index of the owner, as placed by parents. While any
        /// of its sub-items stays selected the owner is in the filter's selection mode; when none is left, a mode
        /// that belongs to this filter goes back to Entity.
        /// </summary>
        internal static void SetSubItemSelected<T>(selectionFilterType filter, int index, bool select, ISelectableSubItems owner, IList<T> subItems, List<SelectionInfoSubItems> selectionInfo, Stack<BlockReference> parents) where T : class
        {
            if (subItems == null)
                throw new EyeshotException(GetFilterLabel<T>(filter));

            if (index < 0 || index >= subItems.Count)
                throw new ArgumentOutOfRangeException(nameof(index), GetFilterLabel<T>(filter));

            SelectionInfoSubItems info = FindInstanceOrCreate(parents, (ISelectableItem)owner, null, selectionInfo, subItems.Count);

            info.SubItems[index].SetSelected(select);

            if (IsAnySelected(info.SubItems))
                owner.SelectionMode = filter;
            else if (owner.SelectionMode == filter)
                owner.SelectionMode = selectionFilterType.Entity;
        }

        internal static bool IsAnySelected<T>(List<T> items) where T : SelectionInfoSubItems
        {
            if (items == null)
                return false;

            foreach (T item in items)
            {
                if (item.SubItems != null && IsAnySelected(item.SubItems))
                    return true;
            }

            return false;
        }

        internal static bool IsAnySelected(SelectionInfo[] this_)
        {
            if (this_ == null)
                return false;

            foreach (SelectionInfo e in this_)
            {
                // Any flag counts, Temporary included. Use the overload with a flag to test
                // one status.
                if (e.flags != 0)
                    return true;
            }

            return false;
        }

        internal static bool IsAnySelected(SelectionInfo[] this_, selectionStatusType flag)
        {
            if (this_ == null)
                return false;

            foreach (SelectionInfo e in this_)
            {
                if (e.IsFlagSet(flag))
                    return true;
            }

            return false;
        }

        internal static void ResetSelection(selectionStatusType selectionStatus, ISelectableSubItems this_, List<SelectionInfoSubItems> selectionInfoSubItems)
        {
            // A Temporary reset only drops the highlight flag and keeps the containers, so
            // permanent selections survive. Any other status clears the whole list, permanent
            // and temporary alike.
            if (selectionStatus == selectionStatusType.Temporary)
            {
                foreach (SelectionInfoSubItems selInfoSubItems in selectionInfoSubItems)
                {
                    for (int i = 0; i < selInfoSubItems.SubItems.Length; i++)
                    {
                        // SubItems[i] is an array element, so UnsetFlag mutates the stored
                        // struct. A foreach variable or local copy would change only a copy
                        // and leave the flag set.
                        selInfoSubItems.SubItems[i].UnsetFlag(selectionStatus);
                    }
                }
            }
            else
                selectionInfoSubItems.Clear();

            // The filter always returns to Entity, whichever branch ran.
            this_.SelectionMode = selectionFilterType.Entity;
        }
    }

    public class SelectionInfoSubItemsArray : SelectionInfoItemBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SelectionInfo[][] subItemsArray;

        public SelectionInfoSubItemsArray(Stack<BlockReference> parents, ISelectableItem item) : base(parents, item)
        { }
        public SelectionInfoSubItemsArray() { }

        internal SelectionInfo[][] GetSubItemsArray()
        {
            return subItemsArray;
        }

        internal void SetSubItemsArray(SelectionInfo[][] value)
        {
            subItemsArray = value;
        }

        /// <summary>
        /// The sub-item selection of each inner, one array per inner.
        /// </summary>
        internal SelectionInfo[][] SubItems
        {
            get { return subItemsArray; }
        }

        public void InitSubItemsArray(object[][] inners)
        {
            if (inners != null)
            {
                // The jagged shape mirrors inners row by row. For example, rows of 3 and 5
                // objects give arrays of 3 and 5 SelectionInfo, all with no flags. Null inners
                // leaves the array unset.
                SetSubItemsArray(new SelectionInfo[inners.GetLength(0)][]);

                for (int i = 0; i < GetSubItemsArray().GetLength(0); i++)
                    GetSubItemsArray()[i] = new SelectionInfo[inners[i].Length];
            }
        }

        public override void Init(Stack<BlockReference> parents, ISelectableItem item, int subItemIndex = -1, int shellIndex = -1, int nSubItems = -1, object[][] subItemsArray = null)
        {
            base.Init(parents, item, subItemIndex, shellIndex, nSubItems, subItemsArray);

            InitSubItemsArray(subItemsArray);
        }

        /// <summary>
        /// Selects or unselects the sub-item at index of the inner shellIndex - 1 (shell 0 is the owner's own list);
        /// the owner's selection mode follows as in SelectionInfoSubItems.SetSubItemSelected.
        /// </summary>
        internal static void SetNestedSubItemSelected<T>(selectionFilterType filter, int shellIndex, int index, bool select, ISelectableSubItems owner, T[][] inners, List<SelectionInfoSubItemsArray> selectionInfo, Stack<BlockReference> parents) where T : class
        {
            if (inners == null || shellIndex < 1 || shellIndex > inners.Length)
                throw new ArgumentOutOfRangeException(nameof(shellIndex));

            if (index < 0 || index >= inners[shellIndex - 1].Length)
                throw new ArgumentOutOfRangeException(nameof(index));

            SelectionInfoSubItemsArray info = FindInstanceOrCreate(parents, (ISelectableItem)owner, null, selectionInfo, -1, inners);

            info.SubItems[shellIndex - 1][index].SetSelected(select);

            if (info.SubItems.Any(SelectionInfoSubItems.IsAnySelected))
                owner.SelectionMode = filter;
            else if (owner.SelectionMode == filter)
                owner.SelectionMode = selectionFilterType.Entity;
        }

        internal static bool HasFlagSet(SelectionInfo[][] this_, selectionStatusType flag)
        {
            if (this_ == null)
                return false;

            for (int i = 0; i < this_.GetLength(0); i++)
            {
                for (int j = 0; j < this_[i].Length; j++)
                {
                    if (this_[i][j].IsFlagSet(flag))
                        return true;
                }
            }

            return false;
        }
    }

    #endregion

    #region SelectedItem

    public partial class SelectedItem : SelectedItemBase
    {
        public SelectedItem(Stack<BlockReference> parents) : base(parents)
        { }
        public SelectedItem(ISelectableItem item) : base(item)
        { }
        public SelectedItem(Stack<BlockReference> parents, ISelectableItem item) : base(parents, item)
        { }

        public SelectedItem()
        { }

        internal static List<int> GetEntityIndices(List<SelectedItem> this_, IList<Entity> entities)
        {
            List<int> added = new List<int>();

            for (int i = 0; i < this_.Count; i++)
            {
                SelectedItem item = this_[i];
                int indexInList = -1;

                // Only top-level items map to an index. Nested items and entities no longer in
                // the list are skipped, so the result can be shorter than the input.
                if (item.Parents == null || item.Parents.Count == 0)
                    indexInList = FindEntityIndex((Entity)item.Item, entities);

                if (indexInList >= 0)
                    added.Add(indexInList);
            }

            return added;
        }

        internal static List<SelectedItem> CreateSelectedItems(IList<int> indexesToAdd, Stack<BlockReference> parents, IList<Entity> entities)
        {
            List<SelectedItem> obj = new List<SelectedItem>();

            // All items share the same parents argument, but each copies it in Init, so later
            // changes to the caller's stack do not reach them.
            for (int i = 0; i < indexesToAdd.Count; i++)
                obj.Add(new SelectedItem(parents, entities[indexesToAdd[i]]));

            return obj;
        }

        internal static List<SelectedItem> CreateSelectedItems(IList<int> indexesToAdd, IList<Entity> entities)
        {
            List<SelectedItem> added = new List<SelectedItem>();

            // Null parents become an empty stack in Init.
            for (int i = 0; i < indexesToAdd.Count; i++)
                added.Add(new SelectedItem(null, entities[indexesToAdd[i]]));

            return added;
        }
    }

    public class SelectedFace : SelectedSubItem
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int shellIndex;

        public SelectedFace() { }

        public SelectedFace(Stack<BlockReference> parents, ISelectableItem item, int index) : base(parents, item, index)
        {
        }

        public int ShellIndex
        {
            get { return shellIndex; }
            set { shellIndex = value; }
        }

        public override void Init(Stack<BlockReference> parents, ISelectableItem item, int subItemIndex = -1, int shellIndex = -1, int nSubItems = -1, object[][] subItemsArray = null)
        {
            // Faces carry no sub-item arrays, so the counts are forced to -1 and null.
            // ShellIndex is stored after the base has set Index.
            base.Init(parents, item, subItemIndex, shellIndex, -1, null);

            ShellIndex = shellIndex;
        }

        public override bool Equals(object other)
        {
            // Faces on the same item and index but in different shells are distinct
            // selections.
            return base.Equals(other) && ShellIndex == ((SelectedFace)other).ShellIndex;
        }
    }

    public abstract class SelectedSubItem : SelectedItem
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int index = -1;

        public SelectedSubItem() { }

        public SelectedSubItem(Stack<BlockReference> parents, ISelectableItem item, int index) : base(parents, item)
        {
            Index = index;
        }

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        /// <summary>
        /// Sort key among sub-item kinds, lower first; faces keep 0.
        /// </summary>
        protected virtual int SubItemSortPriority
        {
            get { return 0; }
        }

        public override void Init(Stack<BlockReference> parents, ISelectableItem item, int subItemIndex = -1,
            int shellIndex = -1, int nSubItems = -1, object[][] subItemsArray = null)
        {
            // Index is set before base.Init, which never touches it.
            Index = subItemIndex;

            base.Init(parents, item, -1, -1, -1, null);
        }

        public override bool Equals(object other)
        {
            // Two sub-items match only if the item, the parents and the index all match.
            return base.Equals(other) && other is SelectedSubItem && Index == ((SelectedSubItem)other).Index;
        }
    }

    public abstract class SelectedItemBase
    {
        #region Properties

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Stack<BlockReference> parents;
        /// <summary>
        /// Gets the parent BlockReferences of the item
        /// </summary>
        public Stack<BlockReference> Parents
        {
            get { return parents; }
            set { parents = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ISelectableItem item;
        public ISelectableItem Item
        {
            get { return item; }
            set { item = value; }
        }

        #endregion

        #region Constructors and Init

        public SelectedItemBase(Stack<BlockReference> parents)
        {
            // Init is virtual, so a derived override runs here before the derived constructor
            // body, with every index at -1. SelectedSubItem only sets Index after this
            // returns, and SelectionInfoSubItems built this way keeps SubItems null.
            Init(parents, null);
        }
        public SelectedItemBase(ISelectableItem item)
        {
            Init(null, item);
        }
        public SelectedItemBase(Stack<BlockReference> parents, ISelectableItem item)
        {
            Init(parents, item);
        }

        public SelectedItemBase() { }

        public virtual void Init(Stack<BlockReference> parents, ISelectableItem item,
            int subItemIndex = -1, int shellIndex = -1, int nSubItems = -1,
            object[][] subItemsArray = null)
        {
            // Reversing parents stack order
            if (parents != null)
            {
                // Stack<T> enumerates from the top and its constructor pushes in enumeration
                // order, so reversing first gives an independent copy with the same top
                // element. Later pushes or pops on the caller's stack do not reach this item,
                // and SequenceEqual in Equals compares both stacks in the same order.
                Parents = new Stack<BlockReference>(parents.Reverse());
            }
            else
            {
                Parents = new Stack<BlockReference>();
            }

            Item = item;
        }

        #endregion

        #region Methods

        public bool HasParents()
        {
            return Parents != null && Parents.Count > 0;
        }

        public override bool Equals(object other)
        {
            if (!(other is SelectedItemBase)) { return false; }

            SelectedItemBase selectedItemBase = (SelectedItemBase)other;
            // The item is compared by reference, not by value.
            if (!ReferenceEquals(Item, selectedItemBase.Item)) { return false; }

            // Null and empty parents both count as none, so an item without parents never
            // equals one inside a block.
            if ((HasParents() && !selectedItemBase.HasParents()) || (!HasParents() && selectedItemBase.HasParents())) { return false; }

            return AreEqualParents(selectedItemBase);
        }

        public bool AreEqualParents(SelectedItemBase item2)
        {
            return AreParentsEqual(Parents, item2.Parents);
        }

        internal static bool AreParentsEqual(Stack<BlockReference> parentsStack1, Stack<BlockReference> parentsStack2)
        {
            // The stacks are compared element by element, top first, with the default equality
            // of BlockReference.
            return parentsStack1.SequenceEqual(parentsStack2);
        }

        internal static int IndexOfItem<T>(T item, List<T> selectedItemInstances) where T : SelectedItemBase
        {
            // A null list is treated as empty and yields -1.
            if (selectedItemInstances == null) { selectedItemInstances = new List<T>(); }

            for (int i = 0; i < selectedItemInstances.Count; i++)
            {
                if (item.Equals(selectedItemInstances[i])) { return i; }
            }
            return -1;
        }

        /// <summary>
        /// Find the entity index inside the entities list.
        /// </summary>
        /// <param name="ent">The entity to find.</param>
        protected static int FindEntityIndex(Entity ent, IList<Entity> entities)
        {
            for (int i = 0; i < entities.Count; i++)
            {
                // The entity is matched by reference; the first occurrence wins.
                if (ReferenceEquals(ent, entities[i])) { return i; }
            }
            return -1;
        }

        #endregion
    }

    #endregion
}
