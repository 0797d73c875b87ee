/*
 * Base for GPU shader wrappers that own two GPU buffers, each created from a default instance of
 * the T0 or T1 struct type and filled per draw. __nbed229945b817735912edb16 loads a T0 from a
 * FloatSource into the vertex buffer. WriteBody loads a T1 from a BlockReader into the pixel
 * buffer, and both hand their data to the draw context. Dispose releases and clears both buffers.
 * Compilation is left to subclasses, and most interface members do nothing here.
 */
using System.Reflection;
using devDept;
using devDept.Eyeshot;
using devDept.Graphics;
internal abstract class ShaderPipeline<T0, T1> : IShader, IRecordWriter2 where T0 : struct, ISegmentSink where T1 : struct, ICommandSink
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private GpuBuffer vertexBuffer;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private GpuBuffer pixelBuffer;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private NativeSessionHandle recordHandle;
	public abstract bool IsCompiled { get; }
	public abstract bool Compile(RenderContextBase renderContext);
	public abstract void __n4cc2d032d3f661c99bdec16e(DrawContext context, bool value);
	public ShaderPipeline(NativeSession session)
	{
		T0 result = new T0();
		// The value reported by a default T0 must be a multiple of 16: for example 48 passes and
		// 40 throws GraphicsException. The same rule applies to T1 below.
		if (result.GetOrder() % 16 != 0)
		{
			throw new GraphicsException(StringTable.lha(873640816));
		}
		SetVertexBuffer(new GpuBuffer(session, result.GetOrder(), (BufferUsage)0, (BufferAccess)4, (BufferMode)0, (BufferLock)0, 0));
		T1 result2 = new T1();
		if (result2.GetPriority() % 16 != 0)
		{
			throw new GraphicsException(StringTable.lha(873640816));
		}
		SetPixelBuffer(new GpuBuffer(session, result2.GetPriority(), (BufferUsage)0, (BufferAccess)4, (BufferMode)0, (BufferLock)0, 0));
	}
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	protected static Assembly ownerAssembly = Assembly.GetAssembly(typeof(global::D3DShaders.MainClass));
	public GpuBuffer GetVertexBuffer()
	{
		return vertexBuffer;
	}
	private void SetVertexBuffer(GpuBuffer buffer)
	{
		vertexBuffer = buffer;
	}
	public GpuBuffer GetPixelBuffer()
	{
		return pixelBuffer;
	}
	private void SetPixelBuffer(GpuBuffer buffer)
	{
		pixelBuffer = buffer;
	}
	public void __nbed229945b817735912edb16(DrawContext context, FloatSource source)
	{
		T0 item = new T0();
		item.Accept(source);
		context.ojd<T0>(ref item, GetVertexBuffer(), 0, 0, 0, default(WindowRect?));
	}
	public void WriteBody(DrawContext context, BlockReader reader)
	{
		// Skipped once Dispose has cleared the pixel buffer.
		if (GetPixelBuffer() != null)
		{
			T1 item = new T1();
			item.Submit(reader);
			context.ojd<T1>(ref item, GetPixelBuffer(), 0, 0, 0, default(WindowRect?));
		}
	}
	public virtual void SetEnabled(DrawContext context, bool enabled)
	{
	}
	public virtual void Dispose()
	{
		// Each buffer is set to null after disposal, so calling Dispose again does nothing.
		if (GetVertexBuffer() != null)
		{
			GetVertexBuffer().Dispose();
			SetVertexBuffer(null);
		}
		if (GetPixelBuffer() != null)
		{
			GetPixelBuffer().Dispose();
			SetPixelBuffer(null);
		}
	}
	public void Create(realisticShadowQualityType shadowQuality, IBackgroundSettings background, LightSettings[] lights)
	{
	}
	public void SetParameters(object parameters)
	{
	}
	public void SetEnvironmentIntensity(float intensity)
	{
	}
	public void SetTextureOverExposure(bool value)
	{
	}
	public void Disable(RenderContextBase renderContext)
	{
	}
	public void SetParametersForShadow(object parameters)
	{
	}
	public void SetColorModulationAttribute(EntityGraphicsData data)
	{
	}
	public void DisableColorModulation(EntityGraphicsData data)
	{
	}
	[System.Runtime.CompilerServices.SpecialName]
	public NativeSessionHandle ReadRecord()
	{
		return recordHandle;
	}
	[System.Runtime.CompilerServices.SpecialName]
	public void SeekRecord(NativeSessionHandle handle)
	{
		recordHandle = handle;
	}
	public void Validate()
	{
	}
}
