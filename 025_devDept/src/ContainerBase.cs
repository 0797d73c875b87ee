using System;
using System.Collections;
using System.ComponentModel;

/// <summary>Provides the base functionality for collections.</summary>
[System.Serializable()]
internal abstract class ContainerBase : System.Collections.ICollection, System.Collections.IEnumerable, System.Collections.IList, IEventSource {
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Collections.ArrayList items;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool isReadOnly;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int suspendCount;
    
    [System.NonSerialized()]
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ChangeEventHandler addingHandlers;
    
    [System.NonSerialized()]
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ChangeEventHandler addedHandlers;
    
    [System.NonSerialized()]
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ChangeEventHandler removingHandlers;
    
    [System.NonSerialized()]
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ChangeEventHandler removedHandlers;
    
    [System.NonSerialized()]
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ChangeEventHandler changingHandlers;
    
    [System.NonSerialized()]
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ChangeEventHandler changedHandlers;

    [System.NonSerialized()]
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private StatusChangedHandler statusChangedHandlers;

    /// <summary>Constructor that takes no arguments. Initializes the internal arraylist only.</summary>
    protected ContainerBase() {
        this.items = new System.Collections.ArrayList();
    }
    
    /// <summary>Copy constructor.</summary>
    protected ContainerBase(ContainerBase original) {
        CallerGuard.ThrowIfNull(original, StringLookup.GetString(1159782943));
        // The copy shares the original's ArrayList rather than copying it. Items added through
        // either collection are visible in both, and SyncRoot is the same object.
        this.items = original.items;
        // The copy listens to the original's events and raises its own, so changes made through
        // the original reach the copy's subscribers. These subscriptions also keep the copy
        // reachable for as long as the original is.
        original.AddAddedHandler(new ChangeEventHandler(this.HandleAdded));
        original.AddRemovedHandler(new ChangeEventHandler(this.HandleRemoved));
        original.AddRemovingHandler(new ChangeEventHandler(this.HandleRemoving));
        original.AddAddingHandler(new ChangeEventHandler((sender, args) => this.OnAdding(args)));
        original.AddChangingHandler(new ChangeEventHandler(this.HandleChanging));
        original.AddChangedHandler(new ChangeEventHandler(this.HandleChanged));
    }
    
    /// <summary>Adds handler for the Adding event.</summary>
    public void AddAddingHandler(ChangeEventHandler handler) {
        // The handler lists are guarded by locking on this instance. Raising an event reads the
        // field without that lock.
        lock (this) {
            this.addingHandlers += handler;
        }
    }
    
    /// <summary>Removes handler for the Adding event.</summary>
    public void RemoveAddingHandler(ChangeEventHandler handler) {
        lock (this) {
            this.addingHandlers -= handler;
        }
    }
    
    /// <summary>Fires the Adding event.</summary>
    protected virtual void OnAdding(CollectionChangeArgs args) {
        if ((args.GetElement() == null)) {
            return;
        }
        // While BeginUpdate is in effect, notifications are dropped, not queued. Nothing is raised
        // for those changes after EndUpdate.
        if ((this.suspendCount > 0)) {
            return;
        }

        // Fire generic event.
        if ((this.addingHandlers != null)) {
            this.addingHandlers(this, args);
        }
        // Each specific event also raises the general one. Adding and Removing raise Changing,
        // while Added and Removed raise Changed, which in turn raises the status notification.
        this.OnChanging(args);
    }
    
    /// <summary>Adds handler for the Added event.</summary>
    public void AddAddedHandler(ChangeEventHandler handler) {
        lock (this) {
            this.addedHandlers += handler;
        }
    }
    
    /// <summary>Removes handler for the Added event.</summary>
    public void RemoveAddedHandler(ChangeEventHandler handler) {
        lock (this) {
            this.addedHandlers -= handler;
        }
    }
    
    /// <summary>Fires the Added event.</summary>
    protected virtual void OnAdded(CollectionChangeArgs args) {
        if ((args.GetElement() == null)) {
            return;
        }
        if ((this.suspendCount > 0)) {
            return;
        }

        // Fire generic event.
        if ((this.addedHandlers != null)) {
            this.addedHandlers(this, args);
        }

        // Advise enclosing item.
        this.OnChanged(args);
    }
    
    /// <summary>Adds handler for the Removing event.</summary>
    public void AddRemovingHandler(ChangeEventHandler handler) {
        lock (this) {
            this.removingHandlers += handler;
        }
    }
    
    /// <summary>Removes handler for the Removing event.</summary>
    public void RemoveRemovingHandler(ChangeEventHandler handler) {
        lock (this) {
            this.removingHandlers -= handler;
        }
    }
    
    /// <summary>Fires the Removing event.</summary>
    protected virtual void OnRemoving(CollectionChangeArgs args) {
        if ((args.GetElement() == null)) {
            return;
        }
        if ((this.suspendCount > 0)) {
            return;
        }

        // Fire generic event.
        if ((this.removingHandlers != null)) {
            this.removingHandlers(this, args);
        }
        this.OnChanging(args);
    }
    
    /// <summary>Adds handler for the Removed event.</summary>
    public void AddRemovedHandler(ChangeEventHandler handler) {
        lock (this) {
            this.removedHandlers += handler;
        }
    }
    
    /// <summary>Removes handler for the Removed event.</summary>
    public void RemoveRemovedHandler(ChangeEventHandler handler) {
        lock (this) {
            this.removedHandlers -= handler;
        }
    }
    
    /// <summary>Fires the Removed event.</summary>
    protected virtual void OnRemoved(CollectionChangeArgs args) {
        if ((args.GetElement() == null)) {
            return;
        }
        if ((this.suspendCount > 0)) {
            return;
        }

        // Fire generic event.
        if ((this.removedHandlers != null)) {
            this.removedHandlers(this, args);
        }

        // Advise enclosing item.
        this.OnChanged(args);
    }
    
    /// <summary>Adds handler for the Changing event.</summary>
    public void AddChangingHandler(ChangeEventHandler handler) {
        lock (this) {
            this.changingHandlers += handler;
        }
    }
    
    /// <summary>Removes handler for the Changing event.</summary>
    public void RemoveChangingHandler(ChangeEventHandler handler) {
        lock (this) {
            this.changingHandlers -= handler;
        }
    }
    
    /// <summary>Fires the Changing event.</summary>
    protected virtual void OnChanging(CollectionChangeArgs args) {
        if ((args.GetElement() == null)) {
            return;
        }
        if ((this.suspendCount > 0)) {
            return;
        }

        // Fire generic event.
        if ((this.changingHandlers != null)) {
            this.changingHandlers(this, args);
        }
    }
    
    /// <summary>Adds handler for the Changed event.</summary>
    public void AddChangedHandler(ChangeEventHandler handler) {
        lock (this) {
            this.changedHandlers += handler;
        }
    }
    
    /// <summary>Removes handler for the Changed event.</summary>
    public void RemoveChangedHandler(ChangeEventHandler handler) {
        lock (this) {
            this.changedHandlers -= handler;
        }
    }
    
    /// <summary>Fires the Changed event.</summary>
    protected virtual void OnChanged(CollectionChangeArgs args) {
        if ((args.GetElement() == null)) {
            return;
        }
        if ((this.suspendCount > 0)) {
            return;
        }

        // Fire generic event.
        if ((this.changedHandlers != null)) {
            this.changedHandlers(this, args);
        }

        // Advise enclosing item.
        this.OnListChanged(args);
    }
    
    void IEventSource.AddHandler(StatusChangedHandler handler) {
        lock (this) {
            this.statusChangedHandlers += handler;
        }
    }
    
    void IEventSource.RemoveHandler(StatusChangedHandler handler) {
        lock (this) {
            this.statusChangedHandlers -= handler;
        }
    }
    
    /// <summary>Fires the list changed notification.</summary>
    protected virtual void OnListChanged(CollectionChangeArgs args) {
        if ((args.GetElement() == null)) {
            return;
        }
        if ((this.suspendCount > 0)) {
            return;
        }

        // Notify the listeners.
        if ((this.statusChangedHandlers != null)) {
            // Status subscribers get a ChangedEventArgs that carries the element and the action of
            // the originating change.
            this.statusChangedHandlers(this, new ChangedEventArgs(null, this, args.GetElement(), args.GetChangeAction()));
        }
    }
    
    /// <summary>Handles the Changed event of the original collection.</summary>
    private void HandleChanged(object sender, CollectionChangeArgs args) {
        this.OnChanged(args);
    }
    
    /// <summary>Handles the Changing event of the original collection.</summary>
    private void HandleChanging(object sender, CollectionChangeArgs args) {
        this.OnChanging(args);
    }
    
    /// <summary>Handles the Removing event of the original collection.</summary>
    private void HandleRemoving(object sender, CollectionChangeArgs args) {
        this.OnRemoving(args);
    }
    
    /// <summary>Handles the Removed event of the original collection.</summary>
    private void HandleRemoved(object sender, CollectionChangeArgs args) {
        this.OnRemoved(args);
    }
    
    /// <summary>Handles the Added event of the original collection.</summary>
    private void HandleAdded(object sender, CollectionChangeArgs args) {
        this.OnAdded(args);
    }
    
    /// <summary>Returns this collection as a list.</summary>
    protected System.Collections.IList AsList() {
        return this;
    }
    
    /// <summary>Returns the internal list.</summary>
    private System.Collections.IList InnerList() {
        return this.items;
    }
    
    #region: Explicit interface implementation
    object System.Collections.IList.this[int index] {
        get {
            return this.InnerList()[index];
        }
        set {
            object tmp = this.InnerList()[index];
            CollectionChangeArgs args = null;
            // Assigning the same reference fires only Add events. Remove events are raised only
            // when the slot really changes.
            if ((tmp != value)) {
                args = new CollectionChangeArgs(System.ComponentModel.CollectionChangeAction.Remove, tmp);
                this.OnRemoving(args);
            }
            CollectionChangeArgs args2 = new CollectionChangeArgs(System.ComponentModel.CollectionChangeAction.Add, value);
            this.OnAdding(args2);
            // The stored element is taken from the args after the Adding handlers run, so a
            // handler can substitute the element that ends up in the slot.
            this.InnerList()[index] = args2.GetElement();
            if ((tmp != value)) {
                this.OnRemoved(args);
            }
            this.OnAdded(args2);
        }
    }
    
    /// <summary>Gets the number of elements inside this array.</summary>
    public virtual int Count {
        get {
            return this.InnerList().Count;
        }
    }
    
    ///  <summary>Returns whether this array is thread safe.</summary>
    bool System.Collections.ICollection.IsSynchronized {
        get {
            return this.InnerList().IsSynchronized;
        }
    }
    
    ///  <summary>Gets the root object for synchronizing threads.</summary>
    public virtual object SyncRoot {
        get {
            return this.InnerList().SyncRoot;
        }
    }
    
    ///  <summary>Returns whether this array has a fixed size.</summary>
    bool System.Collections.IList.IsFixedSize {
        get {
            return this.InnerList().IsFixedSize;
        }
    }
    #endregion
    
    /// <summary>Gets whether this collection is read only.</summary>
    public bool IsReadOnly {
        get {
            return this.isReadOnly;
        }
    }
    
    /// <summary>Returns whether the events are suspended.</summary>
    public bool IsSuspended() {
        return (this.suspendCount > 0);
    }
    
    /// <summary>Releases what a subclass holds; the array itself holds nothing to release.</summary>
    protected virtual void Dispose(bool disposing) {
    }
    
    /// <summary>Makes this array read only.</summary>
    public void Clear2() {
        this.MakeReadOnly(true);
    }
    
    /// <summary>Sets whether this array is read only.</summary>
    protected virtual void MakeReadOnly(bool readOnly) {
        this.isReadOnly = readOnly;

        // Propagate.
        if (readOnly) {
            // Marking read-only also marks each IEventSource item. Passing false does not
            // propagate, so children stay read-only.
            foreach (object tmp in this.items) {
                IEventSource tmp2 = tmp as IEventSource;
                if ((tmp2 != null)) {
                    tmp2.Clear2();
                }
            }
        }
    }
    
    #region: Explicit interface implementation
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return this.InnerList().GetEnumerator();
    }
    int System.Collections.IList.Add(object value) {
        // Null is never stored. Add returns -1 with no events, and Insert and Remove return
        // silently.
        if ((value == null)) {
            return -1;
        }
        CollectionChangeArgs args = null;
        // Args are built only when one of these four handler lists is set. A caller subscribed
        // only through IEventSource gets no status notification for this add, because that
        // notification is reached through OnAdded.
        if (((this.addedHandlers != null) 
                    || ((this.addingHandlers != null) 
                    || ((this.changedHandlers != null) 
                    || (this.changingHandlers != null))))) {
            args = new CollectionChangeArgs(System.ComponentModel.CollectionChangeAction.Add, value);
        }
        if ((args != null)) {
            this.OnAdding(args);
            // The value actually added is whatever the Adding handlers left in the args.
            value = args.GetElement();
        }
        int retVal = this.InnerList().Add(value);
        if ((args != null)) {
            this.OnAdded(args);
        }
        return retVal;
    }
    bool System.Collections.IList.Contains(object value) {
        return this.InnerList().Contains(value);
    }
    int System.Collections.IList.IndexOf(object value) {
        return this.InnerList().IndexOf(value);
    }
    void System.Collections.IList.Insert(int index, object value) {
        if ((value == null)) {
            return;
        }
        CollectionChangeArgs args = null;
        if (((this.addingHandlers != null) 
                    || ((this.addedHandlers != null) 
                    || ((this.changedHandlers != null) 
                    || (this.changingHandlers != null))))) {
            args = new CollectionChangeArgs(System.ComponentModel.CollectionChangeAction.Add, value);
        }
        if ((args != null)) {
            this.OnAdding(args);
        }
        this.InnerList().Insert(index, value);
        if ((args != null)) {
            this.OnAdded(args);
        }
    }
    void System.Collections.IList.Remove(object value) {
        if ((value == null)) {
            return;
        }
        CollectionChangeArgs args = null;
        if (((this.removingHandlers != null) 
                    || ((this.removedHandlers != null) 
                    || ((this.changedHandlers != null) 
                    || (this.changingHandlers != null))))) {
            args = new CollectionChangeArgs(System.ComponentModel.CollectionChangeAction.Remove, value);
        }
        if ((args != null)) {
            this.OnRemoving(args);
            // Removing handlers can redirect which element is removed by replacing it in the args.
            value = args.GetElement();
        }
        this.InnerList().Remove(value);
        if ((args != null)) {
            this.OnRemoved(args);
        }
    }
    #endregion
    
    /// <summary>Removes the element at the specified position.</summary>
    public virtual void RemoveAt(int index) {
        object tmp = null;
        CollectionChangeArgs args = null;
        if (((this.removingHandlers != null) 
                    || ((this.removedHandlers != null) 
                    || ((this.changedHandlers != null) 
                    || (this.changingHandlers != null))))) {
            // The element is read only when events will be raised. An out-of-range index throws
            // from the indexer here or from RemoveAt below, and in both cases no event has fired.
            tmp = this.InnerList()[index];
            args = new CollectionChangeArgs(System.ComponentModel.CollectionChangeAction.Remove, tmp);
        }

        if ((args != null)) {
            this.OnRemoving(args);
        }

        // Do the operation.
        this.InnerList().RemoveAt(index);

        if ((args != null)) {
            this.OnRemoved(args);
        }
    }
    
    /// <summary>Remove all of the elements from this array.</summary>
    public virtual void Clear() {
        // Clearing an empty collection raises nothing.
        if ((this.Count == 0)) {
            return;
        }

        // See if we need to fire events.
        if (((this.removedHandlers == null) 
                    && ((this.removingHandlers == null) 
                    && ((this.changedHandlers == null) 
                    && (this.changingHandlers == null))))) {
            this.InnerList().Clear();
            return;
        }

        // A snapshot is taken because the list is emptied before any event fires. Removing
        // handlers therefore see an already empty collection, and they receive each item only
        // through the args.
        System.Collections.ArrayList theArrayList = new System.Collections.ArrayList(this.InnerList());

        // Delete everything.
        this.InnerList().Clear();
        // Send events for all items removed.
        if (((this.removingHandlers != null) 
                    || (this.changingHandlers != null))) {
            // All Removing events fire, in original order, before any Removed event. Three items
            // give Removing×3 and then Removed×3.
            for (int index = 0; (index < theArrayList.Count); index++) {
                // Create args.
                CollectionChangeArgs args2 = new CollectionChangeArgs(System.ComponentModel.CollectionChangeAction.Remove, theArrayList[index]);
                this.OnRemoving(args2);
            }
        }
        if (((this.removedHandlers != null) 
                    || (this.changedHandlers != null))) {
            for (int index = 0; (index < theArrayList.Count); index++) {
                // Create args.
                CollectionChangeArgs args2 = new CollectionChangeArgs(System.ComponentModel.CollectionChangeAction.Remove, theArrayList[index]);
                this.OnRemoved(args2);
            }
        }
    }
    
    /// <summary>Copies all the elements to the specified one-dimensional array.</summary>
    void System.Collections.ICollection.CopyTo(System.Array array, int index) {
        this.InnerList().CopyTo(array, index);
    }
    
    /// <summary>Suspends the change notifications.</summary>
    public void BeginUpdate() {
        // Calls nest. Notifications resume only after EndUpdate has been called once for every
        // BeginUpdate.
        this.suspendCount = (this.suspendCount + 1);
    }
    
    /// <summary>Resumes the change notifications that were previously suspended with BeginUpdate.</summary>
    public void EndUpdate() {
        this.suspendCount = (this.suspendCount - 1);
        // Surplus EndUpdate calls are clamped at zero, so an unmatched EndUpdate cannot make a
        // later BeginUpdate ineffective.
        if ((this.suspendCount < 0)) {
            this.suspendCount = 0;
        }
    }
}
