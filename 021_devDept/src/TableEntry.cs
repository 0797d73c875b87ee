using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;

    internal sealed class TableEntry : Element2
    {
        private List<List<int>> pointIds;

        private string formText;

        private bool firstFlag;

        private bool secondFlag;

        private bool thirdFlag;

        private List<int> spareIndicesA;

        private List<int> spareIndicesB;

        private List<List<ControlPoint>> groups;

        private int indexX = -1;

        private int indexY = -1;

        internal TableEntry()
        {
            return;
        }

        internal TableEntry(int id, string name, string text, Hashtable table)
                : base(id, name, text, table)
        {
            this.ResolveState();
            return;
        }

        public TableEntry(int indexX, int indexY, List<List<ControlPoint>> groups)
        {
            this.SetIndexX(indexX);
            this.SetIndexY(indexY);
            this.SetGroups(groups);
            return;
        }

        internal int GetIndexX()
        {
            return this.indexX;
        }

        internal void SetIndexX(int value)
        {
            this.indexX = value;
            return;
        }

        internal int GetIndexY()
        {
            return this.indexY;
        }

        internal void SetIndexY(int value)
        {
            this.indexY = value;
            return;
        }

        internal List<List<ControlPoint>> GetGroups()
        {
            return this.groups;
        }

        internal void SetGroups(List<List<ControlPoint>> value)
        {
            this.groups = value;
            return;
        }

        /// <summary>
        /// Moves through three stages. Unparsed reads the text into ids, Parsed resolves the ids to
        /// points, and Resolved only marks the entry as ready. A Parsed entry with no groups stays
        /// in Parsed.
        /// </summary>
        internal override void ResolveState()
        {

            this.lpw = false;
            switch (this.lpr)
            {
                case ParseState.Unparsed:
                {
                    string remaining = this.lpv;
                    string token = string.Empty;
                    ValueTextHelper.SplitTopLevelComma(ref remaining, ref token);
                    int parsed;
                    if (int.TryParse(token, out parsed))
                    {
                        this.indexX = parsed;
                    }

                    ValueTextHelper.SplitTopLevelComma(ref remaining, ref token);
                    if (int.TryParse(token, out parsed))
                    {
                        this.indexY = parsed;
                    }

                    int listStart = remaining.IndexOf("(");
                    // The list ends at "))", or at ");" if "))" is absent. Removing listEnd + 3
                    // characters also drops the closing characters and the comma that follows.
                    int listEnd = remaining.IndexOf("))");
                    if (listEnd < 0)
                    {
                        listEnd = remaining.IndexOf(");");
                    }

                    this.pointIds = new List<List<int>>();
                    string groupsText = remaining.Substring(listStart + 1, listEnd - listStart);
                    string item = string.Empty;
                    while (groupsText.Length > 0)
                    {
                        int open = groupsText.IndexOf("(");
                        int close = groupsText.IndexOf(")");
                        List<int> group = new List<int>();
                        string groupText = groupsText.Substring(open + 1, close - open - 1);
                        while (groupText.Length > 0)
                        {
                            int id;
                            int parsedId;
                            
                            ValueTextHelper.SplitTopLevelComma(ref groupText, ref item);
                            item = item.Trim();
                            // Removes the first character of each trimmed item before parsing. A
                            // value that cannot be parsed is stored as -1.
                            item = item.Remove(0, 1);
                            if (int.TryParse(item, out parsedId))
                            {
                                id = parsedId;
                            }
                            else
                            {
                                id = -1;
                            }

                            group.Add(id);
                        }

                        this.pointIds.Add(group);
                        int groupEnd = groupsText.IndexOf(")");
                        // Drops the group just read, through its ')', before the next one is
                        // searched for.
                        groupsText = groupsText.Remove(0, groupEnd + 1);
                    }

                    remaining = remaining.Remove(0, listEnd + 3);
                    
                    ValueTextHelper.SplitTopLevelComma(ref remaining, ref token);
                    this.formText = token;
                    
                    ValueTextHelper.SplitTopLevelComma(ref remaining, ref token);
                    // Only the exact token "T" sets a flag. Any other token clears it.
                    if (token == "T")
                    {
                        this.firstFlag = true;
                    }
                    else
                    {
                        this.firstFlag = false;
                    }

                    ValueTextHelper.SplitTopLevelComma(ref remaining, ref token);
                    if (token == "T")
                    {
                        this.secondFlag = true;
                    }
                    else
                    {
                        this.secondFlag = false;
                    }

                    ValueTextHelper.SplitTopLevelComma(ref remaining, ref token);
                    if (token == "T")
                    {
                        this.thirdFlag = true;
                    }
                    else
                    {
                        this.thirdFlag = false;
                    }

                    this.lpw = false;
                    this.lpr = ParseState.Parsed;
                    break;
                }

                case ParseState.Parsed:
                {
                    this.groups = new List<List<ControlPoint>>();
                    int groupIndex = 0;
                    while (groupIndex < this.pointIds.Count)
                    {
                        List<int> ids = this.pointIds[groupIndex];
                        List<ControlPoint> points = new List<ControlPoint>();
                        int pointIndex = 0;
                        while (pointIndex < ids.Count)
                        {
                            int id = ids[pointIndex];
                            ControlPoint point = this.lqf(id, this.lpx) as ControlPoint;
                            points.Add(point);
                            pointIndex++;
                        }

                        this.groups.Add(points);
                        groupIndex++;
                    }

                    if (this.groups.Count > 0)
                    {
                        this.lpw = true;
                        this.lpr = ParseState.Resolved;
                    }

                    break;
                }

                case ParseState.Resolved:
                {
                    this.lpw = true;
                    break;
                }
            }

            return;
        }

        /// <summary>
        /// Every group is written with as many points as the first group, so the groups must be
        /// non-empty and all the same length.
        /// </summary>
        internal int WriteRecord()
        {

            string indices = Convert.ToString(this.indexX) + "," + Convert.ToString(this.indexY) + ",";
            string pointsText = string.Empty;
            List<List<int>> idGroups = new List<List<int>>();
            int groupCount = this.groups.Count;
            int pointCount = this.groups[0].Count;
            int groupIndex = 0;
            while (groupIndex < groupCount)
            {
                List<int> ids = new List<int>();
                int pointIndex = 0;
                while (pointIndex < pointCount)
                {
                    int id = ControlPoint.jou(this.groups[groupIndex][pointIndex].jos());
                    ids.Add(id);
                    pointIndex++;
                }

                idGroups.Add(ids);
                groupIndex++;
            }

            string nestedText = string.Empty;
            
            ValueTextHelper.AppendNestedIntList(idGroups, ref nestedText);
            pointsText = pointsText + nestedText;
            string tail = "(,,,)," + "(,,,)," + "(,,,);";
            string first = "(";
            string second = string.Empty;
            second = "(";
            string third = string.Empty;
            third = "(";
            string fourth = string.Empty;
            fourth = "(";
            string record = string.Empty;
            int recordId = ModelExporter.BeginRecord("\'\' IFCCARTESIANPOINT", ref record);
            record = record + indices;
            record = record + pointsText;
            record = record + tail;
            record = record + first;
            record = record + second;
            record = record + third;
            record = record + fourth;
            record = record + ValueTextHelper.DefaultText;
            ModelExporter.GetOutput().WriteLine(record);
            return recordId;
            
        }
    }
