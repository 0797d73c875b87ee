/*
 * Wraps an Image as a linearly filtered 2D texture that also serves as an environment. Enable
 * binds it to the secondary texture unit, Disable closes it on the render context, and IsActive is
 * always true.
 */
using System.Drawing;

internal sealed class ImageTexture : devDept.Graphics.D3DTexture2D, devDept.Graphics.IEnvironment
{
    public ImageTexture(devDept.Graphics.RenderContextBase rc, Image texture)
    {
        ahym(texture, false);
        base.Load(rc, devDept.Graphics.textureFilteringFunctionType.Linear, devDept.Graphics.textureFilteringFunctionType.Linear, true, true, true);
    }

    public ImageTexture()
    {
    }

    public bool IsActive()
    {
        return true;
    }

    public void Enable(devDept.Graphics.RenderContextBase rc, float reflectivity)
    {
        base.SetTextureInternal(rc, devDept.Graphics.TextureBase.textureUnitType.secondary);
    }

    public void Disable(devDept.Graphics.RenderContextBase rc)
    {
        rc.CloseTexture(this, false);
    }
}
