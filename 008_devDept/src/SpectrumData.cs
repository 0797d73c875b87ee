/*
 * Keeps spectrum bounds, a count and a lazily allocated magnitude buffer, and passes a nested
 * frame struct to its Prepare step.
 */
using SharpDX.Mathematics.Interop;
using System.Diagnostics;

internal struct SpectrumData {
    /// <summary>
    /// Never hides this field from debugger variable windows, as for each field here.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public RawBool Position;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float Minimum;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float Maximum;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Count;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal float[] Magnitudes;

    public float[] GetMagnitudes() {
        // The first call stores a new array of 1025 floats (1024 + 1) and later calls return it,
        // as long as the call is made on a variable and not a struct copy.
        return this.Magnitudes ?? (this.Magnitudes = new float[1024 + 1]);
    }

    /// <summary>
    /// Passing by ref lets Prepare change the caller's frame, not a copy.
    /// </summary>
    internal void Process(ref SpectrumFrame frame) {
        frame.Prepare();
    }

    internal struct SpectrumFrame {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RawBool Position;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public float Minimum;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public float Maximum;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Count;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public float Average;

        internal void Prepare() {

        }
    }
}
