using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using OpenGL;
using devDept.Graphics;
using devDept.Eyeshot;
using System.IO;
using devDept.Eyeshot.Control;

internal abstract class PatternBase : IPointSource
{
    private readonly FillStyle primary;
    private readonly PropertyMap left;
    private readonly PropertyMap right;
    private readonly TransformMatrix mode;
    /// <summary>
    /// Every pattern reports the Pattern color space.
    /// </summary>
    private readonly ColorSpaceKind colorSpace = ColorSpaceKind.Pattern;

    protected internal PatternBase(FillStyle primary, PropertyMap left, PropertyMap right, TransformMatrix mode)
    {
        this.primary = primary;
        this.left = left;
        this.right = right;
        this.mode = mode;
    }

    public FillStyle GetPrimary() => primary;
    public PropertyMap GetLeft() => left;
    public PropertyMap GetRight() => right;
    public TransformMatrix GetMode() => mode;

    public ColorSpaceKind GetColorSpace() => colorSpace;

    /// <summary>
    /// A pattern has no coordinate triple, so this always throws.
    /// </summary>
    public (double, double, double) GetCoordinates() =>
        throw new InvalidOperationException(StringTable.lha(873886864));

    public override string ToString() => string.Format(StringTable.lha(873886950), GetPrimary());
}
