/*
 * Wraps a 2D texture so it can serve as an environment map, loaded from raw bytes, a GDI image or
 * a WPF image source, or left empty. Enable binds it to the environment texture unit and Disable
 * closes it through the render context. IsEnvironmentMap returns true in every case.
 */
using devDept.Graphics;
using devDept.Eyeshot.Control;
using devDept.Geometry;
using SharpDX.DXGI;
using SharpDX.Direct3D11;

using Device = SharpDX.Direct3D11.Device;
using DeviceContext = SharpDX.Direct3D11.DeviceContext;
using BlendStateDescription = SharpDX.Direct3D11.BlendStateDescription;
using BlendState = SharpDX.Direct3D11.BlendState;
using DepthStencilStateDescription = SharpDX.Direct3D11.DepthStencilStateDescription;
using DepthStencilState = SharpDX.Direct3D11.DepthStencilState;

sealed class EnvironmentTexture : D3DTexture2D, IEnvironment {
    public EnvironmentTexture(byte[] textureData) {
        SetImage(textureData);
    }

    /// <summary>
    /// The GDI image goes through jau with false as its second argument; the WPF source uses the
    /// one-argument jau overload.
    /// </summary>
    public EnvironmentTexture(System.Drawing.Image image) {
        jau(image, false);
    }

    public EnvironmentTexture(System.Windows.Media.ImageSource image) {
        jau(image);
    }

    public EnvironmentTexture(){

    }

    public bool IsEnvironmentMap() {
        return (true);
    }

    public void Enable(RenderContextBase renderContextBase, float intensity) {
        SetTextureInternal(renderContextBase, textureUnitType.environment);
    }

    public void Disable(RenderContextBase renderContextBase) {
        renderContextBase.CloseTexture(this, false);
    }
}
