/*
 * Holds three unrelated internal types. EnvironmentMapShader extends BoolConverter's shader setup:
 * after the base composes the vertex and fragment source, it splices in environment-map snippets,
 * and after the base applies parameters, it sets one uniform and zeroes the environment intensity
 * when mapping is off. ProximityGrouper orders a list of ItemRecord values in two steps. First,
 * for each item, it finds the other items it precedes under an axis-based interval comparison with
 * a tolerance. Then it repeatedly emits the item that precedes the most remaining items and gives
 * it a sequence number. CheckboxItem is a checkbox-kind NamedItemBase that keeps its choice value,
 * layout and default checked state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using OpenGL;
using devDept.Graphics;
using devDept.Eyeshot;
using System.IO;
using devDept.Eyeshot.Control;


internal class EnvironmentMapShader : BoolConverter
{
    public EnvironmentMapShader(ShaderParameters parameters) : base(parameters) { }
    public EnvironmentMapShader() { }

    /// <summary>
    /// These snippets are read once from StringTable when the type is initialised and are shared by
    /// every instance; the attribute only hides them from debugger variable windows.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static string VertexAttributes = StringTable.lha(873640326);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static string VertexOutputs = StringTable.lha(873641694);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static string FragmentInputs = StringTable.lha(873641008);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static string FragmentBody = StringTable.lha(873641061);

    protected override void ComposeStrings(
        realisticShadowQualityType realisticShadowQuality,
        BackgroundSettings backgroundSettings,
        LightSettings[] lightSettings
    )
    {
        // The base must run first because it fills vertexCode and fragmentCode, and the injection
        // below edits those strings in place.
        base.ComposeStrings(realisticShadowQuality, backgroundSettings, lightSettings);

        InjectEnvironmentCode(ref vertexCode, ref fragmentCode);

        // jns runs only after injection, so it sees source that already contains the environment
        // snippets.
        jns(realisticShadowQuality);
    }

    /// <summary>
    /// Both strings are edited through ref, so the caller's variables change. The vertex source
    /// receives the attribute and output snippets, and the fragment source receives the input and
    /// body snippets, each placed through BoolConverter.jnt against a lookup string. It uses no
    /// instance state.
    /// </summary>
    internal static void InjectEnvironmentCode(ref string vertexShader, ref string fragmentShader)
    {
        BoolConverter.jnt(ref vertexShader, StringTable.lha(873641259), VertexAttributes);
        BoolConverter.jnt(ref vertexShader, StringTable.lha(873641244), VertexOutputs);
        BoolConverter.jnt(ref fragmentShader, StringTable.lha(873641338), FragmentInputs);
        BoolConverter.jnt(ref fragmentShader, StringTable.lha(873641244), FragmentBody);
    }

    /// <summary>
    /// Base parameters are applied before the environment uniforms, which are looked up in this
    /// shader's programObj.
    /// </summary>
    public override void SetParameters(object parameters)
    {
        base.SetParameters(parameters);
        ApplyEnvironmentUniforms(this, parameters, programObj);
    }

    /// <summary>
    /// parameters is cast to ShaderParameters, so an object of any other type throws
    /// InvalidCastException. The intensity goes through the virtual SetEnvironmentIntensity, so a
    /// subclass override such as the caching one below is what actually runs.
    /// </summary>
    internal static void ApplyEnvironmentUniforms(GLShader shader, object parameters, uint program)
    {
        // gl.Uniform1i writes to the program currently in use, so this location only takes effect
        // if program is the bound one; the value 1 is set on every call, whatever the parameters.
        gl.Uniform1i(GLShader.GetUniformLocation(program, StringTable.lha(873641306)), 1);
        shader.ahth();

        // When mapping is off, the intensity is forced to zero; when it is on, this method leaves
        // the last sent intensity unchanged.
        if (!((ShaderParameters)parameters).EnvironmentMapping)
            shader.SetEnvironmentIntensity(0f);
    }

    public override void SetEnvironmentIntensity(float value)
    {
        // The GL call is skipped when the value equals the last one sent. The comparison is exact
        // float equality, so 0.5f twice sends one call, while any tiny difference sends another.
        if (lastEnvironmentIntensity != value)
        {
            lastEnvironmentIntensity = value;
            gl.Uniform1f(ahsz, value);
        }
    }
}

/// <summary>
/// The mode, threshold and flag are fixed, and the predicate is only assigned in the constructor,
/// so one instance can serve any number of MapItems calls.
/// </summary>
internal sealed class ProximityGrouper : IItemSequenceMapper
{
    /// <summary>
    /// The constructor never matches Any by name; it and every value other than Vertical and
    /// Horizontal fall to the default branch, which tests both axes.
    /// </summary>
    public enum DetectionStrategiesType
    {
        Any = 0,
        Vertical = 1,
        Horizontal = 2
    }

    /// <summary>
    /// These are interval relations of a against b on one axis, plus None when no test matches;
    /// GetYRelativePosition returns them mirrored, so a larger Y counts as earlier.
    /// </summary>
    private enum GraphLocationRelativePosition
    {
        None = 0,
        Before = 1,
        Meets = 2,
        Overlaps = 3,
        Starts = 4,
        During = 5,
        Finishes = 6,
        After = 7,
        MetBy = 8,
        OverlappedBy = 9,
        StartedBy = 10,
        Contains = 11,
        FinishedBy = 12,
        Same = 13
    }

    private readonly bool includeSelf;
    private readonly DetectionStrategiesType mode;
    private readonly double threshold;
    /// <summary>
    /// Called as predicate(a, b, threshold); true means a is taken to precede b.
    /// </summary>
    private Func<ItemRecord, ItemRecord, double, bool> predicate;

    public ProximityGrouper(double threshold = 5d, DetectionStrategiesType mode = DetectionStrategiesType.Horizontal, bool includeSelf = true)
    {
        this.threshold = threshold;
        this.mode = mode;
        this.includeSelf = includeSelf;
        // The predicate is chosen once here, not on each comparison. With includeSelf on, a pair
        // that fails the geometric test still passes when a's average annotation layer is lower
        // than b's.
        switch (GetMode())
        {
            case DetectionStrategiesType.Horizontal:
                if (GetIncludeSelf())
                    predicate = (d, e, f) => IsBeforeHorizontally(d, e, f) || HasLowerAverageLayer(d, e);
                else
                    predicate = IsBeforeHorizontally;
                break;
            case DetectionStrategiesType.Vertical:
                if (GetIncludeSelf())
                    predicate = (d, e, f) => IsBeforeVertically(d, e, f) || HasLowerAverageLayer(d, e);
                else
                    predicate = IsBeforeVertically;
                break;
            default:
                if (GetIncludeSelf())
                    predicate = (d, e, f) => IsBeforeOnEitherAxis(d, e, f) || HasLowerAverageLayer(d, e);
                else
                    predicate = IsBeforeOnEitherAxis;
                break;
        }
    }

    /// <summary>
    /// This shared instance uses the same values as the constructor defaults: threshold 5,
    /// horizontal mode and the layer test included.
    /// </summary>
    private static readonly ProximityGrouper DefaultInstance = new ProximityGrouper(5d, DetectionStrategiesType.Horizontal, true);
    public static ProximityGrouper GetDefault() => DefaultInstance;
    public bool GetIncludeSelf() => includeSelf;
    public DetectionStrategiesType GetMode() => mode;
    public double GetThreshold() => threshold;

    /// <summary>
    /// This is an iterator, so nothing runs until enumeration, and each new enumeration rebuilds
    /// the table and calls yhm on the records again. Empty input yields nothing because the loop
    /// never starts.
    /// </summary>
    public IEnumerable<ItemRecord> MapItems(IReadOnlyList<ItemRecord> m)
    {
        int max, j = 0;
        Dictionary<int, List<int>> sortDictionary = GetSortDictionary(m, GetThreshold());

        // Each pass removes one key from keys 0 to m.Count-1, so the loop runs exactly m.Count
        // times and yields every index once.
        while (sortDictionary.Count > 0)
        {
            // Picks the remaining item that precedes the most remaining items; on a tie, the first
            // entry the dictionary enumerates with that count wins. Example: if 0 precedes 1 and
            // 2, and 1 precedes 2, the counts are 2, 1 and 0. The loop yields 0; after 0 is
            // removed from the lists, the counts are 1 and 0, so it yields 1, then 2.
            var countWithMaxListItems = sortDictionary.Max(r => r.Value.Count);
            var lowestNumberedItemWithMaxListItems = sortDictionary
                .FirstOrDefault(item => item.Value.Count == countWithMaxListItems);

            sortDictionary.Remove(lowestNumberedItemWithMaxListItems.Key);
            max = lowestNumberedItemWithMaxListItems.Key;
            // Dropping the chosen index from every other list keeps the counts limited to items
            // not yet emitted, so later choices are ranked only among the rest.
            foreach (var item in sortDictionary)
                item.Value.Remove(max);

            var record = m[max];
            // Sequence numbers start at 0 and follow emission order.
            record.yhm(j++);
            yield return record;
        }
    }

    /// <summary>
    /// Maps each item index to the indices of the items for which the ordering predicate holds.
    /// </summary>
    private Dictionary<int, List<int>> GetSortDictionary(IReadOnlyList<ItemRecord> locations, double threshold)
    {
        // Every index gets a list up front, even one for which the predicate never holds, so such
        // an item still has a key and is emitted once its count is the highest left.
        Dictionary<int, List<int>> dictionary = new Dictionary<int, List<int>>();
        for (int j = 0; j < locations.Count; j++)
            dictionary.Add(j, new List<int>());

        // Tests every ordered pair except an item against itself, which is n*(n-1) predicate
        // calls; both (i, j) and (j, i) are tested and both may hold.
        for (int i = 0; i < locations.Count; i++)
        {
            ItemRecord a = locations[i];
            for (int j = 0; j < locations.Count; j++)
            {
                if (i != j)
                {
                    ItemRecord b = locations[j];
                    if (predicate(a, b, threshold)) dictionary[i].Add(j);
                }
            }
        }
        return dictionary;
    }

    /// <summary>
    /// Compares the mean GetLayer value over every annotation reached through a's groups and their
    /// items with the same mean for b; only a strictly lower mean returns true, so equal means give
    /// false.
    /// </summary>
    private static bool HasLowerAverageLayer(ItemRecord a, ItemRecord b)
    {
        double val1 = a.yhe().SelectMany(group => group.svy()).SelectMany(item => item.abiz()).Select(annotation => annotation.GetLayer()).Average();
        double val2 = b.yhe().SelectMany(group => group.svy()).SelectMany(item => item.abiz()).Select(annotation => annotation.GetLayer()).Average();

        return val1 < val2;
    }

    /// <summary>
    /// Used for any mode other than Horizontal or Vertical. a precedes b if it is Before, Meets or
    /// Overlaps b on either axis, with Y read in the mirrored sense of GetYRelativePosition.
    /// </summary>
    private static bool IsBeforeOnEitherAxis(ItemRecord a, ItemRecord b, double absoluteDelta)
    {
        GraphLocationRelativePosition x = GetXRelativePosition(a, b, absoluteDelta);
        GraphLocationRelativePosition y = GetYRelativePosition(a, b, absoluteDelta);
        return x == GraphLocationRelativePosition.Before || y == GraphLocationRelativePosition.Before ||
               x == GraphLocationRelativePosition.Meets || y == GraphLocationRelativePosition.Meets ||
               x == GraphLocationRelativePosition.Overlaps || y == GraphLocationRelativePosition.Overlaps;
    }

    /// <summary>
    /// X is the primary axis and Y the secondary one for IsBeforeOnAxes.
    /// </summary>
    private static bool IsBeforeHorizontally(ItemRecord a, ItemRecord b, double absoluteDelta)
    {
        GraphLocationRelativePosition first = GetXRelativePosition(a, b, absoluteDelta);
        GraphLocationRelativePosition second = GetYRelativePosition(a, b, absoluteDelta);
        return IsBeforeOnAxes(first, second);
    }

    /// <summary>
    /// The same test with the axes swapped: Y is primary and X is secondary.
    /// </summary>
    private static bool IsBeforeVertically(ItemRecord a, ItemRecord b, double absoluteDelta)
    {
        GraphLocationRelativePosition first = GetYRelativePosition(a, b, absoluteDelta);
        GraphLocationRelativePosition second = GetXRelativePosition(a, b, absoluteDelta);
        return IsBeforeOnAxes(first, second);
    }

    /// <summary>
    /// A primary Before or Meets decides at once. Otherwise the secondary axis must show Before,
    /// Meets or Overlaps, and the primary relation must be anything but None, After or MetBy.
    /// Example in horizontal mode: two items with the same X extent (Same) where a lies above b
    /// give Y Before, so a precedes b. If a were wholly to the right of b (X After), it would not
    /// precede b, whatever Y says.
    /// </summary>
    private static bool IsBeforeOnAxes(GraphLocationRelativePosition first, GraphLocationRelativePosition second)
    {
        if (first == GraphLocationRelativePosition.Before || first == GraphLocationRelativePosition.Meets)
            return true;

        bool secondLeads = second == GraphLocationRelativePosition.Before ||
                           second == GraphLocationRelativePosition.Meets ||
                           second == GraphLocationRelativePosition.Overlaps;

        if (first == GraphLocationRelativePosition.Overlaps && secondLeads)
            return true;

        return secondLeads &&
               (first == GraphLocationRelativePosition.Before ||
                first == GraphLocationRelativePosition.Meets ||
                first == GraphLocationRelativePosition.Overlaps ||
                first == GraphLocationRelativePosition.Starts ||
                first == GraphLocationRelativePosition.FinishedBy ||
                first == GraphLocationRelativePosition.Same ||
                first == GraphLocationRelativePosition.During ||
                first == GraphLocationRelativePosition.Contains ||
                first == GraphLocationRelativePosition.Finishes ||
                first == GraphLocationRelativePosition.StartedBy ||
                first == GraphLocationRelativePosition.OverlappedBy);
    }

    /// <summary>
    /// Classifies a's X extent against b's, with b's edges widened by absoluteDelta. Tests run in
    /// order and the first match wins. Example with delta 5: a spans 0 to 10 and b spans 20 to 30,
    /// so 10 &lt; 15 gives Before. If b instead spans 12 to 30, 10 lies between 7 and 17, giving
    /// Meets.
    /// </summary>
    private static GraphLocationRelativePosition GetXRelativePosition(
        ItemRecord a,
        ItemRecord b,
        double absoluteDelta
    )
    {
        if (a.yhd().MaxX() < b.yhd().MinX() - absoluteDelta) return GraphLocationRelativePosition.Before;
        if (a.yhd().MinX() > b.yhd().MaxX() + absoluteDelta) return GraphLocationRelativePosition.After;
        // A gap or overlap of at most absoluteDelta between a's right edge and b's left edge
        // counts as Meets, not Before or Overlaps.
        if ((b.yhd().MinX() - absoluteDelta <= a.yhd().MaxX()) &&
            (a.yhd().MaxX() <= b.yhd().MinX() + absoluteDelta))
            return GraphLocationRelativePosition.Meets;
        if ((b.yhd().MinX() - absoluteDelta > a.yhd().MaxX()) &&
            (a.yhd().MaxX() > b.yhd().MinX() + absoluteDelta))
            return GraphLocationRelativePosition.MetBy;
        if ((a.yhd().MinX() < b.yhd().MinX() - absoluteDelta) &&
            (b.yhd().MinX() + absoluteDelta < a.yhd().MaxX()) &&
            (a.yhd().MaxX() < b.yhd().MaxX() - absoluteDelta))
            return GraphLocationRelativePosition.Overlaps;
        if ((a.yhd().MinX() >= b.yhd().MinX() - absoluteDelta) &&
            (b.yhd().MinX() + absoluteDelta >= a.yhd().MaxX()) &&
            (a.yhd().MaxX() >= b.yhd().MaxX() - absoluteDelta))
            return GraphLocationRelativePosition.OverlappedBy;
        if ((b.yhd().MinX() - absoluteDelta <= a.yhd().MinX()) &&
            (a.yhd().MinX() <= b.yhd().MinX() + absoluteDelta) &&
            (a.yhd().MaxX() < b.yhd().MaxX() - absoluteDelta))
            return GraphLocationRelativePosition.Starts;
        if ((b.yhd().MinX() - absoluteDelta > a.yhd().MinX()) &&
            (a.yhd().MinX() > b.yhd().MinX() + absoluteDelta) &&
            (a.yhd().MaxX() >= b.yhd().MaxX() - absoluteDelta))
            return GraphLocationRelativePosition.StartedBy;
        if ((a.yhd().MinX() > b.yhd().MinX() + absoluteDelta) &&
            (a.yhd().MaxX() < b.yhd().MaxX() - absoluteDelta))
            return GraphLocationRelativePosition.During;
        if ((a.yhd().MinX() <= b.yhd().MinX() + absoluteDelta) &&
            (a.yhd().MaxX() >= b.yhd().MaxX() - absoluteDelta))
            return GraphLocationRelativePosition.Contains;
        if ((a.yhd().MinX() > b.yhd().MinX() + absoluteDelta) &&
            (b.yhd().MaxX() - absoluteDelta <= a.yhd().MaxX()) &&
            (a.yhd().MaxX() <= b.yhd().MaxX() + absoluteDelta))
            return GraphLocationRelativePosition.Finishes;
        if ((a.yhd().MinX() <= b.yhd().MinX() + absoluteDelta) &&
            (b.yhd().MaxX() - absoluteDelta > a.yhd().MaxX()) &&
            (a.yhd().MaxX() > b.yhd().MaxX() + absoluteDelta))
            return GraphLocationRelativePosition.FinishedBy;
        if ((b.yhd().MinX() - absoluteDelta <= a.yhd().MinX()) &&
            (a.yhd().MinX() <= b.yhd().MinX() + absoluteDelta) &&
            (b.yhd().MaxX() - absoluteDelta <= a.yhd().MaxX()) &&
            (a.yhd().MaxX() <= b.yhd().MaxX() + absoluteDelta))
            return GraphLocationRelativePosition.Same;

        // Reached when no test matches; IsBeforeOnAxes treats None as never preceding, even when
        // the secondary axis leads.
        return GraphLocationRelativePosition.None;
    }

    /// <summary>
    /// Mirrors the X version: the same tests return the opposite relation, so an a lying wholly
    /// above b is Before. With delta 5, a spanning Y 40 to 50 and b spanning 0 to 30 gives 40 &gt;
    /// 35, so the result is Before.
    /// </summary>
    private static GraphLocationRelativePosition GetYRelativePosition(
        ItemRecord a,
        ItemRecord b,
        double absoluteDelta
    )
    {
        if (a.yhd().MaxY() < b.yhd().MinY() - absoluteDelta) return GraphLocationRelativePosition.After;
        if (a.yhd().MinY() > b.yhd().MaxY() + absoluteDelta) return GraphLocationRelativePosition.Before;
        // Here, a's top edge within delta of b's bottom edge is MetBy, the opposite of Meets on X,
        // because on Y that places a below b.
        if ((b.yhd().MinY() - absoluteDelta <= a.yhd().MaxY()) &&
            (a.yhd().MaxY() <= b.yhd().MinY() + absoluteDelta))
            return GraphLocationRelativePosition.MetBy;
        if ((b.yhd().MinY() - absoluteDelta > a.yhd().MaxY()) &&
            (a.yhd().MaxY() > b.yhd().MinY() + absoluteDelta))
            return GraphLocationRelativePosition.Meets;
        if ((a.yhd().MinY() < b.yhd().MinY() - absoluteDelta) &&
            (b.yhd().MinY() + absoluteDelta < a.yhd().MaxY()) &&
            (a.yhd().MaxY() < b.yhd().MaxY() - absoluteDelta))
            return GraphLocationRelativePosition.OverlappedBy;
        if ((a.yhd().MinY() >= b.yhd().MinY() - absoluteDelta) &&
            (b.yhd().MinY() + absoluteDelta >= a.yhd().MaxY()) &&
            (a.yhd().MaxY() >= b.yhd().MaxY() - absoluteDelta))
            return GraphLocationRelativePosition.Overlaps;
        if ((b.yhd().MinY() - absoluteDelta <= a.yhd().MinY()) &&
            (a.yhd().MinY() <= b.yhd().MinY() + absoluteDelta) &&
            (a.yhd().MaxY() < b.yhd().MaxY() - absoluteDelta))
            return GraphLocationRelativePosition.StartedBy;
        if ((b.yhd().MinY() - absoluteDelta > a.yhd().MinY()) &&
            (a.yhd().MinY() > b.yhd().MinY() + absoluteDelta) &&
            (a.yhd().MaxY() >= b.yhd().MaxY() - absoluteDelta))
            return GraphLocationRelativePosition.Starts;
        if ((a.yhd().MinY() > b.yhd().MinY() + absoluteDelta) &&
            (a.yhd().MaxY() < b.yhd().MaxY() - absoluteDelta))
            return GraphLocationRelativePosition.Contains;
        if ((a.yhd().MinY() <= b.yhd().MinY() + absoluteDelta) &&
            (a.yhd().MaxY() >= b.yhd().MaxY() - absoluteDelta))
            return GraphLocationRelativePosition.During;
        if ((a.yhd().MinY() > b.yhd().MinY() + absoluteDelta) &&
            (b.yhd().MaxY() - absoluteDelta <= a.yhd().MaxY()) &&
            (a.yhd().MaxY() <= b.yhd().MaxY() + absoluteDelta))
            return GraphLocationRelativePosition.FinishedBy;
        if ((a.yhd().MinY() <= b.yhd().MinY() + absoluteDelta) &&
            (b.yhd().MaxY() - absoluteDelta > a.yhd().MaxY()) &&
            (a.yhd().MaxY() > b.yhd().MaxY() + absoluteDelta))
            return GraphLocationRelativePosition.Finishes;
        if ((b.yhd().MinY() - absoluteDelta <= a.yhd().MinY()) &&
            (a.yhd().MinY() <= b.yhd().MinY() + absoluteDelta) &&
            (b.yhd().MaxY() - absoluteDelta <= a.yhd().MaxY()) &&
            (a.yhd().MaxY() <= b.yhd().MaxY() + absoluteDelta))
            return GraphLocationRelativePosition.Same;

        return GraphLocationRelativePosition.None;
    }
}

/// <summary>
/// A NamedItemBase fixed to FormFieldKind.Checkbox; source is stored here and also passed to the
/// base as a uint.
/// </summary>
internal sealed class CheckboxItem : NamedItemBase
{
    private readonly ChoiceValue source;
    private readonly InternedString layout;
    private readonly bool defaultChecked;

    public CheckboxItem(
        PropertyMap properties,
        string name,
        ChoiceValue source,
        MediaInfo media,
        InternedString layout,
        bool defaultChecked,
        int? pageIndex,
        RotatedRectangle? bounds
    ) : base(properties, name, (uint)source, FormFieldKind.Checkbox, media, pageIndex, bounds)
    {
        this.source = source;
        this.layout = layout;
        this.defaultChecked = defaultChecked;
    }

    /// <summary>
    /// Read-only accessors over the constructor values; nothing in this class changes them after
    /// construction.
    /// </summary>
    public ChoiceValue GetSource() => source;
    public InternedString GetLayout() => layout;
    public bool IsDefaultChecked() => defaultChecked;
}
