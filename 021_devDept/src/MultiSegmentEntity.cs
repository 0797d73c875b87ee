using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;

    internal sealed class MultiSegmentEntity : EntityBase
    {
        public asi[] Segments;

        private EntityBase[] parts;

        public MultiSegmentEntity(asi[] segments, EntityBase[] parts, string layer)
                : base(StringResolver.Lookup(966157161), false, layer, System.Drawing.Color.Black)
        {
            this.Segments = segments;
            this.parts = parts;
            this.fdd = 504;
            this.fde = "238e3c3a-4c0a-4b7b-a7d7-fe07e25c86f1";
            return;
        }

        public MultiSegmentEntity(int id, int kind)
                : base(id, 0, 0, 0, false, true, kind)
        {
            return;
        }

        /// <summary>
        /// Sets mnj and mnl of every segment to the same value.
        /// </summary>
        public void SetSegmentValue(int value)
        {

            for (int index = 0; index < this.Segments.Length; index++)
            {
                this.Segments[index].mnj = value;
                this.Segments[index].mnl = value;
            }

            return;
        }

        public override void __n0cafad94c324dcc8ae5fb022(ref int nextId, string layer)
        {

            for (int index = 0; index < this.parts.Length; index++)
            {
                EntityBase part = this.parts[index];
                part.__n0cafad94c324dcc8ae5fb022(ref nextId, layer);
                // Each segment's mni is set after the part's own children are numbered and before
                // the part itself gets its id, so it equals the id the part is given.
                this.Segments[index].mni = nextId;
                part.fel(ref nextId);
                part.fdt("fbabbfb3-e3d1-4920-8d2d-e3340949fd20");
                this.fdh.Add(part);
            }

            return;
        }

        /// <summary>
        /// Writes the count and then five fields per segment, ending the last with ';'. At least
        /// one segment is required.
        /// </summary>
        public override void __naa05eddb6fd2209db336fa15(Dictionary<string, int> lookup)
        {

            base.__naa05eddb6fd2209db336fa15(lookup);
            int count = this.Segments.Length;
            this.fer(count, ',');
            for (int index = 0; index < count - 1; index++)
            {
                asi segment = this.Segments[index];
                this.fer(segment.mni, ',');
                this.fer(segment.mnj, ',');
                this.fer(segment.mnk, ',');
                this.fer(segment.mnl, ',');
                this.fer(segment.mnm, ',');
            }

            asi last = this.Segments[count - 1];
            this.fer(last.mni, ',');
            this.fer(last.mnj, ',');
            this.fer(last.mnk, ',');
            this.fer(last.mnl, ',');
            this.fer(last.mnm, ';');
            return;
            
        }

        public override void ParseFields(string line, List<EntityBase> entities)
        {

            string[] fields = EntityBase.few(line);
            int count = StringUtility.ParseCount(fields[1]);
            this.Segments = new asi[count];

            for (int index = 0; index < count; index++)
            {
                // Segment i starts at field 2 + i*5. For example, a count of 2 uses fields 2 to
                // 11.
                this.Segments[index].mni = StringUtility.ParseCount(fields[2 + index * 5]);
                this.fdv(this.Segments[index].mni, entities);
                this.Segments[index].mnj = StringUtility.ParseCount(fields[index * 5 + 3]);
                this.Segments[index].mnk = StringUtility.ParseCount(fields[index * 5 + 4]);
                this.Segments[index].mnl = StringUtility.ParseCount(fields[index * 5 + 5]);
                this.Segments[index].mnm = StringUtility.ParseCount(fields[index * 5 + 6]);
            }

            return;
        }
    }
