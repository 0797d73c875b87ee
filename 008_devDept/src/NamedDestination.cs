using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RawGeometry;

/// <summary>
/// A destination that is referred to by its label instead of being written out in place.
/// </summary>
internal sealed class NamedDestination : SceneLayerBase
{
    private readonly string label;

    public NamedDestination(LayerOptions options, string label)
        : base(DataContext.Named, options)
    {
        this.label = label;
    }

    public string GetLabel()
    {
        return label;
    }
}
