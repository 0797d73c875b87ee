/*
 * Builds a four-level tree from a flat array of five-string tuples for data-contract
 * serialization: material, then family, then group, then section. Create matches materials on name
 * plus class, families on name alone within one material, and groups on name alone within one
 * family, then appends one section per row. Every match is a linear scan by string value, so
 * repeated keys merge into the existing node and first appearance decides order. Unlike the
 * Conductor tree, families here own groups rather than sections.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GenericMaterial
{
    [DataContract()]
    public class TSectionData
    {
        /// <summary>
        /// Only a section name is kept; the constructor defaults it to an empty string.
        /// </summary>
        public TSectionData()
        {
            sectionName = "";
        }

        [DataMember(Order = 1, Name = "nomeSecao")]
        public string sectionName { get; set; }
    }

    [DataContract()]
    public class TGroupData
    {
        public TGroupData(string _groupName)
        {
            groupName = _groupName;
            // The section list is created eagerly so Create can append to it directly.
            sectionList = new List<TSectionData>();
        }

        [DataMember(Order = 1, Name = "nomeGrupo")]
        public string groupName { get; set; }

        [DataMember(Order = 2, Name = "listaSecoes")]
        public List<TSectionData> sectionList { get; set; }
    }

    [DataContract()]
    public class TFamilyData
    {
        public TFamilyData(string _familyName)
        {
            familyName = _familyName;
            // The group list starts empty and is filled by FindOrCreateGroup.
            groupList = new List<TGroupData>();
        }

        [DataMember(Order = 1, Name = "nomeFamilia")]
        public string familyName { get; set; }

        [DataMember(Order = 3, Name = "listaGrupos")]
        public List<TGroupData> groupList { get; set; }
    }

    [DataContract()]
    public class TMaterialData
    {
        public TMaterialData(string _materialName, string _className)
        {
            materialName = _materialName;
            className = _className;
            familyList = new List<TFamilyData>();
        }

        [DataMember(Order = 1, Name = "nomeMaterial")]
        public string materialName { get; set; }

        /// <summary>
        /// This shares Order 1 with materialName; the data-contract serializer orders members with
        /// equal Order alphabetically by Name, so nomeClasse is written before nomeMaterial.
        /// </summary>
        [DataMember(Order = 1, Name = "nomeClasse")]
        public string className { get; set; }

        [DataMember(Order = 3, Name = "listaFamilias")]
        public List<TFamilyData> familyList { get; set; }

        /// <summary>
        /// Returns the existing material whose name and class both match, otherwise appends a new
        /// one; the list never gets two entries with the same pair.
        /// </summary>
        public static TMaterialData FindOrCreateMaterial(List<TMaterialData> list, string materialName, string className)
        {
            foreach (TMaterialData md in list)
            {
                if ((md.materialName == materialName) && (md.className == className))
                {
                    return md;
                }
            }
            TMaterialData newMD = new TMaterialData(materialName, className);
            list.Add(newMD);
            return newMD;
        }

        /// <summary>
        /// Matches on family name only, inside a single material's family list.
        /// </summary>
        public static TFamilyData FindOrCreateFamily(List<TFamilyData> list, string familyName)
        {
            foreach (TFamilyData fd in list)
            {
                if (fd.familyName == familyName)
                {
                    return fd;
                }
            }
            TFamilyData newFD = new TFamilyData(familyName);
            list.Add(newFD);
            return newFD;
        }

        /// <summary>
        /// Matches on group name only, inside a single family's group list.
        /// </summary>
        public static TGroupData FindOrCreateGroup(List<TGroupData> list, string groupName)
        {
            foreach (TGroupData gd in list)
            {
                if (gd.groupName == groupName)
                {
                    return gd;
                }
            }
            TGroupData newGD = new TGroupData(groupName);
            list.Add(newGD);
            return newGD;
        }

        // <materialName, className, familyName, groupName, sectionName>

        public static List<TMaterialData> Create(Array list)
        {
            // Example: rows (M,K,F,G,S1) and (M,K,F,H,S2) give one material with one family
            // holding two groups, G with S1 and H with S2; a null array returns a fresh empty
            // list.
            if (list != null)
            {
                List<TMaterialData> dataList = new List<TMaterialData>();

                // Each element is cast to a five-string tuple; other element types throw
                // InvalidCastException.
                foreach (Tuple<string, string, string, string, string> tuple in list)
                {
                    TMaterialData md = TMaterialData.FindOrCreateMaterial(dataList, tuple.Item1, tuple.Item2);
                    TFamilyData fd = TMaterialData.FindOrCreateFamily(md.familyList, tuple.Item3);
                    TGroupData gd = TMaterialData.FindOrCreateGroup(fd.groupList, tuple.Item4);

                    TSectionData sd = new TSectionData();
                    sd.sectionName = tuple.Item5;

                    // Every row adds a section even when its name repeats within the group.
                    gd.sectionList.Add(sd);
                }

                return dataList;
            }
            return new List<TMaterialData>();
        }
    }
}
