/*
 * Wraps a token with a list of telemetry records for one serialized payload; members without a
 * Name serialize under their property names.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

[DataContract]
public class TActionDataToken
{
    [DataMember(Order = 0)]
    public string token { get; set; }
    [DataMember(Order = 1)]
    public List<TActionData> telemetries { get; set; }
    public TActionDataToken(string _token) {
        this.token = _token;
        this.telemetries = new List<TActionData>();
    }
}
