/*
 * Holds a closing date and its time zone as a data contract, with a copy constructor that copies
 * both strings.
 */
using System.Runtime.Serialization;

[DataContract]
public class TClosingData
{
    [DataMember(Order = 0, Name = "dataencerramento")]
    public string date { get; set; }
    [DataMember(Order = 1, Name = "timeZoneEncerramento")]
    public string timeZoneEncerramento { get; set; }
    public TClosingData(string _date, string _timeZone) {
        this.date = _date;
        this.timeZoneEncerramento = _timeZone;
    }
    public TClosingData(TClosingData dadosFinalizacao) {
        this.date = dadosFinalizacao.date;
        this.timeZoneEncerramento = dadosFinalizacao.timeZoneEncerramento;
    }
}
