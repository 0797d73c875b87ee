/*
 * Pairs a project type with how many times each representation occurs, as data contracts whose
 * members serialize under the keys named in each DataMember.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

[DataContract]
public class RepresentationNumber
{
    [DataMember(Order = 0, Name = "Representacao")]
    public string representation { get; set; }
    [DataMember(Order = 1, Name = "Quantidade")]
    public int number { get; set; }

    public RepresentationNumber(string _representation, int _number) {
        representation = _representation;
        number = _number;
    }
}

[DataContract]
public class TBoardData
{
    [DataMember(Order = 0, Name = "TipoProjeto")]
    public string projectType { get; set; }
    [DataMember(Order = 1, Name = "Representacoes")]
    public List<RepresentationNumber> representationNumber { get; set; }
    
    public TBoardData(string _projectType, List<RepresentationNumber> _representationNumber) {
        projectType = _projectType;
        representationNumber = _representationNumber;
    }
    /// <summary>
    /// Copies only the reference to the representation list, so the copy and the source share one
    /// list and a change through either shows in both.
    /// </summary>
    public TBoardData(TBoardData actionData) {
        this.projectType = actionData.projectType;
        this.representationNumber = actionData.representationNumber;
    }
}
