/*
 * Wraps an application name as a data contract, one instance per element of an untyped array.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

[DataContract]
public class TApplicationData
{
    [DataMember(Order = 1, Name = "nomeAplicacao")]
    public string applicationName { get; set; }
    public TApplicationData(string _applicationName) {
        applicationName = _applicationName;
    }
    /// <summary>
    /// Each element must be a string or null, else the foreach cast throws InvalidCastException; an
    /// empty array gives an empty list.
    /// </summary>
    public static List<TApplicationData> Create(System.Array list) {
        var dataList = new List<TApplicationData>(list.Length);
        foreach (string item in list) {
            dataList.Add(new TApplicationData(item));
        }
        return dataList;
    }
}
