/*
 * Links a slot to two other nodes by numeric ids read from its text, and later writes a report
 * about the first of them. Resolve advances one step per call. From Unparsed it pulls the two ids
 * out of Body, from Parsed it looks both up in Registry, and from Resolved it only marks the entry
 * active. ReportAndGetValue gets a number from the first target according to its runtime type,
 * then writes it together with a label id through GeometryExporter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

internal sealed class SlotEntry : CachedNode {
    private int primaryId;
    private int secondaryId;
    internal CachedNode PrimaryTarget;
    internal CachedNode SecondaryTarget;

    internal SlotEntry(int id, string name, string text, Hashtable registry)
        : base(id, name, text, registry) {
        secondaryId = -1;
        primaryId = -1;
        PrimaryTarget = null;
        SecondaryTarget = null;
        // Resolve performs only one step per call, so this call does not both parse the ids and
        // find the targets.
        Resolve();
    }

    internal override void Resolve() {
        IsActive = false;
        string body;
        string field;
        string secondField;
        int openIndex;
        int closeIndex;
        int number;
        switch (Kind) {
            case ParseState2.Unparsed:
                body = Body;
                openIndex = body.IndexOf(StringTable.Get(-908939393));
                closeIndex = body.IndexOf(StringTable.Get(-908939401));
                // Takes the text between the opening and closing delimiters. Each field is trimmed
                // and its first character dropped before parsing, so " a7 " gives 7. Each pass of
                // the loop overwrites primaryId, so only the last field counts, and a non-numeric
                // field sets it to -1.
                string list = body.Substring(openIndex + 1, closeIndex - openIndex - 1);
                field = string.Empty;
                number = -1;
                while (list.Length > 0) {
                    ArgumentText.SplitFirstField(ref list, ref field);
                    field = field.Trim();
                    field = field.Remove(0, 1);
                    if (int.TryParse(field, out number)) {
                        primaryId = number;
                    } else {
                        primaryId = -1;
                    }
                }

                // The second id comes from the first field after the separator that follows the
                // closing delimiter, cleaned the same way as the first.
                body = body.Remove(0, closeIndex + 1);
                int commaIndex = body.IndexOf(StringTable.Get(-908930337));
                body = body.Remove(0, commaIndex + 1);
                body = body.Trim();
                secondField = string.Empty;
                ArgumentText.SplitFirstField(ref body, ref secondField);
                secondField = secondField.Trim();
                secondField = secondField.Remove(0, 1);
                if (int.TryParse(secondField, out number)) {
                    secondaryId = number;
                } else {
                    secondaryId = -1;
                }

                IsActive = false;
                Kind = ParseState2.Parsed;
                break;
            case ParseState2.Parsed:
                // Each call in this state repeats the lookup. If either target is missing, the
                // entry stays Parsed and inactive until a later call finds both.
                PrimaryTarget = FindById(primaryId, Registry);
                SecondaryTarget = FindById(secondaryId, Registry);
                if (SecondaryTarget != null && PrimaryTarget != null) {
                    IsActive = true;
                    Kind = ParseState2.Resolved;
                }

                break;
            case ParseState2.Resolved:
                IsActive = true;
                break;
        }
    }

    internal int ReportAndGetValue() {
        int value = -1;
        // The types are tested in this order and the first match wins, so a type listed earlier
        // takes precedence over any subtype listed after it. A null or unlisted target leaves
        // value at -1.
        if (PrimaryTarget is IntegerNode) {
            value = (PrimaryTarget as IntegerNode).Write();
        } else if (PrimaryTarget is CharNode) {
            value = (PrimaryTarget as CharNode).Write();
        } else if (PrimaryTarget is NurbsCurve2) {
            value = (PrimaryTarget as NurbsCurve2).WriteSection();
        } else if (PrimaryTarget is ScaleRecord) {
            value = (PrimaryTarget as ScaleRecord).WriteReport();
        } else if (PrimaryTarget is TransformRecord) {
            value = (PrimaryTarget as TransformRecord).LogTransformCount();
        } else if (PrimaryTarget is QWordNode) {
            value = (PrimaryTarget as QWordNode).Write();
        } else if (PrimaryTarget is KeyedNode) {
            value = (PrimaryTarget as KeyedNode).Write();
        } else if (PrimaryTarget is NumberedNode) {
            value = (PrimaryTarget as NumberedNode).Write();
        } else if (PrimaryTarget is RankedNode) {
            value = (PrimaryTarget as RankedNode).Write();
        } else if (PrimaryTarget is ByteNode) {
            value = (PrimaryTarget as ByteNode).Write();
        } else if (PrimaryTarget is DimensionConstraint) {
            value = (PrimaryTarget as DimensionConstraint).Emit();
        } else if (PrimaryTarget is ShortNode) {
            value = (PrimaryTarget as ShortNode).Write();
        } else if (PrimaryTarget is LongNode) {
            value = (PrimaryTarget as LongNode).Write();
        } else if (PrimaryTarget is ProfilePlacement) {
            value = (PrimaryTarget as ProfilePlacement).WriteSummary();
        } else if (PrimaryTarget is ProfileModel) {
            value = (PrimaryTarget as ProfileModel).RunSolver(false);
        } else if (PrimaryTarget is ScriptedAsset) {
            value = (PrimaryTarget as ScriptedAsset).WriteSummary();
        } else if (PrimaryTarget is CountNode) {
            value = (PrimaryTarget as CountNode).Write();
        }

        string suffix;
        StreamWriter writer;
        string header = String.Empty;
        int headerId = GeometryExporter.WriteLabel(StringTable.Get(-908859204), ref header);
        writer = GeometryExporter.GetWriter();
        string line = string.Empty;
        writer.WriteLine(header);
        int lineId = GeometryExporter.WriteLabel(StringTable.Get(-908859191), ref line);
        // The second line is its label followed by text formatted from value and the header's
        // label id. The method returns this line's own label id, not value.
        suffix = string.Format(StringTable.Get(-908857561), value, headerId);
        line += suffix;
        writer.WriteLine(line);

        return lineId;
    }
}
