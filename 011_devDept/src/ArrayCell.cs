/// <summary>
/// Ties one target element to either an origin coordinate pair or a list of cartesian point
/// elements, reads this from comma-separated record text, and writes it back out through a
/// StepExporter. The internal constructor passes the record to the base class and then runs Reset,
/// which moves the cell one step through its Kind state. In the Unparsed state, the text is split
/// into a target id, point ids, coordinates and an alignment flag. In the Parsed state, those ids
/// are looked up in the element dictionary, and the Resolved state only marks the cell as visited.
/// The public constructors build a cell directly from a GeometryEntry's target, using either an
/// origin or two points. WriteDimension exports the target first, then emits one entity line whose
/// layout depends on isMultiPoint and on whether points is set.
/// </summary>
internal sealed class ArrayCell : Element2 {
    private string label;
    /// <summary>
    /// Id of the target element, read from the first field. It is -1 when the field is not an
    /// integer, and Reset turns it into target during the Parsed step.
    /// </summary>
    private int targetId;
    /// <summary>
    /// Origin coordinates, where -1 marks a value that was not read as a number. WriteDimension
    /// formats them with the invariant culture in its two non-multipoint layouts.
    /// </summary>
    private double originX;
    private double originY;
    /// <summary>
    /// Point reference ids kept as doubles, with -1 meaning not read. For a non-multipoint cell,
    /// the point list is resolved only when both are greater than zero.
    /// </summary>
    private double firstPointRef;
    private double secondPointRef;
    /// <summary>
    /// Selects the multipoint layout in both parsing and writing. Parsing also turns it on when a
    /// point field holds a parenthesised integer reference where a number was expected.
    /// </summary>
    private bool isMultiPoint;
    internal Element2 target;
    /// <summary>
    /// Resolved point elements in pointIds order. It stays null until resolution or the two-point
    /// constructor fills it, and WriteDimension treats null as the origin-only case.
    /// </summary>
    private System.Collections.Generic.List<CartesianPointData> points;
    /// <summary>
    /// Raw point ids collected while parsing, in the order the fields appear; the Parsed step
    /// resolves them into points.
    /// </summary>
    private System.Collections.Generic.List<int> pointIds;
    /// <summary>
    /// True when the last field equals the alignment resource string. WriteDimension writes that
    /// same string back, so the flag survives a read and write.
    /// </summary>
    public bool isAligned;

    /// <summary>
    /// Every id and coordinate starts at the -1 sentinel, and pointIds starts empty, before Reset
    /// runs, so fields the text does not supply keep the sentinel. Reset then advances the state by
    /// one step only.
    /// </summary>
    internal ArrayCell(int id, string rec, string rec2, System.Collections.Generic.Dictionary<int, Element2> elements, ref int position, bool resolve)
            : base(id, rec, rec2, elements, ref position, resolve) {
        this.targetId = -1;
        this.target = null;
        this.originX = -1D;
        this.originY = -1D;
        this.firstPointRef = -1D;
        this.secondPointRef = -1D;
        this.isAligned = false;
        this.isMultiPoint = false;
        this.pointIds = new System.Collections.Generic.List<int>();
        this.Reset(elements, resolve);
    }

    /// <summary>
    /// Origin-only cell: points stays null, so with multiPoint false, WriteDimension writes the
    /// origin-only layout. targetId and pointIds are left unset because the target is supplied
    /// directly.
    /// </summary>
    public ArrayCell(GeometryEntry entry, double x, double y, bool multiPoint) {
        this.target = entry.Target;
        this.isMultiPoint = multiPoint;
        this.originX = x;
        this.originY = y;
    }

    /// <summary>
    /// Two-point cell whose points are wrapped in the order first, second; WriteDimension reads
    /// them as points[0] and points[1]. The origin fields keep the double default of zero.
    /// </summary>
    public ArrayCell(GeometryEntry entry, double[] first, double[] second, bool multiPoint) {
        this.points = new System.Collections.Generic.List<CartesianPointData>();
        this.isMultiPoint = multiPoint;
        this.target = entry.Target;
        var firstPoint = new CartesianPointData(first);
        this.points.Add(firstPoint);
        var secondPoint = new CartesianPointData(second);
        this.points.Add(secondPoint);
    }

    public string GetLabel() {
        return this.label;
    }

    public void SetLabel(string value) {
        this.label = value;
    }

    /// <summary>
    /// Each call advances one state: Unparsed becomes Parsed by reading Text, Parsed becomes
    /// Resolved once the target is found, and Resolved only sets Visited. A caller that needs
    /// resolved references must call it again after construction.
    /// </summary>
    internal override void Reset(System.Collections.Generic.Dictionary<int, Element2> elements, bool resolve) {
        this.Visited = false;
        switch (this.Kind) {
            case ParseState2.Unparsed:
                string rest = this.Text, token, part;
                int pos, refId;
                string tail;
                double value;
                int openPos, mark;
                token = string.Empty;
                // Text containing this resource string uses the multipoint layout: a target
                // reference followed by two parenthesised point references, each appended to
                // pointIds.
                if (rest.Contains(StringResources.GetString(923142247))) {
                    this.isMultiPoint = true;
                    // Each SplitTopLevelComma call hands the next field of rest to token. Here the
                    // field is the target reference, and Remove(0, 1) drops the one-character
                    // prefix in front of its integer.
                    StepValueHelper.SplitTopLevelComma(ref rest, ref token);
                    token = token.Trim();
                    token = token.Remove(0, 1);
                    if (int.TryParse(token, out int parsedId)) {
                        this.targetId = parsedId;
                    }
                    else {
                        this.targetId = -1;
                    }

                    StepValueHelper.SplitTopLevelComma(ref rest, ref token);
                    token = token.Trim();
                    // Trace for a field shaped like F(Q5): pos is 1, and after the first Remove
                    // the '(' sits at index 0, so Remove(0, pos) deletes it and leaves Q5). The
                    // next Remove drops the prefix, and the text before ')' parses as 5.
                    pos = token.IndexOf('(');
                    if (pos > -1) {
                        pos = token.IndexOf('(');
                        token = token.Remove(0, 1);
                        token = token.Remove(0, pos);
                        token = token.Trim();
                        token = token.Remove(0, 1);
                        pos = token.IndexOf(')');
                        if (int.TryParse(token.Substring(0, pos), System.Globalization.NumberStyles.Integer,
                                        System.Globalization.CultureInfo.InvariantCulture,
                                        out int pointId)) {
                            this.pointIds.Add(pointId);
                        }
                        else {
                            this.pointIds.Add(pointId);
                        }
                    }

                    // The second point reference is taken from the next field the same way.
                    StepValueHelper.SplitTopLevelComma(ref rest, ref token);
                    pos = token.IndexOf('(');
                    if (pos > -1) {
                        pos = token.IndexOf('(');
                        token = token.Remove(0, 1);
                        token = token.Remove(0, pos);
                        token = token.Trim();
                        token = token.Remove(0, 1);
                        pos = token.IndexOf(')');
                        if (int.TryParse(token.Substring(0, pos), System.Globalization.NumberStyles.Integer,
                                        System.Globalization.CultureInfo.InvariantCulture,
                                        out int pointId)) {
                            this.pointIds.Add(pointId);
                        }
                        else {
                            this.pointIds.Add(pointId);
                        }
                    }
                }
                else {
                    // Non-multipoint layout: the target reference is read exactly as in the
                    // multipoint branch.
                    StepValueHelper.SplitTopLevelComma(ref rest, ref token);
                    token = token.Trim();
                    token = token.Remove(0, 1);
                    if (int.TryParse(token, out int parsedId)) {
                        this.targetId = parsedId;
                    }
                    else {
                        this.targetId = -1;
                    }

                    // The second field is either a wrapper holding a reference (it contains the
                    // reference resource string) or a wrapped number that becomes originX.
                    StepValueHelper.SplitTopLevelComma(ref rest, ref token);
                    token = token.Trim();
                    pos = token.IndexOf('(');
                    tail = string.Empty;
                    if (pos > -1) {
                        pos = token.IndexOf('(');
                        token = token.Remove(0, 1);
                        token = token.Remove(0, pos);
                        token = token.Trim();
                        // Reference form: an integer directly after the prefix becomes
                        // firstPointRef. Otherwise the text up to ')' is tried, and an integer
                        // there switches the cell to multipoint and appends it to pointIds.
                        if (token.Contains(StringResources.GetString(923148023))) {
                            token = token.Remove(0, 1);
                            if (int.TryParse(token, out refId)) {
                                this.firstPointRef = refId;
                            }
                            else {
                                pos = token.IndexOf(')');
                                part = token.Substring(0, pos);
                                if (int.TryParse(part, out refId)) {
                                    this.isMultiPoint = true;
                                    this.pointIds.Add(refId);
                                }
                                else {
                                    this.firstPointRef = -1D;
                                }
                            }

                            // The coordinate sits in the following field of rest, which is read in
                            // place up to its comma, stripped through '(' and cut at ')'. The
                            // SplitTopLevelComma call at the end of this block then consumes that
                            // field.
                            token = rest;
                            pos = token.IndexOf(',');
                            part = token.Substring(0, pos);
                            pos = part.IndexOf('(');
                            part = part.Remove(0, pos);
                            part = part.Remove(0, 1);
                            part = part.Trim();
                            pos = part.IndexOf(')');
                            part = part.Substring(0, pos);
                            // A number there becomes originX. Otherwise, a reference inside that
                            // field is appended to pointIds, and anything else leaves originX at
                            // -1.
                            if (devDept.Geometry.Utility.DoubleTryParse(part, out value)) {
                                this.originX = value;
                            }
                            else if (token.Contains(StringResources.GetString(923148023))) {
                                part = part.Remove(0, 1);
                                if (int.TryParse(part, out refId)) {
                                    this.pointIds.Add(refId);
                                }
                                else {
                                    this.originX = -1D;
                                }
                            }
                            else {
                                this.originX = -1D;
                            }

                            StepValueHelper.SplitTopLevelComma(ref rest, ref token);
                        }
                        else {
                            // Plain form: when a '(' appears after index 0, everything through
                            // that bracket is dropped, and the text before any ')' is read as
                            // originX.
                            if (token.IndexOf('(') > 0) {
                                pos = token.IndexOf('(');
                                token = token.Remove(0, pos);
                                token = token.Trim();
                                token = token.Remove(0, 1);
                            }

                            part = token;
                            pos = token.IndexOf(')');
                            if (pos != -1) {
                                part = token.Substring(0, pos);
                            }

                            if (devDept.Geometry.Utility.DoubleTryParse(part, out value)) {
                                this.originX = value;
                            }
                            else {
                                this.originX = -1D;
                            }
                        }
                    }

                    // The third field mirrors the second, filling secondPointRef and originY
                    // instead.
                    StepValueHelper.SplitTopLevelComma(ref rest, ref token);
                    pos = token.IndexOf('(');
                    if (pos > -1) {
                        pos = token.IndexOf('(');
                        token = token.Remove(0, 1);
                        token = token.Remove(0, pos);
                        token = token.Trim();
                        if (token.Contains(StringResources.GetString(923148023))) {
                            token = token.Remove(0, 1);
                            if (int.TryParse(token, out refId)) {
                                this.secondPointRef = refId;
                            }
                            else {
                                pos = token.IndexOf(')');
                                part = token.Substring(0, pos);
                                if (int.TryParse(part, out refId)) {
                                    this.isMultiPoint = true;
                                    this.pointIds.Add(refId);
                                }
                                else {
                                    this.secondPointRef = -1D;
                                }
                            }

                            token = rest;
                            pos = token.IndexOf(',');
                            part = token.Substring(0, pos);
                            pos = part.IndexOf('(');
                            part = part.Remove(0, pos);
                            part = part.Remove(0, 1);
                            part = part.Trim();
                            pos = part.IndexOf(')');
                            part = part.Substring(0, pos);
                            if (devDept.Geometry.Utility.DoubleTryParse(part, out value)) {
                                this.originY = value;
                            }
                            else {
                                this.originY = -1D;
                            }

                            StepValueHelper.SplitTopLevelComma(ref rest, ref token);
                        }
                        else {
                            if (token.IndexOf('(') > 0) {
                                openPos = token.IndexOf('(');
                                token = token.Remove(0, openPos);
                                token = token.Trim();
                                token = token.Remove(0, 1);
                            }

                            pos = token.IndexOf(')');
                            part = token.Substring(0, pos);
                            if (devDept.Geometry.Utility.DoubleTryParse(part, out value)) {
                                this.originY = value;
                            }
                            else {
                                this.originY = -1D;
                            }
                        }
                    }
                    else if (pos == -1 && token.Contains(StringResources.GetString(923148023))) {
                        token = token.Remove(0, 1);
                        mark = token.IndexOf(')');
                        token = token.Substring(0, mark);
                        if (int.TryParse(token, out int firstRef)) {
                            this.firstPointRef = firstRef;
                        }
                        else {
                            this.firstPointRef = -1D;
                        }

                        this.pointIds.Add(firstRef);
                        token = rest;
                        pos = token.IndexOf(',');
                        part = token.Substring(0, pos);
                        pos = part.IndexOf('(');
                        part = part.Remove(0, pos);
                        part = part.Remove(0, 1);
                        part = part.Trim();
                        pos = part.IndexOf(')');
                        if (pos != -1) {
                            part = part.Substring(0, pos);
                        }

                        mark = part.IndexOf('(');
                        part = part.Remove(0, mark + 1);
                        part = part.Trim();
                        if (devDept.Geometry.Utility.DoubleTryParse(part, out value)) {
                            this.originY = value;
                        }
                        else {
                            this.originY = -1D;
                        }

                        StepValueHelper.SplitTopLevelComma(ref rest, ref tail);
                        tail = rest.Remove(0, 1);
                        pos = tail.IndexOf(')');
                        tail = tail.Substring(0, pos);
                        if (int.TryParse(tail, out int secondRef)) {
                            this.secondPointRef = secondRef;
                        }
                        else {
                            this.secondPointRef = -1D;
                        }

                        this.pointIds.Add(secondRef);
                        StepValueHelper.SplitTopLevelComma(ref rest, ref token);
                        token = rest.Trim();
                    }
                }

                // The next remaining field is the alignment flag, and any value other than the
                // resource string clears it.
                StepValueHelper.SplitTopLevelComma(ref rest, ref token);
                token = token.Trim();
                if (token == StringResources.GetString(923167562)) {
                    this.isAligned = true;
                }
                else {
                    this.isAligned = false;
                }

                this.Visited = false;
                // Parsing ends here, and ids are resolved on the next Reset call.
                this.Kind = ParseState2.Parsed;
                break;
            case ParseState2.Parsed:
                // Both layouts look up the target by id. A non-multipoint cell builds points only
                // when both point refs were read as positive ids, while a multipoint cell always
                // rebuilds points from pointIds.
                if (!this.isMultiPoint) {
                    this.target = Element2.Find(this.targetId, elements);
                    if (this.firstPointRef > 0D && this.secondPointRef > 0D) {
                        this.points = new System.Collections.Generic.List<CartesianPointData>();
                        for (int i = 0; i < this.pointIds.Count; i++) {
                            // The as cast makes an id that resolves to any other element type
                            // produce a null entry rather than an exception.
                            object obj = Element2.Find(this.pointIds[i], elements) as CartesianPointData;
                            this.points.Add((CartesianPointData)obj);
                        }
                    }
                }
                else {
                    this.target = Element2.Find(this.targetId, elements);
                    this.points = new System.Collections.Generic.List<CartesianPointData>();
                    for (int i = 0; i < this.pointIds.Count; i++) {
                        object obj = Element2.Find(this.pointIds[i], elements) as CartesianPointData;
                        this.points.Add((CartesianPointData)obj);
                    }
                }

                // Only a found target moves the cell to Resolved. Otherwise Kind stays Parsed, and
                // the next Reset repeats the lookup.
                if (!(this.target == null)) {
                    this.Visited = true;
                    this.Kind = ParseState2.Resolved;
                }

                break;
            case ParseState2.Resolved:
                this.Visited = true;
                break;
        }
    }

    /// <summary>
    /// The target is exported through the writer that matches its runtime type, and the entity id
    /// that writer returns is kept. The type checks run in order, so the first match wins, and a
    /// target matching none of them leaves targetRef at -1.
    /// </summary>
    internal int WriteDimension(StepExporter exporter) {
        int targetRef = -1;
        if (this.target is SpectralSeries) {
            targetRef = ((SpectralSeries)this.target).WriteEntry(exporter);
        }
        else if (this.target is CurveRecord) {
            targetRef = ((CurveRecord)this.target).WriteRecord(exporter);
        }
        else if (this.target is EntityLoop) {
            targetRef = ((EntityLoop)this.target).WriteEntry(exporter);
        }
        else if (this.target is DimensionRecord) {
            targetRef = ((DimensionRecord)this.target).Report(exporter);
        }
        else if (this.target is FunctionCell) {
            // The first two points are pushed into the function as coordinates before it is
            // exported, so a non-null points list must hold at least two entries here.
            var function = (FunctionCell)this.target;
            if (this.points != null) {
                function.SetCoords(this.points[0].GetPoint(), this.points[1].GetPoint());
            }
            targetRef = function.Export(exporter, false);
        }
        else if (this.target is DirectionEntity) {
            targetRef = ((DirectionEntity)this.target).WriteEntry(exporter);
        }
        else if (this.target is GeometryRecord) {
            targetRef = ((GeometryRecord)this.target).WriteRecord(exporter);
        }
        else if (this.target is FaceEntity) {
            targetRef = ((FaceEntity)this.target).WriteEntry(exporter);
        }

        // The aligned text is the same resource string that Reset compares against, so an aligned
        // cell reads back as aligned.
        string alignment = string.Empty;
        if (this.isAligned) {
            alignment = StringResources.GetString(923167562);
        }
        else {
            alignment = StringResources.GetString(923168351);
        }

        string line = string.Empty;
        int entityId;
        // Multipoint layout: every point is written as its own entity, but the line references
        // only the first two point ids, along with the target, the alignment and the marker.
        if (this.isMultiPoint) {
            string marker = StringResources.GetString(923142247);
            var pointRefs = new System.Collections.Generic.List<int>();
            int count = this.points.Count, i;
            for (i = 0; i < count; i++) {
                int pointRef = CartesianPointData.Write(this.points[i].GetPoint(), exporter);
                pointRefs.Add(pointRef);
            }

            string refs = string.Empty;
            StepValueHelper.AppendEntityReferences(pointRefs, ref refs);
            // WriteEntity returns the new entity id and places the line's prefix in line; the
            // formatted parameters are appended after it.
            entityId = exporter.WriteEntity(StringResources.GetString(923142229), ref line);
            string text = string.Format(StringResources.GetString(923142205),
                                    targetRef,
                                    pointRefs[0],
                                    pointRefs[1],
                                    alignment,
                                    marker);
            line = line + text;
        }
        else if (this.points != null) {
            var pointRefs = new System.Collections.Generic.List<int>();
            int count = this.points.Count, i;
            for (i = 0; i < count; i++) {
                int pointRef = CartesianPointData.Write(this.points[i].GetPoint(), exporter);
                pointRefs.Add(pointRef);
            }

            string marker = StringResources.GetString(923142170);
            // Invariant-culture formatting keeps the decimal separator the same whatever the
            // machine locale is.
            string x = this.originX.ToString(StringResources.GetString(923161942), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            string y = this.originY.ToString(StringResources.GetString(923161942), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            entityId = exporter.WriteEntity(StringResources.GetString(923142229), ref line);
            string text = string.Format(StringResources.GetString(923142152),
                                    targetRef,
                                    x,
                                    y,
                                    alignment,
                                    marker,
                                    pointRefs[0],
                                    pointRefs[1]);
            line = line + text;
        }
        else {
            string marker = StringResources.GetString(923168371);
            string x = this.originX.ToString(StringResources.GetString(923161942), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            string y = this.originY.ToString(StringResources.GetString(923161942), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            entityId = exporter.WriteEntity(StringResources.GetString(923142229), ref line);
            string text = string.Format(StringResources.GetString(923142075),
                                    targetRef,
                                    x,
                                    y,
                                    alignment,
                                    marker);
            line = line + text;
        }

        // The whole entity goes out as a single line, and the returned id lets the caller
        // reference it from other entities.
        exporter.GetWriter().WriteLine(line);
        return entityId;
    }

    internal double GetOriginX() {
        return this.originX;
    }

    internal double GetOriginY() {
        return this.originY;
    }

    public bool GetMultiPoint() {
        return this.isMultiPoint;
    }

    /// <summary>
    /// Returns the cell's own list rather than a copy, so changes made through it change what
    /// WriteDimension writes.
    /// </summary>
    internal System.Collections.Generic.List<CartesianPointData> GetPoints() {
        return this.points;
    }
}
