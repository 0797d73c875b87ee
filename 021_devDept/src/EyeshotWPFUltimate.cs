/*
 * Five unrelated internal helpers, sharing no state. UnitScaleReader resolves a referenced entity
 * after construction and turns its stored value into a linear or angular scale factor.
 * SortedItemWriter feeds a context's entities into a neighbor cache, then emits one boundary into
 * a segment set for each triangle the cache returns. ParameterListProvider pulls index lists,
 * knots, weights and control points from a stream record, trying the table set first and the
 * topology record second. VersionInfo parses, formats and orders version text, and AxisArcItem
 * reads and writes its node indices and angles in matching field order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

using System.Diagnostics;

using devDept.Geometry;
using devDept.Graphics;

/// <summary>
/// Reads a label and a reference id at construction; Target stays null until ResolveState runs, so
/// until then both type checks return false and both scale getters return 1.0.
/// </summary>
internal sealed class UnitScaleReader : ContainerEntity
{
    internal ReferenceBase Target;
    internal string Label;
    int referenceId = -1;

    internal UnitScaleReader(ConfigRecord record, System.Collections.Hashtable table) : base(record, table)
    {
        Label = record.ffo(0);
        // Overwrites the -1 default, so ResolveState always looks up the id stored in the record.
        referenceId = record.ffr(0, 0);
    }

    internal override void ResolveState()
    {
        // The id is resolved through lqf with lpx; when nothing is found Target keeps its previous
        // value rather than being cleared.
        Element2 element = lqf(referenceId, lpx);
        if (element != null)
        {
            Target = element as ReferenceBase;
        }
    }

    /// <summary>
    /// True only when the resolved target is a LinkNode, which is the case where GetLinearScale
    /// uses the stored value.
    /// </summary>
    internal override bool __n4a8740da9a9568c3cecc4f6c()
    {
        bool isLink = false;
        if (Target is LinkNode)
        {
            isLink = true;
        }
        return isLink;
    }

    /// <summary>
    /// True only when the resolved target is a LinkedResource, which is the case where
    /// GetAngularScale uses the stored value.
    /// </summary>
    internal override bool ContainsEdgeChild()
    {
        bool isResource = false;
        if (Target is LinkedResource)
        {
            isResource = true;
        }
        return isResource;
    }

    /// <summary>
    /// Starts from the link's stored value and scales it by the units entity: the first label keeps
    /// it, the second label multiplies by 10 and any other label with the same unit multiplies by
    /// 1000. For example, a stored 2.5 with the second label gives 25. A missing units entity
    /// leaves the raw value, and a target that is not a LinkNode gives 1.0.
    /// </summary>
    internal double GetLinearScale()
    {
        double scale = 1.0;
        LinkNode link = Target as LinkNode;
        if (link != null)
        {
            scale = link.lmv;
            ReportEntry units = link.lmu.FindUnitsEntity();
            if (units != null)
            {
                if (units.Label == StringResolver.Lookup(966212775) && units.Unit == StringResolver.Lookup(966212789))
                {
                    scale = scale;
                }
                else if (units.Label == StringResolver.Lookup(966212739) && units.Unit == StringResolver.Lookup(966212789))
                {
                    scale *= 10.0;
                }
                else if (units.Unit == StringResolver.Lookup(966212789))
                {
                    scale *= 1000.0;
                }
            }
        }
        return scale;
    }

    /// <summary>
    /// Returns the resource's stored value when the target is a LinkedResource, and 1.0 otherwise;
    /// the units check leaves the value unchanged either way.
    /// </summary>
    internal double GetAngularScale()
    {
        double scale = 1.0;
        LinkedResource resource = Target as LinkedResource;
        if (resource != null)
        {
            scale = resource.lmv;
            ReportEntry units = resource.lmu.FindUnitsEntity();
            if (units != null && units.Unit == StringResolver.Lookup(966212753))
            {
                scale = scale;
            }
        }
        return scale;
    }
}


/// <summary>
/// The two axis flags pick which coordinate of the probe point is zeroed and which cache mode
/// SetContext applies. They must be set before SetContext runs to affect how the cache is
/// configured.
/// </summary>
internal sealed class SortedItemWriter : SceneNode
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected bool ZeroFirstAxis;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected bool ZeroSecondAxis;

    /// <summary>
    /// Starts with one level of depth and a fresh neighbor cache. SpatialIndex stays null here and
    /// must be assigned before any Emit method calls fab on it.
    /// </summary>
    public SortedItemWriter()
    {
        HitCount = 0;
        Index = 1u;
        SpatialIndex = null;
        Depth = 1u;
        NeighborCache = new SpatialIndex();
    }

    public override void Dispose()
    {
        // Releases the cache before base disposal, so the cache is released before the base class
        // tears down the rest of the node.
        bool hasCache = NeighborCache != null;
        if (hasCache)
        {
            NeighborCache.__n23b46fe0a921b9e1fc2e1fd2();
        }
        base.Dispose();
    }

    /// <summary>
    /// Configures the cache from Depth and the axis mode, then loads the collection's entities into
    /// it. The first-axis flag takes precedence, so when both flags are set only kzm runs.
    /// </summary>
    public override void SetContext(EntityCollection collection)
    {
        Context = collection;
        NeighborCache.kzk((int)Depth);
        bool zeroFirst = ZeroFirstAxis;
        if (zeroFirst)
        {
            NeighborCache.kzm();
        }
        else
        {
            bool zeroSecond = ZeroSecondAxis;
            if (zeroSecond)
            {
                NeighborCache.kzn();
            }
        }
        NeighborCache.kzo(collection.Entities);
    }

    /// <summary>
    /// Selects first-axis mode: later probes have X set to 0.
    /// </summary>
    public override void __n6b33ab99debacbda02597b66()
    {
		ZeroFirstAxis = true;
		ZeroSecondAxis = false;
    }

    /// <summary>
    /// Selects second-axis mode: later probes have Y set to 0. The flag swap here and in the method
    /// above keeps at most one mode active.
    /// </summary>
    public override void Finish()
    {
		ZeroFirstAxis = false;
		ZeroSecondAxis = true;
    }

    public override void Draw()
    {
    }

    /// <summary>
    /// Item processing goes through the filtered path, so only cache neighbors of the probe produce
    /// boundaries; EmitAll is not called from here.
    /// </summary>
    public override void ProcessItem(SegmentSet segments)
    {
        EmitFiltered(segments);
    }

    /// <summary>
    /// Emits one boundary for every triangle in the context and resets HitCount first, so
    /// afterwards HitCount equals the number of entities.
    /// </summary>
    protected void EmitAll(SegmentSet segments)
    {
        HitCount = 0;
        foreach (Triangle2 item in Context.Entities)
        {
            Boundary boundary = new Boundary();
            SpatialIndex.fab(segments, boundary, item);
            segments.AddSegment(boundary);
            HitCount++;
        }
    }

    /// <summary>
    /// Builds a probe from the segments' start point with one coordinate zeroed, then adds one
    /// boundary for each neighbor the cache returns. For example, start (3, 4, 5) in first-axis
    /// mode probes (0, 4, 5). With neither flag set, the probe stays a default TrackedPoint.
    /// </summary>
    protected void EmitFiltered(SegmentSet segments)
    {
        TrackedPoint probe = new TrackedPoint();
        bool zeroFirst = ZeroFirstAxis;
        bool zeroSecond;
        if (zeroFirst)
        {
            probe.X = 0;
            probe.Y = segments.Start.Y;
            probe.Z = segments.Start.Z;
        }
        else
        {
            zeroSecond = ZeroSecondAxis;
            if (zeroSecond)
            {
                probe.X = segments.Start.X;
                probe.Y = 0;
                probe.Z = segments.Start.Z;
            }
        }
        var neighbors = NeighborCache.kzq(SpatialIndex, probe);
        foreach (Triangle2 item in neighbors)
        {
            Boundary boundary = new Boundary();
            SpatialIndex.fab(segments, boundary, item);
            segments.AddSegment(boundary);
            // HitCount is not reset in this method, so it keeps growing across calls until EmitAll
            // resets it.
            HitCount++;
            bool created = boundary != null;
            if (created)
            {
                boundary.Dispose();
            }
        }
    }
}

/// <summary>
/// Every getter tries the primary shape's table set first and the secondary topology second, and
/// returns null when neither source is present.
/// </summary>
internal sealed class ParameterListProvider
{
    private StreamRecord record;

    public ParameterListProvider(SingleValue value, StreamRecord streamRecord)
    {
        record = streamRecord;
    }

    /// <summary>
    /// Index lists come only from topology. A record that has a table set throws instead, so
    /// callers must check which source the record carries.
    /// </summary>
    public System.Collections.Generic.IList<System.Collections.Generic.IList<int>> GetIndexLists()
    {
        if (GetTableSet() != null)
        {
            throw new System.Exception(StringResolver.Lookup(966224001));
        }
        TopologyData topology = GetTopology();
        if (topology != null)
        {
            return topology.BuildTopology();
        }
        return null;
    }

    /// <summary>
    /// With a table set, the list comes through the table set's own chain; otherwise it comes from
    /// the material of the topology's context record.
    /// </summary>
    public System.Collections.Generic.IList<double> GetKnots()
    {
        TableSet tables = GetTableSet();
        if (tables != null)
        {
            return tables.__n80d448dca4d016b0a971e2be().__n9c20941702a3ef7d500800e3();
        }
        MaterialEntityRecord entry = GetRecord();
        if (entry != null)
        {
            return entry.GetMaterial().__n9c20941702a3ef7d500800e3();
        }
        return null;
    }

    /// <summary>
    /// Same fallback order as GetKnots, but the record path reads the texture instead of the
    /// material.
    /// </summary>
    public System.Collections.Generic.IList<double> GetWeights()
    {
        TableSet tables = GetTableSet();
        if (tables != null)
        {
            return tables.__n7c223e18ae97949d4762dc0d().__n6b11b1b526dfc259d3c3fb05();
        }
        MaterialEntityRecord entry = GetRecord();
        if (entry != null)
        {
            return entry.GetTexture().__n6b11b1b526dfc259d3c3fb05();
        }
        return null;
    }

    /// <summary>
    /// On the record path, the control-point holder may be missing, and then null is returned
    /// rather than an exception.
    /// </summary>
    public System.Collections.Generic.IList<double> GetControlPoints()
    {
        TableSet tables = GetTableSet();
        if (tables != null)
        {
            return tables.__n9afce714e88e4f2ebea40b9a().__ncb8a53524159fc1960ad7d30();
        }
        MaterialEntityRecord entry = GetRecord();
        if (entry != null)
        {
            qy points = entry.__n9afce714e88e4f2ebea40b9a();
            if (points != null)
            {
                return points.__ncb8a53524159fc1960ad7d30();
            }
        }
        return null;
    }

    /// <summary>
    /// Prefers the low-level data and falls back to the table set derived from the rich data; only
    /// a missing primary shape yields null.
    /// </summary>
    private TableSet GetTableSet()
    {
        ShapeDescriptor shape = record.GetPrimary();
        if (shape == null)
        {
            return null;
        }
        TableSet tables = shape.GetLowData();
        if (tables != null)
        {
            return tables;
        }
        return shape.GetRichData().__nc14fce252317ee4662a4c2bb();
    }

    private TopologyData GetTopology()
    {
        sa secondary = record.GetSecondary();
        if (secondary == null)
        {
            return null;
        }
        return secondary.__n6e523dbc670703d807b48a75();
    }

    /// <summary>
    /// The context record depends on topology, so any getter that reaches here returns null when
    /// the secondary part is absent.
    /// </summary>
    private MaterialEntityRecord GetRecord()
    {
        TopologyData topology = GetTopology();
        if (topology == null)
        {
            return null;
        }
        return topology.GetContext();
    }

    /// <summary>
    /// Reads the value and then the stream record from the same snapshot in that order, passing the
    /// three options to the stream record reader only.
    /// </summary>
    public static ParameterListProvider Create(EntitySnapshot snapshot, bool firstOption, bool secondOption, bool thirdOption)
    {
        return new ParameterListProvider(SingleValue.Read(snapshot), StreamRecord.Read(snapshot, firstOption, secondOption, thirdOption));
    }
}

/// <summary>
/// Fields that were not parsed hold -1 (numbers) or null (names and tag). Formatting prints -1 as
/// 0, and comparison sorts -1 before any parsed number.
/// </summary>
internal sealed class VersionInfo : System.IComparable, IFormattable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    int major;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    int minor;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    int build;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    int revision;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string frameworkName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string specialTag;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string originalText;

    public VersionInfo(string text)
    {
        Parse(text);
    }

    /// <summary>
    /// Takes all four numbers directly, including -1 for parts the Version does not carry, and
    /// leaves the special tag null.
    /// </summary>
    public VersionInfo(System.Version version)
    {
        major = version.Major;
        minor = version.Minor;
        build = version.Build;
        revision = version.Revision;
        frameworkName = FrameworkNameForBuild(build);
        originalText = version.ToString();
    }

    public int GetMajor()
    {
        return major;
    }

    public void SetMajor(int value)
    {
        major = value;
    }

    public int GetMinor()
    {
        return minor;
    }

    public void SetMinor(int value)
    {
        minor = value;
    }

    public int GetBuild()
    {
        return build;
    }

    public void SetBuild(int value)
    {
        build = value;
    }

    public int GetRevision()
    {
        return revision;
    }

    public void SetRevision(int value)
    {
        revision = value;
    }

    public string GetFrameworkName()
    {
        return frameworkName;
    }

    public string GetSpecialTag()
    {
        return specialTag;
    }

    public void SetSpecialTag(string value)
    {
        specialTag = value;
    }

    public string GetOriginalText()
    {
        return originalText;
    }

    public void SetText(string text)
    {
        Parse(text);
    }

    /// <summary>
    /// Resets every field before reading, so a reparse never keeps old parts, and null or empty
    /// text leaves all numbers at -1. Parts split on dots, spaces and tabs fill major, minor, build
    /// and revision in turn. Any further parts are joined into the special tag with a looked-up
    /// separator.
    /// </summary>
    public void Parse(string text)
    {
        major = -1;
        minor = -1;
        build = -1;
        revision = -1;
        frameworkName = null;
        specialTag = null;
        originalText = text;
        if (text != null && text.Length > 0)
        {
            // Example: "4.0.30319.42 beta" gives major 4, minor 0, build 30319 (which also sets
            // the name), revision 42 and tag "beta".
            string[] parts = text.Split(new char[] { '.', ' ', '\t' });
            try
            {
                for (int index = 0; index < parts.Length; index++)
                {
                    string part = parts[index].Trim();
                    if (part.Length != 0)
                    {
                        if (major == -1)
                        {
                            major = CompatibilityHelper.ParseDigits(part);
                        }
                        else if (minor == -1)
                        {
                            minor = CompatibilityHelper.ParseDigits(part);
                        }
                        else
                        {
                            if (part.Length > 0)
                            {
                                // After major and minor, a part starting with R or r sets the
                                // revision directly: "R5" reads 5, and a lone "R" takes the next
                                // non-empty part, so "1.2 R 5" gives revision 5 with build still
                                // -1.
                                if (part[0] == 'R' || part[0] == 'r')
                                {
                                    if (part.Length == 1)
                                    {
                                        index++;
                                        for (; (index < parts.Length); index++)
                                        {
                                            part = parts[index].Trim();
                                            if (part.Length != 0)
                                            {
                                                break;
                                            }
                                        }
                                        // If a lone R is the last non-empty part, the loop ends
                                        // and the revision is left unchanged.
                                        if (part.Length <= 0)
                                        {
                                            continue;
                                        }
                                        revision = CompatibilityHelper.ParseDigits(part);
                                        continue;
                                    }
                                    revision = CompatibilityHelper.ParseDigits(part.Substring(1));
                                    continue;
                                }
                            }
                            if (build == -1)
                            {
                                build = CompatibilityHelper.ParseDigits(part);
                                frameworkName = FrameworkNameForBuild(build);
                            }
                            else if (revision == -1)
                            {
                                revision = CompatibilityHelper.ParseDigits(part);
                            }
                            else
                            {
                                if (specialTag != null)
                                {
                                    specialTag += StringResolver.Lookup(966152686);
                                }
                                specialTag += part;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure while reading digits is rethrown as a localized exception that
                // carries the input text, with the original as inner exception.
                throw new LocalizedException(StringResolver.Lookup(966157296), ex, new object[] { text });
            }
        }
    }

    /// <summary>
    /// Maps groups of build numbers to one of six looked-up names; any other build number,
    /// including -1, gives null.
    /// </summary>
    static string FrameworkNameForBuild(int buildNumber)
    {
        switch (buildNumber)
        {
            case 1000:
            case 3300:
				return StringResolver.Lookup(966157276);
            case 1100:
			case 5000:
                return StringResolver.Lookup(966157270);
            case 2000:
			case 3600:
			case 50727:
                return StringResolver.Lookup(966157216);
            case 3000:
			case 4506:
			case 6920:
                return StringResolver.Lookup(966157242);
            case 3500:
			case 21022:
			case 30729:
                return StringResolver.Lookup(966157236);
            case 4000:
			case 30319:
				return StringResolver.Lookup(966157198);
        }
        return null;
    }

    public override string ToString()
    {
        return ToString((string)null, (System.IFormatProvider)null);
    }

    public string ToFormattedString(string format)
    {
        return ToString(format, (IFormatProvider)null);
    }

    /// <summary>
    /// Each format character is a field code (M, m, b, r major to revision; x tag; f name; v
    /// original text; p padded; d compact). A backslash copies the next character literally, and
    /// any other character is copied as is. A null format falls back to a looked-up default
    /// pattern.
    /// </summary>
    public string ToString(string format, System.IFormatProvider provider)
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder(16);
        if (format == null)
        {
            format = StringResolver.Lookup(966157208);
        }
        for (int i = 0; i < format.Length; i++)
        {
            char ch = format[i];
            switch (ch)
            {
                case 'M':
                    builder.Append(System.Math.Max(major, 0));
                    continue;
                case 'm':
                    builder.Append(System.Math.Max(minor, 0));
                    continue;
                case 'b':
                    builder.Append(System.Math.Max(build, 0));
                    continue;
                case 'r':
                    builder.Append(System.Math.Max(revision, 0));
                    continue;
                case 'x':
                    builder.Append(specialTag);
                    continue;
                case 'f':
                    builder.Append(frameworkName);
                    continue;
                case 'v':
                    builder.Append(originalText);
                    continue;
                case 'p':
                    AppendPadded(builder, major);
                    builder.Append('.');
                    AppendPadded(builder, minor);
                    builder.Append('.');
                    AppendPadded(builder, build);
                    builder.Append('.');
                    AppendPadded(builder, revision);
                    if (specialTag == null)
                    {
                        continue;
                    }
                    builder.Append(' ');
                    builder.Append(specialTag);
                    continue;
                // Compact form: "major.minor", then either the revision after a looked-up infix
                // when a name is known or build is unset, or ".build[.revision]" otherwise, then "
                // tag" if one exists.
                case 'd':
                    if (major >= 0)
                    {
                        builder.Append(major);
                        if (minor >= 0)
                        {
                            builder.Append('.');
                            builder.Append(minor);
                            if (frameworkName != null || build < 0)
                            {
                                if (revision >= 0)
                                {
                                    builder.Append(StringResolver.Lookup(966157200));
                                    builder.Append(revision);
                                }
                            }
                            else if (build >= 0)
                            {
                                builder.Append('.');
                                builder.Append(build);
                                if (revision >= 0)
                                {
                                    builder.Append('.');
                                    builder.Append(revision);
                                }
                            }
                        }
                    }
                    if (specialTag == null)
                    {
                        continue;
                    }
                    builder.Append(' ');
                    builder.Append(specialTag);
                    continue;
                // A trailing backslash appends nothing; the extra increment just ends the loop.
                case '\\':
                    if (i + 1 < format.Length)
                    {
                        builder.Append(format[i + 1]);
                    }
                    i++;
                    continue;
            }
            builder.Append(ch);
        }
        return builder.ToString();
    }

    /// <summary>
    /// Non-negative values are appended to a looked-up prefix, and AppendTail is given the combined
    /// text with an offset of its length minus 8. Negative values append a separate looked-up
    /// string instead.
    /// </summary>
    static void AppendPadded(System.Text.StringBuilder builder, int value)
    {
        if (value >= 0)
        {
            string padded = StringResolver.Lookup(966157161);
            padded += value.ToString();
            CollectionHelpers.AppendTail(builder, padded, padded.Length - 8);
            return;
        }
        builder.Append(StringResolver.Lookup(966157176));
    }

    public int CompareToVersion(VersionInfo other)
    {
        return CompareTo(other);
    }

    public int CompareToSystemVersion(System.Version version)
    {
        return CompareTo(version);
    }

    /// <summary>
    /// Null, unparseable strings and objects of other types all compare as smaller than this one
    /// (result 1). Strings and System.Version values are first converted to VersionInfo. Numbers
    /// compare in order major, minor, build, revision. A null tag sorts before any tag, two null
    /// tags are equal, and a tag compared with a null tag yields 1.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (obj == null)
        {
            return 1;
        }
        VersionInfo other = obj as VersionInfo;
        if (other == null)
        {
            if (obj is string)
            {
                try
                {
                    other = new VersionInfo(obj as string);
                }
                catch
                {
                    return 1;
                }
            }
            else if (obj is System.Version)
            {
                try
                {
                    other = new VersionInfo((System.Version)obj);
                }
                catch
                {
                    return 1;
                }
            }
            if (other == null)
            {
                return 1;
            }
        }
        int value = GetMajor();
        int result = value.CompareTo(other.GetMajor());
        if (result != 0)
        {
            return result;
        }
        value = GetMinor();
        result = value.CompareTo(other.GetMinor());
        if (result != 0)
        {
            return result;
        }
        value = GetBuild();
        result = value.CompareTo(other.GetBuild());
        if (result != 0)
        {
            return result;
        }
        value = GetRevision();
        result = value.CompareTo(other.GetRevision());
        if (result != 0)
        {
            return result;
        }
        if (GetSpecialTag() == null)
        {
            if (other.GetSpecialTag() != null)
            {
                return -1;
            }
            return 0;
        }
        return GetSpecialTag().CompareTo(other.GetSpecialTag());
    }

    /// <summary>
    /// Rebuilds from the original text, so only text in the dotted numeric form System.Version
    /// accepts converts; a tag or a null text makes the constructor throw.
    /// </summary>
    public System.Version ToSystemVersion()
    {
        return new System.Version(originalText);
    }
}

internal sealed class AxisArcItem : EntityBase
{
    public int FirstNodeIndex;
    public int SecondNodeIndex;
    public double StartAngle;
    public double SweepAngle;
    afg axis;
    EntityBase profile;

    /// <summary>
    /// Defaults to a full turn: start 0 and sweep 2π.
    /// </summary>
    public AxisArcItem(afg axisEntity, EntityBase profileEntity, string label) : base(StringResolver.Lookup(966157161), false, label, System.Drawing.Color.Black)
    {
        StartAngle = 0.0;
        SweepAngle = (System.Math.PI * 2.0);
        axis = axisEntity;
        profile = profileEntity;
        fdd = 120;
        fde = StringResolver.Lookup(965893694);
    }

    public AxisArcItem(double startAngle, double sweepAngle, Vector3D direction, Point3D origin, EntityBase profileEntity, bool option, string label, System.Drawing.Color color) :
        base(StringResolver.Lookup(966157161), option, label, color)
    {
        StartAngle = startAngle;
        SweepAngle = sweepAngle;
        // The axis runs from origin to origin plus direction, so the direction's length sets the
        // axis length.
        axis = new afg(origin, origin + direction, false, StringResolver.Lookup(966180519), System.Drawing.Color.Black, false);
        profile = profileEntity;
        fdd = 120;
        fde = StringResolver.Lookup(965893694);
    }

    public AxisArcItem(int first, int second, int third, int fourth, bool firstOption, bool secondOption, int last) :
        base(first, second, third, fourth, firstOption, secondOption, last)
    {
    }

    /// <summary>
    /// Fields 1 and 2 are node indices, each resolved against the entity list right after parsing,
    /// and fields 3 and 4 are start and sweep angles. Field 0 is not read here.
    /// </summary>
    public override void ReadFields(string line, List<EntityBase> entities)
    {
        string[] fields = EntityBase.few(line);
        FirstNodeIndex = StringUtility.ParseCount(fields[1]);
        fdv(FirstNodeIndex, entities);
        SecondNodeIndex = StringUtility.ParseCount(fields[2]);
        fdv(SecondNodeIndex, entities);
        StartAngle = Utility.DoubleParse(fields[3]);
        SweepAngle = Utility.DoubleParse(fields[4]);
    }

    /// <summary>
    /// Writes the axis, then the profile. Each index is captured before fel advances it, so
    /// FirstNodeIndex and SecondNodeIndex point at where each child was placed.
    /// </summary>
    public override void __n0cafad94c324dcc8ae5fb022(ref int index, string text)
    {
        base.__n0cafad94c324dcc8ae5fb022(ref index, text);
        axis.__n0cafad94c324dcc8ae5fb022(ref index, text);
        FirstNodeIndex = index;
        axis.fel(ref index);
        axis.fdt(StringResolver.Lookup(965886562));
        fdh.Add(axis);
        profile.__n0cafad94c324dcc8ae5fb022(ref index, text);
        SecondNodeIndex = index;
        profile.fel(ref index);
        profile.fdt(StringResolver.Lookup(965886562));
        fdh.Add(profile);
    }

    /// <summary>
    /// Writes the indices and angles in the same order ReadFields reads them, ending with a
    /// semicolon after the sweep angle.
    /// </summary>
    public override void __naa05eddb6fd2209db336fa15(Dictionary<string, int> map)
    {
        base.__naa05eddb6fd2209db336fa15(map);
        fer(FirstNodeIndex, ',');
        fer(SecondNodeIndex, ',');
        fet(StartAngle, ',');
        fet(SweepAngle, ';');
    }
}
