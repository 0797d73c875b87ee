using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
	public partial class Curve
	{
		/// <summary>Whether the control polygon and its points are drawn over the curve.</summary>
		[System.NonSerialized]
		private bool drawControlPolygon;

		/// <summary>Draws the control polygon and its points.</summary>
		private void DrawControlPolygonAndPoints(DrawParams data)
		{
			DrawControlPolygon(data.RenderContext);
			DrawControlPoints(data.RenderContext);
		}

		/// <summary>Draws the compiled wire of the curve.</summary>
		private void DrawWire(DrawParams data)
		{
			data.RenderContext.Draw(drawData);
		}

		/// <summary>Compiles the tessellation of the curve as one line strip.</summary>
		private void CompileWire(CompileParams data)
		{
			data.RenderContext.Compile(drawData, new DrawEntityCallBack(DrawVerticesStrip), data);
		}
	}
}
