/*
 * Holds a record made of two integers, a grid of CoordinateSet references, a form string and three
 * flags, parsed lazily from the text body of a cached node. Resolve works as a small state
 * machine. The first call on an unparsed node splits the body into fields and integer ids, a later
 * call looks those ids up in the registry, and a resolved node simply stays active. Serialize goes
 * the other way: it exports each point and writes one labelled line through GeometryExporter.
 */
namespace devDept.Eyeshot.Milling {
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using devDept.Geometry;
    using devDept.Graphics;
    using devDept.Eyeshot;
    using devDept.Eyeshot.Milling;

    internal sealed class GroupedIndexRecord : CachedNode
    {
        /// <summary>
        /// Ids parsed from the body, kept between the parse step and the lookup step of Resolve.
        /// </summary>
        private List<List<int>> idGroups;
        private string formText;
        private bool firstFlag;
        private bool secondFlag;
        private bool thirdFlag;
        /// <summary>
        /// Rows of resolved items, one list per id group. They are filled by the lookup step of
        /// Resolve or by the public constructor.
        /// </summary>
        private List<List<CoordinateSet>> itemGroups;
        /// <summary>
        /// -1 until set or parsed, and stays -1 when the field is not an integer.
        /// </summary>
        private int indexA = -1;
        private int indexB = -1;

        internal GroupedIndexRecord()
        {
        }

        /// <summary>
        /// Runs a single Resolve step at construction.
        /// </summary>
        internal GroupedIndexRecord(int id, string type, string body, Hashtable registry) : base(id, type, body, registry)
        {
            this.Resolve();
        }

        public GroupedIndexRecord(int indexA, int indexB, List<List<CoordinateSet>> itemGroups)
        {
            this.SetIndexA(indexA);
            this.SetIndexB(indexB);
            this.SetItemGroups(itemGroups);
        }

        internal int GetIndexA()
        {
            return this.indexA;
        }

        internal void SetIndexA(int value)
        {
            this.indexA = value;
        }

        internal int GetIndexB()
        {
            return this.indexB;
        }

        internal void SetIndexB(int value)
        {
            this.indexB = value;
        }

        internal List<List<CoordinateSet>> GetItemGroups()
        {
            return this.itemGroups;
        }

        internal void SetItemGroups(List<List<CoordinateSet>> value)
        {
            this.itemGroups = value;
        }

        internal override void Resolve()
        {
            // Cleared first, so the node reads as inactive unless a branch below sets it again.
            IsActive = false;
            switch (this.Kind)
            {
                default:
                    return;
                case ParseState2.Unparsed:
                    {
                        string body = Body;
                        string field = string.Empty;
                        // Each SplitFirstField call takes the leading field off body, so the
                        // fields are read strictly in order.
                        ArgumentText.SplitFirstField(ref body, ref field);
                        int value;
                        if (Int32.TryParse(field, out value))
                        {
                            this.indexA = value;
                        }

                        ArgumentText.SplitFirstField(ref body, ref field);
                        if (Int32.TryParse(field, out value))
                        {
                            this.indexB = value;
                        }

                        int open = body.IndexOf(StringTable.Get(-908939393));
                        int end = body.IndexOf(StringTable.Get(-908957491));
                        // When the first end marker is absent, a second marker bounds the group
                        // section instead.
                        if (end < 0)
                        {
                            end = body.IndexOf(StringTable.Get(-908884340));
                        }

                        this.idGroups = new List<List<int>>();
                        // The section starts just after the opening marker and includes the end
                        // marker's character.
                        string groups = body.Substring(open + 1, end - open);
                        string item = string.Empty;
                        int id = -1;
                        while (groups.Length > 0)
                        {
                            int groupStart = groups.IndexOf(StringTable.Get(-908939393));
                            int groupEnd = groups.IndexOf(StringTable.Get(-908939401));
                            List<int> group = new List<int>();
                            // Text between the first group-open marker and the first group-close
                            // marker in what is left of the section.
                            string members = groups.Substring(groupStart + 1, groupEnd - groupStart - 1);
                            while (members.Length > 0)
                            {
                                ArgumentText.SplitFirstField(ref members, ref item);
                                item = item.Trim();
                                // Drops the first character of each trimmed member. A remainder
                                // that is not an integer is stored as -1, so one bad id does not
                                // stop parsing.
                                item = item.Remove(0, 1);
                                group.Add(Int32.TryParse(item, out id) ? id : -1);
                            }

                            this.idGroups.Add(group);
                            int consumed = groups.IndexOf(StringTable.Get(-908939401));
                            // Removes everything up to and including the first group-close marker,
                            // so the next pass sees the next group.
                            groups = groups.Remove(0, consumed + 1);
                        }

                        // Drops the first end + 3 characters, leaving the fields that follow the
                        // group section.
                        body = body.Remove(0, end + 3);
                        ArgumentText.SplitFirstField(ref body, ref field);
                        this.formText = field;
                        ArgumentText.SplitFirstField(ref body, ref field);
                        // Each flag is true only when its field exactly equals the same table
                        // string.
                        this.firstFlag = field == StringTable.Get(-908953456);
                        ArgumentText.SplitFirstField(ref body, ref field);
                        this.secondFlag = field == StringTable.Get(-908953456);
                        ArgumentText.SplitFirstField(ref body, ref field);
                        this.thirdFlag = field == StringTable.Get(-908953456);
                        this.IsActive = false;
                        // Parsing stops here, and the ids are not looked up until Resolve runs
                        // again.
                        this.Kind = ParseState2.Parsed;
                        return;
                    }

                case ParseState2.Parsed:
                    {
                        this.itemGroups = new List<List<CoordinateSet>>();
                        for (int i = 0; i < this.idGroups.Count; i++)
                        {
                            List<int> ids = this.idGroups[i];
                            List<CoordinateSet> items = new List<CoordinateSet>();
                            for (int j = 0; j < ids.Count; j++)
                            {
                                // An id whose registry object is not a CoordinateSet is stored as
                                // null, which keeps the positions in the row intact.
                                CoordinateSet resolved = this.FindById(ids[j], this.Registry) as CoordinateSet;
                                items.Add(resolved);
                            }

                            this.itemGroups.Add(items);
                        }

                        // With no groups the node stays Parsed and inactive, so the lookup runs
                        // again on the next call.
                        if (this.itemGroups.Count > 0)
                        {
                            this.IsActive = true;
                            this.Kind = ParseState2.Resolved;
                            return;
                        }

                        break;
                    }

                case ParseState2.Resolved:
                    {
                        this.IsActive = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Requires at least one row, because the column count comes from the first row and is used
        /// for every row. Each point is exported before this line is written. The form and the
        /// three flags are written as table constants, not taken from the parsed fields. Returns
        /// the label id from WriteLabel.
        /// </summary>
        internal int Serialize()
        {
            string header = Convert.ToString(this.indexA) + StringTable.Get(-908930337) + Convert.ToString(this.indexB) + StringTable.Get(-908930337);
            List<List<int>> ids = new List<List<int>>();
            int rowCount = this.itemGroups.Count;
            int columnCount = this.itemGroups[0].Count;
            for (int row = 0; row < rowCount; row++)
            {
                List<int> rowIds = new List<int>();
                for (int column = 0; column < columnCount; column++)
                {
                    rowIds.Add(CoordinateSet.Export(this.itemGroups[row][column].GetPoint()));
                }

                ids.Add(rowIds);
            }

            string lists = string.Empty;
            ArgumentText.AppendNestedLists(ids, ref lists);
            string form = StringTable.Get(-908881263);
            string first = StringTable.Get(-908881153);
            string second = StringTable.Get(-908881153);
            string third = StringTable.Get(-908881153);
            string line = string.Empty;
            int id = GeometryExporter.WriteLabel(StringTable.Get(-908881166), ref line);
            line += header;
            line += lists;
            line += form;
            line += first;
            line += second;
            line += third;
            line += StringTable.Get(-908979082);
            GeometryExporter.GetWriter().WriteLine(line);
            return id;
        }
    }
}
