    /// <summary>
    /// Rotates count pairs of elements of x and y in place, replacing each x with cosine*x + sine*y
    /// and each y with cosine*y - sine*x. Indices are 1-based and shifted by the offsets, and a
    /// unit-stride loop and a general strided loop do the same work.
    /// </summary>
    internal sealed class BoundsChecker
    {
        public BoundsChecker()
        {
        }


        public void ApplyRotation(int count, ref double[] x, int xOffset, int incX, ref double[] y, int yOffset, int incY, double cosine, double sine)
        {
            int i, ix, iy, xBase, yBase;
            double temp = 0d;
            i = 0;
            ix = 0;
            iy = 0;
            // Subtracting 1 lets the 1-based counters address x[xOffset] first.
            xBase = -1 + xOffset;
            yBase = -1 + yOffset;
            // A zero or negative count leaves both arrays unchanged.
            if (count <= 0)
            {
                return;
            }
            if (incX != 1 || incY != 1)
            {
                ix = 1;
                iy = 1;
                if (incX < 0)
                {
                    // A negative increment starts at the far end: for count 3 and incX -2, ix
                    // starts at 5 and visits 5, 3, 1.
                    ix = (-count + 1) * incX + 1;
                }
                if (incY < 0)
                {
                    iy = (-count + 1) * incY + 1;
                }
                i = 1;
                for (; i <= count; i++)
                {
                    // temp holds the new x so that the y update below still reads the old x.
                    temp = cosine * x[ix + xBase] + sine * y[iy + yBase];
                    y[iy + yBase] = cosine * y[iy + yBase] - sine * x[ix + xBase];
                    x[ix + xBase] = temp;
                    ix += incX;
                    iy += incY;
                }
                return;
            }
            i = 1;
            for (; i <= count; i++)
            {
                temp = cosine * x[i + xBase] + sine * y[i + yBase];
                y[i + yBase] = cosine * y[i + yBase] - sine * x[i + xBase];
                x[i + xBase] = temp;
            }
        }
    }
