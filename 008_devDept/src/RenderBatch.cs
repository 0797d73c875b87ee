/*
 * Vertex-buffer chunk that is drawn and then emptied: after the base draw, Draw clears its data
 * and the adhv collection.
 */
using devDept.Graphics;

internal sealed class RenderBatch : ChunkedVertexBuffer
{
    public RenderBatch(SharpDX.Direct3D11.Device vertexProperties, int offsetInVertexBuffer, int offsetInIndexBuffer) : base(vertexProperties, offsetInVertexBuffer, offsetInIndexBuffer)
    {

    }

    public RenderBatch(SharpDX.Direct3D11.Device vertexProperties, float[] coordinates, int[] indexes, SharpDX.Direct3D.PrimitiveTopology primitivesType, int colorOffset) : base(vertexProperties, coordinates, indexes, primitivesType, colorOffset)
    {

    }

	public override void Draw(D3DRenderContext context, int layer, uint? blend = null, uint? blendEx = null)
	{
		base.Draw(context, layer, blend, blendEx);
		// The clearing must stay after base.Draw, which still uses the data.
		ClearData();
		this.adhv.Clear();
	}
}
