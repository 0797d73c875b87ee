/*
 * Uploads per-draw shader data to Direct3D 11 constant buffers. ShaderBufferBase creates two
 * constant buffers, each sized by one of its struct type arguments. BindResource fills the first
 * from a ShaderParameters2, and BindBuffer fills the second from a FrameData. Each builds a fresh
 * struct, attaches the source and pushes it with UpdateSubresource. Derived shaders supply
 * compilation and pipeline state through the abstract members. ShaderParameters2 gathers material
 * colours, matrices and scalar factors, and derives a normal matrix whenever the world matrix is
 * set.
 */
using System;
using System.Reflection;
using SharpDX;
using SharpDX.Direct3D11;
using devDept;
using devDept.Graphics;
using Buffer = SharpDX.Direct3D11.Buffer;
using Device = SharpDX.Direct3D11.Device;

#region Common Classes
internal abstract class ShaderBufferBase<T0, T1> : IShader, IInputLayoutBinder where T0 : struct, IRenderItem where T1 : struct, IRenderTarget
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Buffer cBuffer0;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Buffer cBuffer1;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private InputLayout inputLayout;

	public abstract bool IsCompiled { get; }
	public abstract bool Compile(RenderContextBase context);

	public abstract void ApplyState(DeviceContext ctx, bool overlay);

	/// <summary>
	/// GetIndex on each type argument is used as the buffer's byte size, and Direct3D 11 requires
	/// constant buffer sizes to be multiples of 16.
	/// </summary>
	public ShaderBufferBase(Device device)
	{
		// A default instance exists only to read its size. For example, a GetIndex of 80 passes
		// (80 % 16 == 0), while 72 throws before any buffer is created.
		T0 CBufferVS0 = Activator.CreateInstance<T0>();
		if (CBufferVS0.GetIndex() % 16 != 0)
			throw new GraphicsException(ResourceStrings.GetString(-575203));
		// The buffer has default usage and no CPU access, so its contents change only through
		// UpdateSubresource, as the Bind methods do.
		SetTransformBuffer(new Buffer(device, CBufferVS0.GetIndex(), ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, 0));

		T1 CBufferVS1 = Activator.CreateInstance<T1>();
		if (CBufferVS1.GetIndex() % 16 != 0)
			throw new GraphicsException(ResourceStrings.GetString(-575203));
		SetMaterialBuffer(new Buffer(device, CBufferVS1.GetIndex(), ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, 0));
	}

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	protected static Assembly ShaderAssembly = Assembly.GetAssembly(typeof(D3DShaders.MainClass));

	public Buffer GetTransformBuffer()
	{
		return cBuffer0;
	}

	private void SetTransformBuffer(Buffer value)
	{
		cBuffer0 = value;
	}

	public Buffer GetMaterialBuffer()
	{
		return cBuffer1;
	}

	private void SetMaterialBuffer(Buffer value)
	{
		cBuffer1 = value;
	}

	public void BindResource(DeviceContext ctx, ShaderParameters2 attribs)
	{
		// A fresh struct per call means no field carries over from an earlier draw. Attach fills
		// it from attribs before the copy to the GPU.
		T0 copyAttribs = Activator.CreateInstance<T0>();
		copyAttribs.Attach(attribs);
		ctx.UpdateSubresource(ref copyAttribs, GetTransformBuffer());
	}

	public void BindBuffer(DeviceContext ctx, FrameData attribs)
	{
		// The upload is skipped when the buffer is null, which is the state after Dispose.
		if (GetMaterialBuffer() != null)
		{
			T1 copyAttribs = Activator.CreateInstance<T1>();
			copyAttribs.Attach(attribs);
			ctx.UpdateSubresource(ref copyAttribs, GetMaterialBuffer());
		}
	}

	public virtual void ApplyFlag(DeviceContext ctx, bool cullSolid)
	{
	}

	public virtual void Dispose()
	{
		// Each field is cleared after disposal, so a second Dispose finds nulls and does nothing.
		if (GetTransformBuffer() != null)
		{
			GetTransformBuffer().Dispose();
			SetTransformBuffer(null);
		}
		if (GetMaterialBuffer() != null)
		{
			GetMaterialBuffer().Dispose();
			SetMaterialBuffer(null);
		}
	}

	#region IShader Members
	public void SetParameters(object parameters) { }
	public void SetEnvironmentIntensity(float value) { }
	public void SetTextureOverExposure(bool value) { }
	public void SetTextureLength(float value) { }
	public void SetTextureGrayscale(float value) { }

	public void Disable(RenderContextBase context) { }
	public void SetParametersForShadow(object parameters) { }

	public void SetColorModulationAttribute(EntityGraphicsData attribute) { }
	public void DisableColorModulation(EntityGraphicsData attribute) { }

	public InputLayout InputLayout { get { return inputLayout; } }
	public void SetInputLayout(InputLayout value) { inputLayout = value; }
	public void Validate() { }
	#endregion
}

internal sealed class ShaderParameters2
{
	public ColorTriplet Material;
	public Color4 BaseColor;
	public Color4 EmissiveColor;
	private Matrix viewMatrix;
	private Matrix worldMatrix;
	public Matrix NormalMatrix;
	private Color4 fogColor;
	private Matrix textureMatrix;
	public float EnvironmentIntensity;
	public float TextureLength;
	public float TextureGrayscale;
	/// <summary>
	/// These factors default to 1 and ColorMask to 0xffff, rather than the 0 an unset field would
	/// hold.
	/// </summary>
	public float AlphaFactor = 1f;
	public float TextureFactor = 1f;
	public uint ColorMask = 0xffff;
	public float LineScale = 1f;
	public float PointScale = 1f;

	public Matrix GetViewMatrix()
	{
		return viewMatrix;
	}

	public void SetViewMatrix(Matrix value)
	{
		viewMatrix = value;
	}

	public Matrix GetWorldMatrix()
	{
		return worldMatrix;
	}

	/// <summary>
	/// Besides storing the matrix, this recomputes NormalMatrix, so any value assigned to
	/// NormalMatrix directly is replaced here.
	/// </summary>
	public void SetWorldMatrix(Matrix value)
	{
		worldMatrix = value;

		float[] vals = worldMatrix.ToArray();

		// Indices 3, 7 and 11 are the fourth entries of the first three rows. They are zeroed
		// before the inverse-transpose usually applied to normals.
		vals[3] = vals[7] = vals[11] = 0;

		Matrix _worldNoTr = new Matrix(vals);

		//Invert and transpose
		_worldNoTr.Invert();
		_worldNoTr.Transpose();

		NormalMatrix = _worldNoTr;
	}

	public Matrix GetTextureMatrix()
	{
		return textureMatrix;
	}

	public void SetTextureMatrix(Matrix value)
	{
		textureMatrix = value;
	}

	public Color4 GetFogColor()
	{
		return fogColor;
	}

	public void SetFogColor(Color4 value)
	{
		fogColor = value;
	}
}
#endregion
