/*
 * Provides a WPF element base that records whether it has been disposed and reports changes
 * through a direct routed PropertyChanged event. Raising that event is gated by the static
 * RaiseEvents flag, which starts false and is shared by every instance.
 * ObservableCollectionPropertyChanged serves as a collection-change handler: added items become
 * this element's logical and visual children, removed items are detached, and when the sender is a
 * ToolBar each button's own PropertyChanged is forwarded as a change of that toolbar. Every
 * collection change ends with a PropertyChanged whose source is this element.
 */
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Abstract class that explicitly implements IDisposable.
    /// </summary>
    [DesignTimeVisible(false)]
    public abstract class DisposableBase : FrameworkElement, IDisposable
    {
        private bool disposed;
        /// <summary>
        /// Gets whether this object is Disposed.
        /// </summary>
        [Browsable(false)]
        public bool Disposed
        {
            get { return disposed; }
        }
        /// <summary>
        /// Lets internal code set the flag directly, including back to false, without going through
        /// Dispose.
        /// </summary>
        internal void SetDisposed(bool value) { disposed = value; }

        /// <summary>
        /// Dispose method. Don't forget to perform in dispose:  foreach (XXX x in List)  x.Dispose();
        /// </summary>
        virtual public void Dispose()
        {
            // Overrides must call this base method, or Disposed stays false after disposal.
            disposed = true;
        }

        #region Events management
        /// <summary>
        /// Identifies the <see cref="PropertyChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent PropertyChangedEvent = EventManager.RegisterRoutedEvent("PropertyChanged",
            RoutingStrategy.Direct, typeof(UIRoutedEventHandler), typeof(DisposableBase));

        /// <summary>
        /// Occurs when property changed.
        /// </summary>
        public event UIRoutedEventHandler PropertyChanged
        {
            add { AddHandler(PropertyChangedEvent, value); }
            remove { RemoveHandler(PropertyChangedEvent, value); }
        }

        /// <summary>
        /// Static, so one switch enables or silences PropertyChanged for all instances at once.
        /// </summary>
        internal static bool RaiseEvents = false;
        /// <summary>
        /// Keeps the exact delegate subscribed to each button, because unsubscribing needs the same
        /// instance the lambda created on Add.
        /// </summary>
        private readonly Dictionary<ToolBarButton, UIRoutedEventHandler> toolBarButtonHandlers = new Dictionary<ToolBarButton, UIRoutedEventHandler>();
        /// <summary>
        /// This method must be called after the update of any property of any nested class in every 'set' of any property in our custom controls.
        /// </summary>
        protected virtual void RaisePropertyChangedEvent(object source, DependencyProperty property)
        {
            // While RaiseEvents is false the call does nothing and no routed event is created.
            if (!RaiseEvents) return;

            UIRoutedEventArgs args = new UIRoutedEventArgs(PropertyChangedEvent, source, property);
            RaiseEvent(args);
        }

        protected internal void ObservableCollectionPropertyChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ToolBar tb = null;
            if (sender is ToolBar)
                tb = (ToolBar)sender;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Each new item is cast to Visual, so an item of any other type throws
                    // InvalidCastException.
                    foreach (System.Windows.Media.Visual child in e.NewItems)
                    {
                        // Only items without a parent are adopted, so an item already owned
                        // elsewhere is not taken over.
                        if (LogicalTreeHelper.GetParent(child) == null)
                            AddLogicalChild(child);
                        if (System.Windows.Media.VisualTreeHelper.GetParent(child) == null)
                            AddVisualChild(child);
                        if (tb != null)
                        {
                            // The lambda captures the toolbar, so the forwarded event names the
                            // toolbar as its sender rather than the button.
                            UIRoutedEventHandler handler = (s, a) => { OnToolBarPropertyChanged(tb, a); };
                            // Items of a ToolBar must be ToolBarButton, or this cast throws.
                            toolBarButtonHandlers[(ToolBarButton)child] = handler;
                            ((ToolBarButton)child).PropertyChanged += handler;
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (System.Windows.Media.Visual child in e.OldItems)
                    {
                        // Removal is unconditional here, unlike Add, which checks the parent
                        // first.
                        RemoveLogicalChild(child);
                        RemoveVisualChild(child);
                        UIRoutedEventHandler handler;
                        // Handlers are looked up rather than rebuilt, since a new lambda would not
                        // match the subscribed one.
                        if (tb != null && toolBarButtonHandlers.TryGetValue((ToolBarButton)child, out handler))
                        {
                            ((ToolBarButton)child).PropertyChanged -= handler;
                            toolBarButtonHandlers.Remove((ToolBarButton)child);
                        }
                    }
                    // Replace, Move and Reset fall through the switch and change no children, but
                    // still raise the event below.
                    break;
            }

            // The null property says only that the collection changed, not which property did.
            RaisePropertyChangedEvent(this, null);
        }

        internal void OnToolBarPropertyChanged(object sender, UIRoutedEventArgs e)
        {
            // Re-raises a button change with the toolbar as source and the button's property, so
            // listeners see it as a toolbar change.
            if (sender is ToolBar)
                RaisePropertyChangedEvent((ToolBar)sender, e.Property);
        }
        #endregion
    }
}
