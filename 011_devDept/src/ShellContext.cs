internal sealed class ShellContext : ProductMeasure
{
    private ProductMeasure measure;
    private DampingModel damping;
    /// <summary>
    /// The base and the measure field each get their own ProductMeasure built from the same table
    /// and scaling; they are separate objects.
    /// </summary>
    public ShellContext(RatioTable table, PowerLawScaling scaling, DampingModel dampingModel) : base(new ProductMeasure(table, scaling), dampingModel)
    {
        measure = new ProductMeasure(table, scaling);
        damping = dampingModel;
    }
}
