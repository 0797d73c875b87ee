namespace devDept.Graphics
{
	/// <summary>
	/// What every drawing or compile pass shares: the render context and the pattern and wire settings.
	/// </summary>
	public class GraphicsEnvironmentParams
	{
		public GraphicsEnvironmentParams()
		{
		}

		public GraphicsEnvironmentParams(RenderContextBase renderContext, int maxPatternRepetitions, bool compileWires)
		{
			RenderContext = renderContext;
			MaxPatternRepetitions = maxPatternRepetitions;
			CompileWires = compileWires;
		}

		public RenderContextBase RenderContext { get; set; }

		public int MaxPatternRepetitions { get; set; }

		public bool CompileWires { get; set; }
	}
}
