/// <summary>
/// Multiplies count entries of values, spaced stride apart from offset, by factor in place; nothing
/// happens unless count and stride are both positive. With stride 1, the remainder of count divided
/// by 5 is scaled first and the rest in blocks of five, so count 7 scales positions 1 and 2, then 3
/// through 7 in one block. Other strides step through positions 1, 1+stride and so on, up to count
/// times stride.
/// </summary>
internal sealed class MatrixColumnScaler
{
    public MatrixColumnScaler()
    {
    }

    public void ScaleColumns(int count, double factor, ref double[] values, int offset, int stride)
    {
        int position;
        int end = 0;
        int remainder = 0;
        int index = -1 + offset;
        if ((count > 0) && (stride > 0))
        {
            if (stride == 1)
            {
                remainder = MathUtil.Modulo(count, 5);
                if (remainder != 0)
                {
                    position = 1;
                    while (position <= remainder)
                    {
                        values[position + index] *= factor;
                        position++;
                    }
                    if (count < 5)
                    {
                        return;
                    }
                }
                position = remainder + 1;
                while (position <= count)
                {
                    values[position + index] *= factor;
                    values[(position + 1) + index] *= factor;
                    values[(position + 2) + index] *= factor;
                    values[(position + 3) + index] *= factor;
                    values[(position + 4) + index] *= factor;
                    position += 5;
                }
            }
            else
            {
                end = count * stride;
                position = 1;
                while ((stride >= 0) ? (position <= end) : (position >= end))
                {
                    values[position + index] *= factor;
                    position += stride;
                }
            }
        }
    }
}
