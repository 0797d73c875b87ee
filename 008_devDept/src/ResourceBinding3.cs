using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RawGeometry;

internal sealed class ResourceBinding3 : IConverter3
{
    private readonly ComponentKind kind;
    private readonly IFontCatalog fontCatalog;
    private readonly TableContext tableContext;

    public ResourceBinding3(ComponentKind kind, IFontCatalog fontCatalog, TableContext tableContext)
    {
        this.kind = kind;
        this.fontCatalog = fontCatalog;
        this.tableContext = tableContext;
    }
}
