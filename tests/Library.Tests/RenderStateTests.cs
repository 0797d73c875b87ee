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
}
