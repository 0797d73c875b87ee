/*
 * Represents one entity chosen inside a chain of nested block references. It draws the entity
 * grayed out, with a toned-down selection colour when there are no parents, and restores every
 * render setting it changed afterwards. For selection drawing it uses a white wireframe colour.
 * Selectable is true, but every frustum and screen-polygon test returns false, so box and polygon
 * selection never pick it.
 */
using System.Collections.Generic;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using static devDept.Eyeshot.Environment;
using devDept.Geometry;
using devDept.Graphics;
using System.Linq;
using System.Drawing;

internal sealed class SelectedBlockEntity : nt
{
  public SelectedBlockEntity(Stack<BlockReference> res, Transformation dxftra, string r, Entity ent)
    : base(res, dxftra, r, ent)
  {
    gpo = ent;
    // Stack's constructor pushes items in enumeration order, which is top first, so reversing
    // first yields an independent copy with the same top element as res.
    gpp = new Stack<BlockReference>(res.Reverse());
    gqe(gpo);
  }

  public SelectedBlockEntity(Stack<BlockReference> res, Transformation dxftra, string r, IList<Entity> ent)
    : base(res, dxftra, r, ent)
  {
    // Takes the first entity, so the list must not be empty. Unlike the other constructor, this
    // one keeps the caller's stack itself rather than a copy.
    gpo = ent[0];
    gpp = res;
    gqe(gpo);
  }

  #region Override methods

  public override bool Selectable { get { return true; } }

  protected internal override void Draw<T>(T vars, drawCallback<T> zoomFit)
  {
    // Four settings are saved before they are changed and restored after base.Draw.
    bool oldAccurateTransparency = vars.Environment.AccurateTransparency;
    vars.Environment.AccurateTransparency = false;

    bool oldForceGray = vars.GfxParams.ForceGray;
    vars.GfxParams.ForceGray = true;

    Color oldSelectionColor = vars.GfxParams.SelectionColor;
    Color oldSelectionDiffuse = vars.GfxParams.SelectionMaterial.Diffuse;

    // The selection colour is swapped only when the parent list is empty, and the same check
    // decides whether it is restored.
    if (vars.GfxParams.Parents.Count == 0)
    {
      vars.GfxParams.SelectionColor = vars.Environment.ComputeNonCurrentEntityColor(null, vars.GfxParams.SelectionColor, false);
      vars.GfxParams.SelectionMaterial.Diffuse = vars.GfxParams.SelectionColor;
    }

    base.Draw(vars, zoomFit);

    if (vars.GfxParams.Parents.Count == 0)
    {
      vars.GfxParams.SelectionColor = oldSelectionColor;
      vars.GfxParams.SelectionMaterial.Diffuse = oldSelectionDiffuse;
    }

    vars.GfxParams.ForceGray = oldForceGray;
    vars.Environment.AccurateTransparency = oldAccurateTransparency;
  }

  protected internal override void DrawForSelection<T>(DrawForSelectionParams<T> vars, drawForSelectionCallback<T> zoomFitSel)
  {
    var oldSuspendSetColorForSelection = vars.Environment.SuspendSetColorForSelection;
    // Colour changes for selection are suspended while the white wireframe colour set here is in
    // force, and the flag is restored after the base call.
    vars.Environment.SuspendSetColorForSelection = true;
    vars.Environment.renderContext.SetColorWireframe(Color.White, false);
    base.DrawForSelection(vars, zoomFitSel);
    vars.Environment.SuspendSetColorForSelection = oldSuspendSetColorForSelection;
  }

  protected internal override bool IsCrossing(FrustumParams p)
  {
    return false;
  }

  protected internal override bool IsCrossingScreenPolygon(ScreenPolygonParams p)
  {
    return false;
  }

  protected internal override bool AllVerticesInFrustum(FrustumParams p)
  {
    return false;
  }

  protected internal override bool AllVerticesInScreenPolygon(ScreenPolygonParams p)
  {
    return false;
  }

  protected internal override bool InsideOrCrossingScreenPolygon(ScreenPolygonParams p)
  {
    return false;
  }

  internal override bool __n5dd6185e0290485f4090e3f5(FrustumParams p)
  {
    return false;
  }

  internal override bool __n9eee38ac8c054b86633afc84(ScreenPolygonParams p)
  {
    return false;
  }

  #endregion
}
