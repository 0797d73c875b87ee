/// <summary>
/// Copies all or part of a column-major matrix a (rows x cols, leading dimension lda, 1-based offset)
/// into b. A part name starting with U copies the upper triangle, L the lower one, anything else
/// the whole matrix.
/// </summary>
internal sealed class LayoutConverter
{
    private StringMatcher matcher;

    public LayoutConverter(StringMatcher matcher)
    {
        this.matcher = matcher;
    }

    public void Copy(string part, int rows, int cols, double[] a, int aOffset, int lda, ref double[] b, int bOffset, int ldb)
    {
        int aShift = -1 - lda + aOffset;
        int bShift = -1 - ldb + bOffset;
        if (matcher.IsSameInitial(part, "U"))
        {
            for (int j = 1; j <= cols; j++)
            {
                for (int i = 1; i <= System.Math.Min(j, rows); i++)
                {
                    b[i + j * ldb + bShift] = a[i + j * lda + aShift];
                }
            }
        }
        else if (matcher.IsSameInitial(part, "L"))
        {
            for (int j = 1; j <= cols; j++)
            {
                for (int i = j; i <= rows; i++)
                {
                    b[i + j * ldb + bShift] = a[i + j * lda + aShift];
                }
            }
        }
        else
        {
            for (int j = 1; j <= cols; j++)
            {
                for (int i = 1; i <= rows; i++)
                {
                    b[i + j * ldb + bShift] = a[i + j * lda + aShift];
                }
            }
        }
    }
}
