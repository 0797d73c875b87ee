internal sealed class BeamAssembler
{
    private MatrixVectorKernel pipeline;
    private BandUpdater bandUpdater;
    private FirstLetterComparer comparer;

    public BeamAssembler(MatrixVectorKernel pipeline, BandUpdater bandUpdater, FirstLetterComparer comparer)
    {
        this.pipeline = pipeline;
        this.bandUpdater = bandUpdater;
        this.comparer = comparer;
    }

    public BeamAssembler()
    {
        // The default chain shares one comparer and one error sink between the pipeline and band
        // updater.
        FirstLetterComparer firstLetterComparer = new FirstLetterComparer();
        ErrorSink errorSink = new ErrorSink();
        MatrixVectorKernel newPipeline = new MatrixVectorKernel(firstLetterComparer, errorSink);
        BandUpdater newBandUpdater = new BandUpdater(errorSink);
        pipeline = newPipeline;
        bandUpdater = newBandUpdater;
        comparer = firstLetterComparer;
    }

    public void ApplyLoad(string side, int rows, int columns, double[] matrix, int matrixOffset, int matrixStride, double factor, ref double[] result, int resultOffset, int resultStride, ref double[] work, int workOffset)
    {
        // Only the first character of side selects the branch; an empty or null side throws here.
        side = side.Substring(0, 1);
        if (comparer.CompareFirstLetter(side, StringLookup.GetString(1159766484)))
        {
            // A zero factor leaves result untouched and skips both steps.
            if (factor != 0d)
            {
                // work is filled first from result and matrix; then result gets -factor times the
                // band product. The two branches pass work and matrix to AddScaledBand in opposite
                // order.
                pipeline.MultiplyMatrixVector(StringLookup.GetString(1159773984), rows, columns, 1d, result, resultOffset, resultStride, matrix, matrixOffset, matrixStride, 0d, ref work, workOffset, 1);
                bandUpdater.AddScaledBand(rows, columns, -factor, matrix, matrixOffset, matrixStride, work, workOffset, 1, ref result, resultOffset, resultStride);
                return;
            }
        }
        else if (factor != 0d)
        {
            pipeline.MultiplyMatrixVector(StringLookup.GetString(1159766185), rows, columns, 1d, result, resultOffset, resultStride, matrix, matrixOffset, matrixStride, 0d, ref work, workOffset, 1);
            bandUpdater.AddScaledBand(rows, columns, -factor, work, workOffset, 1, matrix, matrixOffset, matrixStride, ref result, resultOffset, resultStride);
        }
    }
}
