/*
 * Carries a CollectionChangeAction and the element it concerns as event data, read and changed
 * only through Get/Set method pairs; the parameterless constructor leaves the element null and the
 * action at its enum default.
 */
using System;
using System.ComponentModel;

internal sealed class CollectionChangeEventArgs : EventArgs
{
    private object element;
    private CollectionChangeAction action;

    public CollectionChangeEventArgs()
    {
    }

    public CollectionChangeEventArgs(CollectionChangeAction action, object element)
    {
        this.element = element;
        this.action = action;
    }

    public object GetElement()
    {
        return element;
    }

    public void SetElement(object value)
    {
        element = value;
    }

    public CollectionChangeAction GetAction()
    {
        return action;
    }

    public void SetAction(CollectionChangeAction value)
    {
        action = value;
    }
}
