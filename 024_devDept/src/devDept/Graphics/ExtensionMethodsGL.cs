using System.Drawing;
using devDept.Geometry;
using OpenGL;

namespace devDept.Graphics
{
	/// <summary>
	/// Provides methods for passing to OpenGL geometric vertex data.
	/// </summary>
	public static class ExtensionMethodsGL
	{
		#region DrawGL

		/// <summary>
		/// Renders this point calling OpenGL commands.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		public static void DrawGL(this Point2D value)
		{
			// Emits a vertex, so it only takes effect between gl.Begin and gl.End; OpenGL supplies
			// Z as 0.
			gl.Vertex2d(value.X, value.Y);
		}

		/// <summary>
		/// Renders this point calling OpenGL commands.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		public static void DrawGL(this Point3D value)
		{
			gl.Vertex3d(value.X, value.Y, value.Z);
		}

		/// <summary>
		/// Renders this point calling OpenGL commands.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		public static void DrawGL(this PointRGB value)
		{
			// The color is set before the vertex because OpenGL attaches the current color and
			// normal to a vertex when the vertex is emitted.
			gl.Color3ub(value.R, value.G, value.B);
			gl.Vertex3d(value.X, value.Y, value.Z);
		}

		/// <summary>
		/// Renders this point calling OpenGL commands.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		public static void DrawGL(this PointWithDisplacement value, double ampFactor, int mode)
		{
			gl.Vertex3d(value.DisplacementX(ampFactor, mode), value.DisplacementY(ampFactor, mode), value.DisplacementZ(ampFactor, mode));
		}

		/// <summary>
		/// Renders this vector calling OpenGL commands.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		public static void DrawGL(this Vector3D value)
		{
			// Sets only the current normal and emits no vertex. It applies to the vertices emitted
			// after it.
			gl.Normal3d(value.X, value.Y, value.Z);
		}

		/// <summary>
		/// Renders this point calling OpenGL commands.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		public static void DrawGL(this PointNormalUv value, Color[] colorMap)
		{
			// ColorIndex must be a valid index into colorMap. Otherwise this throws before
			// anything reaches OpenGL.
			var color = colorMap[value.ColorIndex];
			gl.Color3ub(color.R, color.G, color.B);
			gl.Normal3d(value.Nx, value.Ny, value.Nz);
			gl.Vertex3d(value.X, value.Y, value.Z);
		}

		/// <summary>
		/// Renders this point calling OpenGL commands.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		public static void DrawInvGL(this PointNormalUv value, Color[] colorMap)
		{
			var color = colorMap[value.ColorIndex];
			gl.Color3ub(color.R, color.G, color.B);
			// The normal is negated so lighting treats the opposite side as the front. Position
			// and color are unchanged.
			gl.Normal3d(-value.Nx, -value.Ny, -value.Nz);
			gl.Vertex3d(value.X, value.Y, value.Z);
		}

		/// <summary>
		/// Renders this point calling OpenGL commands.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		public static void DrawGL(this PointNormalUv value)
		{
			gl.Normal3d(value.Nx, value.Ny, value.Nz);
			gl.Vertex3d(value.X, value.Y, value.Z);
		}

		/// <summary>
		/// Renders this point calling OpenGL commands.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		public static void DrawInvGL(this PointNormalUv value)
		{
			// Same as the color-map overload, but the current color is left as it is.
			gl.Normal3d(-value.Nx, -value.Ny, -value.Nz);
			gl.Vertex3d(value.X, value.Y, value.Z);
		}

		#endregion
	}
}
