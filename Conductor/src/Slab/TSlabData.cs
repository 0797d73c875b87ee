/*
 * Converts input arrays into serializable slab records: slab type and area pairs, filling types
 * each carrying a list of dimension names, and truss type names. Each Create works independently,
 * preserves array order, presizes its list to the array length and returns an empty list for a
 * null array. Filling data is the only nested shape: one record per element, with one dimension
 * object per string in that element's array.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Slab
{
    [DataContract()]
    public class TSlabAreaData
    {
        /// <summary>
        /// Type and area default to empty strings; area is kept as text, not a number.
        /// </summary>
        public TSlabAreaData()
        {
            slabType = "";
            area = "";
        }

        [DataMember(Order = 1, Name = "tipoLaje")]
        public string slabType { get; set; }

        [DataMember(Order = 2, Name = "areaLaje")]
        public string area { get; set; }

        //---------------------------------------------

        public static List<TSlabAreaData> Create(Array list)
        {
            if (list != null)
            {
                List<TSlabAreaData> dataList = new List<TSlabAreaData>(list.Length);
                // Each element must be a two-string tuple, or the cast throws
                // InvalidCastException.
                foreach (Tuple<string, string> tuple in list)
                {
                    TSlabAreaData data = new TSlabAreaData();
                    data.slabType = tuple.Item1;
                    data.area = tuple.Item2;
                    dataList.Add(data);
                }
                return dataList;
            }
            return new List<TSlabAreaData>();
        }

    }


    [DataContract()]
    public class TFillingDimension
    {
        /// <summary>
        /// Wraps a single name so each dimension serializes as its own object under
        /// dimensaoEnchimento.
        /// </summary>
        public TFillingDimension(string _dimensionName)
        {
            dimensionName = _dimensionName;
        }

        [DataMember(Order = 1, Name = "dimensaoEnchimento")]
        public string dimensionName { get; set; }
    }

    //---------------------------------------------

    [DataContract()]
    public class TFillingSlabData
    {
        /// <summary>
        /// The capacity only presizes the dimension list; fillingType stays empty until Create sets
        /// it.
        /// </summary>
        public TFillingSlabData(int capacity)
        {
            fillingType = "";
            fillingDimensions = new List<TFillingDimension>(capacity);
        }

        [DataMember(Order = 1, Name = "tipoEnchimento")]
        public string fillingType { get; set; }

        [DataMember(Order = 2, Name = "dimensoesEnchimento")]
        public List<TFillingDimension> fillingDimensions { get; set; }

        //---------------------------------------------

        public static List<TFillingSlabData> Create(Array list)
        {
            if (list != null)
            {
                List<TFillingSlabData> dataList = new List<TFillingSlabData>(list.Length);
                // Each element pairs a filling type with an array of its dimension names.
                foreach (Tuple<string, string[]> tuple in list)
                {
                    // Item2.Length is read for the capacity, so a null dimension array throws
                    // here; an empty array gives an empty dimension list.
                    TFillingSlabData slabData = new TFillingSlabData(tuple.Item2.Length);
                    slabData.fillingType = tuple.Item1;
                    // Dimensions are added in array order, duplicates kept, e.g. {"a","b","a"}
                    // yields three entries.
                    foreach (string dimensionName in tuple.Item2)
                    {
                        slabData.fillingDimensions.Add(new TFillingDimension(dimensionName));
                    }
                    dataList.Add(slabData);
                }
                return dataList;
            }
            return new List<TFillingSlabData>();
        }
    }


    [DataContract()]
    public class TTrussTypeData
    {
        public TTrussTypeData(string _trussType)
        {
            trussType = _trussType;
        }

        [DataMember(Order = 1, Name = "tipoTrelica")]
        public string trussType { get; set; }

        /// <summary>
        /// Unlike the other factories, elements are plain strings rather than tuples.
        /// </summary>
        public static List<TTrussTypeData> Create(Array list)
        {
            if (list != null)
            {
                List<TTrussTypeData> dataList = new List<TTrussTypeData>(list.Length);
                // Each element is cast to string, so any non-string element throws
                // InvalidCastException.
                foreach (string trussType in list)
                {
                    dataList.Add(new TTrussTypeData(trussType));
                }
                return dataList;
            }
            return new List<TTrussTypeData>();
        }

    }
}
