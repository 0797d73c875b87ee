/*
 * Builds function nodes from a dictionary or stream description, holds a compiled byte buffer with
 * its offset and entry tables, compares two bitmaps pixel by pixel into a highlighted difference
 * image, and pairs a native handle with an integer slot for marshaling. FunctionParser reads the
 * required keys, fills in defaults for optional ones, and recurses for nested function arrays.
 * BitmapComparer works on flat RGBA byte copies of both bitmaps, writing one result pixel per
 * input pixel before turning the result buffer back into a Bitmap. Its preset picks the
 * per-channel tolerances and which comparison path ProcessPixel takes. Compare must be called
 * before GetResult or GetDifferencePercent return anything meaningful.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;


/// <summary>
/// Turns a resolved function description into a Brush3 node, choosing a builder by the integer
/// function type and checking that builder's required entries first.
/// </summary>
internal static class FunctionParser
    {
    /// <summary>
    /// Accepts either a CachedValue or a PropertyMap. A stream is rebuilt through ReconstructRows
    /// and keeps its own dictionary, while a bare dictionary leaves stream null. Domain must be
    /// present for every type, but Range may be missing. Type 0 goes to BuildSampled, 2 to
    /// BuildExponential, 3 to BuildStitching and 4 to BuildPostScript. Types 0 and 4 need a stream
    /// and throw when only a dictionary was given. Any other value, 1 included, throws an
    /// IOException with the number appended to the message.
    /// </summary>
    public static Brush3 BuildNode(Expression2 source, IBlobCompiler compiler, IItemProvider provider)
        {
        PropertyMap dictionary;
        CachedValue stream = null;
        int functionType;

        // Tried before the dictionary form, so input that resolves as a stream always keeps its
        // row data.
        if (Finder.TryResolve<CachedValue>(source, compiler, out CachedValue resolvedStream))
            {
            dictionary = resolvedStream.GetDictionary();
            stream = new CachedValue(resolvedStream.GetDictionary(), ByteSequenceMerger.ReconstructRows(resolvedStream, provider, compiler));
            }
        else if (Finder.TryResolve<PropertyMap>(source, compiler, out PropertyMap resolvedDictionary))
            {
            dictionary = resolvedDictionary;
            }
        else
            {
            throw new System.ArgumentException(StringTable.GetString(873975664));
            }

        if (!ByteSequenceMerger.TryGetAs<ReadOnlyCommandList>(dictionary, InternedString.Domain, compiler, out ReadOnlyCommandList domain))
            {
            throw new System.ArgumentNullException((string) InternedString.Domain);
            }

        // The result is ignored on purpose: range stays null when absent, and only the sampled and
        // type-4 builders reject a null range.
        ByteSequenceMerger.TryGetAs<ReadOnlyCommandList>(dictionary, InternedString.Range, compiler, out ReadOnlyCommandList range);
        functionType = (dictionary.GetValue()[(string) InternedString.FunctionType] as NumericObject).ToInt();
        switch (functionType)
            {
            case 0:
                if (stream == null)
                    {
                    throw new System.NotImplementedException(StringTable.GetString(873975651));
                    }
                return BuildSampled(stream, domain, range, compiler);
            case 2:
                return BuildExponential(dictionary, domain, range, compiler);
            case 3:
                return BuildStitching(dictionary, domain, range, compiler, provider);
            case 4:
                if (stream == null)
                    {
                    throw new System.NotImplementedException(StringTable.GetString(873975617));
                    }
                return BuildPostScript(stream, domain, range, compiler);
            default:
                throw new System.IO.IOException(StringTable.GetString(873975719) + functionType.ToString());
            }
        }

    /// <summary>
    /// Size and BitsPerSample are required, and Order defaults to 1 when absent. A missing Encode
    /// becomes the pair 0 and Size[i]−1 for each dimension, so Size [4, 3] yields Encode [0, 3, 0,
    /// 2]. A missing Decode reuses Range, which is why Range must be present here.
    /// </summary>
    private static LinearScale BuildSampled(CachedValue stream, ReadOnlyCommandList domain, ReadOnlyCommandList range, IBlobCompiler compiler)
        {
        if (range == null)
            {
            throw new System.ArgumentException(StringTable.GetString(873975691));
            }

        if (!ByteSequenceMerger.TryGetAs<ReadOnlyCommandList>(stream.GetDictionary(), InternedString.Size, compiler, out ReadOnlyCommandList size))
            {
            throw new System.ArgumentNullException((string) InternedString.Size);
            }

        if (!ByteSequenceMerger.TryGetAs<NumericObject>(stream.GetDictionary(), InternedString.BitsPerSample, compiler, out NumericObject bitsPerSample))
            {
            throw new System.ArgumentNullException((string) InternedString.BitsPerSample);
            }

        int order = 1;
        if (ByteSequenceMerger.TryGetAs<NumericObject>(stream.GetDictionary(), InternedString.Order, compiler, out NumericObject orderNumber))
            {
            order = orderNumber.ToInt();
            }

        // The null check covers a key that is present but resolves to nothing, which is handled
        // the same way as an absent key.
        if (!ByteSequenceMerger.TryGetAs<ReadOnlyCommandList>(stream.GetDictionary(), InternedString.Encode, compiler, out ReadOnlyCommandList encode) || encode == null)
            {
            List<NumericObject> values = new List<NumericObject>();
            // One pair is appended per Size entry, so the built Encode array is always twice as
            // long as Size.
            int count = size.Count();
            for (int i = 0; i < count; i++)
                {
                values.Add(new NumericObject(decimal.Zero));
                values.Add(new NumericObject((decimal) ((size[i] as NumericObject).ToInt() - 1L)));
                }
            encode = new ReadOnlyCommandList(values);
            }

        if (!ByteSequenceMerger.TryGetAs<ReadOnlyCommandList>(stream.GetDictionary(), InternedString.Decode, compiler, out ReadOnlyCommandList decode) || decode == null)
            {
            decode = range;
            }

        return new LinearScale(stream, domain, range, size, bitsPerSample.ToInt(), order, encode, decode);
        }

    /// <summary>
    /// C0 and C1 fall back to the single values [0] and [1] when missing or empty. Only the
    /// exponent N is required, and it is passed on as a double.
    /// </summary>
    private static RangeScale BuildExponential(PropertyMap dictionary, ReadOnlyCommandList domain, ReadOnlyCommandList range, IBlobCompiler compiler)
        {
        if (!ByteSequenceMerger.TryGetAs<ReadOnlyCommandList>(dictionary, InternedString.C0, compiler, out ReadOnlyCommandList c0) || c0.Count() == 0)
            {
            c0 = new ReadOnlyCommandList(new List<NumericObject>() { new NumericObject(decimal.Zero) });
            }

        if (!ByteSequenceMerger.TryGetAs<ReadOnlyCommandList>(dictionary, InternedString.C1, compiler, out ReadOnlyCommandList c1) || c1.Count() == 0)
            {
            c1 = new ReadOnlyCommandList(new List<NumericObject>() { new NumericObject(decimal.One) });
            }

        if (!ByteSequenceMerger.TryGetAs<NumericObject>(dictionary, InternedString.N, compiler, out NumericObject exponent))
            {
            throw new System.ArgumentNullException((string) InternedString.N);
            }

        return new RangeScale(dictionary, domain, range, c0, c1, exponent.ToDouble());
        }

    /// <summary>
    /// Each element of the Functions array is resolved as a stream or dictionary and built
    /// recursively through BuildNode, so nested stitching nodes are allowed. Functions, Bounds and
    /// Encode are all required here; unlike the sampled builder, Encode has no default.
    /// </summary>
    private static GroupNode BuildStitching(PropertyMap dictionary, ReadOnlyCommandList domain, ReadOnlyCommandList range, IBlobCompiler compiler, IItemProvider provider)
        {
        List<Brush3> functions = new List<Brush3>();
        if (ByteSequenceMerger.TryGetAs<ReadOnlyCommandList>(dictionary, InternedString.Functions, compiler, out ReadOnlyCommandList functionArray))
            {
            foreach (Expression2 item in functionArray.GetValue())
                {
                if (Finder.TryResolve<CachedValue>(item, compiler, out CachedValue itemStream))
                    {
                    // Recursion re-enters BuildNode, so a child sees the same Domain and type
                    // checks as a top-level function.
                    functions.Add(BuildNode(itemStream, compiler, provider));
                    }
                else if (Finder.TryResolve<PropertyMap>(item, compiler, out PropertyMap itemDictionary))
                    {
                    functions.Add(BuildNode(itemDictionary, compiler, provider));
                    }
                else
                    {
                    // An element that is neither a stream nor a dictionary stops the whole build,
                    // and no partial GroupNode is returned.
                    throw new System.ArgumentException(string.Format(StringTable.GetString(873975774), item));
                    }
                }
            }
        else
            {
            throw new System.ArgumentNullException((string) InternedString.Functions);
            }

        if (!ByteSequenceMerger.TryGetAs<ReadOnlyCommandList>(dictionary, InternedString.Bounds, compiler, out ReadOnlyCommandList bounds))
            {
            throw new System.ArgumentNullException((string) InternedString.Bounds);
            }

        if (!ByteSequenceMerger.TryGetAs<ReadOnlyCommandList>(dictionary, InternedString.Encode, compiler, out ReadOnlyCommandList encode))
            {
            throw new System.ArgumentNullException((string) InternedString.Encode);
            }

        return new GroupNode(dictionary, domain, range, functions, bounds, encode);
        }

    /// <summary>
    /// Needs only the stream and a non-null range. The stream content itself is handed to
    /// TerminalNode unparsed.
    /// </summary>
    private static TerminalNode BuildPostScript(CachedValue stream, ReadOnlyCommandList domain, ReadOnlyCommandList range, IBlobCompiler compiler)
        {
        if (range == null)
            {
            throw new System.ArgumentException(StringTable.GetString(873974784));
            }

        return new TerminalNode(stream, domain, range);
        }
    }

/// <summary>
/// Immutable holder for a compiled byte buffer, its uint offset table and its glyph entries, with
/// null rejected for each array in the constructor.
/// </summary>
internal sealed class CompiledResult
    {
    private readonly byte[] bytes;
    private readonly uint[] offsets;
    private readonly GlyphEntry2[] entries;

    public CompiledResult(byte[] bytes, uint[] offsets, GlyphEntry2[] entries)
        {
        this.bytes = bytes ?? throw new System.ArgumentNullException(StringTable.GetString(873878575));
        this.offsets = offsets ?? throw new System.ArgumentNullException(StringTable.GetString(873878554));
        this.entries = entries ?? throw new System.ArgumentNullException(StringTable.GetString(873878529));
        }

    public byte[] GetBytes()
        {
        return bytes;
        }

    public uint[] GetOffsets()
        {
        return offsets;
        }

    public GlyphEntry2[] GetEntries()
        {
        return entries;
        }

    /// <summary>
    /// The offset table has one more entry than there are items, so for five offsets the last index
    /// is 4.
    /// </summary>
    public ushort GetMaxIndex()
        {
        return (ushort) (GetOffsets().Length - 1);
        }

    /// <summary>
    /// Widens each uint offset into a new long array; later changes to that copy do not touch the
    /// stored offsets.
    /// </summary>
    public long[] GetOffsetsAsLong()
        {
        long[] result = new long[GetOffsets().Length];
        for (int i = 0; i < GetOffsets().Length; i++)
            {
            result[i] = GetOffsets()[i];
            }
        return result;
        }

    public override string ToString()
        {
        return string.Format(StringTable.GetString(873878540), GetMaxIndex(), GetBytes().Length);
        }
    }

/// <summary>
/// Compares two equally sized bitmaps and records the share of differing pixels, a bounding box of
/// those differences, and a result bitmap. In the result, matching pixels are copied (or shown in
/// gray) and differing pixels are painted with the mask color according to the blend mode.
/// </summary>
internal sealed class BitmapComparer
    {
    private Bitmap original;
    private Bitmap modified;
    private Bitmap result;
    private ProcessingPreset preset;
    private byte[] originalBytes;
    private byte[] modifiedBytes;
    private byte[] resultBytes;
    private BlendMode blendMode;
    private int skipStep;
    private double opacity;
    private int differentPixels;
    /// <summary>
    /// Public and writable, so it can be changed after construction; Compare reads it again for
    /// each pixel and for the final percentage.
    /// </summary>
    public bool ignoreTransparent;
    private int transparentPixels;
    private double differencePercent;
    /// <summary>
    /// Base color for differing pixels; how it is used depends on blendMode.
    /// </summary>
    private BitmapComparer.Pixel maskColor;
    /// <summary>
    /// Holds the smallest and largest column and row of any differing pixel. It is reset by every
    /// Compare call.
    /// </summary>
    private BitmapComparer.DiffBounds bounds;
    private bool ignoreAntialiasing;
    private bool ignoreColors;
    /// <summary>
    /// When antialiasing is ignored and either dimension exceeds this value, Compare samples only
    /// part of the pixels; see skipStep.
    /// </summary>
    private int largeImageThreshold = 1200;
    /// <summary>
    /// These starting sizes are overwritten from the original bitmap at the start of Compare.
    /// </summary>
    private int height = 768;
    private int width = 1024;

    /// <summary>
    /// Holds six tolerance values, looked up by string key. Three keys hold the red, green and blue
    /// limits used by IsSimilarRgba, one the alpha limit, one the luma limit, and one the contrast
    /// threshold used by IsContrasting. The starting values match the IgnoreLess preset.
    /// </summary>
    private readonly Dictionary<string, int> tolerances = new Dictionary<string, int>()
        {
        { StringTable.GetString(873870674), 16 },
        { StringTable.GetString(873627374), 16 },
        { StringTable.GetString(873627348), 16 },
        { StringTable.GetString(873627328), 16 },
        { StringTable.GetString(873627343), 16 },
        { StringTable.GetString(873627427), 240 }
        };

    /// <summary>
    /// Uses Fuchsia as the mask color, Flat blending and ignores fully transparent pixels; opacity
    /// is clamped by SetOpacity.
    /// </summary>
    public BitmapComparer(Bitmap original, Bitmap modified, double opacity = 1d, ProcessingPreset preset = ProcessingPreset.IgnoreLess)
        : this(original, modified, opacity, preset, Color.Fuchsia, BlendMode.Flat, true)
        {
        }

    /// <summary>
    /// Setters run in this order so the preset tolerances are in place before any comparison.
    /// Compare still has to be called separately.
    /// </summary>
    public BitmapComparer(Bitmap original, Bitmap modified, double opacity, ProcessingPreset preset, Color maskColor, BlendMode blendMode = BlendMode.Flat, bool ignoreTransparent = true)
        {
        SetOriginal(original);
        SetModified(modified);
        SetOpacity(opacity);
        SetPreset(preset);
        SetMaskColor(new BitmapComparer.Pixel(maskColor));
        SetBlendMode(blendMode);
        this.ignoreTransparent = ignoreTransparent;
        }

    public Bitmap GetOriginal()
        {
        return original;
        }

    private void SetOriginal(Bitmap bitmap)
        {
        original = bitmap;
        }

    public Bitmap GetModified()
        {
        return modified;
        }

    private void SetModified(Bitmap bitmap)
        {
        modified = bitmap;
        }

    public Bitmap GetResult()
        {
        return result;
        }

    private void SetResult(Bitmap bitmap)
        {
        result = bitmap;
        }

    public ProcessingPreset GetPreset()
        {
        return preset;
        }

    /// <summary>
    /// Rewrites the tolerance table and the two ignore flags. IgnoreNothing sets the RGB, alpha and
    /// luma limits to 0, so only exact matches pass, and sets contrast to 255. Luma never differs
    /// by more than 255, so no neighbor can count as contrasting. IgnoreColors changes only the
    /// alpha, luma and contrast entries and keeps the RGB limits from before, which that path does
    /// not read. Unknown values throw.
    /// </summary>
    public void SetPreset(ProcessingPreset value)
        {
        preset = value;
        switch (preset)
            {
            case ProcessingPreset.IgnoreNothing:
                tolerances[StringTable.GetString(873627374)] = 0;
                tolerances[StringTable.GetString(873627348)] = 0;
                tolerances[StringTable.GetString(873627328)] = 0;
                tolerances[StringTable.GetString(873870674)] = 0;
                tolerances[StringTable.GetString(873627343)] = 0;
                tolerances[StringTable.GetString(873627427)] = 255;
                ignoreAntialiasing = false;
                ignoreColors = false;
                return;
            case ProcessingPreset.IgnoreLess:
                tolerances[StringTable.GetString(873627374)] = 16;
                tolerances[StringTable.GetString(873627348)] = 16;
                tolerances[StringTable.GetString(873627328)] = 16;
                tolerances[StringTable.GetString(873870674)] = 16;
                tolerances[StringTable.GetString(873627343)] = 16;
                tolerances[StringTable.GetString(873627427)] = 240;
                ignoreAntialiasing = false;
                ignoreColors = false;
                return;
            case ProcessingPreset.IgnoreAntialiasing:
                tolerances[StringTable.GetString(873627374)] = 32;
                tolerances[StringTable.GetString(873627348)] = 32;
                tolerances[StringTable.GetString(873627328)] = 32;
                tolerances[StringTable.GetString(873870674)] = 32;
                tolerances[StringTable.GetString(873627343)] = 64;
                tolerances[StringTable.GetString(873627427)] = 96;
                ignoreAntialiasing = true;
                ignoreColors = false;
                return;
            case ProcessingPreset.IgnoreColors:
                tolerances[StringTable.GetString(873870674)] = 16;
                tolerances[StringTable.GetString(873627343)] = 16;
                tolerances[StringTable.GetString(873627427)] = 240;
                ignoreAntialiasing = false;
                ignoreColors = true;
                return;
            default:
                throw new ArgumentOutOfRangeException();
            }
        }

    public BlendMode GetBlendMode()
        {
        return blendMode;
        }

    public void SetBlendMode(BlendMode value)
        {
        blendMode = value;
        }

    public double GetOpacity()
        {
        return opacity;
        }

    /// <summary>
    /// Clamps to the range 0 to 1, so 1.5 becomes 1 and −0.2 becomes 0. This keeps alpha × opacity
    /// within a byte in CopyPixel.
    /// </summary>
    public void SetOpacity(double value)
        {
        opacity = value;
        if (opacity > 1d)
            {
            opacity = 1d;
            return;
            }

        if (opacity < 0d)
            {
            opacity = 0d;
            }
        }

    public double GetDifferencePercent()
        {
        return differencePercent;
        }

    private void SetDifferencePercent(double value)
        {
        differencePercent = value;
        }

    public BitmapComparer.Pixel GetMaskColor()
        {
        return maskColor;
        }

    private void SetMaskColor(BitmapComparer.Pixel value)
        {
        maskColor = value;
        }

    /// <summary>
    /// Widens the box to include (x, y). Because Compare starts min at the image size and max at 0,
    /// the first differing pixel sets all four edges.
    /// </summary>
    private void UpdateBounds(int x, int y)
        {
        bounds.SetMinX(Math.Min(x, bounds.GetMinX()));
        bounds.SetMaxX(Math.Max(x, bounds.GetMaxX()));
        bounds.SetMinY(Math.Min(y, bounds.GetMinY()));
        bounds.SetMaxY(Math.Max(y, bounds.GetMaxY()));
        }

    /// <summary>
    /// Throws unless both bitmaps have the same size. It then copies both into RGBA byte arrays,
    /// resets the counters and bounds, and visits every pixel through ProcessPixel. The percentage
    /// is differing pixels over all pixels, minus transparent ones when those are ignored, rounded
    /// to two places. For example, 250 differing out of 10,000 with 1,000 ignored transparent gives
    /// 250 / 9000 × 100 = 2.78.
    /// </summary>
    public void Compare()
        {
        if (GetOriginal().Size != GetModified().Size)
            {
            throw new Exception(StringTable.GetString(873627415));
            }

        height = GetOriginal().Height;
        width = GetOriginal().Width;
        originalBytes = ToBytes(GetOriginal());
        modifiedBytes = ToBytes(GetModified());
        resultBytes = new byte[originalBytes.Length];
        differentPixels = 0;
        transparentPixels = 0;

        // The box starts inverted (min above max), so when no pixel differs, min stays greater
        // than max.
        BitmapComparer.DiffBounds diffBounds = new BitmapComparer.DiffBounds();
        diffBounds.SetMinY(height);
        diffBounds.SetMinX(width);
        diffBounds.SetMaxY(0);
        diffBounds.SetMaxX(0);
        bounds = diffBounds;

        // With a step of 6, pixels on any row or column divisible by 6 are skipped. They stay zero
        // bytes in the result and are never counted, but they remain in the total used for the
        // percentage.
        skipStep = 0;
        if (largeImageThreshold > 0 && ignoreAntialiasing)
            {
            if (width > largeImageThreshold || height > largeImageThreshold)
                {
                skipStep = 6;
                }
            }

        ForEachPixel(height, width, new PixelCallback(ProcessPixel));

        double total = height * width;
        if (ignoreTransparent)
            {
            total -= transparentPixels;
            }

        double percent = differentPixels / total * 100d;
        SetDifferencePercent(Math.Round(percent, 2));
        SetResult(ToBitmap(resultBytes, width, height));
        }

    /// <summary>
    /// Classifies one pixel and writes its result bytes. Two fully transparent pixels are counted
    /// and, when ignored, copied. The ignoreColors path compares only alpha and luma. Otherwise
    /// pixels within the RGBA tolerances are copied. When antialiasing is ignored, a pixel that
    /// looks antialiased in either image is judged by brightness instead. Everything else is
    /// painted as an error, counted, and added to the bounds.
    /// </summary>
    private void ProcessPixel(int row, int column)
        {
        if (skipStep > 0)
            {
            if (row % skipStep == 0 || column % skipStep == 0)
                {
                return;
                }
            }

        // Four bytes per pixel, row-major: at width 1024, row 2, column 3 starts at (2048 + 3) × 4
        // = 8204.
        int offset = (row * width + column) * 4;
        BitmapComparer.Pixel first = ReadPixel(originalBytes, offset, 1);
        BitmapComparer.Pixel second = ReadPixel(modifiedBytes, offset, 2);

        // Both alphas must be 0. The pixel is counted as transparent even when ignoreTransparent
        // is false, in which case it continues through the normal checks.
        if (first.GetAlpha() == 0 && first.GetAlpha() == second.GetAlpha())
            {
            transparentPixels++;
            if (ignoreTransparent)
                {
                CopyPixel(resultBytes, offset, first);
                return;
                }
            }

        if (ignoreColors)
            {
            // Luma must be computed for both pixels before IsSimilarBrightness, which reads the
            // cached value.
            UpdateLuma(first);
            UpdateLuma(second);
            if (IsSimilarBrightness(first, second))
                {
                // Similar pixels are drawn as gray from the modified image's brightness, not the
                // original's colors.
                CopyGrayscalePixel(resultBytes, offset, second);
                return;
                }

            WriteErrorPixel(resultBytes, offset, first, second);
            differentPixels++;
            UpdateBounds(column, row);
            return;
            }

        if (IsSimilarRgba(first, second))
            {
            // Near matches keep the original pixel's color, with alpha scaled by opacity.
            CopyPixel(resultBytes, offset, first);
            return;
            }

        // UpdateLuma always returns true, so this condition only tests ignoreAntialiasing; the
        // calls are here to fill in luma for both pixels before the neighbor checks.
        if (ignoreAntialiasing && UpdateLuma(first) && UpdateLuma(second))
            {
            if (IsAntialiased(first, originalBytes, 1, row, column, width) || IsAntialiased(second, modifiedBytes, 2, row, column, width))
                {
                if (IsSimilarBrightness(first, second))
                    {
                    CopyGrayscalePixel(resultBytes, offset, second);
                    return;
                    }

                WriteErrorPixel(resultBytes, offset, first, second);
                differentPixels++;
                UpdateBounds(column, row);
                return;
                }
            }

        WriteErrorPixel(resultBytes, offset, first, second);
        differentPixels++;
        UpdateBounds(column, row);
        }

    /// <summary>
    /// Visits row by row, columns inner, so the callback sees pixels in the same order as the byte
    /// layout.
    /// </summary>
    private void ForEachPixel(int rows, int columns, BitmapComparer.PixelCallback callback)
        {
        for (int row = 0; row < rows; row++)
            {
            for (int column = 0; column < columns; column++)
                {
                callback(row, column);
                }
            }
        }

    /// <summary>
    /// Looks at the eight neighbors within radius 1 in the given image. Neighbors whose offset lies
    /// outside the array read as null and are skipped. It returns true as soon as more than one
    /// neighbor differs in hue by more than 0.3, or more than one contrasts in luma. After the
    /// scan, it returns true when fewer than two neighbors share the pixel's exact RGB.
    /// </summary>
    private bool IsAntialiased(BitmapComparer.Pixel pixel, byte[] bytes, int source, int row, int column, int rowWidth)
        {
        BitmapComparer.Pixel sibling;
        int radius = 1;
        int highContrastSiblings = 0;
        int differentHueSiblings = 0;
        int equivalentSiblings = 0;
        // Hue is cached on the center pixel once; each neighbor gets its luma and hue filled in as
        // it is read.
        UpdateHue(pixel);
        for (int i = radius * -1; i <= radius; i++)
            {
            for (int j = radius * -1; j <= radius; j++)
                {
                if (i != 0 || j != 0)
                    {
                    int offset = ((row + j) * rowWidth + (column + i)) * 4;
                    sibling = ReadPixel(bytes, offset, source);
                    if (sibling != null)
                        {
                        UpdateLuma(sibling);
                        UpdateHue(sibling);
                        if (IsContrasting(pixel, sibling))
                            {
                            highContrastSiblings++;
                            }

                        if (IsSameRgb(pixel, sibling))
                            {
                            equivalentSiblings++;
                            }

                        if (Math.Abs(sibling.GetHue() - pixel.GetHue()) > 0.3)
                            {
                            differentHueSiblings++;
                            }

                        if (differentHueSiblings > 1 || highContrastSiblings > 1)
                            {
                            return true;
                            }
                        }
                    }
                }
            }

        if (equivalentSiblings < 2)
            {
            return true;
            }

        return false;
        }

    /// <summary>
    /// Builds the error color from the mask and both pixels according to the blend mode and writes
    /// it as RGBA. Unlike the copy methods, opacity is not applied here. An unknown mode throws.
    /// </summary>
    private void WriteErrorPixel(byte[] bytes, int offset, BitmapComparer.Pixel first, BitmapComparer.Pixel second)
        {
        BlendMode mode = GetBlendMode();
        BitmapComparer.Pixel pixel;
        switch (mode)
            {
            case BlendMode.Flat:
                pixel = BitmapComparer.PixelBlender.Copy(GetMaskColor());
                break;
            case BlendMode.Movement:
                pixel = BitmapComparer.PixelBlender.BlendAverage(GetMaskColor(), first, second);
                break;
            case BlendMode.FlatDifferentIntensity:
                pixel = BitmapComparer.PixelBlender.ApplyDifferenceAlpha(GetMaskColor(), first, second);
                break;
            case BlendMode.MovementDifferentIntensity:
                pixel = BitmapComparer.PixelBlender.BlendByDifference(GetMaskColor(), first, second);
                break;
            default:
                throw new ArgumentOutOfRangeException();
            }

        bytes[offset] = Convert.ToByte(pixel.GetRed());
        bytes[offset + 1] = Convert.ToByte(pixel.GetGreen());
        bytes[offset + 2] = Convert.ToByte(pixel.GetBlue());
        bytes[offset + 3] = Convert.ToByte(pixel.GetAlpha());
        }

    /// <summary>
    /// Writes the pixel's RGB unchanged and scales alpha by opacity. Convert.ToByte rounds, so
    /// alpha 255 at opacity 0.5 becomes 128.
    /// </summary>
    private void CopyPixel(byte[] bytes, int offset, BitmapComparer.Pixel pixel)
        {
        bytes[offset] = Convert.ToByte(pixel.GetRed());
        bytes[offset + 1] = Convert.ToByte(pixel.GetGreen());
        bytes[offset + 2] = Convert.ToByte(pixel.GetBlue());
        bytes[offset + 3] = Convert.ToByte(pixel.GetAlpha() * GetOpacity());
        }

    /// <summary>
    /// Writes the cached luma into all three color bytes, so UpdateLuma must have run on this pixel
    /// first. Luma is at most 255, so the conversion stays in range.
    /// </summary>
    private void CopyGrayscalePixel(byte[] bytes, int offset, BitmapComparer.Pixel pixel)
        {
        bytes[offset] = Convert.ToByte(pixel.GetLuma());
        bytes[offset + 1] = Convert.ToByte(pixel.GetLuma());
        bytes[offset + 2] = Convert.ToByte(pixel.GetLuma());
        bytes[offset + 3] = Convert.ToByte(pixel.GetAlpha() * GetOpacity());
        }

    /// <summary>
    /// Returns null for an offset before the start or past the last byte, which lets IsAntialiased
    /// skip neighbors beyond the top and bottom edges.
    /// </summary>
    private BitmapComparer.Pixel ReadPixel(byte[] bytes, int offset, int source)
        {
        if (offset < 0 || offset > bytes.Length - 1)
            {
            return null;
            }

        byte red = bytes[offset];
        int green = bytes[offset + 1];
        int blue = bytes[offset + 2];
        int alpha = bytes[offset + 3];
        return new BitmapComparer.Pixel(red, green, blue, alpha);
        }

    /// <summary>
    /// Always returns true, so it can be chained inside a condition.
    /// </summary>
    private bool UpdateLuma(BitmapComparer.Pixel pixel)
        {
        pixel.SetLuma(CalculateLuma(pixel.GetRed(), pixel.GetGreen(), pixel.GetBlue()));
        return true;
        }

    private void UpdateHue(BitmapComparer.Pixel pixel)
        {
        pixel.SetHue(CalculateHue(pixel.GetRed(), pixel.GetGreen(), pixel.GetBlue()));
        }

    /// <summary>
    /// Weighted sum of the channels. The weights add up to 1, so the result ranges from 0 for black
    /// to 255 for white.
    /// </summary>
    private double CalculateLuma(int red, int green, int blue)
        {
        return 0.3 * red + 0.59 * green + 0.11 * blue;
        }

    /// <summary>
    /// Both alpha and luma must be within their tolerance entries; color differences that keep the
    /// same brightness pass.
    /// </summary>
    private bool IsSimilarBrightness(BitmapComparer.Pixel first, BitmapComparer.Pixel second)
        {
        bool alpha = IsWithinTolerance(first.GetAlpha(), second.GetAlpha(), StringTable.GetString(873870674));
        // A non-short-circuit & is used, so both tolerance checks are always evaluated.
        return IsWithinTolerance(first.GetLuma(), second.GetLuma(), StringTable.GetString(873627343)) & alpha;
        }

    /// <summary>
    /// Exact comparison with no tolerance; used to count identical neighbors.
    /// </summary>
    private bool IsSameRgb(BitmapComparer.Pixel first, BitmapComparer.Pixel second)
        {
        bool red = first.GetRed() == second.GetRed();
        bool green = first.GetGreen() == second.GetGreen();
        bool blue = first.GetBlue() == second.GetBlue();
        return red & green & blue;
        }

    /// <summary>
    /// All four channels must be within their own tolerance; for example, with a limit of 16 a red
    /// difference of 15 passes and 16 fails.
    /// </summary>
    private bool IsSimilarRgba(BitmapComparer.Pixel first, BitmapComparer.Pixel second)
        {
        bool red = IsWithinTolerance(first.GetRed(), second.GetRed(), StringTable.GetString(873627374));
        bool green = IsWithinTolerance(first.GetGreen(), second.GetGreen(), StringTable.GetString(873627348));
        bool blue = IsWithinTolerance(first.GetBlue(), second.GetBlue(), StringTable.GetString(873627328));
        bool alpha = IsWithinTolerance(first.GetAlpha(), second.GetAlpha(), StringTable.GetString(873870674));
        return red & green & blue & alpha;
        }

    /// <summary>
    /// Strictly greater than the contrast threshold, so at the IgnoreNothing value of 255 it is
    /// never true.
    /// </summary>
    private bool IsContrasting(BitmapComparer.Pixel first, BitmapComparer.Pixel second)
        {
        return Math.Abs(first.GetLuma() - second.GetLuma()) > tolerances[StringTable.GetString(873627427)];
        }

    /// <summary>
    /// Returns hue as a fraction from 0 up to but not including 1, where 0 is also returned for
    /// grays. Pure red (255,0,0) gives 0, and pure green gives (0 − 0)/1 + 2 = 2, divided by 6,
    /// which is about 0.333.
    /// </summary>
    private double CalculateHue(int red, int green, int blue)
        {
        double max, hue;
        double r = red / 255f;
        double g = green / 255f;
        double b = blue / 255f;
        max = Math.Max(r, g);
        max = Math.Max(max, b);
        double min = Math.Min(r, g);
        min = Math.Min(min, b);
        if (max == min)
            {
            hue = 0d;
            }
        else
            {
            double delta = max - min;
            if (max == r)
                {
                // Adding 6 when green is below blue keeps the red sector non-negative before the
                // final division by 6.
                hue = (g - b) / delta + (g < b ? 6 : 0);
                }
            else if (max == g)
                {
                hue = (b - r) / delta + 2d;
                }
            else
                {
                hue = (r - g) / delta + 4d;
                }
            hue /= 6d;
            }
        return hue;
        }

    /// <summary>
    /// Equal values always pass. Otherwise the absolute difference must be strictly below the table
    /// entry, so a tolerance of 0 allows only exact equality.
    /// </summary>
    private bool IsWithinTolerance(double first, double second, string key)
        {
        double difference = Math.Abs(first - second);
        if (first == second)
            {
            return true;
            }

        if (difference < tolerances[key])
            {
            return true;
            }

        return false;
        }

    /// <summary>
    /// Mean absolute RGB difference with integer division, between 0 and 255. For example,
    /// (10,20,30) and (40,20,0) give (30 + 0 + 30) / 3 = 20.
    /// </summary>
    private static int ColorDistance(BitmapComparer.Pixel first, BitmapComparer.Pixel second)
        {
        return (Math.Abs(first.GetRed() - second.GetRed()) + Math.Abs(first.GetGreen() - second.GetGreen()) + Math.Abs(first.GetBlue() - second.GetBlue())) / 3;
        }

    /// <summary>
    /// Reads each pixel with GetPixel into R, G, B, A byte order, row by row, matching the offsets
    /// ProcessPixel computes.
    /// </summary>
    private static byte[] ToBytes(Bitmap bitmap)
        {
        byte[] bytes = new byte[bitmap.Size.Width * bitmap.Size.Height * 4];
        int index = 0;
        for (int y = 0; y < bitmap.Height; y++)
            {
            for (int x = 0; x < bitmap.Width; x++)
                {
                Color color = bitmap.GetPixel(x, y);
                bytes[index++] = color.R;
                bytes[index++] = color.G;
                bytes[index++] = color.B;
                bytes[index++] = color.A;
                }
            }
        return bytes;
        }

    /// <summary>
    /// Reverse of ToBytes: rebuilds a new bitmap from the same RGBA order, passing alpha first to
    /// Color.FromArgb.
    /// </summary>
    private static Bitmap ToBitmap(byte[] bytes, int bitmapWidth, int bitmapHeight)
        {
        Bitmap bitmap = new Bitmap(bitmapWidth, bitmapHeight);
        int index = 0;
        for (int y = 0; y < bitmapHeight; y++)
            {
            for (int x = 0; x < bitmapWidth; x++)
                {
                int red = bytes[index++];
                int green = bytes[index++];
                int blue = bytes[index++];
                Color color = Color.FromArgb(bytes[index++], red, green, blue);
                bitmap.SetPixel(x, y, color);
                }
            }
        return bitmap;
        }

    /// <summary>
    /// Mutable color value with ints for the channels, plus luma and hue fields that stay 0 until
    /// UpdateLuma or UpdateHue fill them in.
    /// </summary>
    public sealed class Pixel
        {
        private int alpha;
        private int red;
        private int green;
        private int blue;
        private double luma;
        private double hue;

        public Pixel(Color color) : this(color.R, color.G, color.B, color.A)
            {
            }

        public Pixel(int red, int green, int blue, int alpha)
            {
            SetAlpha(alpha);
            SetRed(red);
            SetGreen(green);
            SetBlue(blue);
            }

        public int GetAlpha()
            {
            return alpha;
            }

        public void SetAlpha(int value)
            {
            alpha = value;
            }

        public int GetRed()
            {
            return red;
            }

        public void SetRed(int value)
            {
            red = value;
            }

        public int GetGreen()
            {
            return green;
            }

        public void SetGreen(int value)
            {
            green = value;
            }

        public int GetBlue()
            {
            return blue;
            }

        public void SetBlue(int value)
            {
            blue = value;
            }

        public Color ToColor()
            {
            return Color.FromArgb(GetAlpha(), GetRed(), GetGreen(), GetBlue());
            }

        public double GetLuma()
            {
            return luma;
            }

        public void SetLuma(double value)
            {
            luma = value;
            }

        public double GetHue()
            {
            return hue;
            }

        public void SetHue(double value)
            {
            hue = value;
            }
        }

    /// <summary>
    /// Makes the colors written for differing pixels. Each method returns a new Pixel and leaves
    /// the mask unchanged.
    /// </summary>
    internal static class PixelBlender
        {
        public static BitmapComparer.Pixel Copy(BitmapComparer.Pixel mask)
            {
            return new BitmapComparer.Pixel(mask.GetRed(), mask.GetGreen(), mask.GetBlue(), mask.GetAlpha());
            }

        /// <summary>
        /// Halves the sum of the modified channel tinted by the mask and the mask itself. With mask
        /// 255 and modified 100, this gives (100 + 255) / 2, truncated to 177. Alpha comes from the
        /// modified pixel.
        /// </summary>
        public static BitmapComparer.Pixel BlendAverage(BitmapComparer.Pixel mask, BitmapComparer.Pixel first, BitmapComparer.Pixel second)
            {
            int red = (int) ((second.GetRed() * (mask.GetRed() / 255d) + mask.GetRed()) / 2);
            int green = (int) ((second.GetGreen() * (mask.GetGreen() / 255d) + mask.GetGreen()) / 2);
            int blue = (int) ((second.GetBlue() * (mask.GetBlue() / 255d) + mask.GetBlue()) / 2);
            int alpha = second.GetAlpha();
            return new BitmapComparer.Pixel(red, green, blue, alpha);
            }

        /// <summary>
        /// Keeps the mask color and sets alpha to the color distance, so larger differences are
        /// drawn more opaque.
        /// </summary>
        public static BitmapComparer.Pixel ApplyDifferenceAlpha(BitmapComparer.Pixel mask, BitmapComparer.Pixel first, BitmapComparer.Pixel second)
            {
            int distance = BitmapComparer.ColorDistance(first, second);
            return new BitmapComparer.Pixel(mask.GetRed(), mask.GetGreen(), mask.GetBlue(), distance);
            }

        /// <summary>
        /// The mix factor is distance / 255 × 0.8, from 0 to 0.8, and blends the tinted modified
        /// pixel toward the mask. At distance 255, mask 255 and modified 100: 0.2 × 100 + 0.8 × 255
        /// = 224.
        /// </summary>
        public static BitmapComparer.Pixel BlendByDifference(BitmapComparer.Pixel mask, BitmapComparer.Pixel first, BitmapComparer.Pixel second)
            {
            double factor = BitmapComparer.ColorDistance(first, second) / 255d * 0.8;
            int red = Convert.ToInt32((1d - factor) * (second.GetRed() * (mask.GetRed() / 255d)) + factor * mask.GetRed());
            int green = Convert.ToInt32((1d - factor) * (second.GetGreen() * (mask.GetGreen() / 255d)) + factor * mask.GetGreen());
            int blue = Convert.ToInt32((1d - factor) * (second.GetBlue() * (mask.GetBlue() / 255d)) + factor * mask.GetBlue());
            int alpha = second.GetAlpha();
            return new BitmapComparer.Pixel(red, green, blue, alpha);
            }
        }

    /// <summary>
    /// Mutable box of pixel coordinates, updated only through UpdateBounds during Compare.
    /// </summary>
    internal sealed class DiffBounds
        {
        private int maxY;
        private int minX;
        private int maxX;
        private int minY;

        public DiffBounds()
            {
            }

        public int GetMaxY()
            {
            return maxY;
            }

        public void SetMaxY(int i)
            {
            maxY = i;
            }

        public int GetMinX()
            {
            return minX;
            }

        public void SetMinX(int i)
            {
            minX = i;
            }

        public int GetMaxX()
            {
            return maxX;
            }

        public void SetMaxX(int i)
            {
            maxX = i;
            }

        public int GetMinY()
            {
            return minY;
            }

        public void SetMinY(int i)
            {
            minY = i;
            }
        }

    /// <summary>
    /// Per-pixel callback used by ForEachPixel, given row first and then column.
    /// </summary>
    private delegate void PixelCallback(int row, int column);
    }

/// <summary>
/// Pairs a NativeState with an int and copies them to or from a MarshaledSlotData record.
/// </summary>
internal struct MarshaledSlot
    {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeState nativeHandle;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int slotValue;

    /// <summary>
    /// Only prepares the handle from the record; slotValue is left as it was.
    /// </summary>
    internal void ReadSlot(ref MarshaledSlotData data)
        {
        nativeHandle.Prepare(ref data.handleData);
        }

    /// <summary>
    /// Reads both the handle and the int, unlike ReadSlot.
    /// </summary>
    internal void ReadSlotWithValue(ref MarshaledSlotData data)
        {
        nativeHandle.ReadFrom(ref data.handleData);
        slotValue = data.slotData;
        }

    /// <summary>
    /// Reverse of ReadSlotWithValue: writes the handle and the int back into the record.
    /// </summary>
    internal void WriteSlot(ref MarshaledSlotData data)
        {
        nativeHandle.WriteTo(ref data.handleData);
        data.slotData = slotValue;
        }

    /// <summary>
    /// Sequential layout keeps the handle node before the int in memory, in declaration order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct MarshaledSlotData
        {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NativeState.Node handleData;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int slotData;
        }
    }
