/*
 * Samples curves into clipped point groups, parses several kinds of element records from
 * comma-separated value text, writes vector and surface records through ModelExporter, returns
 * embedded resource bytes as streams, and builds HttpRequestOptions from a configuration section.
 * The Element2 subclasses that take value text share a two-step ResolveState protocol. In state
 * eee the call parses ids and settings from lpv and moves lpr to eeq. A later call looks the ids
 * up through lqf and moves to err, setting lpw, only when the required references were found;
 * otherwise lpw stays false and the state stays eeq so the lookup can be retried. The export paths
 * work the other way: each obtains a record id from ModelExporter.BeginRecord, appends its fields
 * to the text and writes the record as one line.
 */
using System;
using devDept.Eyeshot;

/// <summary>
/// Keeps one ClipProcessor child at index 0 and reuses it for every curve: a curve is sampled into
/// it, drawn, its points are copied out, and then it is flushed so the next curve starts empty.
/// </summary>
internal sealed class SeriesBase : SceneNode {
    #region Fields
    /// <summary>
    /// Supplies the curves through its jol list; it must be set before Draw, which reads it
    /// directly.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected DataSource DataSource;
    /// <summary>
    /// Written into the Z of every sampled point, so all points of the series lie at this depth
    /// whatever Z the curve itself has.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected double Bandwidth;
    /// <summary>
    /// Holds one point list per curve in DataSource.jol, in the same order; it is rebuilt from
    /// scratch on each Draw and stays null until the first Draw.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected System.Collections.Generic.List<TrackedPoint>[] Groups;
    #endregion
    #region Methods
    /// <summary>
    /// Installs a fresh ClipProcessor as the only child, because BuildGroups and SetDataSource
    /// address Children[0] directly.
    /// </summary>
    public SeriesBase() {
        SpatialIndex = null;
        Context = null;
        DataSource = null;
        Bandwidth = 0d;
        Children.Clear();
        Children.Add(new ClipProcessor());
        // Scale is the sampling step: SampleCurve divides a curve's tolerance by it, so 0.1 gives
        // about ten segments per unit of tolerance.
        Scale = 0.1d;
    }
    public override void Dispose() {
        Children.Clear();
        base.Dispose();
    }
    /// <summary>
    /// Flushes the clip processor so that points gathered for the previous source are not mixed
    /// into the next build.
    /// </summary>
    public void SetDataSource(DataSource a) {
        DataSource = a;
        Children[0].Flush();
    }
    public void SetBandwidth(double a) {
        Bandwidth = a;
    }
    public double GetBandwidth() {
        double a = Bandwidth;
        return a;
    }
    /// <summary>
    /// Returns a new array whose slots point to the same lists held in Groups, so replacing an
    /// entry does not affect the node but editing a list's contents does. Draw must have run first
    /// so that Groups is set.
    /// </summary>
    public System.Collections.Generic.List<TrackedPoint>[] CopyGroups() {
        System.Collections.Generic.List<TrackedPoint>[] a = new System.Collections.Generic.List<TrackedPoint>[Groups.Length];
        for (int b = 0; b < Groups.Length; b++) {
            a[b] = Groups[b];
        }
        System.Collections.Generic.List<TrackedPoint>[] c = a;
        return c;
    }
    public override void Draw() {
        BuildGroups();
    }
    private void BuildGroups() {
        // The array is sized to the current curve count, so groups from an earlier Draw that had
        // more curves are discarded.
        Groups = new System.Collections.Generic.List<TrackedPoint>[DataSource.jol.Count];
        for (int a = 0; a < DataSource.jol.Count; a++) {
            ModelBase b = DataSource.jol[a];
            SampleCurve(b);
            Children[0].Draw();
            // The points are copied into a new list before Flush empties the processor, so each
            // group keeps its own points.
            Groups[a] = new System.Collections.Generic.List<TrackedPoint>(Children[0].GetPoints());
            Children[0].Flush();
        }
    }
    /// <summary>
    /// Evaluates the curve at d+1 evenly spaced parameters from 0 to 1 inclusive and passes each
    /// resulting point to the clip processor in order.
    /// </summary>
    private void SampleCurve(ModelBase a) {
        uint b, d;
        // Example: tolerance 0.25 and Scale 0.1 give 2.5 + 1 = 3.5, which the uint cast truncates
        // to 3, so b runs from 0 to 3 and yields four points at 0, 1/3, 2/3 and 1. For a
        // non-negative tolerance the +1 keeps d at least 1, so both ends are sampled and the
        // division below is never by zero.
        d = (uint)((a.GetTolerance() / Scale) + 1d);
        for (b = 0; b <= d; b++) {
            TrackedPoint c;
            Coord3 e;
            double f;
            f = (double)b / (double)d;
            // The Coord3 returned for parameter f supplies the X and Y of the tracked point.
            e = a.CreateMatrix(f);
            c = new TrackedPoint(e.X, e.Y, e.Z);
            // The evaluated Z is replaced by the bandwidth, so every point of this series shares
            // one depth.
            c.Z = Bandwidth;
            Children[0].Process(c);
        }
    }
    #endregion
}
/// <summary>
/// Can be built in three ways. From element text, it parses two references and resolves them to
/// Shape and Options. From two coordinate arrays, Execute later writes them out. From a point, a
/// scalar and an array, it builds Shape and Options directly.
/// </summary>
internal sealed class PairedVectorTask : Element2 {
    #region Fields
    /// <summary>
    /// The ids are parsed from the value text; each is -1 when its token is not an integer.
    /// </summary>
    private int shapeId;
    private int optionsId;
    internal ControlPoint Shape;
    internal PointRecord Options;
    /// <summary>
    /// These are the start and end of the pair for export; Difference subtracts the first from the
    /// second and reads three components of each.
    /// </summary>
    private double[] firstVector;
    private double[] secondVector;
    #endregion
    #region Methods
    /// <summary>
    /// Marks both ids as unset before the first ResolveState call parses them from the value text.
    /// </summary>
    internal PairedVectorTask(int a, string b, string c, System.Collections.Hashtable d) : base(a, b, c, d) {
        shapeId = -1;
        optionsId = -1;
        ResolveState();
    }
    public PairedVectorTask(double[] a, double[] b) {
        firstVector = a;
        secondVector = b;
    }
    internal PairedVectorTask(double[] a, double b, double[] c) {
        Shape = new ControlPoint(a);
        Options = new PointRecord(ref b, ref c);
    }
    /// <summary>
    /// Works over successive calls. In eee it parses the two ids and moves to eeq. In eeq it looks
    /// them up, and only when both resolve to the expected types does it set lpw and move to err;
    /// otherwise lpw stays false and the state stays eeq. In err it just reports completion again.
    /// </summary>
    internal override void ResolveState() {
        lpw = false;
        switch (lpr) {
            case ParseState.eee: {
                    // Drops characters from the front one at a time until the looked-up token no
                    // longer occurs, so all text up to its last occurrence is discarded.
                    string a = lpv;
                    int b = a.IndexOf((StringResolver.Lookup(966134208)));
                    while (b > -1) {
                        a = a.Remove(0, 1);
                        b = a.IndexOf((StringResolver.Lookup(966134208)));
                    }

                    // Then every occurrence of a second looked-up token is deleted, wherever it
                    // appears.
                    b = a.IndexOf((StringResolver.Lookup(966134232)));
                    while (b > -1) {
                        a = a.Remove(b, 1);
                        b = a.IndexOf((StringResolver.Lookup(966134232)));
                    }

                    string c = string.Empty;
                    // Each SplitTopLevelComma call yields the next field in c. The trimmed field
                    // loses its first character before parsing, so a one-character marker followed
                    // by 12 gives 12.
                    ValueTextHelper.SplitTopLevelComma(ref a, ref c);
                    c = c.Trim();
                    // An empty field makes Remove(0, 1) throw, so each reference field needs at
                    // least one character.
                    c = c.Remove(0, 1);
                    int d;
                    if (int.TryParse(c, out d))
                        shapeId = d;
                    else
                        shapeId = -1;
                    ValueTextHelper.SplitTopLevelComma(ref a, ref c);
                    c = c.Trim();
                    c = c.Remove(0, 1);
                    if (int.TryParse(c, out d))
                        optionsId = d;
                    else
                        optionsId = -1;
                    // Parsing is finished but the references are not resolved yet, so lpw stays
                    // false and the next call moves on to the lookup.
                    lpw = false;
                    lpr = ParseState.eeq;
                }
                return;
            case ParseState.eeq: {
                    // The as casts leave a reference null when the element found has another type,
                    // and that keeps the state in eeq.
                    Shape = lqf(shapeId, lpx) as ControlPoint;
                    Options = lqf(optionsId, lpx) as PointRecord;
                    if (Shape != null && Options != null) {
                        lpw = true;
                        lpr = ParseState.err;
                        return;
                    }
                }
                break;
            case ParseState.err:
                lpw = true;
                break;
        }
    }
    internal void SetVectors(double[] a, double[] b) {
        firstVector = a;
        secondVector = b;
    }
    /// <summary>
    /// When a is true, wraps this task in a hidden ParsedDimension and returns the id from its
    /// Write. Otherwise it writes its own record from an int that ControlPoint.jou gives for the
    /// first vector and the id d that WriteVector sets for the difference vector. It then returns
    /// the id from BeginRecord.
    /// </summary>
    internal int Execute(bool a) {
        int b;
        b = -1;
        if (a) {
            b = new ParsedDimension(new Entity2(this), firstVector, secondVector, true) {isHidden = true}.Write();
        } else {
            string c;
            int d = -1;
            double[] e;
            e = new double[3];
            // Example: a first vector of (1, 2, 3) and a second of (4, 6, 3) give the difference
            // (3, 4, 0).
            Difference(firstVector, secondVector, ref e);
            PointRecord.WriteVector(e, ref d);
            int f;
            f = ControlPoint.jou(firstVector);
            c = string.Empty;
            // BeginRecord returns this record's id and starts the text in c; the formatted ids are
            // appended and the whole line is written with a single WriteLine.
            b = ModelExporter.BeginRecord((StringResolver.Lookup(966215755)), ref c);
            string g;
            g = string.Format((StringResolver.Lookup(966212400)), f, d);
            c += g;
            ModelExporter.GetOutput().WriteLine(c);
        }

        return b;
    }
    /// <summary>
    /// Writes b minus a component by component into c. Only indices 0 to 2 are used, so extra
    /// entries are ignored and arrays shorter than three throw.
    /// </summary>
    private void Difference(double[] a, double[] b, ref double[] c) {
        double d, e, f;
        d = b[0] - a[0];
        e = b[1] - a[1];
        f = b[2] - a[2];
        c[0] = d;
        c[1] = e;
        c[2] = f;
    }
    #endregion
}
/// <summary>
/// Copies labelled values from a list of SourceLabel pairs into named fields by matching each key
/// against looked-up key strings.
/// </summary>
internal sealed class EntryReader {
    #region Fields
    private string name;
    private string category;
    private string kind;
    private string source;
    private string target;
    private string version;
    private string owner;
    private string note;
    #endregion
    #region Methods
    /// <summary>
    /// Each key is checked against all seven looked-up keys. When a key repeats, the last matching
    /// label wins, and unknown keys are ignored. The constructor never fills note; only SetNote
    /// does.
    /// </summary>
    internal EntryReader(System.Collections.Generic.List<SourceLabel> a) {
        foreach (SourceLabel c in a) {
            if (c.Key == (StringResolver.Lookup(966201419))) {
                SetName(c.Label);
            }

            if (c.Key == (StringResolver.Lookup(966201432))) {
                SetCategory(c.Label);
            }

            if (c.Key == (StringResolver.Lookup(966201407))) {
                SetKind(c.Label);
            }

            if (c.Key == (StringResolver.Lookup(966202264))) {
                SetSource(c.Label);
            }

            if (c.Key == (StringResolver.Lookup(966202332))) {
                SetTarget(c.Label);
            }

            if (c.Key == (StringResolver.Lookup(966201349))) {
                SetVersion(c.Label);
            }

            if (c.Key == (StringResolver.Lookup(966202360))) {
                SetOwner(c.Label);
            }
        }
    }
    public string GetName() {
        return name;
    }
    public void SetName(string a) {
        name = a;
    }
    public string GetCategory() {
        return category;
    }
    public void SetCategory(string a) {
        category = a;
    }
    public string GetKind() {
        return kind;
    }
    public void SetKind(string a) {
        kind = a;
    }
    public string GetSource() {
        return source;
    }
    public void SetSource(string a) {
        source = a;
    }
    public string GetTarget() {
        return target;
    }
    public void SetTarget(string a) {
        target = a;
    }
    public string GetVersion() {
        return version;
    }
    public void SetVersion(string a) {
        version = a;
    }
    public string GetOwner() {
        return owner;
    }
    public void SetOwner(string a) {
        owner = a;
    }
    public string GetNote() {
        return note;
    }
    public void SetNote(string a) {
        note = a;
    }
    #endregion
}
/// <summary>
/// Maps a URI to bytes held by the active document component and wraps them in a MemoryStream,
/// returning null when nothing is found.
/// </summary>
internal sealed class ResourceResolver : ResourceResolverBase {
    #region Methods
    public ResourceResolver() {
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string GetResolverName() {
        return (StringResolver.Lookup(966155273));
    }
    [System.Runtime.CompilerServices.SpecialName]
    public bool IsCacheable() {
        return true;
    }
    /// <summary>
    /// Accepts any non-null URI. The host is checked only when a stream is opened, so a URI
    /// accepted here can still give null from OpenStream.
    /// </summary>
    public bool CanResolve(System.Uri a) {
        CallerGuard.ThrowIfNull(a, (StringResolver.Lookup(966155270)));
        return true;
    }
    /// <summary>
    /// Uses the given validator, or the thread's instance when b is null. It returns null when
    /// neither validator nor component is available.
    /// </summary>
    public System.IO.Stream OpenStream(System.Uri a, LicenseValidator2 b) {
        CallerGuard.ThrowIfNull(a, (StringResolver.Lookup(966155270)));
        if (b == null)
            b = LicenseValidator2.GetThreadInstance();
        if (b == null || b.GetActiveOrFallbackComponent() == null)
            return null;
        DocumentItem c;
        c = b.GetActiveOrFallbackComponent();
        int d = 0;
        // Skips every leading forward or back slash of the local path, so //img.png is looked up
        // as img.png.
        for (; a.LocalPath.Length > d && (a.LocalPath[d] == '/' || a.LocalPath[d] == '\\'); d++) {
        }

        string e;
        e = a.LocalPath.Substring(d);
        byte[] f;
        // The host is compared without regard to case and picks the store. One host reads through
        // c.who(); a second reads through c.whb().wqr(), but only when whb() is not null. Any
        // other host gives null.
        if (string.Compare(a.Host, (StringResolver.Lookup(966155280)), true) == 0) {
            f = c.who().vyt(e);
        }
        else if (c.whb() != null && string.Compare(a.Host, (StringResolver.Lookup(966156270)), true) == 0) {
            f = c.whb().wqr().vyt(e);
        }
        else {
            return null;
        }

        // When the store returns no bytes the result is a null stream, not an empty one.
        if (f != null)
            return new System.IO.MemoryStream(f);
        return null;
    }
    /// <summary>
    /// Passes the validator from ContextRegistry.fjf; if that is null, the other overload falls
    /// back to the thread's instance.
    /// </summary>
    public System.IO.Stream OpenStream(System.Uri a) {
        return OpenStream(a, ContextRegistry.fjf());
    }
    #endregion
}
/// <summary>
/// Wraps one referenced AssetEntry whose id comes from a.ffr(0, 0) in the constructor.
/// </summary>
internal sealed class NestedSectionLoader : Element2 {
    #region Fields
    internal AssetEntry InnerSection;
    private int innerId = -1;
    #endregion
    #region Methods
    internal NestedSectionLoader(ConfigRecord a, System.Collections.Hashtable b) : base(a.ffa, a.fez, string.Empty, b) {
        innerId = a.ffr(0, 0);
    }
    /// <summary>
    /// Looks the id up and, when it is found, passes resolution on to the inner section, so one
    /// call here advances the inner section by one step. This method itself never sets lpw or lpr.
    /// </summary>
    internal override void ResolveState() {
        Element2 a = lqf(innerId, lpx);
        if (a != null) {
            InnerSection = a as AssetEntry;
            InnerSection.ResolveState();
        }
    }
    #endregion
}
/// <summary>
/// Holds a surface with two degrees, a grid of control points and a knot vector per direction. It
/// is either parsed from value text in two ResolveState steps, or built from expanded knots and
/// control points and then written out by Write.
/// </summary>
internal sealed class NurbsSurfaceSection : Element2 {
    #region Fields
    /// <summary>
    /// Rows of element ids parsed from the text. On the second pass each inner list becomes one row
    /// of controlPoints, and fields that were not integers hold -1.
    /// </summary>
    private System.Collections.Generic.List<System.Collections.Generic.List<int>> controlPointIds;
    private string surfaceForm;
    private bool uClosed;
    private bool vClosed;
    private bool selfIntersect;
    /// <summary>
    /// Paired by index with uKnots: each entry says how many times the knot at the same index is
    /// repeated in the expanded vector.
    /// </summary>
    private System.Collections.Generic.List<int> uMultiplicities;
    private System.Collections.Generic.List<int> vMultiplicities;
    private System.Collections.Generic.List<double> uKnots;
    private System.Collections.Generic.List<double> vKnots;
    /// <summary>
    /// The full knot vector, with each value repeated by its multiplicity. It is built lazily from
    /// the knots and multiplicities, or supplied directly by the export constructor or a setter.
    /// </summary>
    private System.Collections.Generic.List<double> expandedKnotsU;
    private System.Collections.Generic.List<double> expandedKnotsV;
    private string knotSpec;
    private System.Collections.Generic.List<System.Collections.Generic.List<ControlPoint>> controlPoints;
    /// <summary>
    /// Stays -1 until it is parsed or set; a degree field that is not an integer leaves it at -1.
    /// </summary>
    private int degreeU = -1;
    private int degreeV = -1;
    #endregion
    #region Methods
    internal NurbsSurfaceSection() {
    }
    /// <summary>
    /// Parses the value text at once, which leaves the control-point references for a second
    /// ResolveState call.
    /// </summary>
    internal NurbsSurfaceSection(int a, string b, string c, System.Collections.Hashtable d) : base(a, b, c, d) {
        ResolveState();
    }
    /// <summary>
    /// This constructor takes knot vectors that are already expanded, so uKnots, vKnots and the
    /// multiplicity lists stay null, and the expanded getters return these lists as given.
    /// </summary>
    internal NurbsSurfaceSection(int a, int b, System.Collections.Generic.List<double> c, System.Collections.Generic.List<double> d, System.Collections.Generic.List<System.Collections.Generic.List<ControlPoint>> e) {
        SetDegreeU(a);
        SetDegreeV(b);
        expandedKnotsU = c;
        expandedKnotsV = d;
        SetControlPoints(e);
    }
    /// <summary>
    /// Example: uKnots (0, 1) with multiplicities (3, 3) give (0, 0, 0, 1, 1, 1), and a zero
    /// multiplicity adds nothing for its knot. The result is cached, so later parsing does not
    /// change it unless SetExpandedKnotsU(null) clears it. Knots must have been parsed or set
    /// first.
    /// </summary>
    internal System.Collections.Generic.List<double> GetExpandedKnotsU() {
        if (expandedKnotsU == null) {
            expandedKnotsU = new System.Collections.Generic.List<double>();
            for (int a = 0; a < uKnots.Count; a++) {
                double b;
                b = uKnots[a];
                for (int c = uMultiplicities[a], d = 1; d <= c; d++) {
                    expandedKnotsU.Add(b);
                }
            }
        }

        return expandedKnotsU;
    }
    internal void SetExpandedKnotsU(System.Collections.Generic.List<double> a) {
        expandedKnotsU = a;
    }
    /// <summary>
    /// Builds the V direction the same way GetExpandedKnotsU builds the U direction, with the same
    /// caching.
    /// </summary>
    internal System.Collections.Generic.List<double> GetExpandedKnotsV() {
        if (expandedKnotsV == null) {
            expandedKnotsV = new System.Collections.Generic.List<double>();
            for (int a = 0; a < vKnots.Count; a++) {
                double b;
                b = vKnots[a];
                for (int c = vMultiplicities[a], d = 1; d <= c; d++) {
                    expandedKnotsV.Add(b);
                }
            }
        }

        return expandedKnotsV;
    }
    internal void SetExpandedKnotsV(System.Collections.Generic.List<double> a) {
        expandedKnotsV = a;
    }
    internal int GetDegreeU() {
        return degreeU;
    }
    internal void SetDegreeU(int a) {
        degreeU = a;
    }
    internal int GetDegreeV() {
        return degreeV;
    }
    internal void SetDegreeV(int a) {
        degreeV = a;
    }
    internal System.Collections.Generic.List<System.Collections.Generic.List<ControlPoint>> GetControlPoints() {
        return controlPoints;
    }
    internal void SetControlPoints(System.Collections.Generic.List<System.Collections.Generic.List<ControlPoint>> a) {
        controlPoints = a;
    }
    /// <summary>
    /// In eee it parses lpv in a fixed order: degree U, degree V, the nested control-point id list,
    /// surfaceForm, three flags, the U and V multiplicity lists, the U and V knot lists and a final
    /// knotSpec field, then moves to eeq. In eeq it fills controlPoints from the ids.
    /// </summary>
    internal override void ResolveState() {
        lpw = false;
        string a, b, d;
        int c, e, f;
        System.Collections.Generic.List<int> g, i;
        System.Collections.Generic.List<ControlPoint> j;
        int h, k, l, m;
        switch (lpr) {
            case ParseState.eee: {
                    a = lpv;
                    d = string.Empty;
                    ValueTextHelper.SplitTopLevelComma(ref a, ref d);
                    int n;
                    // Unlike the reference fields, the degree fields are parsed untrimmed and keep
                    // their first character; a failed parse leaves the degree at -1.
                    if (int.TryParse(d, out n))
                        degreeU = n;
                    ValueTextHelper.SplitTopLevelComma(ref a, ref d);
                    if (int.TryParse(d, out n))
                        degreeV = n;
                    // e is the first opening token and c marks the end of the nested list, found
                    // by one looked-up token or, failing that, another. The substring runs from
                    // just past e through position c.
                    e = a.IndexOf((StringResolver.Lookup(966134208)));
                    c = a.IndexOf((StringResolver.Lookup(966184501)));
                    if (c < 0)
                        c = a.IndexOf((StringResolver.Lookup(966205504)));
                    controlPointIds = new System.Collections.Generic.List<System.Collections.Generic.List<int>>();
                    b = a.Substring(e + 1, c - e);
                    string o;
                    o = string.Empty;
                    f = -1;
                    // Each pass takes the text between the next opening and closing tokens as one
                    // row, splits it into fields, drops each field's first character and parses an
                    // id, then cuts the text through that closing token.
                    while (b.Length > 0) {
                        m = b.IndexOf((StringResolver.Lookup(966134208)));
                        int p = b.IndexOf((StringResolver.Lookup(966134232)));
                        g = new System.Collections.Generic.List<int>();
                        string q = b.Substring(m + 1, p - m - 1);
                        while (q.Length > 0) {
                            ValueTextHelper.SplitTopLevelComma(ref q, ref o);
                            o = o.Trim();
                            o = o.Remove(0, 1);
                            // A field that does not parse adds -1, so the rows keep their length
                            // and column positions.
                            if (int.TryParse(o, out f))
                                k = f;
                            else
                                k = -1;
                            g.Add(k);
                        }

                        controlPointIds.Add(g);
                        int r = b.IndexOf((StringResolver.Lookup(966134232)));
                        b = b.Remove(0, r + 1);
                    }

                    // Removes everything through two characters past position c, which takes off
                    // the nested list before the next fields are read.
                    a = a.Remove(0, c + 3);
                    ValueTextHelper.SplitTopLevelComma(ref a, ref d);
                    surfaceForm = d;
                    ValueTextHelper.SplitTopLevelComma(ref a, ref d);
                    // Each flag is true only when its untrimmed field equals one looked-up string
                    // exactly; any other text, including text that differs only in case or
                    // spacing, gives false.
                    if (d == (StringResolver.Lookup(966188656)))
                        uClosed = true;
                    else
                        uClosed = false;
                    ValueTextHelper.SplitTopLevelComma(ref a, ref d);
                    if (d == (StringResolver.Lookup(966188656)))
                        vClosed = true;
                    else
                        vClosed = false;
                    ValueTextHelper.SplitTopLevelComma(ref a, ref d);
                    if (d == (StringResolver.Lookup(966188656)))
                        selfIntersect = true;
                    else
                        selfIntersect = false;
                    // Each of the four bracketed lists below is read the same way. The text
                    // between the first opening and first closing token is split into fields, and
                    // the list is then cut off through its closing token plus one more character.
                    uMultiplicities = new System.Collections.Generic.List<int>();
                    e = a.IndexOf((StringResolver.Lookup(966134208)));
                    c = a.IndexOf((StringResolver.Lookup(966134232)));
                    b = a.Substring(e + 1, c - e - 1);
                    while (b.Length > 0) {
                        ValueTextHelper.SplitTopLevelComma(ref b, ref o);
                        o = o.Trim();
                        // A field that is not an integer is stored as 0, and that knot then adds
                        // no entries to the expanded vector.
                        int.TryParse(o, out f);
                        uMultiplicities.Add(f);
                    }

                    a = a.Remove(0, c + 2);
                    vMultiplicities = new System.Collections.Generic.List<int>();
                    e = a.IndexOf((StringResolver.Lookup(966134208)));
                    c = a.IndexOf((StringResolver.Lookup(966134232)));
                    b = a.Substring(e + 1, c - e - 1);
                    while (b.Length > 0) {
                        ValueTextHelper.SplitTopLevelComma(ref b, ref o);
                        o = o.Trim();
                        int.TryParse(o, out f);
                        vMultiplicities.Add(f);
                    }

                    a = a.Remove(0, c + 2);
                    uKnots = new System.Collections.Generic.List<double>();
                    e = a.IndexOf((StringResolver.Lookup(966134208)));
                    c = a.IndexOf((StringResolver.Lookup(966134232)));
                    b = a.Substring(e + 1, c - e - 1);
                    while (b.Length > 0) {
                        ValueTextHelper.SplitTopLevelComma(ref b, ref o);
                        o = o.Trim();
                        double s;
                        s = devDept.Geometry.Utility.DoubleParse(o);
                        uKnots.Add(s);
                    }

                    a = a.Remove(0, c + 2);
                    vKnots = new System.Collections.Generic.List<double>();
                    e = a.IndexOf((StringResolver.Lookup(966134208)));
                    c = a.IndexOf((StringResolver.Lookup(966134232)));
                    b = a.Substring(e + 1, c - e - 1);
                    while (b.Length > 0) {
                        ValueTextHelper.SplitTopLevelComma(ref b, ref o);
                        o = o.Trim();
                        double t;
                        t = devDept.Geometry.Utility.DoubleParse(o);
                        vKnots.Add(t);
                    }

                    a = a.Remove(0, c + 2);
                    ValueTextHelper.SplitTopLevelComma(ref a, ref d);
                    knotSpec = d;
                    lpw = false;
                    lpr = ParseState.eeq;
                }
                return;
            case ParseState.eeq: {
                    // Rebuilt from scratch on each call in this state, so a retry starts clean.
                    // Ids that do not resolve to a ControlPoint add null entries instead of being
                    // skipped, which keeps the grid shape.
                    controlPoints = new System.Collections.Generic.List<System.Collections.Generic.List<ControlPoint>>();
                    for (h = 0; h < controlPointIds.Count; h++) {
                        i = controlPointIds[h];
                        j = new System.Collections.Generic.List<ControlPoint>();
                        for (l = 0; l < i.Count; l++) {
                            f = i[l];
                            ControlPoint u;
                            u = lqf(f, lpx) as ControlPoint;
                            j.Add(u);
                        }

                        controlPoints.Add(j);
                    }

                    // Completion needs only one row or more; null points inside the rows do not
                    // block it.
                    if (controlPoints.Count > 0) {
                        lpw = true;
                        lpr = ParseState.err;
                        return;
                    }
                }
                break;
            case ParseState.err:
                lpw = true;
                break;
        }
    }
    /// <summary>
    /// Writes the surface as one record: the two degrees, the grid of control-point ids, fixed
    /// looked-up text for the form and the three flags, and then the knot data from WriteKnots. It
    /// returns the record id from BeginRecord.
    /// </summary>
    internal int Write() {
        string a;
        int c, d;
        string e;
        System.Collections.Generic.List<System.Collections.Generic.List<int>> f;
        System.Collections.Generic.List<int> g;
        string h, i, j;
        string k;
        k = Convert.ToString(degreeU) + (StringResolver.Lookup(966162395)) + Convert.ToString(degreeV) + (StringResolver.Lookup(966162395));
        e = string.Empty;
        f = new System.Collections.Generic.List<System.Collections.Generic.List<int>>();
        int l, m;
        // The column count comes from the first row, so every row needs at least m points and
        // points past m are not written. An empty grid makes controlPoints[0] throw.
        l = controlPoints.Count;
        m = controlPoints[0].Count;
        for (c = 0; c < l; c++) {
            g = new System.Collections.Generic.List<int>();
            for (d = 0; d < m; d++) {
                int n;
                // Each point's id is the result of ControlPoint.jou applied to the point's jos()
                // value.
                n = ControlPoint.jou(controlPoints[c][d].jos());
                g.Add(n);
            }

            f.Add(g);
        }

        string o;
        o = string.Empty;
        ValueTextHelper.AppendNestedIntList(f, ref o);
        e += o;
        string p;
        // The form and flag fields are written as fixed looked-up text, not taken from
        // surfaceForm, uClosed, vClosed or selfIntersect.
        p = (StringResolver.Lookup(966210637));
        h = string.Empty;
        h = (StringResolver.Lookup(966210643));
        i = string.Empty;
        i = (StringResolver.Lookup(966210643));
        j = string.Empty;
        j = (StringResolver.Lookup(966210643));
        string q;
        q = string.Empty;
        WriteKnots(ref q);
        a = string.Empty;
        int r;
        r = ModelExporter.BeginRecord((StringResolver.Lookup(966215708)), ref a);
        a += k;
        a += e;
        a += p;
        a += h;
        a += i;
        a += j;
        a += q;
        a += ValueTextHelper.DefaultText;
        ModelExporter.GetOutput().WriteLine(a);
        return r;
    }
    /// <summary>
    /// Turns each expanded knot vector into KnotEntry items with lqi. It then appends the lkr ints
    /// for U, the lkr ints for V, the lkq doubles for U and the lkq doubles for V, with a separator
    /// after each of the first three lists and a closing token at the end. This is the same order
    /// in which ResolveState reads the multiplicities and then the knots.
    /// </summary>
    private void WriteKnots(ref string a) {
        System.Collections.Generic.List<double> b;
        string c, d, e;
        System.Collections.Generic.List<int> f, i;
        System.Collections.Generic.List<double> g, j;
        System.Collections.Generic.List<KnotEntry> l;
        l = new System.Collections.Generic.List<KnotEntry>();
        b = GetExpandedKnotsU();
        lqi(b, ref l);
        f = new System.Collections.Generic.List<int>();
        g = new System.Collections.Generic.List<double>();
        foreach (KnotEntry h in l) {
            g.Add(h.lkq);
            f.Add(h.lkr);
        }

        c = string.Empty;
        ValueTextHelper.AppendIntList(f, ref c);
        c += ValueTextHelper.Separator;
        a = a + c;
        {
            {
                {
                    // The nested blocks only scope locals. The V entries are computed here, before
                    // the U doubles are written, because all the int lists come before all the
                    // double lists.
                    System.Collections.Generic.List<KnotEntry> k;
                    k = new System.Collections.Generic.List<KnotEntry>();
                    b = GetExpandedKnotsV();
                    lqi(b, ref k);
                    i = new System.Collections.Generic.List<int>();
                    j = new System.Collections.Generic.List<double>();
                    foreach (KnotEntry m in k) {
                        j.Add(m.lkq);
                        i.Add(m.lkr);
                    }

                    d = string.Empty;
                    ValueTextHelper.AppendIntList(i, ref d);
                    d += ValueTextHelper.Separator;
                    a = a + d;
                    e = string.Empty;
                    ValueTextHelper.AppendDoubleList(g, ref e);
                    e += ValueTextHelper.Separator;
                    a = a + e;
                    {
                        string n;
                        n = string.Empty;
                        ValueTextHelper.AppendDoubleList(j, ref n);
                        a = a + n;
                        a = a + (StringResolver.Lookup(966205715));
                    }
                }
            }
        }
    }
    #endregion
}
/// <summary>
/// Links two TargetLoader elements with an optional parent element and a reversed flag, resolved in
/// the same two steps as the other text-parsed elements.
/// </summary>
internal sealed class LinkSection : Element2 {
    #region Fields
    private int startId;
    private int endId;
    private int parentId;
    internal TargetLoader Start;
    internal TargetLoader End;
    internal Element2 Parent;
    public bool IsReversed;
    #endregion
    #region Methods
    internal LinkSection(int a, string b, string c, System.Collections.Hashtable d) : base(a, b, c, d) {
        startId = -1;
        endId = -1;
        parentId = -1;
        IsReversed = false;
        ResolveState();
    }
    internal override void ResolveState() {
        lpw = false;
        switch (lpr) {
            case ParseState.eee: {
                    string a;
                    string b = lpv;
                    // The text is reduced the same way as in PairedVectorTask: front characters go
                    // until the first token no longer occurs, then every occurrence of the second
                    // token is deleted.
                    int c = b.IndexOf((StringResolver.Lookup(966134208)));
                    while (c > -1) {
                        b = b.Remove(0, 1);
                        c = b.IndexOf((StringResolver.Lookup(966134208)));
                    }

                    c = b.IndexOf((StringResolver.Lookup(966134232)));
                    while (c > -1) {
                        b = b.Remove(c, 1);
                        c = b.IndexOf((StringResolver.Lookup(966134232)));
                    }

                    a = string.Empty;
                    ValueTextHelper.SplitTopLevelComma(ref b, ref a);
                    // The start, end and parent fields are each trimmed and lose their first
                    // character before parsing, and a non-integer gives -1. An empty field makes
                    // Remove throw.
                    a = a.Trim();
                    a = a.Remove(0, 1);
                    int d;
                    if (int.TryParse(a, out d))
                        startId = d;
                    else
                        startId = -1;
                    ValueTextHelper.SplitTopLevelComma(ref b, ref a);
                    a = a.Trim();
                    a = a.Remove(0, 1);
                    if (int.TryParse(a, out d))
                        endId = d;
                    else
                        endId = -1;
                    ValueTextHelper.SplitTopLevelComma(ref b, ref a);
                    a = a.Trim();
                    a = a.Remove(0, 1);
                    if (int.TryParse(a, out d))
                        parentId = d;
                    else
                        parentId = -1;
                    ValueTextHelper.SplitTopLevelComma(ref b, ref a);
                    a = a.Trim();
                    // Only the trimmed field is compared, and IsReversed is true only when it
                    // matches the looked-up string exactly.
                    if (a == (StringResolver.Lookup(966188656)))
                        IsReversed = true;
                    else
                        IsReversed = false;
                    lpw = false;
                    lpr = ParseState.eeq;
                }
                return;
            case ParseState.eeq: {
                    Start = lqf(startId, lpx) as TargetLoader;
                    End = lqf(endId, lpx) as TargetLoader;
                    // Parent can be any Element2 type or stay null; only Start and End decide
                    // whether resolution completes.
                    Parent = lqf(parentId, lpx);
                    if (Start != null && End != null) {
                        lpw = true;
                        lpr = ParseState.err;
                        return;
                    }
                }
                break;
            case ParseState.err:
                lpw = true;
                break;
        }
    }
    #endregion
}
/// <summary>
/// Holds one ValueList referenced by an id that the constructor reads from its config record.
/// </summary>
internal sealed class ReferenceSection : ContainerEntity {
    #region Fields
    private ValueList values;
    private int valueId = -1;
    #endregion
    #region Methods
    internal ReferenceSection(ConfigRecord a, System.Collections.Hashtable b) : base(a, b) {
        values = null;
        valueId = a.ffr(0, 0);
    }
    /// <summary>
    /// Leaves lpw and lpr untouched. If the id resolves to something other than a ValueList, values
    /// becomes null; if it does not resolve at all, values keeps its earlier value.
    /// </summary>
    internal override void ResolveState() {
        Element2 a = lqf(valueId, lpx);
        if (a != null) {
            values = a as ValueList;
        }
    }
    #endregion
}
/// <summary>
/// Builds HttpRequestOptions from a configuration section. When the parent object a is already
/// HttpRequestOptions, that instance is changed in place and returned, so this section's values are
/// applied on top of the inherited ones.
/// </summary>
internal sealed class SettingsSectionHandler : System.Configuration.IConfigurationSectionHandler {
    #region Methods
    public SettingsSectionHandler() {
    }
    public object Create(object a, object b, System.Xml.XmlNode c) {
        string d;
        HttpRequestOptions f;
        if (a is HttpRequestOptions)
            f = a as HttpRequestOptions;
        else
            f = new HttpRequestOptions();
        // A missing section node returns the options as they are.
        if (c == null)
            return f;
        // Three attribute names are recognised on the section node; any other attribute throws an
        // error naming that attribute.
        foreach (System.Xml.XmlAttribute g in c.Attributes) {
            d = g.LocalName;
            if (d == (StringResolver.Lookup(966153332))) {
                try {
                    // The trimmed value goes to XmlConvert.ToInt32, so 5000 parses while 5s raises
                    // a FormatException. That exception is rethrown as a configuration error
                    // carrying the bad value and the attribute name.
                    f.TimeoutMs = System.Xml.XmlConvert.ToInt32((g.Value.Trim()));
                }

                catch (System.FormatException h) {
                    throw new System.Configuration.ConfigurationErrorsException(Translator.Translate((StringResolver.Lookup(966153270)), new object[] { g.Value, (StringResolver.Lookup(966153332)), (StringResolver.Lookup(966154216)) }), h, c);
                }

                continue;
            }

            if (d == (StringResolver.Lookup(966153311))) {
                try {
                    // XmlConvert.ToBoolean accepts only true, false, 1 or 0, so True or yes raise
                    // a FormatException, which is wrapped the same way as for the timeout.
                    f.UseProxy = System.Xml.XmlConvert.ToBoolean((g.Value.Trim()));
                }

                catch (System.FormatException i) {
                    throw new System.Configuration.ConfigurationErrorsException(Translator.Translate((StringResolver.Lookup(966153270)), new object[] { g.Value, (StringResolver.Lookup(966153311)), (StringResolver.Lookup(966154216)) }), i, c);
                }

                continue;
            }

            if (d == (StringResolver.Lookup(966153251))) {
                // The value is stored exactly as given, without trimming.
                f.Endpoint = g.Value;
                continue;
            }

            throw new System.Configuration.ConfigurationErrorsException(Translator.Translate((StringResolver.Lookup(966154234)), new object[] { g.LocalName, (StringResolver.Lookup(966145559)) }), c);
        }

        // Only element nodes are examined, so comments and whitespace are skipped. The proxy
        // element is matched on Name and the header element on LocalName, so a namespace prefix
        // matters only for the first.
        foreach (System.Xml.XmlNode j in c.ChildNodes) {
            if (j.NodeType == System.Xml.XmlNodeType.Element) {
                if (j.Name == (StringResolver.Lookup(966154192))) {
                    string l, m, n, s;
                    l = null;
                    m = null;
                    n = null;
                    s = null;
                    // Four optional attributes are collected and trimmed. A repeated attribute
                    // overwrites the earlier value, and an unknown one throws.
                    foreach (System.Xml.XmlAttribute o in j.Attributes) {
                        d = o.LocalName;
                        if (d == (StringResolver.Lookup(966154156))) {
                            if (o.Value != null) {
                                n = o.Value.Trim();
                            }

                            continue;
                        }

                        if (d == (StringResolver.Lookup(966154171))) {
                            if (o.Value != null) {
                                m = o.Value.Trim();
                            }

                            continue;
                        }

                        if (d == (StringResolver.Lookup(966154122))) {
                            if (o.Value != null) {
                                l = o.Value.Trim();
                            }

                            continue;
                        }

                        if (d == (StringResolver.Lookup(966141374))) {
                            if (o.Value != null) {
                                s = o.Value.Trim();
                            }

                            continue;
                        }

                        throw new System.Configuration.ConfigurationErrorsException(Translator.Translate((StringResolver.Lookup(966154234)), new object[] { o.LocalName, (StringResolver.Lookup(966154192)) }), c);
                    }

                    // When n is given without l, SplitDomainUser splits n and replaces both n and
                    // l with the parts.
                    if (l == null && n != null) {
                        CompatibilityHelper.SplitDomainUser(n, out n, out l);
                    }

                    // Each proxy element replaces f.Proxy, so when there are several, the last one
                    // wins.
                    f.Proxy = CompatibilityHelper.CreateProxy(s, n, m, l);
                } else if (j.LocalName == (StringResolver.Lookup(966150657))) {
                    string p;
                    Microsoft.Win32.RegistryKey r;
                    string t, u, w;
                    int x;
                    p = null;
                    t = null;
                    u = null;
                    // p is the header name. u holds a value, which is read as a registry key path
                    // when it starts with a looked-up prefix, and t holds a key whose values are
                    // listed. Setting both u and t throws at whichever comes second.
                    foreach (System.Xml.XmlAttribute z in j.Attributes) {
                        d = z.LocalName;
                        if (d == (StringResolver.Lookup(966154119))) {
                            p = z.Value.Trim();
                            continue;
                        }

                        if (d == (StringResolver.Lookup(966153336))) {
                            if (t != null) {
                                throw new System.Configuration.ConfigurationErrorsException(Translator.Translate((StringResolver.Lookup(966154104)), new object[] { z.LocalName, (StringResolver.Lookup(966154089)), (StringResolver.Lookup(966150657)) }), c);
                            }

                            u = z.Value;
                            continue;
                        }

                        if (d == (StringResolver.Lookup(966154089))) {
                            if (u != null) {
                                throw new System.Configuration.ConfigurationErrorsException(Translator.Translate((StringResolver.Lookup(966154104)), new object[] { z.LocalName, (StringResolver.Lookup(966153336)), (StringResolver.Lookup(966150657)) }), c);
                            }

                            t = z.Value;
                            continue;
                        }

                        throw new System.Configuration.ConfigurationErrorsException(Translator.Translate((StringResolver.Lookup(966154234)), new object[] { z.LocalName, (StringResolver.Lookup(966139644)) }), c);
                    }

                    // Without t, both p and u are required. With t, p is optional and serves as a
                    // name-prefix filter.
                    if (p == null && t == null) {
                        throw new System.Configuration.ConfigurationErrorsException(Translator.Translate((StringResolver.Lookup(966154074)), new object[] { (StringResolver.Lookup(966154119)), (StringResolver.Lookup(966150657)) }), j);
                    }

                    if (p != null && u == null && t == null) {
                        throw new System.Configuration.ConfigurationErrorsException(Translator.Translate((StringResolver.Lookup(966154074)), new object[] { (StringResolver.Lookup(966153336)), (StringResolver.Lookup(966150657)) }), j);
                    }

                    try {
                        // Each registry value that has string data becomes a header when its name
                        // starts with p, compared without regard to case, or always when p is
                        // null. The name is cut at its first colon, so a value named X-Tag:2 adds
                        // the header X-Tag. Values without string data are skipped.
                        if (t != null) {
                            StaThreadGuard aa;
                            // The guard is disposed in a finally block, so it is released even
                            // when opening or reading the key throws.
                            aa = new StaThreadGuard();
                            try {
                                r = CompatibilityHelper.OpenRegistryKey(t, false);
                                try {
                                    if (r != null) {
                                        foreach (string ab in r.GetValueNames()) {
                                            if (p == null || string.Compare(ab, 0, p, 0, p.Length, true) == 0) {
                                                w = r.GetValue(ab) as string;
                                                if (w != null) {
                                                    x = ab.IndexOf(':');
                                                    if (x == -1) {
                                                        f.Headers.Add(ab, w);
                                                    }
                                                    else {
                                                        f.Headers.Add(ab.Substring(0, x), w);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                finally {
                                    if (r != null) {
                                        ((System.IDisposable) r).Dispose();
                                    }
                                }
                            }

                            finally {
                                ((System.IDisposable) aa).Dispose();
                            }
                        }
                        else {
                            // When u starts with the prefix, it is treated as a key path and
                            // replaced by that key's default value. A missing key or a default
                            // that is not a string adds no header, and any other u is added
                            // unchanged.
                            if (u.StartsWith((StringResolver.Lookup(966154032)))) {
                                StaThreadGuard ac;
                                ac = new StaThreadGuard();
                                try {
                                    Microsoft.Win32.RegistryKey ad;
                                    ad = CompatibilityHelper.OpenRegistryKey(u, false);
                                    try {
                                        if (ad != null) {
                                            u = ad.GetValue((string) null) as string;
                                        }
                                        else {
                                            u = null;
                                        }
                                    }

                                    finally {
                                        if (ad != null) {
                                            ((System.IDisposable) ad).Dispose();
                                        }
                                    }
                                }

                                finally {
                                    ((System.IDisposable) ac).Dispose();
                                }

                                if (u != null) {
                                    f.Headers.Add(p, u);
                                }
                            }
                            else {
                                f.Headers.Add(p, u);
                            }
                        }

                        continue;
                    }

                    catch (System.Configuration.ConfigurationException) {
                        // Configuration errors raised above pass through unchanged; any other
                        // failure, such as a registry access error, is wrapped once together with
                        // the section node.
                        throw;
                    }

                    catch (System.Exception ae) {
                        throw new System.Configuration.ConfigurationErrorsException(Translator.Translate((StringResolver.Lookup(966153984)), new object[0]), ae, c);
                    }
                } else {
                    // An unknown child element throws an error naming that element.
                    throw new System.Configuration.ConfigurationErrorsException(Translator.Translate((StringResolver.Lookup(966153952)), new object[] { j.Name }), j);
                }
            }
        }

        // Returns the same instance that was created or inherited at the start, now holding all
        // the settings from this section.
        return f;
    }
    #endregion
}
