/*
 * Decodes indexed mesh tables and geometry blocks from a binary DataSource, parses and writes
 * dimension constraints that bound a parameter node, and gates license validation on flag and
 * category matches. DecodedTable.Read and GeometryBlock.Read pull values off the source in a fixed
 * sequence, and DecodedTable hands the stored lists to an IndexListBuilder on demand.
 * DimensionConstraint moves through a parse-then-link sequence driven by Resolve, and Emit writes
 * the parameter before the constraint line that refers to its id. LicenseRestriction is a license
 * component that runs its base validation only when its mode and category conditions match,
 * optionally inverted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using ZaltaVex.Licensing.v5;

/// <summary>
/// Holds the lists decoded by Read without changing them; BuildIndexLists is the only consumer of
/// most fields.
/// </summary>
internal sealed class DecodedTable
{
    private IList<IList<int>> primaryGroups;
    private IList<int> primaryStarts;
    private IList<int> primaryCounts;
    private IList<int> primaryFlags;
    private IList<IList<int>> secondaryGroups;
    private IList<int> secondaryStarts;
    private IList<int> secondaryCounts;
    private long[] offsets;
    private IList<int> extraIndices;
    private IList<int> extraCounts;
    private RecordEnvelope header;

    public DecodedTable(IList<IList<int>> primaryGroups, IList<int> primaryStarts, IList<int> primaryCounts, IList<int> primaryFlags, IList<IList<int>> secondaryGroups, IList<int> secondaryStarts, IList<int> secondaryCounts, long[] offsets, IList<int> extraIndices, IList<int> extraCounts, long length, RecordEnvelope header)
    {
        this.primaryGroups = primaryGroups;
        this.primaryStarts = primaryStarts;
        this.primaryCounts = primaryCounts;
        this.primaryFlags = primaryFlags;
        this.secondaryGroups = secondaryGroups;
        this.secondaryStarts = secondaryStarts;
        this.secondaryCounts = secondaryCounts;
        this.offsets = offsets;
        this.extraIndices = extraIndices;
        this.extraCounts = extraCounts;
        this.header = header;
    }

    /// <summary>
    /// A new IndexListBuilder is created and initialised on every call, so the lists are recomputed
    /// each time rather than cached.
    /// </summary>
    public IList<IList<int>> BuildIndexLists()
    {
        IndexListBuilder builder = new IndexListBuilder();
        builder.Initialize(primaryStarts, primaryGroups, primaryCounts, primaryFlags, secondaryGroups, secondaryStarts, secondaryCounts, offsets, extraIndices, extraCounts);
        return builder.GetLists();
    }

    public RecordEnvelope GetHeader()
    {
        return header;
    }

    /// <summary>
    /// The stream is consumed in a strict sequence: eight primary groups, starts, counts, flags,
    /// eight secondary groups, starts, counts, a raw Int64 array, extra indices, extra counts, a
    /// raw Int64 and the header. Flags and extra indices use ReadMode.Plain and every other list
    /// uses ReadMode.Delta. Any change to this sequence must be matched by whatever produced the
    /// data.
    /// </summary>
    public static DecodedTable Read(DataSource source)
    {
        // The raw Int64 values are taken from this reader between the IndexListReader calls, in
        // the same sequence as the lists.
        BinaryReader2 reader = source.GetReader();

        IList<IList<int>> primaryGroups = new List<IList<int>>();
        // The group count is fixed at eight rather than read from the stream, so the data must
        // always carry exactly eight lists here.
        for (int group = 0; group < 8; group++)
        {
            primaryGroups.Add(IndexListReader.ReadIndicesMapped(source, ReadMode.Delta));
        }
        IList<int> primaryStarts = IndexListReader.ReadIndicesMapped(source, ReadMode.Delta);
        IList<int> primaryCounts = IndexListReader.ReadIndicesMapped(source, ReadMode.Delta);
        IList<int> primaryFlags = IndexListReader.ReadIndicesMapped(source, ReadMode.Plain);

        IList<IList<int>> secondaryGroups = new List<IList<int>>();
        for (int group = 0; group < 8; group++)
        {
            secondaryGroups.Add(IndexListReader.ReadIndicesMapped(source, ReadMode.Delta));
        }
        IList<int> secondaryStarts = IndexListReader.ReadIndicesMapped(source, ReadMode.Delta);
        IList<int> secondaryCounts = IndexListReader.ReadIndicesMapped(source, ReadMode.Delta);

        long[] offsets = reader.ReadInt64Array();
        IList<int> extraIndices = IndexListReader.ReadIndicesMapped(source, ReadMode.Plain);
        IList<int> extraCounts = IndexListReader.ReadIndicesMapped(source, ReadMode.Delta);
        long length = reader.ReadInt64();
        RecordEnvelope header = RecordEnvelope.ReadFrom(source);

        return new DecodedTable(primaryGroups, primaryStarts, primaryCounts, primaryFlags, secondaryGroups, secondaryStarts, secondaryCounts, offsets, extraIndices, extraCounts, length, header);
    }
}

/// <summary>
/// Wraps a MeshData with a float array and a section id; the count and index queries are forwarded
/// to the mesh.
/// </summary>
internal sealed class GeometryBlock
{
    private MeshData mesh;
    private float[] values;
    private int sectionId;

    public GeometryBlock(MeshData mesh, float[] values, int sectionId)
    {
        this.mesh = mesh;
        this.values = values;
        this.sectionId = sectionId;
    }

    public int GetCount()
    {
        return mesh.GetCount();
    }

    public int[] GetFirstIndices()
    {
        return mesh.GetFirstIndices();
    }

    public int[] GetSecondIndices()
    {
        return mesh.GetSecondIndices();
    }

    /// <summary>
    /// Clone duplicates the mesh through MeshData.Clone and the float array through
    /// ArrayCopier.Copy; the section id is an int and is copied by value.
    /// </summary>
    public GeometryBlock Clone()
    {
        return new GeometryBlock(mesh.Clone(), ArrayCopier.Copy(values), sectionId);
    }

    /// <summary>
    /// C# evaluates arguments left to right, so the mesh is read first, then the float array, then
    /// the Int32 section id.
    /// </summary>
    public static GeometryBlock Read(DataSource source)
    {
        BinaryReader2 reader = source.GetReader();
        return new GeometryBlock(MeshData.Read(source), reader.ReadSingleArray(), reader.ReadInt32());
    }
}

/// <summary>
/// A cached node that links a parameter node to minimum and maximum bounds, which are either
/// literal numbers or references to coordinate point nodes. Resolve parses the text Body and later
/// looks up the referenced nodes, and Emit writes the constraint back out.
/// </summary>
internal sealed class DimensionConstraint : CachedNode
{
    private string expressionText;
    private int parameterId;
    private double minValue;
    private double maxValue;
    /// <summary>
    /// The reference ids are integers held as doubles, with -1 meaning none; Resolve rebuilds
    /// points from pointIds only when both are positive or the constraint is parametric.
    /// </summary>
    private double minRefId;
    private double maxRefId;
    private bool isParametric;
    internal CachedNode parameter;
    private List<CoordinateSet> points;
    private List<int> pointIds;
    public bool isReversed;

    /// <summary>
    /// The defaults are set before Resolve runs. If Kind is Unparsed at that point, this first call
    /// only parses Body, and a later Resolve call links the parameter and points.
    /// </summary>
    internal DimensionConstraint(int id, string name, string body, Hashtable registry) : base(id, name, body, registry)
    {
        parameterId = -1;
        parameter = null;
        minValue = -1d;
        maxValue = -1d;
        minRefId = -1d;
        maxRefId = -1d;
        isReversed = false;
        isParametric = false;
        pointIds = new List<int>();
        Resolve();
    }

    /// <summary>
    /// points stays null here, so when isParametric is false Emit writes the plain minimum/maximum
    /// form.
    /// </summary>
    public DimensionConstraint(ConstraintContext context, double minValue, double maxValue, bool isParametric)
    {
        parameter = context.ActiveNode;
        this.isParametric = isParametric;
        this.minValue = minValue;
        this.maxValue = maxValue;
    }

    /// <summary>
    /// minValue and maxValue are not set and keep the field default of 0, so Emit writes bounds of
    /// 0 next to the two point ids.
    /// </summary>
    public DimensionConstraint(ConstraintContext context, double[] startPoint, double[] endPoint, bool isParametric)
    {
        points = new List<CoordinateSet>();
        this.isParametric = isParametric;
        parameter = context.ActiveNode;
        points.Add(new CoordinateSet(startPoint));
        points.Add(new CoordinateSet(endPoint));
    }

    public string GetExpressionText()
    {
        return expressionText;
    }

    public void SetExpressionText(string text)
    {
        expressionText = text;
    }

    /// <summary>
    /// Resolve acts as a small state machine. Unparsed parses Body and becomes Parsed. Parsed looks
    /// nodes up in Registry and advances to Resolved only when the parameter is found; otherwise it
    /// stays Parsed and inactive, so a later call retries the lookup. Resolved just reactivates the
    /// node.
    /// </summary>
    internal override void Resolve()
    {
        IsActive = false;
        switch (Kind)
        {
            case ParseState2.Unparsed:
                ParseBody();
                IsActive = false;
                Kind = ParseState2.Parsed;
                return;

            case ParseState2.Parsed:
                parameter = FindById(parameterId, Registry);
                if (isParametric || (minRefId > 0d && maxRefId > 0d))
                {
                    points = new List<CoordinateSet>();
                    foreach (int pointId in pointIds)
                    {
                        // The lookup is cast with as, so an id that is missing or belongs to
                        // another node type adds a null entry rather than throwing.
                        points.Add(FindById(pointId, Registry) as CoordinateSet);
                    }
                }
                if (parameter != null)
                {
                    IsActive = true;
                    Kind = ParseState2.Resolved;
                    return;
                }
                break;

            case ParseState2.Resolved:
                IsActive = true;
                break;

            default:
                return;
        }
    }

    /// <summary>
    /// Comma-separated fields are taken off the front of rest one at a time. The first field,
    /// trimmed and stripped of its first character, gives the parameter id, for example a
    /// one-character prefix followed by 12 gives 12. A failed parse stores -1.
    /// </summary>
    private void ParseBody()
    {
        string rest = Body;
        string field = string.Empty;

        // The marker tested here is the same string Emit writes as the kind of a parametric line,
        // so a parametric line written by Emit is parsed back along this branch.
        if (rest.Contains(StringTable.Get(-908860085)))
        {
            isParametric = true;

            ArgumentText.SplitFirstField(ref rest, ref field);
            field = field.Trim().Remove(0, 1);
            int id;
            parameterId = int.TryParse(field, out id) ? id : -1;

            ArgumentText.SplitFirstField(ref rest, ref field);
            // A parametric body then carries exactly two bracketed point references, which become
            // the two point ids.
            AddBracketedPointId(field.Trim());

            ArgumentText.SplitFirstField(ref rest, ref field);
            AddBracketedPointId(field);
        }
        else
        {
            ArgumentText.SplitFirstField(ref rest, ref field);
            field = field.Trim().Remove(0, 1);
            int id;
            parameterId = int.TryParse(field, out id) ? id : -1;

            ArgumentText.SplitFirstField(ref rest, ref field);
            field = field.Trim();
            int open = field.IndexOf('(');
            string other = string.Empty;
            string value;
            double number;

            if (open > -1)
            {
                // Dropping one character and then open more removes everything through the '('.
                // For example, "X(5)" has open 1 and becomes "5)".
                field = field.Remove(0, 1).Remove(0, open).Trim();
                // The marker means the minimum bound is a reference id rather than a literal
                // number.
                if (field.Contains(StringTable.Get(-908949856)))
                {
                    field = field.Remove(0, 1);
                    int refId;
                    // If the whole remainder does not parse, the text before ')' is tried instead;
                    // a successful parse there is treated as a point id and makes the constraint
                    // parametric.
                    if (int.TryParse(field, out refId))
                    {
                        minRefId = refId;
                    }
                    else
                    {
                        string text = field.Substring(0, field.IndexOf(')'));
                        if (int.TryParse(text, out refId))
                        {
                            isParametric = true;
                            pointIds.Add(refId);
                        }
                        else
                        {
                            minRefId = -1d;
                        }
                    }

                    // The numeric minimum is then taken from the next field's bracket content, cut
                    // at the first ')'.
                    field = rest;
                    value = FirstArgument(field);
                    value = value.Substring(0, value.IndexOf(')'));
                    if (devDept.Geometry.Utility.DoubleTryParse(value, out number))
                    {
                        minValue = number;
                    }
                    else if (field.Contains(StringTable.Get(-908949856)))
                    {
                        value = value.Remove(0, 1);
                        if (int.TryParse(value, out refId))
                        {
                            pointIds.Add(refId);
                        }
                        else
                        {
                            minValue = -1d;
                        }
                    }
                    else
                    {
                        minValue = -1d;
                    }
                    ArgumentText.SplitFirstField(ref rest, ref field);
                }
                else
                {
                    // A literal minimum is read from inside the brackets and cut at ')' when one
                    // exists; text that does not parse as a double stores -1.
                    field = SkipToBracketContent(field);
                    value = field;
                    int close = field.IndexOf(')');
                    if (close != -1)
                    {
                        value = field.Substring(0, close);
                    }
                    minValue = devDept.Geometry.Utility.DoubleTryParse(value, out number) ? number : -1d;
                }
            }

            // The third field supplies the maximum bound, using the same literal or reference
            // shapes as the minimum.
            ArgumentText.SplitFirstField(ref rest, ref field);
            open = field.IndexOf('(');
            if (open > -1)
            {
                field = field.Remove(0, 1).Remove(0, open).Trim();
                if (field.Contains(StringTable.Get(-908949856)))
                {
                    field = field.Remove(0, 1);
                    int refId;
                    maxRefId = int.TryParse(field, out refId) ? refId : -1d;

                    field = rest;
                    value = FirstArgument(field);
                    value = value.Substring(0, value.IndexOf(')'));
                    maxValue = devDept.Geometry.Utility.DoubleTryParse(value, out number) ? number : -1d;
                    ArgumentText.SplitFirstField(ref rest, ref field);
                }
                else
                {
                    field = SkipToBracketContent(field);
                    value = field.Substring(0, field.IndexOf(')'));
                    maxValue = devDept.Geometry.Utility.DoubleTryParse(value, out number) ? number : -1d;
                }
            }
            else if (field.Contains(StringTable.Get(-908949856)))
            {
                field = field.Remove(0, 1);
                field = field.Substring(0, field.IndexOf(')'));
                int firstId;
                minRefId = int.TryParse(field, out firstId) ? firstId : -1d;
                pointIds.Add(firstId);

                field = rest;
                value = FirstArgument(field);
                int close = value.IndexOf(')');
                if (close != -1)
                {
                    value = value.Substring(0, close);
                }
                value = value.Remove(0, value.IndexOf('(') + 1).Trim();
                maxValue = devDept.Geometry.Utility.DoubleTryParse(value, out number) ? number : -1d;

                ArgumentText.SplitFirstField(ref rest, ref other);
                other = rest.Remove(0, 1);
                other = other.Substring(0, other.IndexOf(')'));
                int secondId;
                maxRefId = int.TryParse(other, out secondId) ? secondId : -1d;
                pointIds.Add(secondId);

                ArgumentText.SplitFirstField(ref rest, ref field);
                field = rest.Trim();
            }
        }

        // The last field marks the direction; only an exact match with the string Emit writes for
        // a reversed constraint sets isReversed.
        ArgumentText.SplitFirstField(ref rest, ref field);
        isReversed = field.Trim() == StringTable.Get(-908953456);
    }

    /// <summary>
    /// A field without '(' adds nothing. Otherwise everything through the '(' and one more
    /// character is dropped, and the digits before ')' are parsed with the invariant culture.
    /// </summary>
    private void AddBracketedPointId(string field)
    {
        int open = field.IndexOf('(');
        if (open > -1)
        {
            field = field.Remove(0, 1).Remove(0, open).Trim().Remove(0, 1);
            int close = field.IndexOf(')');
            int pointId;
            int.TryParse(field.Substring(0, close), NumberStyles.Integer, CultureInfo.InvariantCulture, out pointId);
            pointIds.Add(pointId);
        }
    }

    /// <summary>
    /// Returns the trimmed text between the first '(' and the first comma, for example "f( 2.5),x"
    /// gives "2.5)". The text must contain a comma with a '(' before it.
    /// </summary>
    private static string FirstArgument(string text)
    {
        string value = text.Substring(0, text.IndexOf(','));
        value = value.Remove(0, value.IndexOf('('));
        return value.Remove(0, 1).Trim();
    }

    /// <summary>
    /// Text is removed only when '(' appears after index 0, for example "v(3.5)" gives "3.5)". A
    /// '(' at index 0 is left in place.
    /// </summary>
    private static string SkipToBracketContent(string field)
    {
        int open = field.IndexOf('(');
        if (open > 0)
        {
            field = field.Remove(0, open).Trim().Remove(0, 1);
        }
        return field;
    }

    /// <summary>
    /// The parameter is written first according to its runtime type, and its returned id is placed
    /// in the constraint line; a type not listed here leaves the id at -1. A ProfileModel receives
    /// the two point values before its solver runs. The method returns the label from
    /// GeometryExporter.WriteLabel, not the parameter id.
    /// </summary>
    internal int Emit()
    {
        int id = -1;
        if (parameter is IntegerNode integerNode)
        {
            id = integerNode.Write();
        }
        else if (parameter is NurbsCurve2 curve)
        {
            id = curve.WriteSection();
        }
        else if (parameter is BoolNode boolNode)
        {
            id = boolNode.Write();
        }
        else if (parameter is ByteNode byteNode)
        {
            id = byteNode.Write();
        }
        else if (parameter is ProfileModel profile)
        {
            if (points != null)
            {
                profile.SetPoints(points[0].GetValues(), points[1].GetValues());
            }
            id = profile.RunSolver(false);
        }
        else if (parameter is ShortNode shortNode)
        {
            id = shortNode.Write();
        }
        else if (parameter is LongNode longNode)
        {
            id = longNode.Write();
        }
        else if (parameter is ProfilePlacement placement)
        {
            id = placement.WriteSummary();
        }

        // The reversed string is the one ParseBody compares against when it sets isReversed.
        string direction = isReversed ? StringTable.Get(-908953456) : StringTable.Get(-908953442);
        string line = string.Empty;
        int label;

        // The parametric form writes each point's values and references the first two returned
        // ids; the numeric bounds are not written.
        if (isParametric)
        {
            string kind = StringTable.Get(-908860085);
            List<int> ids = new List<int>();
            foreach (CoordinateSet point in points)
            {
                ids.Add(CoordinateSet.WriteValues(point.GetValues()));
            }
            string joined = string.Empty;
            ArgumentText.AppendPrefixedInts(ids, ref joined);
            label = GeometryExporter.WriteLabel(StringTable.Get(-908859979), ref line);
            line += string.Format(StringTable.Get(-908860003), id, ids[0], ids[1], direction, kind);
        }
        else if (points != null)
        {
            List<int> ids = new List<int>();
            foreach (CoordinateSet point in points)
            {
                ids.Add(CoordinateSet.WriteValues(point.GetValues()));
            }
            string kind = StringTable.Get(-908859912);
            // The bounds are formatted with the invariant culture, so the decimal separator does
            // not depend on the machine's locale.
            string minText = minValue.ToString(StringTable.Get(-908942919), CultureInfo.InvariantCulture.NumberFormat);
            string maxText = maxValue.ToString(StringTable.Get(-908942919), CultureInfo.InvariantCulture.NumberFormat);
            label = GeometryExporter.WriteLabel(StringTable.Get(-908859979), ref line);
            line += string.Format(StringTable.Get(-908859926), id, minText, maxText, direction, kind, ids[0], ids[1]);
        }
        else
        {
            string kind = StringTable.Get(-908885623);
            string minText = minValue.ToString(StringTable.Get(-908942919), CultureInfo.InvariantCulture.NumberFormat);
            string maxText = maxValue.ToString(StringTable.Get(-908942919), CultureInfo.InvariantCulture.NumberFormat);
            label = GeometryExporter.WriteLabel(StringTable.Get(-908859979), ref line);
            line += string.Format(StringTable.Get(-908860385), id, minText, maxText, direction, kind);
        }

        // The line is written only after the parameter and points have been written, so every id
        // it references has already been emitted.
        GeometryExporter.GetWriter().WriteLine(line);
        return label;
    }

    internal double GetMinValue()
    {
        return minValue;
    }

    internal double GetMaxValue()
    {
        return maxValue;
    }

    public bool IsParametric()
    {
        return isParametric;
    }

    internal List<CoordinateSet> GetPointSeries()
    {
        return points;
    }
}

/// <summary>
/// A license component whose base validation runs only when its conditions hold. A set mode flag
/// requires the target FlagSetting to have those flags, a set category requires the license to have
/// it, and negated inverts the outcome.
/// </summary>
internal sealed class LicenseRestriction : LicenseComponent
{
    private bool negated;
    private FlagValue mode;
    private LicenseCategory category;
    private FlagSetting target;
    private string targetName;

    public LicenseRestriction()
    {
    }

    public override string GetTypeTag()
    {
        return ResourceFormatter.Format(StringTable.Get(-908925189), Array.Empty<object>());
    }

    public override string GetName2()
    {
        return StringTable.Get(-908925231);
    }

    public bool IsNegated()
    {
        return negated;
    }

    /// <summary>
    /// The setters return early when the value is unchanged, so EnsureEditable and the change
    /// notification run only for a real change, and EnsureEditable runs before the field is
    /// modified.
    /// </summary>
    public void SetNegated(bool value)
    {
        if (negated == value)
        {
            return;
        }
        EnsureEditable();
        negated = value;
        OnPropertyChanged(StringTable.Get(-908925634));
    }

    public FlagValue GetMode()
    {
        return mode;
    }

    public void SetMode(FlagValue value)
    {
        if (mode == value)
        {
            return;
        }
        EnsureEditable();
        mode = value;
        OnPropertyChanged(StringTable.Get(-908925652));
    }

    public LicenseCategory GetCategory()
    {
        return category;
    }

    public void SetCategory(LicenseCategory value)
    {
        if (category == value)
        {
            return;
        }
        EnsureEditable();
        category = value;
        OnPropertyChanged(StringTable.Get(-908925665));
    }

    /// <summary>
    /// The target is resolved lazily from targetName through the license's components and then
    /// cached. It stays null while the license is absent, or when the named entry is missing or is
    /// not a FlagSetting.
    /// </summary>
    public FlagSetting GetTarget()
    {
        if (target == null && targetName != null && GetLicense() != null)
        {
            target = GetLicense().GetComponents()[targetName] as FlagSetting;
        }
        return target;
    }

    /// <summary>
    /// The comparison is by reference. targetName follows the new target's Id, and the second
    /// notification is the same one SetTargetName raises.
    /// </summary>
    public void SetTarget(FlagSetting value)
    {
        if ((object)target == (object)value)
        {
            return;
        }
        EnsureEditable();
        target = value;
        targetName = value == null ? null : value.Id();
        OnPropertyChanged(StringTable.Get(-908925689));
        OnPropertyChanged(StringTable.Get(-908925582));
    }

    /// <summary>
    /// Each set bit of mode and of category is counted, and the name at that bit's index is
    /// remembered. Exactly one set bit with a name found returns that name; otherwise the formatted
    /// count is returned. For example, mode 4 with category 0 returns the target store's entry 2,
    /// while mode 5 returns the format with 2. A value whose sign bit is set counts nothing,
    /// because the loop needs bits greater than 0.
    /// </summary>
    public override string GetSuffix()
    {
        int matches = 0;
        string single = string.Empty;

        int bits = (int)GetMode();
        int index = 0;
        for (; bits > 0; bits >>= 1)
        {
            if ((bits & 1) == 1)
            {
                matches++;
                if (GetTarget() != null)
                {
                    single = GetTarget().GetStore()[index];
                }
            }
            index++;
        }

        index = 0;
        bits = (int)GetCategory();
        for (; bits > 0; bits >>= 1)
        {
            if ((bits & 1) == 1)
            {
                matches++;
                // The category name index is bounds-checked, so a bit beyond the known category
                // names still counts but leaves the name unset.
                if (GetLicense().GetKeyInfo().GetCategoryNames().Count > index)
                {
                    single = GetLicense().GetKeyInfo().GetCategoryNames()[index];
                }
            }
            index++;
        }

        if (matches == 1 && single != string.Empty)
        {
            return single;
        }
        return string.Format(StringTable.Get(-908925601), matches);
    }

    public string GetTargetName()
    {
        return targetName;
    }

    /// <summary>
    /// Clearing the cached target makes the next GetTarget look up the new name.
    /// </summary>
    public void SetTargetName(string value)
    {
        if (targetName == value)
        {
            return;
        }
        EnsureEditable();
        targetName = value;
        target = null;
        OnPropertyChanged(StringTable.Get(-908925582));
    }

    /// <summary>
    /// Attributes are written only for non-default values, and ReadXml restores the defaults when
    /// they are missing, so a save and load keeps the same state. Writing in the signing context
    /// requires ProductLicense.Version4.
    /// </summary>
    protected override bool WriteXml(XmlWriter writer, IXmlContext context)
    {
        if (context == IXmlContext.Signing)
        {
            RequireVersion(ProductLicense.Version4);
        }
        if (category != 0)
        {
            writer.WriteAttributeString(StringTable.Get(-908925617), ((int)category).ToString());
        }
        if (targetName != null)
        {
            writer.WriteAttributeString(StringTable.Get(-908925513), targetName);
        }
        if (mode != 0)
        {
            writer.WriteAttributeString(StringTable.Get(-908925540), ((int)mode).ToString());
        }
        if (negated)
        {
            writer.WriteAttributeString(StringTable.Get(-908925553), StringTable.Get(-908947495));
        }
        return true;
    }

    protected override bool ReadXml(XmlReader reader)
    {
        string text = reader.GetAttribute(StringTable.Get(-908925617));
        category = (LicenseCategory)(text == null ? 0 : SupportUtilities.ParseDigits(text));
        // The cached target is dropped so that GetTarget re-resolves it from the name that was
        // just read.
        target = null;
        targetName = reader.GetAttribute(StringTable.Get(-908925513));
        text = reader.GetAttribute(StringTable.Get(-908925540));
        mode = (FlagValue)(text == null ? 0 : SupportUtilities.ParseDigits(text));
        // negated becomes true only for exactly the value WriteXml writes; any other value or a
        // missing attribute reads as false.
        negated = reader.GetAttribute(StringTable.Get(-908925553)) == StringTable.Get(-908947495);
        return ReadChildren(reader);
    }

    /// <summary>
    /// Each non-zero condition must be met, and zero conditions are skipped. With both mode and
    /// category at zero the result is false, so the restriction does not apply.
    /// </summary>
    protected bool CheckTarget(LicenseValidator validator, FlagSetting setting)
    {
        if (GetMode() != 0)
        {
            if (setting == null)
            {
                return false;
            }
            if (!setting.HasFlags(GetMode(), false))
            {
                return false;
            }
        }
        if (GetCategory() != 0)
        {
            if (GetLicense() == null)
            {
                return false;
            }
            if (!GetLicense().HasCategory(GetCategory()))
            {
                return false;
            }
        }
        return GetCategory() != 0 || GetMode() != 0;
    }

    /// <summary>
    /// A restriction that does not match reports Valid without validating its children. For
    /// example, with mode and category both zero, a non-negated restriction never runs base
    /// validation, while a negated one always does.
    /// </summary>
    public override ValidationResult Validate(LicenseValidator validator)
    {
        bool matches = CheckTarget(validator, GetTarget());
        if (negated)
        {
            matches = !matches;
        }
        if (!matches)
        {
            return ValidationResult.Valid;
        }
        return base.Validate(validator);
    }

    /// <summary>
    /// Tree validation is gated by the same check and inversion as Validate.
    /// </summary>
    public override ValidationResult ValidateTree(LicenseValidator validator)
    {
        bool matches = CheckTarget(validator, GetTarget());
        if (negated)
        {
            matches = !matches;
        }
        if (!matches)
        {
            return ValidationResult.Valid;
        }
        return base.ValidateTree(validator);
    }
}
