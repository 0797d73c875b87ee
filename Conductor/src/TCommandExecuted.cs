/*
 * Records a command name and how often it ran, both kept as strings, built from an untyped array
 * of pairs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

[DataContract]
public class TCommandExecuted
{
    [DataMember(Order = 1, Name = "nomedocomando")]
    public string commandName { get; set; }
    [DataMember(Order = 2, Name = "frequencia")]
    public string executioncount { get; set; }
    public TCommandExecuted(string commandName, string executioncount) {
        this.commandName = commandName;
        this.executioncount = executioncount;
    }
    /// <summary>
    /// Each element must be a Tuple&lt;string, string&gt;, else the cast throws
    /// InvalidCastException; Item1 becomes the name and Item2 the count.
    /// </summary>
    public static List<TCommandExecuted> Create(System.Array commandUsageLog) {
        var dataList = new List<TCommandExecuted>();
        foreach (Tuple<string, string> item in commandUsageLog) {
            dataList.Add(new TCommandExecuted(item.Item1, item.Item2));
        }
        return dataList;
    }
}
