internal sealed partial class ObjectiveTerm : IDataSourceResolver
{
    private readonly ILogger logger;
    private readonly IPersistentStore store;
    private readonly IDrawableSource drawableSource;
    private readonly IEntityTransformer transformer;
    private readonly IResourceLocator resourceLocator;
    /// <summary>
    /// A second IDataSourceResolver, held alongside the class's own implementation of that
    /// interface.
    /// </summary>
    private readonly IDataSourceResolver innerResolver;

    /// <summary>
    /// Stores each dependency exactly as given, with no argument checks, so a null is kept. The
    /// readonly fields cannot be replaced after construction.
    /// </summary>
    public ObjectiveTerm(ILogger logger, IPersistentStore store, IDrawableSource drawableSource, IEntityTransformer transformer, IResourceLocator resourceLocator, IDataSourceResolver innerResolver)
    {
        this.logger = logger;
        this.drawableSource = drawableSource;
        this.transformer = transformer;
        this.resourceLocator = resourceLocator;
        this.innerResolver = innerResolver;
        this.store = store;
    }
}
