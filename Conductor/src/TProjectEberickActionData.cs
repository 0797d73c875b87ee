/*
 * Extends the project record with structural quantities: counts of columns, beams, cables and
 * masonry floors, plus steel, concrete, slab and generic-section lists and totals. The constructor
 * takes the counts at opening and passes an empty address to the base. It also starts every list
 * empty and every total blank. UpdateProjectEberickActionData completes the record at closing,
 * replacing string totals and appending to lists, so a second call duplicates list entries.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

[DataContract]
public class TProjectEberickActionData : TProjectActionData
{
    /// <summary>
    /// The counts are kept as strings and serialized exactly as given, with no numeric check on
    /// them.
    /// </summary>
    [DataMember(Order = 17, Name = "quantidadePilar")]
    public string numberOfCollumns { get; set; }
    [DataMember(Order = 18, Name = "quantidadePilarPM")]
    public string numberOfPrecastCollumns { get; set; }
    [DataMember(Order = 19, Name = "quantidadePilarGenerico")]
    public string numberOfGenericCollumns { get; set; }
    [DataMember(Order = 20, Name = "quantidadePilarMetalico")]
    public string numberOfMetalCollumns { get; set; }
    [DataMember(Order = 21, Name = "quantidadeVigaGenerica")]
    public string numberOfGenericBeams { get; set; }
    [DataMember(Order = 22, Name = "quantidadeVigaMetalica")]
    public string numberOfMetalBeams { get; set; }
    [DataMember(Order = 23, Name = "quantidadeCaboProtensao")]
    public string numberOfPrestressingCables { get; set; }
    [DataMember(Order = 24, Name = "quantidadePavimentosAlvenaria")]
    public string numberOfMasonryFloors { get; set; }
    [DataMember(Order = 25, Name = "quantidadePilarNR")]
    public string numberOfRigidCoreColumns { get; set; }
    [DataMember(Order = 26, Name = "listaPesoAco")]
    public List<RA.TSteelData> steelList { get; set; }
    [DataMember(Order = 27, Name = "pesoAcoTotal")]
    public string totalSteelWeight { get; set; }
    [DataMember(Order = 28, Name = "percentualElementosQuantificados")]
    public string percentageQuantifiedElements { get; set; }
    [DataMember(Order = 29, Name = "listaVolumeConcreto")]
    public List<RA.TConcreteData> concreteList { get; set; }
    [DataMember(Order = 30, Name = "volumeConcretoTotal")]
    public string totalConcreteVolume { get; set; }
    [DataMember(Order = 31, Name = "listaAreaLaje")]
    public List<Slab.TSlabAreaData> areaList { get; set; }
    [DataMember(Order = 32, Name = "listaBlocoEnchimento")]
    public List<Slab.TFillingSlabData> fillingSlabList { get; set; }
    [DataMember(Order = 33, Name = "listaTrelica")]
    public List<Slab.TTrussTypeData> trussSlabList { get; set; }
    [DataMember(Order = 34, Name = "tipoCordoalha")]
    public string cordageType { get; set; }
    [DataMember(Order = 35, Name = "pesoCabosProtensao")]
    public string cableWeight { get; set; }
    [DataMember(Order = 36, Name = "listaSecoesGenericas")]
    public List<GenericMaterial.TMaterialData> genericMaterialList { get; set; }
    /// <summary>
    /// The parameter order differs from TProjectActionData: there is no _address, which reaches the
    /// base as an empty string. Positional callers must match this order exactly, because nearly
    /// all parameters are strings and a swap would still compile.
    /// </summary>
    public TProjectEberickActionData(
        string _openingDate,
        string _action,
        string _project,
        string _timeZone,
        string _idProject,
        string _totalArea,
        string _numberOfFloors,
        string _totalHeight,
        string _process,
        string _models3D,
        string _buildVelroTorCloud,
        string _bcfNotes,
        string _numberOfCollumns,
        string _numberOfPrecastCollumns,
        string _numberOfGenericCollumns,
        string _numberOfMetalCollumns,
        string _numberOfGenericBeams,
        string _numberOfMetalBeams,
        string _numberOfPrestressingCables,
        string _numberOfMasonryFloors,
        string _numberOfRigidCoreColumns,
        Array _disciplines
        )
        : base(_openingDate, _action, _project, _timeZone, _idProject, _totalArea, _numberOfFloors,
            _totalHeight, _process, _models3D, _buildVelroTorCloud, _bcfNotes, "", _disciplines) {
        this.numberOfCollumns = _numberOfCollumns;
        this.numberOfPrecastCollumns = _numberOfPrecastCollumns;
        this.numberOfGenericCollumns = _numberOfGenericCollumns;
        this.numberOfMetalCollumns = _numberOfMetalCollumns;
        this.numberOfGenericBeams = _numberOfGenericBeams;
        this.numberOfMetalBeams = _numberOfMetalBeams;
        this.numberOfPrestressingCables = _numberOfPrestressingCables;
        this.numberOfMasonryFloors = _numberOfMasonryFloors;
        this.numberOfRigidCoreColumns = _numberOfRigidCoreColumns;
        // Lists start empty so the update method can AddRange into them, and string totals start
        // empty rather than null so they are written as empty values.
        this.steelList = new List<RA.TSteelData>();
        this.totalSteelWeight = "";
        this.percentageQuantifiedElements = "";
        this.concreteList = new List<RA.TConcreteData>();
        this.totalConcreteVolume = "";
        this.areaList = new List<Slab.TSlabAreaData>();
        this.fillingSlabList = new List<Slab.TFillingSlabData>();
        this.trussSlabList = new List<Slab.TTrussTypeData>();
        this.genericMaterialList = new List<GenericMaterial.TMaterialData>();
        this.cordageType = "";
        this.cableWeight = "";
    }
    /// <summary>
    /// Each Array goes through the matching type's Create, so its elements must suit that method;
    /// _commandUsageLog, for example, must hold Tuple&lt;string, string&gt; items. The totals
    /// arrive as separate strings and are not computed from the lists.
    /// </summary>
    public void UpdateProjectEberickActionData(
        string _closingDate,
        Array _commandUsageLog,
        Array _steelList,
        string _totalSteelWeight,
        string _percentageQuantifiedElements,
        Array _concreteList,
        string _totalConcreteVolume,
        Array _slabAreaList,
        Array _fillingSlabList,
        Array _trussSlabList,
        string _cordageType,
        string _cableWeight,
        Array _genericMaterialList
        )
    {
        // Apart from commandsExecuted, closingDate is the only base-class field this method
        // changes.
        this.closingDate = _closingDate;
        this.commandsExecuted.AddRange(TCommandExecuted.Create(_commandUsageLog));
        this.steelList.AddRange(RA.TSteelData.Create(_steelList));
        this.totalSteelWeight = _totalSteelWeight;
        this.percentageQuantifiedElements = _percentageQuantifiedElements;
        this.concreteList.AddRange(RA.TConcreteData.Create(_concreteList));
        this.totalConcreteVolume = _totalConcreteVolume;
        this.areaList.AddRange(Slab.TSlabAreaData.Create(_slabAreaList));
        this.fillingSlabList.AddRange(Slab.TFillingSlabData.Create(_fillingSlabList));
        this.trussSlabList.AddRange(Slab.TTrussTypeData.Create(_trussSlabList));
        this.cordageType = _cordageType;
        this.cableWeight = _cableWeight;
        this.genericMaterialList.AddRange(GenericMaterial.TMaterialData.Create(_genericMaterialList));
    }
}
