/*
 * Extends the project record with application, power, parts, board and conductor data. The
 * constructor leaves these empty or blank and passes an empty process to the base. One of the two
 * update methods then completes the record at closing time. Lists are appended to and strings
 * replaced, so a second update call duplicates list entries while the scalar fields keep the last
 * values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

[DataContract]
public class TProjectBuilderActionData : TProjectActionData
{
    [DataMember(Order = 17, Name = "listaAplicacoes")]
    public List<TApplicationData> applications { get; set; }
    [DataMember(Order = 18, Name = "sub-redes")]
    public string subnets { get; set; }
    [DataMember(Order = 19, Name = "potenciainstalada")]
    public string installedPower { get; set; }
    [DataMember(Order = 20, Name = "potenciafotovoltaico")]
    public string photovoltaicPower { get; set; }
    [DataMember(Order = 21, Name = "listaPecasUsadas")]
    public List<TClassData> partsList { get; set; }
    [DataMember(Order = 22, Name = "representacaopranchas")]
    public List<TBoardData> boardsDataList { get; set; }
    [DataMember(Order = 23, Name = "listaCondutoresUsados")]
    public List<Conductor.TGroupData> conductorsList { get; set; }
    public TProjectBuilderActionData(string _openingDate, string _action, string _project, string _timeZone, string _idProject, string _totalArea,
        string _numberOfFloors, string _totalHeight, string _models3D, string _buildVelroTorCloud, string _bcfNotes, string _address,
        Array _disciplines) : base(_openingDate, _action, _project, _timeZone, _idProject, _totalArea, _numberOfFloors, _totalHeight, "",
            _models3D, _buildVelroTorCloud, _bcfNotes, _address, _disciplines) {
        applications = new List<TApplicationData>();
        subnets = "";
        partsList = new List<TClassData>();
        installedPower = "";
        photovoltaicPower = "";
        boardsDataList = new List<TBoardData>();
        conductorsList = new List<Conductor.TGroupData>();
    }
    /// <summary>
    /// Each Array is converted by the matching type's Create method, so its elements must have the
    /// type that method casts to; for example, _commandUsageLog needs Tuple&lt;string, string&gt;
    /// elements.
    /// </summary>
    public void UpdateProjectBuilderActionData(string _closingDate, string _subnets, string _installedPower, string _photovoltaicPower,
        Array _commandUsageLog, Array _partsList, Array _applications, Array _conductorsList) {
        this.closingDate = _closingDate;
        this.applications.AddRange(TApplicationData.Create(_applications));
        this.subnets = _subnets;
        this.partsList.AddRange(TClassData.Create(_partsList));
        this.installedPower = _installedPower;
        this.photovoltaicPower = _photovoltaicPower;
        this.commandsExecuted.AddRange(TCommandExecuted.Create(_commandUsageLog));
        this.conductorsList.AddRange(Conductor.TGroupData.Create(_conductorsList));
    }
    /// <summary>
    /// Sets only the closing date and appends command counts; every other builder-specific field
    /// keeps the value it got in the constructor.
    /// </summary>
    public void UpdateProjectQiCadActionData(string _closingDate, Array _commandUsageLog) {
        this.closingDate = _closingDate;
        this.commandsExecuted.AddRange(TCommandExecuted.Create(_commandUsageLog));
    }
}
