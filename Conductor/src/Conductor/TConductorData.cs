/*
 * Turns a flat array of seven-string tuples into a three-level tree of groups, families and
 * sections, ready for data-contract serialization under Portuguese member names. Create walks the
 * array in order. For each row, FindOrCreateGroup finds a group by name and discipline,
 * FindOrCreateFamily finds a family inside that group by name and code, and a new section is
 * appended to that family. Both lookups are linear scans, so rows that share keys merge into one
 * node, and the first row to mention a group or family fixes its position.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Conductor
{
    /// <summary>
    /// Leaf record for one input row; amount and length stay strings exactly as supplied, and the
    /// constructor sets every field to an empty string rather than null.
    /// </summary>
    [DataContract()]
    public class TSectionData
    {
        public TSectionData()
        {
            sectionName = "";
            amount = "";
            length = "";
        }

        [DataMember(Order = 1, Name = "nomeSecao")]
        public string sectionName { get; set; }

        [DataMember(Order = 2, Name = "quantidade")]
        public string amount { get; set; }

        [DataMember(Order = 3, Name = "comprimento")]
        public string length { get; set; }
    }

    [DataContract()]
    public class TFamilyData
    {
        /// <summary>
        /// The section list is created here so Create can append to it without a null check.
        /// </summary>
        public TFamilyData(string _familyName, string _familyCode)
        {
            familyName = _familyName;
            familyCode = _familyCode;
            sectionList = new List<TSectionData>();
        }

        [DataMember(Order = 1, Name = "nomeFamilia")]
        public string familyName { get; set; }

        [DataMember(Order = 2, Name = "codigoFamilia")]
        public string familyCode { get; set; }

        [DataMember(Order = 3, Name = "secoes")]
        public List<TSectionData> sectionList { get; set; }
    }

    [DataContract()]
    public class TGroupData
    {
        public TGroupData(string _groupName, string _disciplineGroup)
        {
            groupName = _groupName;
            discipline = _disciplineGroup;
            familyList = new List<TFamilyData>();
        }

        [DataMember(Order = 1, Name = "nomeGrupo")]
        public string groupName { get; set; }

        [DataMember(Order = 2, Name = "disciplinaGrupo")]
        public string discipline { get; set; }

        [DataMember(Order = 3, Name = "familias")]
        public List<TFamilyData> familyList { get; set; }

        /// <summary>
        /// Returns the first group whose name and discipline both equal the arguments (string value
        /// equality), otherwise appends a new empty group and returns it, so the list holds at most
        /// one entry per distinct pair.
        /// </summary>
        public static TGroupData FindOrCreateGroup(List<TGroupData> list, string groupName, string discipline)
        {
            foreach (TGroupData gd in list)
            {
                if ((gd.groupName == groupName) && (gd.discipline == discipline))
                {
                    return gd;
                }
            }
            TGroupData newGD = new TGroupData(groupName, discipline);
            list.Add(newGD);
            return newGD;
        }

        /// <summary>
        /// Same find-or-append rule keyed on family name and code, but scoped to one group's family
        /// list, so the same family key under two groups gives two separate families.
        /// </summary>
        public static TFamilyData FindOrCreateFamily(List<TFamilyData> list, string familyName, string familyCode)
        {
            foreach (TFamilyData fd in list)
            {
                if ((fd.familyName == familyName) && (fd.familyCode == familyCode))
                {
                    return fd;
                }
            }
            TFamilyData newFD = new TFamilyData(familyName, familyCode);
            list.Add(newFD);
            return newFD;
        }

        // <groupName, discipline, familyName, familyCode, sectionName, amount, length>

        public static List<TGroupData> Create(Array list)
        {
            // Example: rows (G,D,F,C,S1,2,10) and (G,D,F,C,S2,1,5) yield one group holding one
            // family with two sections, S1 then S2.
            List<TGroupData> dataList = new List<TGroupData>();

            // A null array gives an empty list, never null.
            if (list == null)
            {
                return dataList;
            }

            // The foreach casts each element to the seven-string tuple; any other element type
            // throws InvalidCastException, and a null element fails at its first Item access.
            foreach (Tuple<string, string, string, string, string, string, string> tuple in list)
            {
                TGroupData gd = TGroupData.FindOrCreateGroup(dataList, tuple.Item1, tuple.Item2);
                TFamilyData fd = TGroupData.FindOrCreateFamily(gd.familyList, tuple.Item3, tuple.Item4);

                TSectionData sd = new TSectionData();
                sd.sectionName = tuple.Item5;
                sd.amount = tuple.Item6;
                sd.length = tuple.Item7;

                // Sections are never merged: every row adds one, duplicates included.
                fd.sectionList.Add(sd);
            }

            return dataList;
        }
    }

}
