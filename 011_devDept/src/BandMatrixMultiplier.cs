/*
 * Adds a scaled outer product into a column-major array: for each of dim1 columns j, column j of
 * data gains voxelSideLength * density[j] * extents. Arguments are checked first, and a failure
 * goes to the ErrorLog with a numeric code and no change to data. Indexing is 1-based, with every
 * offset shifted by -1, and negative strides walk a vector from its end.
 */
using System;
using System.Linq;
using System.Text;
using devDept.Geometry;

internal sealed class BandMatrixMultiplier
{
    private ErrorLog mAccessor;

    public BandMatrixMultiplier(ErrorLog log)
    {
        mAccessor = log;
    }

    public BandMatrixMultiplier()
    {
        ErrorLog log = new ErrorLog();
        mAccessor = log;
    }

    /// <summary>
    /// Element (i, j), 1-based, of data lives at data_start + (i - 1) + (j - 1) * data_stride.
    /// index1 below folds the -1 - data_stride term into that formula.
    /// </summary>
    public void AccumulateBandProduct(int dim0, int dim1, double voxelSideLength, double[] extents, int extents_offset, int extents_stride, double[] density, int density_offset, int density_stride, ref double[] data, int data_start, int data_stride)
    {
        // Check that preconditions hold.
        int err = 0;

        // Only the first failing check sets err.
        if (dim0 < 0)
        {
            err = 1;
        }
        else if (dim1 < 0)
        {
            err = 2;
        }
        else if (extents_stride == 0)
        {
            err = 5;
        }
        else if (density_stride == 0)
        {
            err = 7;
        }
        else if (data_stride < Math.Max(1, dim0))
        {
            err = 9;
        }


        if (err != 0)
        {
            mAccessor.ReportIllegalValue(StringResources.GetString(923160111), err);
            return;
        }

        // Zero sizes or a zero scale leave data untouched. This runs after validation, so invalid
        // arguments are still reported.
        if (dim0 == 0 || dim1 == 0 || voxelSideLength == 0)
        {
            return;
        }

        int density_index, density_skip, index1;
        int density_base = 0;
        int extents_base = 0;
        int extents_spread = 0;
        int extents_offset0 = -1 + extents_offset;
        int density_offset0 = -1 + density_offset;
        int data_start0 = -1 - data_stride + data_start;
        if (density_stride > 0)
        {
            density_base = 1;
        }
        else
        {
            // A negative stride starts at the last element. For example, dim1 3 with stride -2
            // reads positions 5, 3, 1.
            density_base = 1 - (dim1 - 1) * density_stride;
        }

        // Unit-stride extents use density_index directly and need no separate extents counter.
        if (extents_stride == 1)
        {
            density_skip = 1;

            for (; density_skip <= dim1; ++density_skip)
            {
                // A zero density entry would add nothing, so that whole column is skipped.
                if (density[density_base + density_offset0] != 0f)
                {
                    double density_mult = voxelSideLength * density[density_base + density_offset0];
                    index1 = density_skip * data_stride + data_start0;
                    density_index = 1;

                    for (; density_index <= dim0; ++density_index)
                    {
                        data[density_index + index1] += extents[density_index + extents_offset0] * density_mult;
                    }
                }

                density_base += density_stride;
            }
            return;
        }
        else if (extents_stride > 0)
        {
            extents_base = 1;
        }
        else
        {
            // Same start-at-end rule as density_base, applied to extents.
            extents_base = 1 - (dim0 - 1) * extents_stride;
        }


        density_skip = 1;

        for (; density_skip <= dim1; ++density_skip)
        {
            if (density[density_base + density_offset0] != 0f)
            {
                double density_mult = voxelSideLength * density[density_base + density_offset0];
                extents_spread = extents_base;
                index1 = density_skip * data_stride + data_start0;
                density_index = 1;

                for (; density_index <= dim0; ++density_index)
                {
                    data[density_index + index1] += extents[extents_spread + extents_offset0] * density_mult;
                    extents_spread += extents_stride;
                }
            }

            density_base += density_stride;
        }
        return;
    }
}
