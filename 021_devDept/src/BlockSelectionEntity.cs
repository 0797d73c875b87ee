/*
 * Wraps a block instance so it is drawn as a selection highlight that region selection ignores.
 * Both constructors keep the first source entity, a parent stack and a bool array of length count,
 * then call InitializeFrom on that entity. Draw and DrawForSelection each change render settings
 * around the base call and restore the saved ones afterwards. Every crossing and enclosure test
 * returns false, so only the base drawing and picking paths reach this entity.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Environment = devDept.Eyeshot.Environment;

internal sealed class BlockSelectionEntity : BlockInstance
{
    public BlockSelectionEntity(Stack<BlockReference> parents, Transformation transformation, string blockName, Entity entity, int count)
        : base(parents, transformation, blockName, entity, count)
    {
        sourceEntity = entity;
        // Enumerating a stack runs from top to bottom, so reversing that order and pushing each
        // item builds a separate stack with the same top element; later pushes or pops on the
        // caller's stack do not affect this one.
        blockReferenceStack = new Stack<BlockReference>(parents.Reverse());
        processedFlags = new bool[count];
        InitializeFrom(sourceEntity);
    }

    public BlockSelectionEntity(Stack<BlockReference> parents, Transformation transformation, string blockName, IList<Entity> entities, int count)
        : base(parents, transformation, blockName, entities, count)
    {
        sourceEntity = entities[0];
        // Unlike the single-entity constructor, this keeps the caller's stack object itself, so
        // any later change to that stack is seen here as well.
        blockReferenceStack = parents;
        processedFlags = new bool[count];
        InitializeFrom(sourceEntity);
    }

    public override bool Selectable
    {
        get { return true; }
    }

    protected internal override void Draw<T>(T data, Environment.drawCallback<T> drawCallback)
    {
        bool accurateTransparency = data.Environment.AccurateTransparency;
        data.Environment.AccurateTransparency = false;

        bool forceGray = data.GfxParams.ForceGray;
        data.GfxParams.ForceGray = true;

        Color selectionColor = data.GfxParams.SelectionColor;
        Color selectionDiffuse = data.GfxParams.SelectionMaterial.Diffuse;

        // Only at top level, with no parents pushed, is the selection color replaced by the value
        // from ComputeNonCurrentEntityColor, and the material diffuse is set to match it.
        if (data.GfxParams.Parents.Count == 0)
        {
            data.GfxParams.SelectionColor = data.Environment.ComputeNonCurrentEntityColor(null, data.GfxParams.SelectionColor, false);
            data.GfxParams.SelectionMaterial.Diffuse = data.GfxParams.SelectionColor;
        }

        base.Draw(data, drawCallback);

        // The same check restores both colors; otherwise the shared GfxParams would keep the
        // replaced color for entities drawn after this one.
        if (data.GfxParams.Parents.Count == 0)
        {
            data.GfxParams.SelectionColor = selectionColor;
            data.GfxParams.SelectionMaterial.Diffuse = selectionDiffuse;
        }

        data.GfxParams.ForceGray = forceGray;
        data.Environment.AccurateTransparency = accurateTransparency;
    }

    protected internal override void DrawForSelection<T>(Environment.DrawForSelectionParams<T> data, Environment.drawForSelectionCallback<T> drawCallback)
    {
        bool suspendSetColor = data.Environment.SuspendSetColorForSelection;
        // Color changes stay suspended and the wireframe color is white for the base call;
        // afterwards only the suspend flag is restored.
        data.Environment.SuspendSetColorForSelection = true;
        data.Environment.renderContext.SetColorWireframe(Color.White, false);

        base.DrawForSelection(data, drawCallback);

        data.Environment.SuspendSetColorForSelection = suspendSetColor;
    }

    protected internal override bool IsCrossing(FrustumParams data)
    {
        return false;
    }

    protected internal override bool IsCrossingScreenPolygon(ScreenPolygonParams data)
    {
        return false;
    }

    protected internal override bool AllVerticesInFrustum(FrustumParams data)
    {
        return false;
    }

    protected internal override bool AllVerticesInScreenPolygon(ScreenPolygonParams data)
    {
        return false;
    }

    protected internal override bool InsideOrCrossingScreenPolygon(ScreenPolygonParams data)
    {
        return false;
    }

    internal override bool IsCrossingFrustumCore(FrustumParams data)
    {
        return false;
    }

    internal override bool IsCrossingScreenPolygonCore(ScreenPolygonParams data)
    {
        return false;
    }
}
