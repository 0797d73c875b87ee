using devDept.Graphics;

internal sealed class RenderBatch : ChunkedVertexBuffer
{
    public RenderBatch(Session vertexProperties, int offsetInVertexBuffer, int offsetInIndexBuffer) : base(vertexProperties, offsetInVertexBuffer, offsetInIndexBuffer)
    {

    }

    public RenderBatch(Session vertexProperties, float[] coordinates, int[] indexes, NativeBounds primitivesType, int colorOffset) : base(vertexProperties, coordinates, indexes, primitivesType, colorOffset)
    {

    }

	/// <summary>
	/// The data is cleared after every draw, so each batch draws its contents once and must be
	/// refilled before the next Draw.
	/// </summary>
	public override void Draw(D3DRenderContext context, int layer, uint? blend = null, uint? blendEx = null)
	{
		base.Draw(context, layer, blend, blendEx);
		ClearData();
		this.adhv.Clear();
	}
}
