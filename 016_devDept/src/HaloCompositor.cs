/*
 * Supplies the Direct3D 11 side of halo selection compositing on top of
 * HaloSelectionCompositingBase. It allocates a colour texture and a depth texture of the given
 * size, builds or reuses a cached shader program, fills a SpriteLayoutData block with halo widths,
 * colours and texture size, clears both textures and binds them as the render target. InitShaders
 * succeeds only on a D3DRenderContext whose renderer major version is at least 10. The other
 * overrides cast ParentRenderContext to D3DRenderContext directly. Update and SetTarget read
 * _texColor and _texDepth, so InitTargets must have created them first.
 */
using System;
using System.Drawing;
using devDept.Graphics;
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.DXGI;

internal sealed class HaloCompositor : HaloSelectionCompositingBase
{
    public HaloCompositor()
    {
    }

    protected override bool InitTargets(Size size)
    {
        D3DRenderContext d3DRenderContext = (D3DRenderContext)ParentRenderContext;

        // Any previous textures are released before being replaced, so a resize does not keep the
        // old allocations. The null-conditional calls make the first call work.
        _texColor?.Dispose();

        _texDepth?.Dispose();
        _texColor = new D3DTexture2D();
        _texDepth = new D3DTextureDepth();
        _texColor.AllocateMemory(ParentRenderContext, true, size.Width, size.Height, default(textureFilteringFunctionType), default(textureFilteringFunctionType), false, false, IntPtr.Zero, false);
        _texDepth.AllocateMemory(ParentRenderContext, true, size.Width, size.Height, default(textureFilteringFunctionType), default(textureFilteringFunctionType), false, false, IntPtr.Zero, false);
        // The base runs after the new textures exist.
        base.InitTargets(size);
        return true;
    }

    protected override bool InitShaders()
    {
        if (!(ParentRenderContext is D3DRenderContext))
        {
            return false;
        }

        if (ParentRenderContext.RendererVersion.Major < 10)
        {
            return false;
        }

        // A program already cached on this render context under the same key is reused, so
        // compositors sharing a context compile it only once.
        if (ParentRenderContext.Shaders.ContainsKey((shaderType)20))
        {
            Shader = ParentRenderContext.Shaders[(shaderType)20];
            return true;
        }

        D3DRenderContext d3DRenderContext = (D3DRenderContext)ParentRenderContext;
        ge shaderHolder = new ge();
        // The vertex layout has three elements: two of three floats and one of two floats.
        // AppendAligned places each element right after the previous one.
        shaderHolder.Shader = new ShaderProgram<MatrixTransformBlock, SpriteLayoutData>(d3DRenderContext.iqg, d3DRenderContext.iqw, ResourceStrings.GetString(-579232), new InputElement[]
        {
            new InputElement(ResourceStrings.GetString(-578927), 0, Format.R32G32B32_Float, 0, 0),
            new InputElement(ResourceStrings.GetString(-578942), 0, Format.R32G32B32_Float, InputElement.AppendAligned, 0),
            new InputElement(ResourceStrings.GetString(-578883), 0, Format.R32G32_Float, InputElement.AppendAligned, 0)
        }, new ConstantBufferSlots(0, -1), new ConstantBufferSlots(-1, 1), false);
        Shader = shaderHolder;
        // Caching here makes later InitShaders calls take the early return above.
        d3DRenderContext.Shaders.Add((shaderType)20, Shader);

        return true;
    }

    internal protected override void Update(System.Drawing.Color innerColor, System.Drawing.Color outerColor, System.Drawing.Color fillColorFront, System.Drawing.Color fillColorBack, int widthW, int widthHP0)
    {
        // The base runs first. The layout below reads the HaloWidthPolygons, HaloWidthWires and
        // colour properties rather than the arguments.
        base.Update(innerColor, outerColor, fillColorFront, fillColorBack, widthW, widthHP0);

        // Colours are converted from 0–255 bytes to 0–1 floats. Size holds the reciprocal of the
        // texture size, for example (0.00125, 0.00167) for 800x600, which is one pixel's width and
        // height in 0–1 texture coordinates.
        SpriteLayoutData layout = new SpriteLayoutData()
        {
            Columns = HaloWidthPolygons,
            Rows = HaloWidthWires,
            dje_zRSYHEAR6_ejd = new Vector2(_texColor.Size.Width, (float)_texColor.Size.Height),
            Size = new Vector2(1f / (float)_texColor.Size.Width, 1f / (float)_texColor.Size.Height),
            Color0 = new Vector4(HaloInnerColor.R / 255f, HaloInnerColor.G / 255f, HaloInnerColor.B / 255f, HaloInnerColor.A / 255f),
            Color1 = new Vector4(HaloOuterColor.R / 255f, HaloOuterColor.G / 255f, HaloOuterColor.B / 255f, HaloOuterColor.A / 255f),
            Color2 = new Vector4(FillColorFront.R / 255f, FillColorFront.G / 255f, FillColorFront.B / 255f, FillColorFront.A / 255f),
            Color3 = new Vector4(FillColorBack.R / 255f, FillColorBack.G / 255f, FillColorBack.B / 255f, FillColorBack.A / 255f)
        };
        ((RenderContext)(object)ParentRenderContext).jab.cdf = layout;
    }

    protected override void ClearForInit()
    {
        // Clearing is skipped until both textures exist.
        if (_texColor != null && _texDepth != null)
        {
            D3DRenderContext obj = (D3DRenderContext)(object)ParentRenderContext;
            if (_texColor is D3DTexture2D d3DTexture2D)
            {
                obj.iqq.ClearRenderTargetView(d3DTexture2D.iuh, ((D3DRenderContext)(object)ParentRenderContext).isz(HaloSelectionCompositingBase.ClearColor));
            }

            if (_texDepth is D3DTextureDepth d3DTextureDepth)
            {
                // The depth is reset to 1.0, the far end of the default Direct3D depth range, so
                // any drawn fragment passes a less-than depth test. The stencil value is 0.
                obj.iqq.ClearDepthStencilView(d3DTextureDepth.iuq, SharpDX.Direct3D11.DepthStencilClearFlags.Depth, 1f, 0);
            }
        }
    }

    internal protected override void SetTarget()
    {
        D3DRenderContext d3DRenderContext = (D3DRenderContext)(object)ParentRenderContext;
        d3DRenderContext.itk();
        // Binds the colour texture's view and the depth texture's view together. The casts require
        // that InitTargets created these Direct3D types.
        d3DRenderContext.__n0891d56f2d27f37f82da7bbc(new devDept.Graphics.D3DRenderContext.sf(((D3DTexture2D)(object)_texColor).iuh, ((D3DTextureDepth)(object)_texDepth).iuq));
    }
}
