/*
 * Carries the same closing-date and time-zone keys as TClosingData, with a token written first
 * under its own property name.
 */
using System.Runtime.Serialization;

[DataContract]
public class TClosingDataToken
{
    [DataMember(Order = 0)]
    public string token { get; set; }
    [DataMember(Order = 1, Name = "dataencerramento")]
    public string date { get; set; }
    [DataMember(Order = 2, Name = "timeZoneEncerramento")]
    public string timeZoneEncerramento { get; set; }
    public TClosingDataToken(string _token, string _date, string _timeZone) {
        this.token = _token;
        this.date = _date;
        this.timeZoneEncerramento = _timeZone;
    }
}
