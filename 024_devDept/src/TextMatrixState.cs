/// <summary>
/// The text matrix and text line matrix of a content stream's text object. BT sets both to the
/// identity, Tm sets both to its operands, and a line move starts from the line matrix.
/// </summary>
internal sealed class TextMatrixState<TMatrix> where TMatrix : struct
{
    private TMatrix textMatrix;

    private TMatrix lineMatrix;

    public TMatrix GetLineMatrix() => lineMatrix;

    public void SetTextMatrix(TMatrix value) => textMatrix = value;

    public void SetLineMatrix(TMatrix value) => lineMatrix = value;
}
