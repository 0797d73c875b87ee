/*
 * Defines the telemetry records sent as data contracts. TActionData holds the date, action,
 * project and time-zone fields every record carries. TProjectActionData adds the project fields
 * and lists that the specialised project records extend. Each DataMember Name fixes the key
 * written on the wire, and Order fixes where that key appears. Derived project records are built
 * with opening values and later completed by their update methods, which set closingDate and
 * append to commandsExecuted.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

[DataContract]
[KnownType(typeof(TProjectActionData))]
[KnownType(typeof(TLicenseInvalidationActionData))]
[KnownType(typeof(TProjectBuilderActionData))]
[KnownType(typeof(TProjectEberickActionData))]
public class TActionData
{
    [DataMember(Order = 0, Name = "dataAcao")]
    public string date { get; set; }
    [DataMember(Order = 1, Name = "acao")]
    public string action { get; set; }
    [DataMember(Order = 2, Name = "projeto")]
    public string project { get; set; }
    [DataMember(Order = 3, Name = "timeZone")]
    public string timeZone { get; set; }
    public TActionData(string _date, string _action, string _project, string _timeZone) {
        this.date = _date;
        this.action = _action;
        this.project = _project;
        this.timeZone = _timeZone;
    }
    /// <summary>
    /// Copies field by field; strings are immutable, so the copy is independent of the source.
    /// </summary>
    public TActionData(TActionData actionData) {
        this.date = actionData.date;
        this.action = actionData.action;
        this.project = actionData.project;
        this.timeZone = actionData.timeZone;
    }
}

[DataContract]
public class TProjectActionData : TActionData
{
    [DataMember(Order = 4, Name = "dataAbertura")]
    public string openingDate { get; set; }
    [DataMember(Order = 5, Name = "dataFechamento")]
    public string closingDate { get; set; }
    [DataMember(Order = 6, Name = "ID")]
    public string idProject { get; set; }
    [DataMember(Order = 7, Name = "areaTotal")]
    public string totalArea { get; set; }
    [DataMember(Order = 8, Name = "numeroDePavimentos")]
    public string numberOfFloors { get; set; }
    [DataMember(Order = 9, Name = "alturatotal")]
    public string totalHeight { get; set; }
    [DataMember(Order = 10, Name = "processo")]
    public string process { get; set; }
    [DataMember(Order = 11, Name = "listaDisciplinas")]
    public List<TDisciplineData> disciplines { get; set; }
    [DataMember(Order = 12, Name = "modelos3D")]
    public string models3D { get; set; }
    [DataMember(Order = 13, Name = "obraVelroTorCloud")]
    public string buildVelroTorCloud { get; set; }
    [DataMember(Order = 14, Name = "notasBCF")]
    public string bcfNotes { get; set; }
    [DataMember(Order = 15, Name = "endereco")]
    public string address { get; set; }
    [DataMember(Order = 16, Name = "comandosexecutados")]
    public List<TCommandExecuted> commandsExecuted { get; set; }
    public TProjectActionData(string _openingDate, string _action, string _project, string _timeZone, string _idProject, string _totalArea,
        string _numberOfFloors, string _totalHeight, string _process, string _models3D, string _buildVelroTorCloud, string _bcfNotes,
        string _address, Array _disciplines)
        : base("", _action, _project, _timeZone) {
        // Project records always pass an empty base date; the opening time goes to openingDate,
        // and closingDate stays empty until an update method sets it.
        this.openingDate = _openingDate;
        this.closingDate = "";
        this.idProject = _idProject;
        this.totalArea = _totalArea;
        this.numberOfFloors = _numberOfFloors;
        this.totalHeight = _totalHeight;
        this.process = _process;
        this.disciplines = TDisciplineData.Create(_disciplines);
        this.models3D = _models3D;
        this.buildVelroTorCloud = _buildVelroTorCloud;
        this.bcfNotes = _bcfNotes;
        this.address = _address;
        // commandsExecuted starts empty so the subclass update methods can AddRange into it
        // without a null check.
        this.commandsExecuted = new List<TCommandExecuted>();
    }
}

[DataContract]
public class TLicenseInvalidationActionData : TActionData {
    /// <summary>
    /// DataContractSerializer writes base-class members before derived ones, so Order 3 here still
    /// places status after the four base fields.
    /// </summary>
    [DataMember(Order = 3, Name = "status")]
    public string status { get; set; }
    public TLicenseInvalidationActionData(string _date, string _action, string _project, string _timeZone, string _status)
        : base(_date, _action, _project, _timeZone) {
        this.status = _status;
    }
}
