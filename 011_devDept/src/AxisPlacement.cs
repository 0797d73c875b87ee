/*
 * Reads an axis placement from its entity text as one point id and one direction id, links those
 * ids to loaded point and vector elements, and writes a placement back out. Reset advances one
 * stage per call: Unparsed text becomes the two ids, Parsed ids become the Point and Direction
 * objects, and Resolved only marks the element visited. The constructor runs the first stage, so a
 * later Reset call is needed to link the ids. The array constructor skips parsing and wraps the
 * given coordinates directly.
 */
using System;
using System.Collections.Generic;
using StepTranslator;

	internal sealed class AxisPlacement : Element2
    {
        internal CartesianPointData Point;
        internal Vector3Record Direction;

        /// <summary>
        /// Both ids stay -1 until parsed, and also when a token does not parse as an integer.
        /// </summary>
        private int pointId;
		private int directionId;

        internal AxisPlacement(int id, string desc, string type, Dictionary<int, Element2> elements, 
                                ref int val, bool stepDebug) : base(id, desc, type, elements, ref val, stepDebug)
        {
            directionId = -1;
            pointId = -1;
            Reset(elements, stepDebug);
        }

		internal AxisPlacement(double[] T1, double[] k)
        {
            Point = new CartesianPointData(T1);
            Direction = new Vector3Record(k);
        }

		internal override void Reset(Dictionary<int, Element2> elements, bool stepDebug)
        {
            Visited = false;

            switch (Kind)
            {
                case ParseState2.Unparsed:
                    string fullDesc = Text;

                    // Drops leading characters one at a time until this resource string no longer
                    // occurs anywhere in the text, then removes every occurrence of the second
                    // resource string, leaving the bare comma-separated fields.
                    int iF = fullDesc.IndexOf(StringResources.GetString(923163388));
                    while(iF>-1)
                    {
                        fullDesc = fullDesc.Remove(0, 1);
                        iF = fullDesc.IndexOf(StringResources.GetString(923163388));
                    }
                    iF = fullDesc.IndexOf(StringResources.GetString(923163380));
                    while (iF > -1)
                    {
                        fullDesc = fullDesc.Remove(iF, 1);
                        iF = fullDesc.IndexOf(StringResources.GetString(923163380));
                    }

                    string str = string.Empty;

                    // Each field is taken off the front of fullDesc, and the trimmed token loses
                    // its first character so only the numeric id is left to parse.
                    StepValueHelper.SplitTopLevelComma(ref fullDesc, ref str);
                    str = str.Trim();
                    str = str.Remove(0, 1);
                    int val;

                    if (!int.TryParse(str, out val))
                        pointId = -1;
                    else
                        pointId = val;

                    StepValueHelper.SplitTopLevelComma(ref fullDesc, ref str);
                    str = str.Trim();
                    str = str.Remove(0, 1);

                    if (!int.TryParse(str, out val))
                        directionId = -1;
                    else
                        directionId = val;

                    Visited = false;
                    Kind = ParseState2.Parsed;
                    break;
                case ParseState2.Parsed:
                    Point = Element2.Find(pointId, elements) as CartesianPointData;
                    Direction = Element2.Find(directionId, elements) as Vector3Record;

                    // A missing direction becomes a zero vector, so only a missing point keeps the
                    // placement in Parsed for a later retry.
                    if (Direction == null)
                        Direction = new Vector3Record(new double[3]);

                    if (Point != null && Direction != null)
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

        internal int WriteEntity(StepExporter owriter)
        {
            double[] PosOnCur = Point.GetPoint();
            double[] vD = Direction.components;
            // The point and direction lines are written before the placement line, so the
            // placement can refer to their ids; these locals shadow the parsed id fields.
            int pointId = CartesianPointData.Write(PosOnCur, owriter);
            int directionId = 0;
            WriteDirection(vD, ref directionId, owriter);

            string t_str = string.Empty;
            // ret from the exporter's WriteEntity is returned unchanged to the caller.
            int ret = owriter.WriteEntity(StringResources.GetString(923146257), ref t_str);

            System.Collections.Generic.List<int> refl = new System.Collections.Generic.List<int>();
            refl.Add(pointId);
            refl.Add(directionId);
            string str = string.Empty;
            StepValueHelper.AppendEntityReferences(refl, ref str);

            // Removes the first and last character that AppendEntityReferences wraps around the
            // list, so only the two references go into the line.
            str = str.Remove(0, 1);
            str = str.Remove(str.Length - 1, 1);

            t_str += str;
            t_str += StringResources.GetString(923167892);
            owriter.GetWriter().WriteLine(t_str);

            return ret;
        }

		private void WriteDirection(double[] D, ref int directionId, StepExporter wh)
        {
			double x = D[0];
			double y = D[1];
			double z = D[2];
			// Takes a fresh id before writing, so directionId is the id of the direction line that
			// follows.
			directionId = wh.NextId();

			string str = string.Format(StringResources.GetString(923146206), directionId, x.ToStringStep(), y.ToStringStep(), z.ToStringStep());
			wh.GetWriter().WriteLine(str);
		}
	}
