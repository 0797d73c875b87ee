/*
 * Keeps the model's connectors keyed by ID and ties each one to the other model collections it
 * uses: its group, up to three annotation labels, and its start, end and mid endpoints. Attach
 * replaces each of those with the instance returned by the matching collection's Resolve. It then
 * adds the connector to that item's relation list. Remove takes the connector out of the same
 * lists before dropping it. While a connector is attached, the change handlers keep these
 * registrations in step when its ID, start, group or label is replaced.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Represents the <see cref="Connector"/> collection.
/// </summary>
public sealed class ConnectorCollection : ItemCollection<Connector>
{
    #region Constructors

    internal ConnectorCollection(ModelContext owner)
        : this(owner, null)
    {            
    }

    internal ConnectorCollection(ModelContext owner, string name)
        : base(owner, StringTable.Get(387515508), name)
    {            
    }
    
    #endregion
            
    #region Methods

    internal override Connector Attach(Connector connector, bool isLoading)
    {
        if (connector == null)
            throw new ArgumentNullException(StringTable.Get(387499472));

        // Returning the stored connector early keeps any relation list from getting the same
        // connector a second time.
        if (Contents.TryGetValue(connector.ID, out Connector item))
            return item;

        if (isLoading || string.IsNullOrEmpty(connector.Name))
            Owner.TableIndex(connector.GetNextFreeName(Owner.NameSystem));

        // The connector's own entry and relation list are created before any of its references are
        // resolved.
        Contents.Add(connector.ID, connector);
        Associates.Add(connector.ID, new RelationList());

        // Group, StartPoint, EndPoint and MidPoint are resolved without a null check, unlike the
        // three labels, so a connector needs all four set before it is attached.
        connector.Group = Owner.Groups.Resolve(connector.Group, isLoading);
        Owner.Groups.Associates[connector.Group.ID].Add(connector);

        // Each label is optional. Only a label that is set is resolved and gets the connector
        // added under its Key.
        if (connector.Label != null)
        {
            connector.Label = Owner.Annotations.Resolve(connector.Label, isLoading);
            Owner.Annotations.Associates[connector.Label.Key].Add(connector);
        }

        if (connector.StartLabel != null)
        {
            connector.StartLabel = Owner.Annotations.Resolve(connector.StartLabel, isLoading);
            Owner.Annotations.Associates[connector.StartLabel.Key].Add(connector);
        }

        if (connector.EndLabel != null)
        {
            connector.EndLabel = Owner.Annotations.Resolve(connector.EndLabel, isLoading);
            Owner.Annotations.Associates[connector.EndLabel.Key].Add(connector);
        }

        // Endpoint relation lists are indexed by ID, while annotation lists use Key.
        connector.StartPoint = Owner.Endpoints.Resolve(connector.StartPoint, isLoading);
        Owner.Endpoints.Associates[connector.StartPoint.ID].Add(connector);

        connector.EndPoint = Owner.Endpoints.Resolve(connector.EndPoint, isLoading);
        Owner.Endpoints.Associates[connector.EndPoint.ID].Add(connector);

        connector.MidPoint = Owner.Endpoints.Resolve(connector.MidPoint, isLoading);
        Owner.Endpoints.Associates[connector.MidPoint.ID].Add(connector);

        connector.Owner = this;

        // The four handlers must be subscribed here and detached in Remove, or later changes would
        // leave stale entries in the other collections' relation lists.
        connector.IdChanged += new ModelItem.ChangeHandler(OnIdChanged);
        connector.StartChanged += new Connector.StartChangedHandler(OnStartChanged);
        connector.EndChanged += new Connector.EndChangedHandler(OnEndChanged);
        connector.LabelChanged += new Connector.LabelChangedHandler(OnLabelChanged);

        Owner.Names.Add(connector.Name, connector);
        return connector;
    }

    /// <summary>
    /// Parameter validation inside.
    /// </summary>
    public override bool Remove(Connector connector)
    {
        if (connector == null)
            return false;

        if (!Contains(connector))
            return false;

        // While the connector is referenced or in use, Remove returns false without touching any
        // collection.
        if (connector.IsReferenced)
            return false;

        if (IsInUse(connector))
            return false;

        Owner.Names.Remove(connector.Name);

        // This mirrors the registrations made in Attach, so the group, annotation and endpoint
        // entries no longer list the removed connector.
        Owner.Groups.Associates[connector.Group.ID].Remove(connector);

        if (connector.Label != null)
            Owner.Annotations.Associates[connector.Label.Key].Remove(connector);

        if (connector.StartLabel != null)
            Owner.Annotations.Associates[connector.StartLabel.Key].Remove(connector);

        if (connector.EndLabel != null)
            Owner.Annotations.Associates[connector.EndLabel.Key].Remove(connector);

        Owner.Endpoints.Associates[connector.StartPoint.ID].Remove(connector);
        Owner.Endpoints.Associates[connector.EndPoint.ID].Remove(connector);
        Owner.Endpoints.Associates[connector.MidPoint.ID].Remove(connector);

        Associates.Remove(connector.ID);
        Contents.Remove(connector.ID);

        // The name is cleared only after Names.Remove above has used it.
        connector.Name = null;
        connector.Owner = null;            

        connector.IdChanged -= new ModelItem.ChangeHandler(OnIdChanged);
        connector.StartChanged -= new Connector.StartChangedHandler(OnStartChanged);
        connector.EndChanged -= new Connector.EndChangedHandler(OnEndChanged);
        connector.LabelChanged -= new Connector.LabelChangedHandler(OnLabelChanged);

        return true;
    }

    /// <summary>
    /// Parameter validation inside.
    /// </summary>
    public override bool Remove(string name)
    {
        return Remove(this[name]);
    }

    private void OnIdChanged(ModelItem sender, ChangedEventArgs<string> e)
    {
        // A new ID already held by another connector is rejected before anything changes.
        if (Contains(e.NewValue))
            throw new ArgumentException(StringTable.Get(387499493));

        Contents.Remove(sender.ID);
        Contents.Add(e.NewValue, (Connector)sender);

        List<Relation> relations = GetRelations(sender.ID);
        Associates.Remove(sender.ID);
        Associates.Add(e.NewValue, new RelationList());
        Associates[e.NewValue].Add(relations);
    }

    /// <summary>
    /// Moves the connector from the old endpoint's relation list to the resolved new one.
    /// e.NewValue is overwritten with the resolved endpoint, so the args carry the instance that
    /// the endpoint collection holds.
    /// </summary>
    private void OnStartChanged(ModelItem sender, ChangedEventArgs<Endpoint> e)
    {
        Owner.Endpoints.Associates[e.OldValue.ID].Remove(sender);
        e.NewValue = Owner.Endpoints.Resolve(e.NewValue);
        Owner.Endpoints.Associates[e.NewValue.ID].Add((IRelated)sender);
    }

    /// <summary>
    /// Does the same on the group collection: it unregisters the connector from the old group and
    /// registers it under the resolved new group, which it writes back into e.NewValue.
    /// </summary>
    private void OnEndChanged(ModelItem sender, ChangedEventArgs<Group> e)
    {
        Owner.Groups.Associates[e.OldValue.ID].Remove(sender);
        e.NewValue = Owner.Groups.Resolve(e.NewValue);
        Owner.Groups.Associates[e.NewValue.ID].Add((IRelated)sender);
    }

    /// <summary>
    /// Either side may be null: setting a label from nothing skips the removal, and clearing one
    /// skips the add.
    /// </summary>
    private void OnLabelChanged(ModelItem sender, ChangedEventArgs<Annotation> e)
    {
        if (e.OldValue != null)
            Owner.Annotations.Associates[e.OldValue.Key].Remove(sender);

        e.NewValue = Owner.Annotations.Resolve(e.NewValue);

        if (e.NewValue != null)
            Owner.Annotations.Associates[e.NewValue.Key].Add((IRelated)sender);
    }

    #endregion
}
