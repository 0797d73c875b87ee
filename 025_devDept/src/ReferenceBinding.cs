/*
 * Holds a parsed record that links a target record to a StepDirectionEntity, each named by an
 * integer index. Each ClearDirty call advances one stage: it parses both indices from the
 * expression, then looks them up in the record dictionary, and the record counts as resolved only
 * when both are found. LogResult first writes both referenced entities to get their numbers, then
 * writes its own line built from those numbers.
 */
using System;
using System.Collections.Generic;

    internal sealed class ReferenceBinding : ParsedRecord {
        private int firstIndex;
        private int secondIndex;
        internal ParsedRecord target;
        internal StepDirectionEntity sizeProvider;
        /// <summary>
        /// Both indices start at -1, but if a token fails to parse, TryParse sets that index to 0.
        /// </summary>
        internal ReferenceBinding(int index, string typeName, string expression, Dictionary<int, ParsedRecord> records, ref int position, bool resolve) : base(index, typeName, expression, records, ref position, resolve) {
            this.firstIndex = -1;
            this.secondIndex = -1;
            this.target = null;
            this.sizeProvider = null;
            // This one call only advances a single stage, so a freshly parsed record is still
            // unresolved until ClearDirty runs again.
            this.ClearDirty(records, resolve);
        }
        /// <summary>
        /// Sets both references directly and skips parsing; the index fields keep their default of
        /// 0.
        /// </summary>
        public ReferenceBinding(Edge2 source, StepDirectionEntity entity) {
            this.target = source.mpn; this.sizeProvider = entity;
        }
        internal override void ClearDirty(Dictionary<int, ParsedRecord> records, bool resolve) {
            this.IsDirty = false;
            switch (this.Kind) {
                case ParseState.Unparsed: {
                        string s = this.Expression;
                        string t = string.Empty;
                        // Each yeq call gives the next token in t. After trimming, its first
                        // character is dropped, so a token "#12" would yield 12.
                        TextScanner.yeq(ref s, ref t);
                        t = t.Trim();
                        t = t.Remove(0, 1);
                        int.TryParse(t, out firstIndex);
                        TextScanner.yeq(ref s, ref t);
                        t = t.Trim();
                        t = t.Remove(0, 1);
                        int.TryParse(t, out secondIndex);
                        this.IsDirty = false;
                        this.Kind = ParseState.Parsed;
                        return;
                    }
                case ParseState.Parsed: {
                        target = this.FindByIndex(firstIndex, records);
                        // A record of any other type comes back from the as cast as null, which
                        // keeps the state at Parsed so a later call retries.
                        sizeProvider = this.FindByIndex(secondIndex, records) as StepDirectionEntity;
                        // IsDirty becomes true only when both references are found.
                        if (target != null && sizeProvider != null) {
                            this.IsDirty = true;
                            this.Kind = ParseState.Resolved;
                        }
                        return;
                    }
                case ParseState.Resolved: {
                        this.IsDirty = true;
                        return;
                    }
            }
        }
        internal int LogResult(StepExporter session) {
            int ver1 = -1, ver2 = -1;
            // Only the first matching type chooses the write call. A target of none of these
            // types, or a null target, leaves ver1 at -1, and the line is still written.
            if (this.target is LeafNodeE) {
                ver1 = (this.target as LeafNodeE).tlz(session);
            } else if (this.target is AngleDimension) {
                ver1 = (this.target as AngleDimension).adhu(session);
            } else if (this.target is PointDimension) {
                ver1 = (this.target as PointDimension).nxm(session);
            } else if (this.target is LeafNodeC) {
                ver1 = (this.target as LeafNodeC).kwg(session);
            } else if (this.target is CurveDimension) {
                ver1 = (this.target as CurveDimension).nej(session, false);
            } else if (this.target is LeafNodeD) {
                ver1 = (this.target as LeafNodeD).adbz(session);
            } else if (this.target is PlaneRecord) {
                ver1 = (this.target as PlaneRecord).WriteRecord(session);
            } else if (this.target is BlockDimension) {
                ver1 = (this.target as BlockDimension).qbv(session);
            } else if (this.target is DimensionEntry) {
                ver1 = (this.target as DimensionEntry).WriteCommand(session);
            }
            // A missing size provider leaves ver2 at -1.
            if (this.sizeProvider != null) {
                ver2 = this.sizeProvider.WriteEntity(session);
            }
            string s = string.Empty;
            // This entity's number is taken only after both referenced entities are written.
            // WriteEntity fills s with the line's prefix, and the formatted references are
            // appended before the line is written.
            int num = session.WriteEntity(StringLookup.GetString(1159838247), ref s);
            string txt = string.Format(StringLookup.GetString(1159838274), ver1, ver2);
            s += txt;
            session.GetWriter().WriteLine(s);
            return num;
        }
    }
