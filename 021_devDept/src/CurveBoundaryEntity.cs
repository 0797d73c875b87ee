using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;

    internal sealed class CurveBoundaryEntity : EntityBase
    {
        public int PatternIndex;

        private int firstHeader;

        private int secondHeader;

        private EntityBase[] endEntities;

        private EntityBase[] startEntities;

        private int[] innerIndices;

        private int[] lengths;

        private int[] pointIndices;

        public CurveBoundaryEntity(int patternIndex, EntityBase[] endEntities, EntityBase[] startEntities, string layer)
                : base("fbabbfb3-e3d1-4920-8d2d-e3340949fd20", false, layer, System.Drawing.Color.Black)
        {
            this.PatternIndex = patternIndex;
            this.endEntities = endEntities;
            this.startEntities = startEntities;
            this.fdd = 141;
            this.fde = "a41060db-eee6-4d09-8295-ea09a0c8b1bd";
            return;
        }

        public CurveBoundaryEntity(int id, int first, int second, int third, bool firstOption, bool secondOption, int kind)
                : base(id, first, second, third, firstOption, secondOption, kind)
        {
            return;
        }

        public int[] GetInnerIndices()
        {
            return this.innerIndices;
        }

        public int[] GetPointIndices()
        {
            return this.pointIndices;
        }

        public int[] GetLengths()
        {
            return this.lengths;
        }

        public override void __n0cafad94c324dcc8ae5fb022(ref int nextId, string layer)
        {

            base.__n0cafad94c324dcc8ae5fb022(ref nextId, layer);
            // Start and end entities are added in turn, so fdh holds pairs (start, end). The write
            // step reads them back at indices 2i and 2i+1. The two arrays must have the same
            // length.
            for (int index = 0; index < this.startEntities.Length; index++)
            {
                EntityBase start = this.startEntities[index];
                start.fel(ref nextId);
                this.fdh.Add(start);
                EntityBase end = this.endEntities[index];
                end.fel(ref nextId);
                this.fdh.Add(end);
            }

            return;

        }

        public override void __naa05eddb6fd2209db336fa15(Dictionary<string, int> lookup)
        {

            base.__naa05eddb6fd2209db336fa15(lookup);
            int count = this.endEntities.Length;
            // Each entry is written as the start id, 1, 1, and the end id. The last entry ends
            // with ';'.
            this.fer(1, ',');
            this.fer(2, ',');
            this.fer(this.PatternIndex, ',');
            this.fer(count, ',');

            for (int index = 0; index < count; index++)
            {
                EntityBase start = this.fdh[index * 2];
                this.fer(start.fdx(), ',');
                this.fer(1, ',');
                this.fer(1, ',');
                EntityBase end = this.fdh[index * 2 + 1];
                if (index == count - 1)
                {
                    this.fer(end.fdx(), ';');
                }
                else
                {
                    this.fer(end.fdx(), ',');
                }
            }

            return;
        }

        public override void ParseFields(string line, List<EntityBase> entities)
        {

            string[] fields = EntityBase.few(line);
            this.firstHeader = StringUtility.ParseCount(fields[1]);
            this.secondHeader = StringUtility.ParseCount(fields[2]);
            this.PatternIndex = StringUtility.ParseCount(fields[3]);
            this.fdv(this.PatternIndex, entities);
            int count = StringUtility.ParseCount(fields[4]);
            this.pointIndices = new int[count];
            this.lengths = new int[count];
            List<int> inner = new List<int>();

            // After four header fields, each entry is a point, a length, an inner count, and that
            // many references. For example, "p,l,2,a,b" moves the position on by 5.
            int position = 5;
            for (int index = 0; index < count; index++)
            {
                this.pointIndices[index] = StringUtility.ParseCount(fields[position]);
                this.fdv(this.pointIndices[index], entities);
                this.lengths[index] = StringUtility.ParseCount(fields[position + 1]);
                int innerCount = StringUtility.ParseCount(fields[position + 2]);
                position = position + 3;
                for (int innerIndex = 0; innerIndex < innerCount; innerIndex++)
                {
                    int reference = StringUtility.ParseCount(fields[position + innerIndex]);
                    inner.Add(reference);
                    this.fdv(reference, entities);
                    position = position + 1;
                }

                this.fdv(this.pointIndices[index], entities);
            }

            this.innerIndices = inner.ToArray();
            return;
            
        }
    }
