/*
 * Holds a group entity that lists member ids, resolves them to ReferenceList2 groups, and passes
 * its three Coordinates values and Label down to the CompositeStepEntity members those lists name.
 * Reset moves Unparsed to Parsed by reading the ids and Parsed to Resolved by looking them up;
 * Initialize and AssignStorage then walk every id of every list in Groups. Before the Parsed stage
 * runs, Groups is null and both walkers do nothing.
 */
using System;
using System.Collections.Generic;

	internal sealed class CurveGroup : Element2
    {
        private List<int> memberIds;
		internal List<ReferenceList2> Groups;

        public CurveGroup(int id, string desc, string type, Dictionary<int, Element2> elements, 
                                ref int val, bool stepDebug) : base(id, desc, type, elements, ref val, stepDebug)
        {
            memberIds = null;
            Reset(elements, stepDebug);
        }

		public void ReadValues(ref double[] col, ref string layer)
        {
			// When Initialize has not run, col and layer are left as the caller passed them; col
			// needs at least three slots.
			if (Coordinates != null)
            {
				col[0] = Coordinates[0];
				col[1] = Coordinates[1];
				col[2] = Coordinates[2];
				layer = Label;
			}
		}

		public List<int> GetIndices()
        {
			return memberIds;
		}

        internal override void Reset(Dictionary<int, Element2> elements, bool stepDebug)
        {
            Visited = false;

            switch (Kind)
            {
                case ParseState2.Unparsed:
                    string fulDesc = Text;

                    int intSt = fulDesc.IndexOf(StringResources.GetString(923163388));
                    int lstT = fulDesc.IndexOf(StringResources.GetString(923163380));

                    memberIds = new List<int>();
                    // Takes the text between the first occurrence of the opening resource string
                    // and the first occurrence of the closing one as the id list.
                    string sub = fulDesc.Substring(intSt + 1, lstT - intSt - 1);
                    string str = string.Empty;
                    int tmp = -1;

                    int result;

                    while (sub.Length > 0)
                    {
                        StepValueHelper.SplitTopLevelComma(ref sub, ref str);
                        str = str.Trim();
                        // Drops the token's first character so only the numeric id remains; a
                        // non-numeric id is kept as -1, so the list holds one entry per token.
                        str = str.Remove(0, 1);

                        if (int.TryParse(str, out tmp))
                        {
                            result = tmp;
                        }
                        else
                        {
                            result = -1;
                        }

                        memberIds.Add(result);
                    }
                     
                    Visited = false;
                    Kind = ParseState2.Parsed;
                    break;
                case ParseState2.Parsed:

                     Groups = new List<ReferenceList2>();

                     for (int i = 0; i < memberIds.Count; i++)
                     {
                         int index = memberIds[i];
                         // Ids that do not resolve to a ReferenceList2 are skipped; with none
                         // found the group stays Parsed and the next Reset retries.
                         ReferenceList2 outputElement = Element2.Find(index, elements) as ReferenceList2;

                         if (outputElement != null)
                             Groups.Add(outputElement);
                     }

                     if (Groups.Count > 0)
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

        internal override void Initialize(double[] col, string layer, Dictionary<int, Element2> elements)
        {
			IsLoaded = true;
			Coordinates = new double[3];
			Coordinates[0] = col[0];
			Coordinates[1] = col[1];
			Coordinates[2] = col[2];
			Label = layer;
			if (Groups != null)
            {
				foreach (ReferenceList2 item in Groups)
                {
					foreach (int id in item.GetIds())
                    {
						// The dictionary indexer throws KeyNotFoundException for an id that was
						// never loaded; the null check covers only stored null entries.
						Element2 element = elements[id];
                       if (element != null)
                        {
							CompositeStepEntity composite = element as CompositeStepEntity;
							bool flag = false;
							// A member whose three values are all something other than -1 keeps
							// them; any -1 component means it has none yet, so it takes the
							// group's values and label.
							if (composite != null && composite.Coordinates[0] != -1.0 && composite.Coordinates[1] != -1.0 && composite.Coordinates[2] != -1.0)
								flag = true;
							if (composite != null && !flag)
								composite.Initialize(Coordinates, Label, elements);
						}
					}
				}
			}
		}

		internal void AssignStorage(EntityGroup ownerTranslator, Dictionary<int, Element2> elements)
        {
			if (Groups != null)
            {
				foreach (ReferenceList2 item in Groups)
                {
					foreach (int id in item.GetIds())
                    {
						Element2 element = elements[id];
						if (element != null)
                        {
							CompositeStepEntity composite = element as CompositeStepEntity;
							if (composite != null)
								composite.owner.Context = ownerTranslator;
						}
					}
				}
			}
		}
    }
