using System;
using System.Collections.Generic;
using System.ComponentModel;

/// <summary>
/// Tells listeners what changed. A change is raised by the innermost object and passed up
/// through its owners: each owner pushes the child onto <see cref="GetComponents"/> and puts the
/// child's property name in front of <see cref="PropertyName"/>, so the listener gets the path.
/// </summary>
internal sealed class ChangeArgs : EventArgs
{
    private readonly Stack<object> components = new Stack<object>();

    public ChangeArgs(string propertyName, object component)
        : this(propertyName, component, null, CollectionChangeAction.Refresh)
    {
    }

    /// <summary>
    /// A change of the collection entry key, made by action.
    /// </summary>
    public ChangeArgs(string propertyName, object component, string key, CollectionChangeAction action)
    {
        PropertyName = propertyName;
        components.Push(component);
        Key = key;
        Action = action;
    }

    /// <summary>
    /// Gets the path of the changed property, outermost first, separated by dots.
    /// </summary>
    public string PropertyName { get; private set; }

    /// <summary>
    /// Gets the collection key changed, or null for a property change.
    /// </summary>
    public string Key { get; private set; }

    public CollectionChangeAction Action { get; private set; }

    /// <summary>
    /// Gets the objects the change passed through, the outermost on top.
    /// </summary>
    public Stack<object> GetComponents()
    {
        return components;
    }

    /// <summary>
    /// Puts the name of the child the change came through in front of the property path.
    /// </summary>
    public void ChildPropertyName(string name)
    {
        PropertyName = string.IsNullOrEmpty(PropertyName) ? name : name + "." + PropertyName;
    }
}
