/*
 * Bundles eight light records, the clip and frame state, and an ambient vector into one struct.
 * Attach fills it from a FrameData, and GetIndex reports its marshalled byte size including the
 * nested structs.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using SharpDX;

internal struct RenderSceneState : IRenderTarget
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ShaderLightData Light0;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ShaderLightData Light1;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ShaderLightData Light2;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ShaderLightData Light3;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ShaderLightData Light4;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ShaderLightData Light5;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ShaderLightData Light6;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ShaderLightData Light7;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ClipFrameState Frame;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Vector4 Ambient;

	public int GetIndex()
	{
		return Marshal.SizeOf(this);
	}

	public void Attach(FrameData frame)
	{
		// frame.Entities needs at least eight entries; entry i always goes to slot Light i,
		// whether or not that light is enabled.
		Light0 = frame.Entities[0];
		Light1 = frame.Entities[1];
		Light2 = frame.Entities[2];
		Light3 = frame.Entities[3];
		Light4 = frame.Entities[4];
		Light5 = frame.Entities[5];
		Light6 = frame.Entities[6];
		Light7 = frame.Entities[7];
		// Calling Attach on the Frame field updates the embedded struct in place, so no copy needs
		// to be written back.
		Frame.Attach(frame);
		Ambient = frame.Background;
	}
}
