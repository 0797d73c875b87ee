using devDept.Eyeshot;

namespace devDept.Graphics
{
	/// <summary>
	/// Compiling of vertex buffer parameters into graphics data, and the material the back faces take.
	/// </summary>
	public abstract partial class RenderContextBase
	{
		/// <summary>
		/// Gets the material of the back faces: <see cref="SetMaterial"/> gives the same material to both sides.
		/// </summary>
		public Material CurrentBackMaterial => CurrentMaterial;

		/// <summary>
		/// Fills <paramref name="data"/> with what <paramref name="callback"/> draws from the buffer parameters
		/// <paramref name="param"/>; <paramref name="dynamic"/> tells that the data is rebuilt often (a context
		/// that keeps its own vertex buffers streams them then).
		/// </summary>
		public virtual void CompileVBO(EntityGraphicsData data, DrawEntityCallBack callback, object param, bool dynamic)
		{
			Compile(data, callback, param);
		}
	}
}
