using System;
using SharpDX;
using SharpDX.DXGI;
using Xunit;

public class RenderStateTests
{
    [Fact]
    public void SetProjectionBuildsTheNormalMatrix()
    {
        // PointSource is the per-frame source the shader constant blocks copy from (internal).
        Type type = typeof(devDept.Geometry.Point3D).Assembly.GetType("PointSource", true);
        object source = Activator.CreateInstance(type);
        Matrix projection = Matrix.Scaling(2, 4, 8) * Matrix.Translation(3, 5, 7);

        type.GetMethod("SetProjection").Invoke(source, new object[] { projection });
        Matrix rotation = (Matrix)type.GetField("Rotation").GetValue(source);

        // Inverse transpose: the scales invert on the diagonal and the inverse's translation
        // (-3/2, -5/4, -7/8) moves into the fourth column.
        Assert.Equal(0.5f, rotation.M11, 5);
        Assert.Equal(0.25f, rotation.M22, 5);
        Assert.Equal(0.125f, rotation.M33, 5);
        Assert.Equal(-1.5f, rotation.M14, 5);
        Assert.Equal(-1.25f, rotation.M24, 5);
        Assert.Equal(-0.875f, rotation.M34, 5);
        Assert.Equal(0f, rotation.M41, 5);
        Assert.Equal(projection, (Matrix)type.GetMethod("GetProjection").Invoke(source, null));
    }

    [Fact]
    public void DepthStencilFormatsWithA24BitPadHaveEightBytesPerPixel()
    {
        // 32 bits of depth, 8 of stencil and 24 unused: the same 64 bits as R32G8X24_Typeless.
        Assert.Equal(64, PixelFormatInfo.GetBitsPerPixel(Format.D32_Float_S8X24_UInt));
        Assert.Equal(64, PixelFormatInfo.GetBitsPerPixel(Format.R32_Float_X8X24_Typeless));
        Assert.Equal(64, PixelFormatInfo.GetBitsPerPixel(Format.X32_Typeless_G8X24_UInt));
        Assert.Equal(8, PixelFormatInfo.GetBytesPerPixel(Format.D32_Float_S8X24_UInt));
    }

    [Fact]
    public void ImageDifferMarksScaleTheSecondPixelByTheTintChannelShare()
    {
        // A tint of (128, 255, 0) over a second pixel of 200 grey: 128/255 of 200 is about 100.4.
        var tint = new ImageDiffer.PixelColor(128, 255, 0, 255);
        var pixel = new ImageDiffer.PixelColor(200, 200, 200, 255);

        ImageDiffer.PixelColor light = ImageDiffer.PixelBlender.BlendLight(tint, pixel, pixel);
        Assert.Equal(new[] { 114, 227, 0 }, new[] { light.GetRed(), light.GetGreen(), light.GetBlue() });

        // Equal pixels are at distance 0, so the mark is the scaled second pixel alone.
        ImageDiffer.PixelColor difference = ImageDiffer.PixelBlender.BlendByDifference(tint, pixel, pixel);
        Assert.Equal(new[] { 100, 200, 0 }, new[] { difference.GetRed(), difference.GetGreen(), difference.GetBlue() });
    }
}
