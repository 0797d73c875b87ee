/*
 * Keeps type definitions keyed by type name rather than by their plain name. AttachItem replaces
 * the type's container with the canonical one and records the type as its dependent, attaches each
 * member and annotation through the model, links the type's declaration to this collection, and
 * registers both the type and its peer in the model's id map. RemoveItem reverses these steps for
 * writable, unreferenced types and unhooks all six handlers. Members and annotations added or
 * removed later are forwarded to the model's attach and detach methods, and container changes move
 * the dependent record.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Defines a collection of type definitions.
/// </summary>
public sealed class TypeCollection : ElementCollection<TypeDefinition>
{
    internal TypeCollection(ModelElement owner) : this(owner, null) { }

    internal TypeCollection(ModelElement owner, string elementName) : base(owner, EncodedStrings.Get(-1168253437), elementName) { }

    internal override TypeDefinition AttachItem(TypeDefinition item, bool dryAdd)
    {
        if (item == null)
            throw new ArgumentNullException(EncodedStrings.Get(-1168252981));

        TypeDefinition existing;
        // The type name is the key, and relations record their type dependencies under the same
        // key.
        if (items.TryGetValue(item.GetTypeName(), out existing))
            return existing;

        if (dryAdd || string.IsNullOrEmpty(item.GetId()))
            GetModel().SetIdCounter(item.AssignId(GetModel().GetIdCounter()));

        items.Add(item.GetTypeName(), item);

        dependencies.Add(item.GetTypeName(), new List<ModelItem>());

        // adds refs
        item.SetContainer(GetModel().GetContainers().AddItem(item.GetContainer()));
        GetModel().GetContainers().GetDependencies()[item.GetContainer().GetName()].Add(item);

        // Members and annotations receive the same dryAdd flag as the type itself.
        foreach (Member member in item.GetMembers())
            GetModel().AttachMember(member, item, dryAdd);

        foreach (Annotation annotation in item.GetAnnotations().Values)
            GetModel().AttachAnnotation(annotation, dryAdd);

        // The declaration is tied to this collection alongside the type.
        item.GetDeclaration().SetCollection(this);

        // connects event handlers
        item.AddNameChangedHandler(new NamedItem.NameChangedHandler(onNameChanged));
        item.AddContainerChangedHandler(new TypeDefinition.ContainerChangedHandler(onContainerChanged));
        item.AddMemberAddedHandler(new TypeDefinition.MemberAddedHandler(onMemberAdded));
        item.AddMemberRemovedHandler(new TypeDefinition.MemberRemovedHandler(onMemberRemoved));
        item.AddAnnotationAddedHandler(new TypeDefinition.AnnotationAddedHandler(onAnnotationAdded));
        item.AddAnnotationRemovedHandler(new TypeDefinition.AnnotationRemovedHandler(onAnnotationRemoved));

        // adds to root model
        GetModel().ItemsById.Add(item.GetId(), item);
        // The peer gets its own entry in the id map, so both the type and its peer can be looked
        // up by id.
        GetModel().ItemsById.Add(item.GetPeer().GetId(), item.GetPeer());

        return item;
    }

    public override bool RemoveItem(string key)
    {
        return RemoveItem(this[key]);
    }

    public override bool RemoveItem(TypeDefinition item)
    {
        if (item == null)
            return false;

        if (!Contains(item))
            return false;

        if (item.IsReadOnly())
            return false;

        if (dependencies[item.GetTypeName()].Count != 0)
            return false; // only unreferenced items can be removed

        // The container's dependent record is dropped first, then members and annotations are
        // detached, before any id is cleared.
        GetModel().GetContainers().GetDependencies()[item.GetContainer().GetName()].Remove(item);

        foreach (Member member in item.GetMembers())
            GetModel().DetachMember(member);

        foreach (Annotation annotation in item.GetAnnotations().Values)
            GetModel().DetachAnnotation(annotation);

        // removes from root model
        GetModel().ItemsById.Remove(item.GetId());
        GetModel().ItemsById.Remove(item.GetPeer().GetId());

        // removes refs
        dependencies.Remove(item.GetTypeName());
        items.Remove(item.GetTypeName());
        // The declaration's id, the type's id and the peer link are all reset, so a later reattach
        // starts without ids.
        item.GetDeclaration().SetId(null);
        item.GetDeclaration().SetCollection(null);
        item.SetId(null);
        item.SetPeer(null);

        // disconnects event handlers
        item.RemoveNameChangedHandler(new NamedItem.NameChangedHandler(onNameChanged));
        item.RemoveContainerChangedHandler(new TypeDefinition.ContainerChangedHandler(onContainerChanged));
        item.RemoveMemberAddedHandler(new TypeDefinition.MemberAddedHandler(onMemberAdded));
        item.RemoveMemberRemovedHandler(new TypeDefinition.MemberRemovedHandler(onMemberRemoved));
        item.RemoveAnnotationAddedHandler(new TypeDefinition.AnnotationAddedHandler(onAnnotationAdded));
        item.RemoveAnnotationRemovedHandler(new TypeDefinition.AnnotationRemovedHandler(onAnnotationRemoved));

        return true;
    }

    private void onNameChanged(NamedItem sender, ValueChangedEventArgs<string> e)
    {
        // Rekeys both maps from the name the sender still reports to the new name. A new name
        // already present throws.
        if (Contains(e.GetNewValue()))
            throw new ArgumentException(EncodedStrings.Get(-1168252964));

        items.Remove(sender.GetName());
        items.Add(e.GetNewValue(), (TypeDefinition)sender);

        List<ModelItem> l = dependencies[sender.GetName()];
        dependencies.Remove(sender.GetName());
        dependencies.Add(e.GetNewValue(), l);
    }

    private void onContainerChanged(TypeDefinition sender, ValueChangedEventArgs<Container> e)
    {
        // Moves the type from the old container's dependents to the new one's, handing the
        // canonical container back through the event args.
        GetModel().GetContainers().GetDependencies()[e.GetOldValue().GetName()].Remove(sender);
        e.SetNewValue(GetModel().GetContainers().AddItem(e.GetNewValue()));
        GetModel().GetContainers().GetDependencies()[e.GetNewValue().GetName()].Add(sender);
    }

    private void onMemberAdded(NamedItem sender, MemberEventArgs e)
    {
        // The dryAdd flag is true exactly when the added member has no id yet.
        GetModel().AttachMember(e.GetMember(), (TypeDefinition)sender, string.IsNullOrEmpty(e.GetMember().GetId()));
    }

    private void onMemberRemoved(NamedItem sender, MemberEventArgs e)
    {
        GetModel().DetachMember(e.GetMember());
    }

    private void onAnnotationAdded(TypeDefinition sender, AnnotationEventArgs e)
    {
        // As with members, dryAdd is true exactly when the annotation lacks an id.
        GetModel().AttachAnnotation(e.GetAnnotation(), string.IsNullOrEmpty(e.GetAnnotation().GetId()));
    }

    private void onAnnotationRemoved(TypeDefinition sender, AnnotationEventArgs e)
    {
        GetModel().DetachAnnotation(e.GetAnnotation());
    }
}
