namespace devDept.Graphics
{
	/// <exclude />
	public interface IEnvironment
	{
		/// <exclude />
		void Enable(RenderContextBase context, float intensity);

		/// <exclude />
		void Disable(RenderContextBase context);

		/// <exclude />
		void Dispose();
	}

    /// <summary>
    /// 
    /// </summary>
    /// <remarks>The `myParams` parameter of the respective callback is set to the <see cref="Entities.Entity.Tag"/> value of the <see cref="Entities.Entity" />.</remarks>
    /// <param name="renderContext"></param>
    /// <param name="myParams"></param>
    /// <exclude />
	public delegate void DrawEntityCallBack(RenderContextBase renderContext, object myParams);

    /// <summary>
    /// The method that handles the <see cref="Model.DrawForShadow" /> event.
    /// </summary>
    /// <remarks>The `drawForShadowParams` parameter of the respective callback is set to the entity's <see cref="Entities.Entity.Tag" />.</remarks>
    /// <param name="frustum"></param>
    /// <param name="drawForShadowParams"></param>
    /// <exclude />
	public delegate bool DrawForShadowMapDelegate(Geometry.PlaneEquation[] frustum, object drawForShadowParams);

    /// <summary>
    /// 
    /// </summary>
    /// <exclude />
    public delegate void DrawPlainGeometryCallBack(RenderContextBase renderContext);
}
