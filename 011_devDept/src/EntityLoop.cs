/*
 * Reads a loop entity made of a leading number, a delimited list of point references and trailing
 * fields, resolves the references to point data, and writes the loop back out. Reset advances one
 * stage per call: text to sequenceNumber, pointIds and isClosed, then ids to points. The list
 * constructor bypasses parsing and keeps the caller's list object, so later changes to that list
 * show up here. WriteEntry writes each point before the loop line that refers to them.
 */
using System;
using System.Collections.Generic;

	internal sealed class EntityLoop : Element2
    {
        private bool isClosed;
        private int sequenceNumber;
        private List<int> pointIds;
        private List<CartesianPointData> points;

        public EntityLoop()
        {
            sequenceNumber = -1;
            points = null;
            isClosed = false;
        }

        internal EntityLoop(int id, string desc, string type, Dictionary<int, Element2> elements, 
                                ref int val, bool stepDebug) : base(id, desc, type, elements, ref  val, stepDebug)
        {
            sequenceNumber = -1;
            pointIds = null;
            points = null;
            isClosed = false;
            Reset(elements, stepDebug);
        }
        public EntityLoop(int orientation, List<CartesianPointData> points)
        {
            sequenceNumber = orientation;
            this.points = points;
        }

        internal List<CartesianPointData> GetSegments()
        {
            return points;
        }
        internal bool IsClosed()
        {
            return isClosed;
        }
        internal int GetSequenceNumber()
        {
            return sequenceNumber;
        }

        internal override void Reset(Dictionary<int, Element2> elements, bool stepDebug)
        {
            Visited = false;

            switch (Kind)
            {
                case ParseState2.Unparsed:
                    string fulDesc = Text;
                    string orientation = string.Empty;

                    StepValueHelper.SplitTopLevelComma(ref fulDesc, ref orientation);
                    // On a failed parse int.TryParse still writes 0 into sequenceNumber, replacing
                    // the -1 set by the constructor.
                    int.TryParse(orientation, out sequenceNumber);                    

                    int intSt = fulDesc.IndexOf(StringResources.GetString(923163388));
                    int lstT = fulDesc.IndexOf(StringResources.GetString(923163380));

                    pointIds = new List<int> ();
                    // The list is the text between the first opening and first closing resource
                    // strings; each token loses its first character and parses as an id, or -1 if
                    // it does not parse.
                    string sub = fulDesc.Substring(intSt + 1, lstT - intSt - 1);
                    string str = string.Empty;
                    int tmp = -1;

                    int result;

                    while (sub.Length > 0)
                    {
                        StepValueHelper.SplitTopLevelComma(ref sub, ref str);
                        str = str.Trim();
                        str = str.Remove(0, 1);

                        if (int.TryParse(str, out tmp))
                        {
                            result = tmp;
                        }
                        else
                        {
                            result = -1;
                        }

                        pointIds.Add(result);
                    }

                    // Cutting through the closing delimiter leaves only the fields after the list,
                    // so the three splits below keep the third of them in tstr.
                    fulDesc = fulDesc.Remove(0, lstT + 1);
                    string tstr = string.Empty;
                    StepValueHelper.SplitTopLevelComma(ref fulDesc, ref tstr);
                    StepValueHelper.SplitTopLevelComma(ref fulDesc, ref tstr);
                    StepValueHelper.SplitTopLevelComma(ref fulDesc, ref tstr);
                    tstr = tstr.Trim();
                    
                    // isClosed is true only when that trimmed third field equals the resource
                    // string exactly.
                    if (tstr == StringResources.GetString(923167562))
                        isClosed = true;
                    else
                        isClosed = false;

                    Visited = false;
                    Kind = ParseState2.Parsed;
                    break;
                case ParseState2.Parsed:
                    points = new List<CartesianPointData>();

                    for (int i = 0; i < pointIds.Count; i++)
                    {
                        int index = pointIds[i];
                        CartesianPointData psVertex = Element2.Find(index, elements) as CartesianPointData;
                        // Unlike CurveGroup, an id that does not resolve adds a null entry,
                        // keeping points aligned one-to-one with pointIds.
                        points.Add(psVertex);
                    }

                    // Resolution only needs a non-empty list, so a loop holding null entries can
                    // still reach Resolved.
                    if (points.Count > 0)
                    {
                        Visited = true;
                        Kind = ParseState2.Resolved;
                    }
                    break;
                case ParseState2.Resolved:
                    Visited = true;
                    break;
                default:
                    break;
            }
        }

        internal int WriteEntry(StepExporter owriter)
        {
            // The sequence number, not the element id, is written as the first field.
            string id = Convert.ToString(sequenceNumber);

            string statements = string.Empty;
            // Every entry in points must be non-null here, since GetPoint is called on each one
            // while writing it.
            AppendPointReferences(ref statements, owriter);

            string descr = StringResources.GetString(923168371);
            string first = StringResources.GetString(923168351);
            string second = StringResources.GetString(923168351);

            string t_str = string.Empty;
            int ret = owriter.WriteEntity(StringResources.GetString(923144533), ref t_str);

            string s = string.Empty;
            // The format gets the sequence number, the reference list and three resource strings,
            // the last two identical.
            s = string.Format(StringResources.GetString(923144503), id, statements, descr, first, second);

            t_str += s;
            t_str += StringResources.GetString(923167892);
            owriter.GetWriter().WriteLine(t_str);
            return ret;
        }
        private void AppendPointReferences(ref string str, StepExporter owriter)
        {
            List<int> vertexIndex = new List<int>();
            int numV = points.Count;
            for (int i = 0; i < numV; i++)
            { 
                int sV = CartesianPointData.Write(points[i].GetPoint(), owriter);
                vertexIndex.Add(sV);
            }

            string data = string.Empty;
            StepValueHelper.AppendEntityReferences(vertexIndex, ref data);
            str += data;
        }
    }
