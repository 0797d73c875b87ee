/*
 * Maps flat tuple arrays onto lists of steel records and concrete records for data-contract
 * serialization. Each element yields exactly one record, with no grouping or merging and with
 * array order kept. Each Create returns an empty list for a null array.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RA
{
    /// <summary>
    /// One steel entry; name, gauge and weight are stored as given strings, and the constructor
    /// defaults them to empty.
    /// </summary>
    [DataContract()]
    public class TSteelData
    {
        public TSteelData()
        {
            steelName = "";
            gauge = "";
            weight = "";
        }

        [DataMember(Order = 1, Name = "aco")]
        public string steelName { get; set; }

        [DataMember(Order = 2, Name = "bitola")]
        public string gauge { get; set; }

        [DataMember(Order = 3, Name = "peso")]
        public string weight { get; set; }

        //---------------------------------------------

        public static List<TSteelData> Create(Array list)
        {
            if (list != null)
            {
                // Capacity equals the element count because each element produces exactly one
                // record.
                List<TSteelData> dataList = new List<TSteelData>(list.Length);
                // Each element must be a Tuple of three strings, or the cast throws
                // InvalidCastException.
                foreach (Tuple<string, string, string> tuple in list)
                {
                    TSteelData data = new TSteelData();
                    data.steelName = tuple.Item1;
                    data.gauge = tuple.Item2;
                    data.weight = tuple.Item3;
                    dataList.Add(data);
                }
                return dataList;
            }
            return new List<TSteelData>();
        }
    }

    //---------------------------------------------

    [DataContract()]
    public class TConcreteData
    {
        /// <summary>
        /// Both fields start empty so a default-built record never serializes null.
        /// </summary>
        public TConcreteData()
        {
            concreteName = "";
            volume = "";
        }

        [DataMember(Order = 1, Name = "concreto")]
        public string concreteName { get; set; }

        [DataMember(Order = 2, Name = "volume")]
        public string volume { get; set; }

        //---------------------------------------------

        public static List<TConcreteData> Create(Array list)
        {
            if (list != null)
            {
                List<TConcreteData> dataList = new List<TConcreteData>(list.Length);
                // Elements are cast to two-string tuples; Item1 becomes the name and Item2 the
                // volume.
                foreach (Tuple<string, string> tuple in list)
                {
                    TConcreteData data = new TConcreteData();
                    data.concreteName = tuple.Item1;
                    data.volume = tuple.Item2;
                    dataList.Add(data);
                }
                return dataList;
            }
            return new List<TConcreteData>();
        }
    }

}
