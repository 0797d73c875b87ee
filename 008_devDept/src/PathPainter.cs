/*
 * Converter that keeps a log sink, component kind, font catalog, table context, services object
 * and inner converter, each fixed at construction; the members shown here only store them.
 */
using devDept.Geometry;

internal sealed class PathPainter : IConverter3
{
    private readonly ILogSink logSink;

    private readonly ComponentKind componentKind;

    private readonly IFontCatalog fontCatalog;

    private readonly TableContext tableContext;

    private readonly aye services;

    private readonly IConverter3 innerConverter;

    public PathPainter(ILogSink log, ComponentKind kind, IFontCatalog fonts, TableContext tables, aye services, IConverter3 inner)
    {
        this.logSink = log;
        this.fontCatalog = fonts;
        this.tableContext = tables;
        this.services = services;
        this.innerConverter = inner;
        this.componentKind = kind;
    }
}
