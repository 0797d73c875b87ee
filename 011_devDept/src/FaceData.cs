/*
 * Holds three lists: points, geometry entries and model wrappers. Callers read or replace them
 * through getter and setter pairs. The constructor starts each list empty, so the getters return
 * non-null lists unless a setter is given null.
 */
using System.Collections.Generic;

internal sealed class FaceData
{
    private List<HomogeneousPoint> entities;

    private List<GeometryEntry> relations;

    private List<ModelWrapper> markers;

    public FaceData()
    {
        this.entities = new List<HomogeneousPoint>();
        this.relations = new List<GeometryEntry>();
        this.markers = new List<ModelWrapper>();
    }

    /// <summary>
    /// Returns the stored list itself, not a copy, so a caller's changes show up in this object.
    /// </summary>
    public List<HomogeneousPoint> GetEntities()
    {
        return this.entities;
    }

    public List<GeometryEntry> GetRelations()
    {
        return this.relations;
    }

    public void SetRelations(List<GeometryEntry> value)
    {
        this.relations = value;
    }

    public List<ModelWrapper> GetMarkers()
    {
        return markers;
    }

    public void SetEntities(List<HomogeneousPoint> value)
    {
        this.entities = value;
    }

    public void SetMarkers(List<ModelWrapper> value)
    {
        this.markers = value;
    }

    /// <summary>Adds the faces to the markers.</summary>
    public void AddItems(List<ModelWrapper> items)
    {
        // List.AddRange appends in order and throws if items is null or if markers was replaced
        // with null.
        this.markers.AddRange(items);
    }
}
