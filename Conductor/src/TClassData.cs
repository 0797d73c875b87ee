using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// One class of parts used in the project and how many of them, both kept as text.
/// </summary>
[DataContract]
public class TClassData
{
    [DataMember(Order = 1, Name = "nomeClasse")]
    public string className { get; set; }
    [DataMember(Order = 2, Name = "quantidade")]
    public string amount { get; set; }
    public TClassData(string _className, string _amount) {
        className = _className;
        amount = _amount;
    }
    /// <summary>
    /// Each element must be a Tuple&lt;string, string&gt; of class name and amount, or the cast in
    /// the foreach throws. A null array throws.
    /// </summary>
    public static List<TClassData> Create(System.Array list) {
        var dataList = new List<TClassData>(list.Length);
        foreach (Tuple<string, string> item in list) {
            dataList.Add(new TClassData(item.Item1, item.Item2));
        }
        return dataList;
    }
}
