using System;
using System.Linq;
using devDept.Graphics;

/// <summary>
/// Implements the abstract <see cref="D3DTexture"/> class as a one-dimensional texture built from an array of colors.
/// </summary>
internal sealed class ColorRampTexture : D3DTexture
{
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ColorRampTexture"/> class. 
    /// </summary>
    /// <param name="colors">An array of colors to construct the texture.</param>
    public ColorRampTexture(System.Drawing.Color[] colors) : base()
    {
        // Colors are stored as bitmap bytes here; the GPU texture is created only when Load is
        // called.
        Bitmap = BitmapFromColors(colors);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ColorRampTexture"/> class.
    /// </summary>
    /// <param name="context">The <see cref="RenderContextBase">RenderContext</see> where this texture is defined.</param>
    /// <param name="colors">Array of <see cref="System.Drawing.Color"/> .</param>
    public ColorRampTexture(RenderContextBase context, System.Drawing.Color[] colors, textureFilteringFunctionType minificationFunction = textureFilteringFunctionType.LinearMipmapLinear, textureFilteringFunctionType magnificationFunction = textureFilteringFunctionType.LinearMipmapLinear, bool flip = true) : this(colors)
    {
    }

    #endregion

    #region Methods

    /// <summary>Loads the texture from previously created texture data.</summary>
    /// <param name="rc">Current rendering context.</param>
    /// <param name="image">The image data to be loaded as texture.</param>
    /// <param name="minificationFunction">This function is used when the pixel being textured maps to an area greater than one texture element.</param>
    /// <param name="magnificationFunction">This function is used when the pixel being textured maps to an area less than or equal to one texture element.</param>
    /// <param name="mipmapping">Use mipmapping</param>
    /// <param name="horizontalWrapMode">The wrapping mode for texture coordinates outside the 0.0 - 1.0 range on X axis.</param>
    /// <param name="verticalWrapMode">The wrapping mode for texture coordinates outside the 0.0 - 1.0 range on Y axis.</param>
    public override void Load
    (
      RenderContextBase rc,
      byte[] image,
      textureFilteringFunctionType minificationFunction,
      textureFilteringFunctionType magnificationFunction = textureFilteringFunctionType.Linear,
      bool mipmapping = true,
      bool horizontalWrapMode = true,
      bool verticalWrapMode = true,
      bool depthWrapMode = true,
      bool depthCompareFunction = false)
    {
        // Null image is ignored and the existing texture stays as it was.
        if (image == null) return;

        Bitmap = image;
        using (var bmp = devDept.Geometry.UtilityEx.ConvertBytesToImage(image))
        {
            BitmapSetup(rc, bmp, minificationFunction, magnificationFunction, mipmapping, horizontalWrapMode, verticalWrapMode);
        }
    }

    public override void Load(RenderContextBase rc, System.Drawing.Bitmap bmp, textureFilteringFunctionType minificationFunction, textureFilteringFunctionType magnificationFunction = textureFilteringFunctionType.Linear, bool mipmapping = true, bool horizontalWrapMode = true, bool verticalWrapMode = true, bool depthWrapMode = true, bool depthCompareFunction = false)
    {
        if (bmp == null) return;

        Bitmap = devDept.Geometry.UtilityEx.ConvertImageToBytes(bmp);
        BitmapSetup(rc, bmp, minificationFunction, magnificationFunction, mipmapping,
            horizontalWrapMode, verticalWrapMode);
    }

    private void BitmapSetup(RenderContextBase rc, System.Drawing.Bitmap bmp, textureFilteringFunctionType minificationFunction, textureFilteringFunctionType magnificationFunction, bool mipmapping, bool horizontalWrapMode, bool verticalWrapMode)
    {
        // Alpha is forced to 255, so the first pixel is stored as opaque.
        FirstPixelColor = System.Drawing.Color.FromArgb(255, bmp.GetPixel(0, 0));

#pragma warning disable CS0618
        var d2DContext = (D3DRenderContext)rc;
        var d3dDevice = d2DContext.iqg;
        // Old GPU resources are freed before new ones are made; on a minimized WinForms control,
        // flushing makes the release happen right away.
        if (iun != null)
        {
            FreeResources();
            if (rc is D3DRenderContextWF && rc.IsControlMinimized) d3dDevice.ImmediateContext.Flush();
        }

        // Only the width is used; the texture is one pixel tall and reads the first row from
        // Scan0.
        var pixels = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        CheckTextureSize(d2DContext, new System.Drawing.Size(pixels.Width, 1));

        iun = new SharpDX.Direct3D11.Texture1D(d3dDevice, new SharpDX.Direct3D11.Texture1DDescription
        {
            Width = pixels.Width,
            ArraySize = 1,
            BindFlags = SharpDX.Direct3D11.BindFlags.ShaderResource,
            Format = SharpDX.DXGI.Format.B8G8R8A8_UNorm,
            MipLevels = 1
        }, new[] { new SharpDX.DataBox(pixels.Scan0, pixels.Stride, 0) });

        iuo = new SharpDX.Direct3D11.ShaderResourceView(d3dDevice, iun);

        // Unlocking comes after the texture is created because the data box points into the locked
        // bits.
        bmp.UnlockBits(pixels);

        var filter = D3DTexture.ToSharpDxFilter(minificationFunction, magnificationFunction);
        // With mipmapping, every filter except point becomes anisotropic, and the sampler is built
        // with a maximum anisotropy of 16.
        if (mipmapping && filter != SharpDX.Direct3D11.Filter.MinMagMipPoint) filter = SharpDX.Direct3D11.Filter.Anisotropic;

        iup = d2DContext.itl(filter, horizontalWrapMode, verticalWrapMode, d3dDevice, 16f);
    }

    #endregion

    public override void AllocateMemory(RenderContextBase rc, bool monochromatic, int width, int height, textureFilteringFunctionType minificationFunction, textureFilteringFunctionType magnificationFunction, bool mipmapping, bool wrap, IntPtr data, bool dynamic)
    {
        throw new NotSupportedException();
    }
}
