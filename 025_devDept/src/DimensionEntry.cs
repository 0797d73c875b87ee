/*
 * Holds one dimension record that is read from a text expression and later written through a
 * StepExporter. A ClearDirty call while Kind is Unparsed splits the expression into a target id,
 * optional point ids, two offsets and a visibility token, then marks the record Parsed. A call
 * while Parsed looks those ids up in the shared records dictionary to set Target and points, and
 * marks the record Resolved once a Target is found. WriteCommand writes the Target first, then
 * emits this record's line in one of three layouts chosen by hasList and points.
 */
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Text;

#pragma warning disable 0169, 1591
internal sealed class DimensionEntry : ParsedRecord
{
    private string label;
    /// <summary>
    /// The record this dimension refers to, taken from an Edge2 or resolved from targetId. Its
    /// runtime type picks the writer that WriteCommand calls.
    /// </summary>
    internal ParsedRecord Target;
    /// <summary>
    /// Point cells, filled by the Edge2 point constructor or by resolving pointIds. When neither
    /// happens the list stays null, and WriteCommand then uses the offset-only layout unless
    /// hasList is set.
    /// </summary>
    private System.Collections.Generic.List<Cell> points;
    /// <summary>
    /// Ids of point records in the order they were read; the resolving step maps each one to a Cell
    /// in the same order.
    /// </summary>
    private System.Collections.Generic.List<int> pointIds;
    public bool IsVisible;
    /// <summary>
    /// Id of the target record, or -1 when the expression held no parsable number.
    /// </summary>
    private int targetId;
    /// <summary>
    /// -1 marks an offset that was missing or did not parse.
    /// </summary>
    private double offsetA;
    private double offsetB;
    /// <summary>
    /// Point ids are kept here as doubles. Outside list mode, the resolving step fills points only
    /// when both ids are above zero.
    /// </summary>
    private double firstPointId;
    private double secondPointId;
    /// <summary>
    /// Chooses both the resolving rule in ClearDirty and the written layout. It is set when the
    /// expression contains the list keyword, or when a point id is found only after cutting the
    /// token at ')'.
    /// </summary>
    private bool hasList;

    /// <summary>
    /// Builds a record from a parsed expression. Every id and offset starts at -1 and pointIds
    /// starts empty so the parse step can append to it; ClearDirty then runs once with the same
    /// records and resolve arguments.
    /// </summary>
    internal DimensionEntry(int index, string name, string expression, System.Collections.Generic.Dictionary<int, ParsedRecord> records, ref int position, bool resolve) :
        base(index, name, expression, records, ref position, resolve)
    {
        this.targetId = -1;
        this.Target = null;
        this.offsetA = -1;
        this.offsetB = -1;
        this.firstPointId = -1;
        this.secondPointId = -1;
        this.IsVisible = false;
        this.hasList = false;
        this.pointIds = new System.Collections.Generic.List<int>();
        this.ClearDirty(records, resolve);
    }

    /// <summary>
    /// Builds a record directly from an edge, taking Target from edge.mpn. points and pointIds stay
    /// null, so when hasList is false WriteCommand writes the two offsets.
    /// </summary>
    public DimensionEntry(Edge2 edge, double offsetA, double offsetB, bool hasList)
    {
        this.Target = edge.mpn;
        this.hasList = hasList;
        this.offsetA = offsetA;
        this.offsetB = offsetB;
    }

    /// <summary>
    /// Builds a record from an edge and two coordinate arrays, each wrapped in a Cell in order. The
    /// offsets keep their default of 0 because this constructor does not set them.
    /// </summary>
    public DimensionEntry(Edge2 edge, double[] firstPoint, double[] secondPoint, bool hasList)
    {
        this.points = new System.Collections.Generic.List<Cell>();
        this.hasList = hasList;
        this.Target = edge.mpn;
        Cell first = new Cell(firstPoint);
        this.points.Add(first);
        Cell second = new Cell(secondPoint);
        this.points.Add(second);
    }

    public string GetLabel()
    {
        return this.label;
    }

    public void SetLabel(string value)
    {
        this.label = value;
    }

    /// <summary>
    /// Advances the record by one parse state per call. Unparsed reads Expression into ids, offsets
    /// and the visibility flag; Parsed looks the ids up through FindByIndex; Resolved only flags
    /// the record dirty. IsDirty is cleared first, so it stays false unless the record reaches or
    /// already is Resolved.
    /// </summary>
    internal override void ClearDirty(System.Collections.Generic.Dictionary<int, ParsedRecord> records, bool resolve)
    {
        this.IsDirty = false;
        switch (this.Kind)
        {
            case ParseState.Unparsed:
                {
                    // text and token are both passed by reference to each TextScanner.yeq call,
                    // after which token is trimmed and cut in place. number, index and parsed
                    // carry positions and parse results between steps.
                    string text = this.Expression;
                    string token = string.Empty;
                    int number = -2;
                    int index = -1;
                    string rest = string.Empty;
                    string part = string.Empty;
                    double value = -2;
                    int parsed = -1;

                    // Expressions containing the list keyword take this branch. It sets hasList
                    // and reads up to two point ids from parenthesised tokens, with no offsets.
                    if (text.Contains(StringLookup.GetString(1159838374)))
                    {
                        this.hasList = true;
                        // The first piece is the target id. After trimming, its first character is
                        // dropped and the rest is parsed, so one prefix character followed by 12
                        // gives targetId 12; anything unparsable gives -1.
                        TextScanner.yeq(ref text, ref token);
                        token = token.Trim();
                        token = token.Remove(0, 1);
                        if (int.TryParse(token, out number))
                        {
                            this.targetId = number;
                        }
                        else
                        {
                            this.targetId = -1;
                        }

                        TextScanner.yeq(ref text, ref token);
                        token = token.Trim();
                        // Reads the id inside the parentheses. The first Remove drops one
                        // character and the second drops as many as the original index of '(',
                        // which together remove everything through '('. One more character is then
                        // dropped and the digits before ')' are parsed. For P(x7), the P, the (
                        // and the x go, leaving 7), and 7 is added. A token with no ')' makes
                        // Substring throw ArgumentOutOfRangeException.
                        number = token.IndexOf('(');
                        if (number > -1)
                        {
                            number = token.IndexOf('(');
                            token = token.Remove(0, 1);
                            token = token.Remove(0, number);
                            token = token.Trim();
                            token = token.Remove(0, 1);
                            number = token.IndexOf(')');
                            if (int.TryParse(token.Substring(0, number), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out parsed))
                            {
                                this.pointIds.Add(parsed);
                            }
                            else
                            {
                                // int.TryParse sets parsed to 0 when it fails, so 0 is appended in
                                // that case.
                                this.pointIds.Add(parsed);
                            }
                        }

                        // Same extraction for the second point id, except this piece is not
                        // trimmed before '(' is searched.
                        TextScanner.yeq(ref text, ref token);
                        number = token.IndexOf('(');
                        if (number > -1)
                        {
                            number = token.IndexOf('(');
                            token = token.Remove(0, 1);
                            token = token.Remove(0, number);
                            token = token.Trim();
                            token = token.Remove(0, 1);
                            number = token.IndexOf(')');
                            if (int.TryParse(token.Substring(0, number), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out parsed))
                            {
                                this.pointIds.Add(parsed);
                            }
                            else
                            {
                                this.pointIds.Add(parsed);
                            }
                        }
                    }
                    else
                    {
                        // Without the list keyword, the expression carries a target id, then two
                        // pieces that each give either an offset or a point id, then the
                        // visibility token.
                        TextScanner.yeq(ref text, ref token);
                        token = token.Trim();
                        token = token.Remove(0, 1);
                        if (int.TryParse(token, out number))
                        {
                            this.targetId = number;
                        }
                        else
                        {
                            this.targetId = -1;
                        }

                        TextScanner.yeq(ref text, ref token);
                        token = token.Trim();
                        // rest is reset here and is used later only when the second piece has no
                        // '('.
                        index = token.IndexOf('(');
                        rest = string.Empty;
                        if (index > -1)
                        {
                            index = token.IndexOf('(');
                            token = token.Remove(0, 1);
                            token = token.Remove(0, index);
                            token = token.Trim();
                            // After the cut, token starts just after '('. If it contains the
                            // marker string, the piece refers to a point rather than holding a
                            // plain offset.
                            if (token.Contains(StringLookup.GetString(1159780328)))
                            {
                                token = token.Remove(0, 1);
                                // The marker's character is dropped and the remainder is tried as
                                // a whole int. If that fails, for example because ')' is still
                                // attached, the digits before ')' are tried instead; success there
                                // switches the record to hasList, and firstPointId stays -1 on
                                // that path.
                                if (int.TryParse(token, out parsed))
                                {
                                    this.firstPointId = parsed;
                                    this.pointIds.Add(parsed);
                                }
                                else
                                {
                                    index = token.IndexOf(')');
                                    part = token.Substring(0, index);
                                    if (int.TryParse(part, out parsed))
                                    {
                                        this.hasList = true;
                                        this.pointIds.Add(parsed);
                                    }
                                    else
                                    {
                                        this.firstPointId = -1;
                                    }
                                }

                                // The offset is then cut from text rather than token: the part
                                // before the first ',' is taken from just after its '(' up to its
                                // ')'. For text (2.5),… this gives 2.5 and offsetA becomes 2.5. If
                                // that part lacks '(' or ')', or text has no ',', Substring or
                                // Remove throws.
                                token = text;
                                index = token.IndexOf(',');
                                part = token.Substring(0, index);
                                index = part.IndexOf('(');
                                part = part.Remove(0, index);
                                part = part.Remove(0, 1);
                                part = part.Trim();
                                index = part.IndexOf(')');
                                part = part.Substring(0, index);
                                if (devDept.Geometry.Utility.DoubleTryParse(part, out value))
                                {
                                    this.offsetA = value;
                                }
                                else if (token.Contains(StringLookup.GetString(1159780328)))
                                {
                                    part = part.Remove(0, 1);
                                    if (int.TryParse(part, out parsed))
                                    {
                                        this.pointIds.Add(parsed);
                                    }
                                    else
                                    {
                                        this.offsetA = -1;
                                    }
                                }
                                else
                                {
                                    this.offsetA = -1;
                                }

                                // This branch makes one more yeq call before the second piece is
                                // read.
                                TextScanner.yeq(ref text, ref token);
                            }
                            else
                            {
                                // Plain offset: if another '(' remains past the first character,
                                // it is cut away too. A nested piece such as f(g(3.0)) ends as
                                // 3.0)), and the part before the first ')' gives offsetA 3.0; with
                                // no ')', the whole token is parsed.
                                if (token.IndexOf('(') > 0)
                                {
                                    index = token.IndexOf('(');
                                    token = token.Remove(0, index);
                                    token = token.Trim();
                                    token = token.Remove(0, 1);
                                }
                                part = token;
                                index = token.IndexOf(')');
                                if (index != -1)
                                {
                                    part = token.Substring(0, index);
                                }
                                if (devDept.Geometry.Utility.DoubleTryParse(part, out value))
                                {
                                    this.offsetA = value;
                                }
                                else
                                {
                                    this.offsetA = -1;
                                }
                            }
                        }

                        // The second piece repeats the same three cases for secondPointId and
                        // offsetB, but the token is not trimmed before '(' is searched.
                        TextScanner.yeq(ref text, ref token);
                        index = token.IndexOf('(');
                        if (index > -1)
                        {
                            index = token.IndexOf('(');
                            token = token.Remove(0, 1);
                            token = token.Remove(0, index);
                            token = token.Trim();
                            // Unlike the first piece, a failed whole-int parse here sets
                            // secondPointId to -1 and adds nothing.
                            if (token.Contains(StringLookup.GetString(1159780328)))
                            {
                                token = token.Remove(0, 1);
                                if (int.TryParse(token, out parsed))
                                {
                                    this.secondPointId = parsed;
                                    this.pointIds.Add(parsed);
                                }
                                else
                                {
                                    this.secondPointId = -1;
                                }

                                // offsetB is cut from the part of text before the first ',', the
                                // same way as offsetA above.
                                token = text;
                                index = token.IndexOf(',');
                                part = token.Substring(0, index);
                                index = part.IndexOf('(');
                                part = part.Remove(0, index);
                                part = part.Remove(0, 1);
                                part = part.Trim();
                                index = part.IndexOf(')');
                                part = part.Substring(0, index);
                                if (devDept.Geometry.Utility.DoubleTryParse(part, out value))
                                {
                                    this.offsetB = value;
                                }
                                else
                                {
                                    this.offsetB = -1;
                                }

                                TextScanner.yeq(ref text, ref token);
                            }
                            else
                            {
                                // Same nested-parenthesis handling as for offsetA.
                                if (token.IndexOf('(') > 0)
                                {
                                    index = token.IndexOf('(');
                                    token = token.Remove(0, index);
                                    token = token.Trim();
                                    token = token.Remove(0, 1);
                                }
                                part = token;
                                index = token.IndexOf(')');
                                if (index != -1)
                                {
                                    part = token.Substring(0, index);
                                }
                                if (devDept.Geometry.Utility.DoubleTryParse(part, out value))
                                {
                                    this.offsetB = value;
                                }
                                else
                                {
                                    this.offsetB = -1;
                                }
                            }
                        }
                        else if (index == -1 && token.Contains(StringLookup.GetString(1159780328)))
                        {
                            token = token.Remove(0, 1);
                            index = token.IndexOf(')');
                            token = token.Substring(0, index);
                            if (int.TryParse(token, out parsed))
                            {
                                this.firstPointId = parsed;
                            }
                            else
                            {
                                this.firstPointId = -1;
                            }

                            this.pointIds.Add(parsed);
                            token = text;
                            index = token.IndexOf(',');
                            part = token.Substring(0, index);
                            index = part.IndexOf('(');
                            part = part.Remove(0, index);
                            part = part.Remove(0, 1);
                            part = part.Trim();
                            index = part.IndexOf(')');
                            if (index != -1)
                            {
                                part = part.Substring(0, index);
                            }

                            // After the first cut at ')', part is cut again after any '(' left in
                            // it. When IndexOf returns -1 this becomes Remove(0, 0) and leaves
                            // part unchanged.
                            index = part.IndexOf('(');
                            part = part.Remove(0, index + 1);
                            part = part.Trim();
                            if (devDept.Geometry.Utility.DoubleTryParse(part, out value))
                            {
                                this.offsetB = value;
                            }
                            else
                            {
                                this.offsetB = -1;
                            }

                            // rest is filled by yeq but then replaced. The second point id is read
                            // from text with its first character dropped and cut at ')', and it is
                            // appended as 0 if the parse fails.
                            TextScanner.yeq(ref text, ref rest);
                            rest = text.Remove(0, 1);
                            index = rest.IndexOf(')');
                            rest = rest.Substring(0, index);
                            if (int.TryParse(rest, out parsed))
                            {
                                this.secondPointId = parsed;
                            }
                            else
                            {
                                this.secondPointId = -1;
                            }

                            this.pointIds.Add(parsed);
                            TextScanner.yeq(ref text, ref token);
                            token = text.Trim();
                        }
                    }

                    // The last piece is the visibility token. Only an exact match, after trimming,
                    // of the lookup string that WriteCommand writes for visible records sets
                    // IsVisible.
                    TextScanner.yeq(ref text, ref token);
                    token = token.Trim();
                    if (token == StringLookup.GetString(1159748617))
                    {
                        this.IsVisible = true;
                    }
                    else
                    {
                        this.IsVisible = false;
                    }

                    this.IsDirty = false;
                    // Kind moves to Parsed with IsDirty false, so a later call is needed to
                    // resolve the ids.
                    this.Kind = ParseState.Parsed;
                }
                break;

            // Resolves ids against records. In list mode, Target and every collected point are
            // looked up. Otherwise points are resolved only when both point ids are positive, so a
            // record with a point id of 0 or -1 keeps points null and is written in the offset
            // layout.
            case ParseState.Parsed:
                if (this.hasList)
                {
                    this.Target = this.FindByIndex(this.targetId, records);
                    this.points = new System.Collections.Generic.List<Cell>();
                    for (int i = 0; i < this.pointIds.Count; i++)
                    {
                        int id = this.pointIds[i];
                        // The as cast stores null for a record that is not a Cell, which keeps
                        // positions aligned with pointIds.
                        Cell point = this.FindByIndex(id, records) as Cell;
                        this.points.Add(point);
                    }
                }
                else
                {
                    this.Target = this.FindByIndex(this.targetId, records);
                    if (this.firstPointId > 0 && this.secondPointId > 0)
                    {
                        this.points = new System.Collections.Generic.List<Cell>();
                        for (int i = 0; i < this.pointIds.Count; i++)
                        {
                            int id = this.pointIds[i];
                            Cell point = this.FindByIndex(id, records) as Cell;
                            this.points.Add(point);
                        }
                    }
                }

                // Without a Target the record stays Parsed with IsDirty false, so a later call
                // retries the lookup; with one it becomes Resolved and dirty.
                if (this.Target != null)
                {
                    this.IsDirty = true;
                    this.Kind = ParseState.Resolved;
                }

                break;

            // Already resolved records are only flagged dirty again.
            case ParseState.Resolved: this.IsDirty = true; break;
        }
    }

    /// <summary>
    /// Writes this record and returns the number WriteEntity gives it. The Target is written first
    /// through the method matching its runtime type, and the number that method returns is
    /// formatted into this record's line. If no branch matches, -1 goes in its place. The
    /// visibility string and the layout are then chosen, and the finished line goes to the
    /// session's writer.
    /// </summary>
    internal int WriteCommand(StepExporter session)
    {
        int temp_contatore = -1;
        int recordNumber;
        if (Target is LeafNodeE)
        {
            temp_contatore = ((LeafNodeE)Target).tlz(session);
        }
        else if (Target is AngleDimension)
        {
            temp_contatore = ((AngleDimension)Target).adhu(session);
        }
        else if (Target is PointDimension)
        {
            temp_contatore = ((PointDimension)Target).nxm(session);
        }
        else if (Target is LeafNodeC)
        {
            temp_contatore = ((LeafNodeC)Target).kwg(session);
        }
        else if (Target is CurveDimension)
        {
            CurveDimension temp_machine = ((CurveDimension)Target);
            // A CurveDimension target is given the aabr values of the first two points before it
            // is written, which needs at least two entries in points.
            if (points != null)
                temp_machine.nei(points[0].aabr(), points[1].aabr());

            temp_contatore = temp_machine.nej(session, false);
        }
        else if (Target is LeafNodeD)
        {
            temp_contatore = ((LeafNodeD)Target).adbz(session);
        }
        else if (Target is PlaneRecord)
        {
            temp_contatore = ((PlaneRecord)Target).WriteRecord(session);
        }
        else if (Target is BlockDimension)
        {
            temp_contatore = ((BlockDimension)Target).qbv(session);
        }

        // The first string is the one ClearDirty matches to set IsVisible; any other token reads
        // back as not visible.
        string temp = string.Empty;
        if (IsVisible)
            temp = StringLookup.GetString(1159748617);
        else
            temp = StringLookup.GetString(1159741684);

        string temp2 = string.Empty;
        // List layout: each point is turned into an id with Cell.aabt. The line holds the target
        // number, the first two ids, the visibility string and the list keyword. With fewer than
        // two points, temp_list[1] throws ArgumentOutOfRangeException.
        if (hasList)
        {
            string keyword = StringLookup.GetString(1159838374);
            System.Collections.Generic.List<int> temp_list = new System.Collections.Generic.List<int>();
            for (int ti = 0, tj = points.Count; ti < tj; ti++)
            {
                int pointId = Cell.aabt(points[ti].aabr(), session);
                temp_list.Add(pointId);
            }

            string joined = string.Empty;
            TextScanner.yep(temp_list, ref joined);
            // WriteEntity receives temp2 by reference before the formatted fields are appended,
            // and its return value is what this method returns.
            recordNumber = session.WriteEntity(StringLookup.GetString(1159838384), ref temp2);
            string line = string.Format(StringLookup.GetString(1159838424), temp_contatore, temp_list[0], temp_list[1], temp, keyword);
            temp2 += line;
        }
        else if (points != null)
        {
            System.Collections.Generic.List<int> temp_list = new System.Collections.Generic.List<int>();
            for (int ti = 0, tj = points.Count; ti < tj; ti++)
            {
                int pointId = Cell.aabt(points[ti].aabr(), session);
                temp_list.Add(pointId);
            }

            string keyword = StringLookup.GetString(1159838459);
            // Offsets use a lookup format string with the invariant culture, so the separator does
            // not follow the machine's culture. An offset that was never parsed is written as -1,
            // or as 0 for records built from points.
            string first = offsetA.ToString(StringLookup.GetString(1159767494), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            string second = offsetB.ToString(StringLookup.GetString(1159767494), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            recordNumber = session.WriteEntity(StringLookup.GetString(1159838384), ref temp2);
            string line = string.Format(StringLookup.GetString(1159837957), temp_contatore, first, second, temp, keyword, temp_list[0], temp_list[1]);
            temp2 += line;
        }
        else
        {
            string keyword = StringLookup.GetString(1159741672);
            string first = offsetA.ToString(StringLookup.GetString(1159767494), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            string second = offsetB.ToString(StringLookup.GetString(1159767494), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            recordNumber = session.WriteEntity(StringLookup.GetString(1159838384), ref temp2);
            string line = string.Format(StringLookup.GetString(1159838042), temp_contatore, first, second, temp, keyword);
            temp2 += line;
        }

        session.GetWriter().WriteLine(temp2);
        return recordNumber;
    }

    internal double GetOffsetA()
    {
        return this.offsetA;
    }

    internal double GetOffsetB()
    {
        return this.offsetB;
    }

    public bool GetHasList()
    {
        return this.hasList;
    }

    /// <summary>
    /// Returns the list itself, so a caller's changes are seen by WriteCommand; it is null until
    /// points are set.
    /// </summary>
    internal System.Collections.Generic.List<Cell> GetPoints()
    {
        return this.points;
    }
}
