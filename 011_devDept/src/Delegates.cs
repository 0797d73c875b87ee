/// <summary>
/// Declares callback signatures for VBO rendering and for drawing one entity with its selection
/// state and wire attributes.
/// </summary>
internal delegate void VboRenderCallback(devDept.Graphics.RenderContextBase renderContext, devDept.Graphics.VBOParams parameters);

internal delegate void EntityDrawCallback(devDept.Eyeshot.DrawParams drawParams, devDept.Eyeshot.Entities.Entity entity, bool selected, devDept.Eyeshot.Environment.GfxAttributesWire attributes);
