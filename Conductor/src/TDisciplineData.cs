using System.Collections.Generic;
using System.Runtime.Serialization;

[DataContract]
public class TDisciplineData
{
    [DataMember(Order = 1, Name = "nomeDisciplina")]
    public string disciplineName { get; set; }
    public TDisciplineData(string _disciplineName) {
        disciplineName = _disciplineName;
    }
    /// <summary>
    /// Every element must be a discipline name as a string, or the cast in the foreach throws. A
    /// null array throws.
    /// </summary>
    public static List<TDisciplineData> Create(System.Array list) {
        var dataList = new List<TDisciplineData>(list.Length);
        foreach (string item in list) {
            dataList.Add(new TDisciplineData(item));
        }
        return dataList;
    }
}
