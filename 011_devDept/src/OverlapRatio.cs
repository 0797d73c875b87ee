/*
 * Compares a TetraElement measure with a magnitude built from a Sample. Magnitude raises the
 * sample's value to the configured reference dimension (squared for 2, cubed for 3, unchanged
 * otherwise) and scales it by TetraElement.Product(1). The Ratio methods divide the measure by
 * that magnitude.
 */
using System;

sealed class OverlapRatio
{
    private uint referenceDimension = Convert.ToUInt32(
        ConfigHost.DimensionSettings.REFERENCE_DIM);
    private TetraElement element = new TetraElement();
    public OverlapRatio()
    {
    }

    public double Magnitude(Sample sample)
    {
        double scale = TetraElement.Product(1);
        double value = (double)(sample);
        if (referenceDimension == 2)
        {
            value *= value;
        }

        if (referenceDimension == 3)
        {
            value = value * value * value;
        }

        value *= scale;
        return value;
    }

    /// <summary>
    /// MeshUtilities.AverageExceedsZero fills the sample from the element at index in grid before
    /// its magnitude is taken.
    /// </summary>
    public double MagnitudeAt(BoundedWork work, uint index, PixelGrid grid)
    {
        Sample sample = new Sample();
        MeshUtilities.AverageExceedsZero(
            work,
            new TetraElement(index, grid),
            sample);
        return Magnitude(sample);
    }

    public double Ratio(Geometry2 geometry, BoundedWork work, uint index, PixelGrid grid)
    {
        double numerator = TetraElement.Measure(
            geometry,
            index,
            grid);
        double denominator = MagnitudeAt(work, index, grid);
        double ratio = 0;
        // A denominator that is zero, negative or NaN gives 0; with dimension 3, scale 1, sample 2
        // and measure 4, the ratio is 4 / 8 = 0.5.
        if (denominator > 0)
        {
            ratio = numerator / denominator;
        }

        return ratio;
    }

    public double RatioToVector(Geometry2 geometry, Sample sample, uint index, PixelGrid grid)
    {
        double numerator = TetraElement.Measure(
            geometry,
            index,
            grid);
        double denominator = Magnitude(sample);
        double ratio = 0;
        if (denominator > 0)
        {
            ratio = numerator / denominator;
        }

        return ratio;
    }

    public double Numerator(Geometry2 geometry, uint index, PixelGrid grid)
    {
        return TetraElement.Measure(
            geometry,
            index,
            grid);
    }
}
