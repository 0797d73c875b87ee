/// <summary>
/// Wraps a System.Security.Cryptography.ICryptoTransform behind the TransformBase API and forwards
/// each call to it, so a cryptographic transform can be used wherever a TransformBase is expected.
/// </summary>
internal sealed class CryptoTransformAdapter : TransformBase {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Security.Cryptography.ICryptoTransform transform;

    public CryptoTransformAdapter(System.Security.Cryptography.ICryptoTransform cryptoTransform) {
        transform = cryptoTransform;
    }

    public override void Dispose() {
        // Disposing the adapter disposes the wrapped transform, so the adapter owns it and the
        // transform must not be used afterwards.
        transform.Dispose();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override bool CanReuseTransform() {
        return transform.CanReuseTransform;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override int OutputBlockSize() {
        return transform.InputBlockSize;
    }

    public override int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
        // The result is the number of bytes the wrapped transform wrote into outputBuffer starting
        // at outputOffset.
        return transform.TransformBlock(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
    }

    public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount) {
        return transform.TransformFinalBlock(inputBuffer, inputOffset, inputCount);
    }
}
