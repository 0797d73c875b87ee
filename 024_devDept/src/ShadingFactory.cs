/*
 * Builds a shading object from either a shading dictionary or a shading stream. CreateShading
 * first reads the entries every kind shares (ShadingType, ColorSpace, Background, BBox,
 * AntiAlias), then switches on the type to one builder per kind. Each builder reads its
 * kind-specific entries and hands everything to that kind's constructor. The first three kinds
 * read only the dictionary; the four mesh and patch kinds read a stream whose data CreateShading
 * rebuilds up front with ReconstructRows. Every builder resolves its Function entry through
 * ParseFunctions. Missing required entries raise ArgumentNullException, and an unmatched type
 * raises ParseException.
 */
using System;
using System.Linq;

internal static class ShadingFactory
{
    /// <summary>
    /// The shared entries are read before the switch, so a bad or missing ColorSpace fails before
    /// any kind-specific entry is looked at. The source must be a CachedValue (stream) or a
    /// PropertyMap (bare dictionary) for dictionary to be set.
    /// </summary>
    public static ColorTransformBase CreateShading(Expression2 source, IBlobCompiler compiler, IModelRepository repository, IItemProvider provider)
    {
        PropertyMap dictionary = null;
        BindingResult colorSpace;
        double[] background;
        bool antiAlias;
        CachedValue stream = null;
        RotatedRectangle? bbox;
        // A stream source is rebuilt as a new CachedValue over the same dictionary, with the rows
        // produced by ReconstructRows. The mesh builders receive this rebuilt stream, not the one
        // passed in, while dictionary and stream share one dictionary.
        if ((object)source is CachedValue cached)
        {
            dictionary = cached.GetDictionary();
            stream = new CachedValue(cached.GetDictionary(), ByteSequenceMerger.ReconstructRows(cached, provider, compiler));
        }
        else if ((object)source is PropertyMap map)
        {
            dictionary = map;
        }
        // ShadingType is required. A type of 4 or more with no stream fails here with a message
        // naming the kind, before a mesh builder could call GetDictionary on a null stream.
        if (ByteSequenceMerger.TryGet<NumericObject>(dictionary, InternedString.ShadingType, compiler, out var shadingTypeValue))
        {
            if (shadingTypeValue.ToInt() >= 4 && stream == null)
            {
                throw new ArgumentNullException(StringTable.Get(873974871), string.Format(StringTable.Get(873974859), (ShadingKind)shadingTypeValue.ToInt()));
            }
        }
        else
        {
            throw new ArgumentNullException(string.Format(StringTable.Get(873975020), InternedString.ShadingType));
        }

        // The integer is cast to ShadingKind without a range check. A value with no matching case
        // falls through to the switch's default branch and raises ParseException there.
        ShadingKind cbShadingType = (ShadingKind)shadingTypeValue.ToInt();

        colorSpace = null;
        // ColorSpace may be a name, which is bound directly against this dictionary, or an array.
        // For an array, only its first element is used, and it must itself be a name; for example
        // [X ...] binds X with the dictionary. Any other form throws.
        if (ByteSequenceMerger.TryGet<InternedString>(dictionary, InternedString.ColorSpace, compiler, out var colorSpaceName))
        {
            colorSpace = repository.Bind(colorSpaceName, dictionary);
        }
        else if (ByteSequenceMerger.TryGet<ReadOnlyCommandList>(dictionary, InternedString.ColorSpace, compiler, out var colorSpaceArray))
        {
            // An array whose first element is not a name is rejected, even if later elements are
            // names.
            if (colorSpaceArray.GetValue()[0] is InternedString firstName)
            {
                colorSpace = repository.Bind(firstName, dictionary);
            }
            else
            {
                throw new ArgumentNullException(StringTable.Get(873975089));
            }
        }
        else
        {
            throw new ArgumentNullException(string.Format(StringTable.Get(873975020), InternedString.ColorSpace));
        }

        background = null;
        // Background is optional and stays null when absent. Non-numeric elements are silently
        // dropped by OfType, so an array of number, name, number yields a two-element result.
        if (ByteSequenceMerger.TryGet<ReadOnlyCommandList>(dictionary, InternedString.Background, compiler, out var backgroundArray))
        {
            background = backgroundArray.GetValue().OfType<NumericObject>().Select(x => x.ToDouble()).ToArray();
        }
        bbox = null;
        // BBox is optional; when present, ToRectangle converts the array, and when absent bbox
        // stays null.
        if (ByteSequenceMerger.TryGet<ReadOnlyCommandList>(dictionary, InternedString.BBox, compiler, out var bboxArray))
        {
            bbox = ItemExtensions.ToRectangle(bboxArray, compiler);
        }

        // AntiAlias is false when the entry is missing or is not a boolean value, and otherwise
        // takes its stored value.
        antiAlias = ByteSequenceMerger.TryGet<DefaultValueFactory>(dictionary, InternedString.AntiAlias, compiler, out var antiAliasValue) && antiAliasValue.GetValue();

        // The dictionary-based kinds receive the dictionary; the mesh and patch kinds receive the
        // rebuilt stream, whose dictionary they read themselves.
        switch (cbShadingType)
        {
            case ShadingKind.FunctionBased:
                return CreateFunctionBased(dictionary, colorSpace, background, bbox, antiAlias, compiler, provider);
            case ShadingKind.Axial:
                return CreateAxial(dictionary, colorSpace, background, bbox, antiAlias, compiler, provider);
            case ShadingKind.Radial:
                return CreateRadial(dictionary, colorSpace, background, bbox, antiAlias, compiler, provider);
            case ShadingKind.FreeFormGouraud:
                return CreateFreeFormGouraud(stream, colorSpace, background, bbox, antiAlias, compiler, provider);
            case ShadingKind.LatticeFormGouraud:
                return CreateLatticeFormGouraud(stream, colorSpace, background, bbox, antiAlias, compiler, provider);
            case ShadingKind.CoonsPatch:
                return CreateCoonsPatch(stream, colorSpace, background, bbox, antiAlias, compiler, provider);
            case ShadingKind.TensorProductPatch:
                return CreateTensorProductPatch(stream, colorSpace, background, bbox, antiAlias, compiler, provider);
            default:
                throw new ParseException(string.Format(StringTable.Get(873975069), cbShadingType));
        }
    }


    /// <summary>
    /// If Finder resolves the value to an array, each element is parsed into its own Brush3 in
    /// order, so an array of three functions gives a three-element result and an empty array gives
    /// an empty one. Any other value is parsed as a single function and wrapped in a one-element
    /// array, so callers always get an array.
    /// </summary>
    private static Brush3[] ParseFunctions(Expression2 source, IBlobCompiler compiler, IItemProvider provider)
    {
        if (Finder.TryResolve<ReadOnlyCommandList>(source, compiler, out ReadOnlyCommandList array))
        {
            var r = new Brush3[array.Count()];
            for (int i = 0; i < array.Count(); i++)
            {
                r[i] = FunctionParser.Parse(array[i], compiler, provider);
            }
            return r;
        }
        else
        {
            return new Brush3[] { FunctionParser.Parse(source, compiler, provider) };
        }
    }


    /// <summary>
    /// Domain defaults to {0, 1, 0, 1}, and the transform defaults to identity. Function is
    /// required. The resulting domain, matrix and function array are passed to
    /// FunctionSourceCommand along with the shared values.
    /// </summary>
    private static FunctionSourceCommand CreateFunctionBased(PropertyMap dictionary, BindingResult colorSpace, double[] background, RotatedRectangle? bbox, bool antiAlias, IBlobCompiler compiler, IItemProvider provider)
    {
        double[] domain = null;
        if (ByteSequenceMerger.TryGet<ReadOnlyCommandList>(dictionary, InternedString.Domain, compiler, out var domainArray))
        {
            // Only numeric elements are kept, so the array's length follows the numbers actually
            // present.
            domain = domainArray.GetValue().OfType<NumericObject>().Select(x => x.ToDouble()).ToArray();
        }
        else
        {
            domain = new double[] { 0, 1, 0, 1 };
        }

        TransformMatrix matrix;
        // The transform is taken from the Coords entry of the dictionary.
        if (ByteSequenceMerger.TryGet<ReadOnlyCommandList>(dictionary, InternedString.Coords, compiler, out var matrixArray))
        {
            matrix = TransformMatrix.FromArray(matrixArray.GetValue().OfType<NumericObject>().Select(x => x.GetValue()).ToArray());
        }
        else
        {
            // [1 0 0 1 0 0] is the identity transform: a point (x, y) maps to (1·x + 0·y + 0, 0·x
            // + 1·y + 0) = (x, y).
            matrix = TransformMatrix.FromArray(new decimal[] { 1, 0, 0, 1, 0, 0 });
        }

        // Presence is checked with ContainsKey2, then the raw entry is read by its string key and
        // handed to ParseFunctions, which accepts either a single function or an array.
        if (!dictionary.ContainsKey2(InternedString.Function))
        {
            throw new ArgumentNullException(string.Format(StringTable.Get(873975112), InternedString.Function, ShadingKind.FunctionBased));
        }
        var functions = ParseFunctions(dictionary.GetValue()[(string)InternedString.Function], compiler, provider);

        return new FunctionSourceCommand(antiAlias, dictionary, colorSpace, bbox, background, domain, matrix, functions);
    }


    /// <summary>
    /// Coords is required; Domain is optional and defaults to {0, 1}. In this method the local
    /// named domain holds the Coords numbers and m_Coords holds the Domain numbers, and the
    /// constructor receives them in that order, domain first. Swapping the locals changes which
    /// array the constructor gets.
    /// </summary>
    private static AxialSegmentData CreateAxial(PropertyMap dictionary, BindingResult colorSpace, double[] background, RotatedRectangle? bbox, bool antiAlias, IBlobCompiler compiler, IItemProvider provider)
    {
        double[] m_Coords;
        double[] domain = null;
        bool[] extend;
        if (ByteSequenceMerger.TryGet<ReadOnlyCommandList>(dictionary, InternedString.Coords, compiler, out var coordsArray))
        {
            domain = coordsArray.GetValue().OfType<NumericObject>().Select(x => x.ToDouble()).ToArray();
        }
        else
        {
            // A missing Coords entry throws with a message naming the entry and the Axial kind.
            throw new ArgumentNullException(string.Format(StringTable.Get(873975192), InternedString.Coords, ShadingKind.Axial));
        }

        m_Coords = null;
        if (ByteSequenceMerger.TryGet<ReadOnlyCommandList>(dictionary, InternedString.Domain, compiler, out var domainArray))
        {
            m_Coords = domainArray.GetValue().OfType<NumericObject>().Select(x => x.ToDouble()).ToArray();
        }
        else
        {
            // The default {0, 1} is used when Domain is absent. A present Domain keeps only its
            // numeric elements.
            m_Coords = new double[] { 0, 1 };
        }

        if (!dictionary.ContainsKey2(InternedString.Function))
        {
            throw new ArgumentNullException(string.Format(StringTable.Get(873975192), InternedString.Function, ShadingKind.Axial));
        }
        var functions = ParseFunctions(dictionary.GetValue()[(string)InternedString.Function], compiler, provider);
        // Extend defaults to two false flags. When the entry is present, only boolean elements are
        // kept, so the length follows the source: [true false] gives {true, false}, while a
        // one-boolean array gives a one-element result.
        extend = new bool[2];
        if (ByteSequenceMerger.TryGet<ReadOnlyCommandList>(dictionary, InternedString.Extend, compiler, out var extendArray))
        {
            extend = extendArray.GetValue().OfType<DefaultValueFactory>().Select(x => x.GetValue()).ToArray();
        }

        return new AxialSegmentData(antiAlias, dictionary, colorSpace, bbox, background, domain, m_Coords, functions, extend);
    }


    /// <summary>
    /// Radial follows the same steps as Axial: required Coords in domain, optional Domain in
    /// m_Coords defaulting to {0, 1}, required Function, and optional Extend defaulting to two
    /// falses. Only the constructor differs.
    /// </summary>
    private static RadialSeries CreateRadial(PropertyMap dictionary, BindingResult colorSpace, double[] background, RotatedRectangle? bbox, bool antiAlias, IBlobCompiler compiler, IItemProvider provider)
    {
        double[] m_Coords;
        double[] domain = null;
        bool[] extend;
        if (ByteSequenceMerger.TryGet<ReadOnlyCommandList>(dictionary, InternedString.Coords, compiler, out var coordsArray))
        {
            domain = coordsArray.GetValue().OfType<NumericObject>().Select(x => x.ToDouble()).ToArray();
        }
        else
        {
            throw new ArgumentNullException(string.Format(StringTable.Get(873975192), InternedString.Coords, ShadingKind.Radial));
        }

        m_Coords = null;
        if (ByteSequenceMerger.TryGet<ReadOnlyCommandList>(dictionary, InternedString.Domain, compiler, out var domainArray))
        {
            m_Coords = domainArray.GetValue().OfType<NumericObject>().Select(x => x.ToDouble()).ToArray();
        }
        else
        {
            m_Coords = new double[] { 0, 1 };
        }

        if (!dictionary.ContainsKey2(InternedString.Function))
        {
            throw new ArgumentNullException(string.Format(StringTable.Get(873975192), InternedString.Function, ShadingKind.Radial));
        }
        var functions = ParseFunctions(dictionary.GetValue()[(string)InternedString.Function], compiler, provider);
        // As in Axial, non-boolean Extend elements are dropped, so the length is not forced to
        // two.
        extend = new bool[2];
        if (ByteSequenceMerger.TryGet<ReadOnlyCommandList>(dictionary, InternedString.Extend, compiler, out var extendArray))
        {
            extend = extendArray.GetValue().OfType<DefaultValueFactory>().Select(x => x.GetValue()).ToArray();
        }

        return new RadialSeries(antiAlias, dictionary, colorSpace, bbox, background, domain, m_Coords, functions, extend);
    }


    /// <summary>
    /// BitsPerCoordinate, BitsPerComponent, BitsPerFlag and Decode are all read from the stream's
    /// dictionary and are required; each one missing throws with the entry and kind named. Function
    /// is optional. The stream itself is passed on for its data.
    /// </summary>
    private static FreeFormGouraudShading CreateFreeFormGouraud(CachedValue stream, BindingResult colorSpace, double[] background, RotatedRectangle? bbox, bool antiAlias, IBlobCompiler compiler, IItemProvider provider)
    {
        Brush3[] functions;
        int cbBitsPerCoordinate;
        int cbBitsPerComponent;
        int cbBitsPerFlag;
        double[] decode;
        if (ByteSequenceMerger.TryGet<NumericObject>(stream.GetDictionary(), InternedString.BitsPerCoordinate, compiler, out var bitsPerCoordinateValue))
        {
            // Bit counts go through ToInt with no range check, so any integer stored in the entry
            // reaches the constructor as is.
            cbBitsPerCoordinate = bitsPerCoordinateValue.ToInt();
        }
        else
        {
            throw new ArgumentNullException(string.Format(StringTable.Get(873975192), InternedString.BitsPerCoordinate, ShadingKind.FreeFormGouraud));
        }

        if (ByteSequenceMerger.TryGet<NumericObject>(stream.GetDictionary(), InternedString.BitsPerComponent, compiler, out var bitsPerComponentValue))
        {
            cbBitsPerComponent = bitsPerComponentValue.ToInt();
        }
        else
        {
            throw new ArgumentNullException(string.Format(StringTable.Get(873975192), InternedString.BitsPerComponent, ShadingKind.FreeFormGouraud));
        }

        if (ByteSequenceMerger.TryGet<NumericObject>(stream.GetDictionary(), InternedString.BitsPerFlag, compiler, out var bitsPerFlagValue))
        {
            cbBitsPerFlag = bitsPerFlagValue.ToInt();
        }
        else
        {
            throw new ArgumentNullException(string.Format(StringTable.Get(873975192), InternedString.BitsPerFlag, ShadingKind.FreeFormGouraud));
        }

        if (ByteSequenceMerger.TryGet<ReadOnlyCommandList>(stream.GetDictionary(), InternedString.Decode, compiler, out var decodeArray))
        {
            // Only numeric Decode elements are kept, so the array's length follows the numbers
            // present.
            decode = decodeArray.GetValue().OfType<NumericObject>().Select(x => x.ToDouble()).ToArray();
        }
        else
        {
            throw new ArgumentNullException(string.Format(StringTable.Get(873975192), InternedString.Decode, ShadingKind.FreeFormGouraud));
        }

        // Without a Function entry, functions stays null. The constructor then receives null
        // rather than an empty array.
        functions = null;
        if (stream.GetDictionary().ContainsKey2(InternedString.Function))
        {
            functions = ParseFunctions(stream.GetDictionary().GetValue()[(string)InternedString.Function], compiler, provider);
        }

        return new FreeFormGouraudShading(antiAlias, stream, colorSpace, bbox, background, cbBitsPerCoordinate, cbBitsPerComponent, cbBitsPerFlag, decode, functions);
    }


    /// <summary>
    /// Lattice-form reads VerticesPerRow in place of BitsPerFlag. Its value is stored in the
    /// cbBitsPerFlag local and passed in the same constructor position the other mesh builders use
    /// for BitsPerFlag.
    /// </summary>
    private static LatticeGouraudForm CreateLatticeFormGouraud(CachedValue stream, BindingResult colorSpace, double[] background, RotatedRectangle? bbox, bool antiAlias, IBlobCompiler compiler, IItemProvider provider)
    {
        Brush3[] functions;
        int cbBitsPerCoordinate;
        int cbBitsPerComponent;
        int cbBitsPerFlag;
        double[] decode;
        if (ByteSequenceMerger.TryGet<NumericObject>(stream.GetDictionary(), InternedString.BitsPerCoordinate, compiler, out var bitsPerCoordinateValue))
        {
            cbBitsPerCoordinate = bitsPerCoordinateValue.ToInt();
        }
        else
        {
            throw new ArgumentNullException(string.Format(StringTable.Get(873975192), InternedString.BitsPerCoordinate, ShadingKind.LatticeFormGouraud));
        }

        if (ByteSequenceMerger.TryGet<NumericObject>(stream.GetDictionary(), InternedString.BitsPerComponent, compiler, out var bitsPerComponentValue))
        {
            cbBitsPerComponent = bitsPerComponentValue.ToInt();
        }
        else
        {
            throw new ArgumentNullException(string.Format(StringTable.Get(873975192), InternedString.BitsPerComponent, ShadingKind.LatticeFormGouraud));
        }

        if (ByteSequenceMerger.TryGet<NumericObject>(stream.GetDictionary(), InternedString.VerticesPerRow, compiler, out var verticesPerRowValue))
        {
            // The VerticesPerRow count is held in cbBitsPerFlag from here to the constructor call.
            cbBitsPerFlag = verticesPerRowValue.ToInt();
        }
        else
        {
            throw new ArgumentNullException(string.Format(StringTable.Get(873975192), InternedString.VerticesPerRow, ShadingKind.LatticeFormGouraud));
        }

        if (ByteSequenceMerger.TryGet<ReadOnlyCommandList>(stream.GetDictionary(), InternedString.Decode, compiler, out var decodeArray))
        {
            decode = decodeArray.GetValue().OfType<NumericObject>().Select(u => u.ToDouble()).ToArray();
        }
        else
        {
            throw new ArgumentNullException(string.Format(StringTable.Get(873975192), InternedString.Decode, ShadingKind.LatticeFormGouraud));
        }

        // Function is optional here as well; when absent, null is passed on.
        functions = null;
        if (stream.GetDictionary().ContainsKey2(InternedString.Function))
        {
            functions = ParseFunctions(stream.GetDictionary().GetValue()[(string)InternedString.Function], compiler, provider);
        }

        return new LatticeGouraudForm(antiAlias, stream, colorSpace, bbox, background, cbBitsPerCoordinate, cbBitsPerComponent, cbBitsPerFlag, decode, functions);
    }


    /// <summary>
    /// Coons patches need the same four entries as free-form meshes (BitsPerCoordinate,
    /// BitsPerComponent, BitsPerFlag, Decode) plus an optional Function. All of them come from the
    /// rebuilt stream's dictionary.
    /// </summary>
    private static CoonsPatchShading CreateCoonsPatch(CachedValue stream, BindingResult colorSpace, double[] background, RotatedRectangle? bbox, bool antiAlias, IBlobCompiler compiler, IItemProvider provider)
    {
        Brush3[] functions;
        int cbBitsPerCoordinate;
        int cbBitsPerComponent;
        int cbBitsPerFlag;
        double[] decode;
        if (ByteSequenceMerger.TryGet<NumericObject>(stream.GetDictionary(), InternedString.BitsPerCoordinate, compiler, out var bitsPerCoordinateValue))
        {
            cbBitsPerCoordinate = bitsPerCoordinateValue.ToInt();
        }
        else
        {
            throw new ArgumentNullException(string.Format(StringTable.Get(873975192), InternedString.BitsPerCoordinate, ShadingKind.CoonsPatch));
        }

        if (ByteSequenceMerger.TryGet<NumericObject>(stream.GetDictionary(), InternedString.BitsPerComponent, compiler, out var bitsPerComponentValue))
        {
            cbBitsPerComponent = bitsPerComponentValue.ToInt();
        }
        else
        {
            throw new ArgumentNullException(string.Format(StringTable.Get(873975192), InternedString.BitsPerComponent, ShadingKind.CoonsPatch));
        }

        if (ByteSequenceMerger.TryGet<NumericObject>(stream.GetDictionary(), InternedString.BitsPerFlag, compiler, out var bitsPerFlagValue))
        {
            cbBitsPerFlag = bitsPerFlagValue.ToInt();
        }
        else
        {
            throw new ArgumentNullException(string.Format(StringTable.Get(873975192), InternedString.BitsPerFlag, ShadingKind.CoonsPatch));
        }

        if (ByteSequenceMerger.TryGet<ReadOnlyCommandList>(stream.GetDictionary(), InternedString.Decode, compiler, out var decodeArray))
        {
            decode = decodeArray.GetValue().OfType<NumericObject>().Select(x => x.ToDouble()).ToArray();
        }
        else
        {
            throw new ArgumentNullException(string.Format(StringTable.Get(873975192), InternedString.Decode, ShadingKind.CoonsPatch));
        }

        // Functions stay null unless the stream dictionary has a Function entry.
        functions = null;
        if (stream.GetDictionary().ContainsKey2(InternedString.Function))
        {
            functions = ParseFunctions(stream.GetDictionary().GetValue()[(string)InternedString.Function], compiler, provider);
        }

        return new CoonsPatchShading(antiAlias, stream, colorSpace, bbox, background, cbBitsPerCoordinate, cbBitsPerComponent, cbBitsPerFlag, decode, functions);
    }


    /// <summary>
    /// Tensor-product patches read exactly the same entries as Coons patches and differ only in the
    /// constructor called.
    /// </summary>
    private static TensorPatchSurface CreateTensorProductPatch(CachedValue stream, BindingResult colorSpace, double[] background, RotatedRectangle? bbox, bool antiAlias, IBlobCompiler compiler, IItemProvider provider)
    {
        Brush3[] functions;
        int cbBitsPerCoordinate;
        int cbBitsPerComponent;
        int cbBitsPerFlag;
        double[] decode;
        if (ByteSequenceMerger.TryGet<NumericObject>(stream.GetDictionary(), InternedString.BitsPerCoordinate, compiler, out var bitsPerCoordinateValue))
        {
            cbBitsPerCoordinate = bitsPerCoordinateValue.ToInt();
        }
        else
        {
            throw new ArgumentNullException(string.Format(StringTable.Get(873975192), InternedString.BitsPerCoordinate, ShadingKind.TensorProductPatch));
        }

        if (ByteSequenceMerger.TryGet<NumericObject>(stream.GetDictionary(), InternedString.BitsPerComponent, compiler, out var bitsPerComponentValue))
        {
            cbBitsPerComponent = bitsPerComponentValue.ToInt();
        }
        else
        {
            throw new ArgumentNullException(string.Format(StringTable.Get(873975192), InternedString.BitsPerComponent, ShadingKind.TensorProductPatch));
        }

        if (ByteSequenceMerger.TryGet<NumericObject>(stream.GetDictionary(), InternedString.BitsPerFlag, compiler, out var bitsPerFlagValue))
        {
            cbBitsPerFlag = bitsPerFlagValue.ToInt();
        }
        else
        {
            throw new ArgumentNullException(string.Format(StringTable.Get(873975192), InternedString.BitsPerFlag, ShadingKind.TensorProductPatch));
        }

        if (ByteSequenceMerger.TryGet<ReadOnlyCommandList>(stream.GetDictionary(), InternedString.Decode, compiler, out var decodeArray))
        {
            decode = decodeArray.GetValue().OfType<NumericObject>().Select(u => u.ToDouble()).ToArray();
        }
        else
        {
            throw new ArgumentNullException(string.Format(StringTable.Get(873975192), InternedString.Decode, ShadingKind.TensorProductPatch));
        }

        // When Function is absent, TensorPatchSurface receives null for functions.
        functions = null;
        if (stream.GetDictionary().ContainsKey2(InternedString.Function))
        {
            functions = ParseFunctions(stream.GetDictionary().GetValue()[(string)InternedString.Function], compiler, provider);
        }

        return new TensorPatchSurface(antiAlias, stream, colorSpace, bbox, background, cbBitsPerCoordinate, cbBitsPerComponent, cbBitsPerFlag, decode, functions);
    }
}
