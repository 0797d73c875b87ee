/// <summary>
/// Holds a frame's handle, offset, scale and count, with a 1025-float spectrum buffer allocated on
/// the first GetSpectrum call and reused afterwards.
/// </summary>
public struct SpectrumFrame {
	public ResourceHandle Origin;
	public float Offset;
	public float Scale;
	public int Count;
	internal float[] Spectrum;
	public float[] GetSpectrum() {
		return Spectrum ?? (Spectrum = new float[1025]);
	}
	internal void ResetBlock(ref CoefficientBlock block) {
		block.Reset();
	}
	internal struct CoefficientBlock {
		public ResourceHandle Anchor;
		public float Level;
		public float Peak;
		public int Index;
		public float Gain;
		internal void Reset() {
		}
	}
}
