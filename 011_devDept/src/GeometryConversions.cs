/*
 * Extension methods that convert geometry and colour values into SharpGLTF vertex types and
 * System.Numerics vectors, and convert vectors back into Color. Doubles are narrowed to float,
 * colour channels in the range 0 to 255 are scaled to 0 to 1, and the texture V coordinate is
 * flipped.
 */
using devDept.Graphics;

internal static class GeometryConversions
{
	public static SharpGLTF.Geometry.VertexTypes.VertexPosition ToVertexPosition(this devDept.Geometry.Point3D pt)
	{
		return new SharpGLTF.Geometry.VertexTypes.VertexPosition((float)pt.X, (float)pt.Y, (float)pt.Z);
	}

	public static SharpGLTF.Geometry.VertexTypes.VertexPositionNormal ToVertexPositionNormal(this devDept.Geometry.Point3D pt, devDept.Geometry.Vector3D vec)
	{
		return new SharpGLTF.Geometry.VertexTypes.VertexPositionNormal((float)pt.X, (float)pt.Y, (float)pt.Z, (float)vec.X, (float)vec.Y, (float)vec.Z);
	}

	/// <summary>
	/// Alpha comes from opacity and is scaled like the channels: an opacity of 255 gives 1, and 128
	/// gives about 0.502.
	/// </summary>
	public static SharpGLTF.Geometry.VertexTypes.VertexColor1 ToVertexColor1(this devDept.Geometry.PointRGB pt, int opacity)
	{
		return new SharpGLTF.Geometry.VertexTypes.VertexColor1(new System.Numerics.Vector4((float)pt.R / 255f, (float)pt.G / 255f, (float)pt.B / 255f, (float)opacity / 255f));
	}

	public static SharpGLTF.Geometry.VertexTypes.VertexColor1 ToVertexColor1(this System.Drawing.Color color)
	{
		return new SharpGLTF.Geometry.VertexTypes.VertexColor1(new System.Numerics.Vector4((float)color.R / 255f, (float)color.G / 255f, (float)color.B / 255f, (float)color.A / 255f));
	}
	public static SharpGLTF.Geometry.VertexTypes.VertexColor1Texture1 ToVertexColor1Texture1(this System.Drawing.Color color, System.Drawing.PointF uv)
	{
		// V is stored as 1 - Y, so a Y of 0.2 becomes 0.8, while U is kept as it is.
		return new SharpGLTF.Geometry.VertexTypes.VertexColor1Texture1(new System.Numerics.Vector4((float)color.R / 255f, (float)color.G / 255f, (float)color.B / 255f, (float)color.A / 255f), new System.Numerics.Vector2(uv.X, 1f - uv.Y));
	}
	public static SharpGLTF.Geometry.VertexTypes.VertexTexture1 ToVertexTexture1(this System.Drawing.PointF uv)
	{
		return new SharpGLTF.Geometry.VertexTypes.VertexTexture1(new System.Numerics.Vector2(uv.X, 1f - uv.Y));
	}

	public static System.Numerics.Vector4 ToVector4(this System.Drawing.Color color)
	{
		return new System.Numerics.Vector4(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
	}

	public static System.Drawing.Color ToColor(this System.Numerics.Vector4 vec)
	{
		// Each component is multiplied by 255 and truncated, so 0.5 gives 127. Color.FromArgb
		// throws when a result falls outside 0 to 255, so components must stay within 0 to 1.
		var r = (int)(vec.X * 255);
		var g = (int)(vec.Y * 255);
		var b = (int)(vec.Z * 255);
		return System.Drawing.Color.FromArgb((int)(vec.W * 255), r, g, b);
	}
}
