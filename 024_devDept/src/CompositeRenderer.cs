using System;


internal sealed class CompositeRenderer : ICursorFactory
{
    private readonly ILogWriter logWriter;

    private readonly IBlobCompiler compiler;

    private readonly IItemProvider provider;

    private readonly Canvas2 canvas;

    private readonly IResourceLookup resources;

    private readonly ICursorFactory fallback;

    /// <summary>
    /// Stores the dependencies unchecked, so null arguments are only detected when they are used.
    /// </summary>
    public CompositeRenderer(ILogWriter logWriter, IBlobCompiler compiler, IItemProvider provider, Canvas2 canvas, IResourceLookup resources, ICursorFactory fallback)
    {
        this.logWriter = logWriter;
        this.provider = provider;
        this.canvas = canvas;
        this.resources = resources;
        this.fallback = fallback;
        this.compiler = compiler;
    }

    /// <summary>
    /// Holds a single shared instance and a static delegate slot. SelectValue only forwards to ksm,
    /// and Selector is not assigned in this class.
    /// </summary>
    [Serializable]
    private sealed class ValueSelector
    {
        public static Func<NumericObject, double> Selector;

        public static readonly ValueSelector Instance = new ValueSelector();

        internal double SelectValue(NumericObject number)
        {
            return number.ToDouble();
        }
    }
}
