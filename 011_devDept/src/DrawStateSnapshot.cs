/*
 * Saves the drawing state of a DrawEntitiesParams when built and writes it back with Restore, so
 * code can change transformation, entity list, attributes and flags and then put them back.
 * Attributes are cloned on capture, so later edits to the live attributes leave the saved copy
 * alone. The entity list is kept as the same object, so changes to its contents are not undone.
 */
using System.Collections.Generic;
internal sealed class DrawStateSnapshot {
    public devDept.Geometry.Transformation SavedTransform;
    public IList<devDept.Eyeshot.Entities.Entity> SavedEntities;
    public devDept.Eyeshot.Environment.GfxAttributes SavedAttributes;
    public bool SavedParentSelected;
    public bool SavedParentIsolated;
    public bool SavedParentForceGray;
    public bool SavedForceGray;
    public bool SavedSimplify;
    public float SavedScreenToWorld;
    public bool SavedInScope;
    public DrawStateSnapshot(devDept.Eyeshot.Control.Workspace.DrawEntitiesParams a) {
        SavedInScope = a.InScope;
        this.SavedTransform = a.DrawParams.Transformation;
        this.SavedEntities = a.entList;
        this.SavedAttributes = (devDept.Eyeshot.Environment.GfxAttributes)a.DrawParams.Attributes.Clone();
        this.SavedParentSelected = a.DrawParams.ParentSelected;
        this.SavedParentIsolated = a.DrawParams.ParentIsolated;
        this.SavedParentForceGray = a.DrawParams.ParentForceGray;
        this.SavedForceGray = a.DrawParams.ForceGray;
        this.SavedSimplify = a.simplify;
        this.SavedScreenToWorld = a.DrawParams.ScreenToWorld;
    }

    public void Restore(devDept.Eyeshot.Control.Workspace.DrawEntitiesParams a) {
        a.InScope = SavedInScope;
        a.DrawParams.Transformation = SavedTransform;
        a.DrawParams.ParentSelected = SavedParentSelected;
        a.DrawParams.ParentIsolated = SavedParentIsolated;
        a.DrawParams.ParentForceGray = SavedParentForceGray;
        a.DrawParams.ForceGray = SavedForceGray;
        a.entList = SavedEntities;
        // The saved clone itself is handed back, not a fresh copy, so restoring twice from one
        // snapshot shares one attributes object.
        a.DrawParams.Attributes = SavedAttributes;
        a.simplify = SavedSimplify;
        a.DrawParams.ScreenToWorld = SavedScreenToWorld;
    }
}
