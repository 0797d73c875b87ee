/*
 * Text silhouette data, adding rectangle vertex arrays and a print-as-text flag to the
 * wire-and-triangle base.
 */
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Graphics;

namespace devDept.Eyeshot
{
	public class SilhoTextData : SilhoWireAndTriangleData
	{
		#region Constructors

		public SilhoTextData(Entity entity, Stack<BlockReference> parents, bool fillTexts) : base(entity, parents, fillTexts) { }

		#endregion

		public float[,] RectangleVertices;
		public double[,] ScreenRectangleVertices;
		public bool PrintAsText;

		public virtual void ComputeRectangleScreenVertices(RenderContextBase renderContext, double[] modelViewProj, int[] viewFrame)
		{
			// This base version reuses the ScreenVertices array itself rather than computing from
			// the rectangle.
			ScreenRectangleVertices = ScreenVertices;
		}
	}
}
